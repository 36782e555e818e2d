/*
 * Groups task elements already loaded from one provider under the provider's name. The elements
 * are copied into its own collection at construction, so the base class's lazy loading never runs,
 * and its initialization and XML steps do nothing.
 */
using Sage.Xml;
using Sage.Diagnostics;

namespace Sage.UI.AppShell
{
	/// <summary>
	/// Summary description for TaskProviderFolder.
	/// </summary>
	public class TaskProviderFolder :  TaskFolderBase
    {
        public TaskProviderFolder(string providerName, TaskElements elements)
		{
            ArgumentValidator.ValidateNonEmptyString(providerName, "providerName", this.GetType().Name);
            ArgumentValidator.ValidateNonNullReference(elements, "elements", this.GetType().Name);

            // GetCustomName returns this name unchanged on read, because this class never stores a
            // shell.
            this.Name= providerName;
            
            LoadTaskElements(elements);
		}



        private void LoadTaskElements(TaskElements elements)
        {
            // A new collection is filled here, so later changes to the caller's collection do not
            // affect this folder.
            _subTaskElements = new TaskElements();

            foreach (ITaskElement element in elements)
            {
                _subTaskElements.Add(element);
            }
        }

        protected override void InitializeFolder() { }

        protected override void LoadFromXml()
        {            
        }

        protected override void LoadSubElements()
        {
        }

 
        private void LogError(string errorMessage)
        {
            EventLogger.WriteMessage(this.GetType().Name, errorMessage, MessageType.Error);
        }
    }
}
