/*
 * A listable task element that signals changes to its visibility through VisibleChanged.
 */
using System;

namespace Sage.UI.AppShell
{
    public interface ITask : ITaskElement, IListableTaskElement
    {
        event EventHandler VisibleChanged;
    }
}
