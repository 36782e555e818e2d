/*
 * A listable element that holds further task elements as its sub-elements.
 */
namespace Sage.UI.AppShell
{
    public interface ITaskFolder : ITaskElement, IListableTaskElement
    {
        ITaskElements SubElements { get; }
    }
}
