/*
 * An enumerable collection of task elements that can be counted, searched, added to, inserted
 * into, removed from and read by index.
 */
using System.Collections;

namespace Sage.UI.AppShell
{
    public interface ITaskElements : IEnumerable
    {
        int Count { get; }
        bool Contains(ITaskElement item);
        int Add(ITaskElement item);
        void Insert(int index, ITaskElement item);
        void Remove(ITaskElement item);
        ITaskElement TaskElement(int index);
        ITaskElement this[int index] { get; }
    }
}
