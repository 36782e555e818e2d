/*
 * An element set up from the shell alone or from an XML definition, exposing that XML.
 */
namespace Sage.UI.AppShell
{
    public interface ITaskElement
    {
        void Initialize(IAppShell appshell);
        void InitializeFromXml(IAppShell appshell, string xmlTaskDefinition);
        string Xml { get; }
    }
}
