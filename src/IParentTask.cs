/*
 * Exposes one main task together with the collection of its sub-tasks.
 */
namespace Sage.UI.AppShell
{
    public interface IParentTask
    {
        ITask Task { get; }
        ITaskElements SubTasks { get; }
    }
}
