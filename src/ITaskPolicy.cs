namespace Sage.UI.AppShell
{
    /// <summary>
    /// A policy whose value, by its Action (Show, Hide, Enable or Disable), sets whether a task is visible or enabled.
    /// </summary>
    public interface ITaskPolicy
    {
        string Action { get; set; }
        bool ValueForTask { get; }
    }
}
