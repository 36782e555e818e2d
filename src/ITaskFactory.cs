/*
 * Is given its shell through Initialize, then builds tasks from XML text.
 */
namespace Sage.UI.AppShell
{
    public interface ITaskFactory
    {
        void Initialize(IAppShell appshell);
        ITask CreateTask(string xmlTaskElement);
    }
}
