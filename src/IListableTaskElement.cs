namespace Sage.UI.AppShell
{
    /// <summary>
    /// An element that a shell lists by its name.
    /// </summary>
    public interface IListableTaskElement
    {
        string Name { get; }
        bool Visible { get; }
        bool Enabled { get; }
    }
}
