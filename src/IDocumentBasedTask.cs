namespace Sage.UI.AppShell
{
    /// <summary>
    /// A task that works on one document, such as a file of a monitored folder.
    /// </summary>
    public interface IDocumentBasedTask
    {
        void Initialize(IAppShell appshell, string filePath);
    }
}
