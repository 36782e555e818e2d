/*
 * A policy that gives one boolean value for a folder.
 */
namespace Sage.UI.AppShell
{
    public interface ITaskFolderPolicy
    {
        bool ValueForFolder { get; }
    }
}
