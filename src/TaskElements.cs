/*
 * A typed collection of task elements built on CollectionBase. Adding, inserting, removing, lookup
 * and indexing all go straight to the inner list, and each getter casts the stored object back to
 * ITaskElement.
 */
using System;
using System.Collections;
using System.ComponentModel;
using Sage.Xml;

namespace Sage.UI.AppShell
{
	/// <summary>
	/// Summary description for TaskElements.
	/// </summary>
	public class TaskElements : CollectionBase, ITaskElements
	{
		public TaskElements()
		{
		}
        #region ITaskElements Members
        public bool Contains(ITaskElement item)
        {
            return this.InnerList.Contains(item);
        }

        /// <summary>
        /// Returns the zero-based position of the appended item. Duplicates and null are stored as
        /// given, because the inner list does no checking, and using InnerList skips
        /// CollectionBase's OnValidate and OnInsert hooks.
        /// </summary>
        public int Add(ITaskElement item)
        {
            return this.InnerList.Add(item);
        }

        public void Insert(int index, ITaskElement item)
        {
            this.InnerList.Insert(index, item);
        }

        public void Remove(ITaskElement item)
        {
            this.InnerList.Remove(item);
        }

        public ITaskElement TaskElement(int index)
        {
            // Gives the same result as the indexer. An index outside the list throws
            // ArgumentOutOfRangeException from the inner list.
            return (ITaskElement)this.InnerList[index];
        }
        public ITaskElement this[int index]
        {
            get
            {
                return (ITaskElement)this.InnerList[index];
            }
        }
        #endregion

        #region ListChanged events
        public event ListChangedEventHandler ListChanged;
        private void OnListChanged(ListChangedEventArgs arguments)
        {
            if (null != ListChanged)
                ListChanged(this, arguments);
        }
        #endregion
	}
}
