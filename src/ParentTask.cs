using System;
using System.Xml;
using System.IO;
using Sage.Activation;
using Sage.AppShellServices;
using Sage.Configuration;

namespace Sage.UI.AppShell
{
	/// <summary>
	/// ParentTask
	///		Provides the abstract implementation of IParentTask, and some core definitions for ITask which
	///		do not apply to all tasks.  ITask requires that all tasks contain Xml information, and the Xml id in a 
	///		TaskElement derives from ParentTask.  Derived tasks use the ParentTask's Xml provider to process their xml
	///		and must pass the fragment of Xml required to define the element's task.  
	///
	/// </summary>
	///		
    public class ParentTask : IParentTask, ITaskElement
    {
        #region Private Member Data
        /// <summary>
        /// Stays null until InitializeFromXml runs; factory and sub-element creation both depend on
        /// it.
        /// </summary>
        IAppShell _appshell;
        ITask _task;
        TaskElements _subTaskElements;
        /// <summary>
        /// Only the SubElements fragment is kept, as OuterXml. It stays null when absent, and
        /// SubTasks then yields an empty collection.
        /// </summary>
        string _subElementXml;
		#endregion Private Member Data
		#region Constructors
		/// <summary>
		/// ParentTask - Empty Constructor
		/// </summary>
        public ParentTask()
        {
        }
        #endregion
        #region IParentTask

        /// <summary>
		/// Task - returns a reference to the current ITask class
		/// </summary>
        public ITask Task
        {
            get { return _task; }
        }

        /// <summary>
        /// SubTasks - returns TaskElements property for this task.
        /// </summary>
        public ITaskElements SubTasks
        {
            get 
            {
                if (_subTaskElements == null)
                {
                    // Sub-elements are built lazily on first access, and that build runs only once
                    // because _subTaskElements is non-null afterwards.
                    LoadSubElements();
                }
                return _subTaskElements; 
            }
        }

        #endregion

        #region ITaskElement

        public void Initialize(IAppShell appshell)
        {
            // This type can only be set up from XML; the plain Initialize path always throws.
            throw new InvalidOperationException(Strings.MustCallInitializeFromXml);
        }

        /// <summary> 
        /// Initializes this task with the XML task definition as a string.  This is meant
        /// to be used by tasks to hand off their task information to the task.  This
        /// class will then use its ParentTask helper as a xml processing mechanism to
        /// initialize the properties required for the task.  To get this information,
        /// tasks must initialize a System.Xml document, and acquire the XPath "//TaskElement"
        /// and pass the XMl into this method from this node.  Derived tasks are then
        /// required to pick up the information from the Task node of the xml:
        /// 
        /// XmlDocument elementXml = new XmlDocument();
        /// elementXml.Load(xmlTaskDefinition);
        /// XmlNode taskNode = elementXml.SelectSingleNode("child::TaskElement");
        /// 
        /// //With this node, perform a select on the child node collection.
        /// XmlNodeList subTaskNodes = taskNode.SelectSingleNode("child::TaskInfo");
        /// 
        /// </summary>
        /// <param name="appshell"></param>
        /// <param name="xmlTaskDefinition"></param>
        public void InitializeFromXml(IAppShell appshell, string xmlTaskDefinition)
        {
            _appshell = appshell;
            // The shell is stored before parsing because LoadTask passes it to the factory.
            LoadFromXml(xmlTaskDefinition);
        }

        /// <summary>
        /// Xml - This property simply returns null, because this type
        /// is not meant to be created from user defined xml.  This task is merely a container for
        /// father tasks.
        /// </summary>
        public string Xml
        {
            get
            {
                return null;
            }
        }
        #endregion

        #region Helpers
		/// <summary>
		/// LoadFromXml - Iterates an XML task definition and populates all the customizable sections
		///		
		/// </summary>
		/// <param name="xmlTaskDefinition"></param>
		private void LoadFromXml(string xmlTaskDefinition)
		{
			//Provide error checking for an empty xml task definition
			if ((xmlTaskDefinition == null) || (xmlTaskDefinition.Length == 0))
            {
                // Both null and "" are rejected before any XML parsing.
                throw new ArgumentNullException("xmlTaskDefinition", Strings.AttemptingToLoadEmptyOrNullXmlTaskDefinition);
            }

            //Load this task.
            LoadTask(xmlTaskDefinition);
		}

        /// <summary>
        /// LoadTask
        ///     Loads the specified task and factory from the xml definition provided to the task initializer.
        ///     the task definition provides 2 sections:
        ///
        ///     TaskReference - Establishes the factory used to create the task for the element
        ///     TaskDefinition - Provides the TaskInfo xml used to initialize the task which was created by the factory
        ///
        /// </summary>
		/// <param name="xmlTaskDefinition"></param>
        private void LoadTask(string xmlTaskDefinition)
        {
            XmlDocument elementXml = new XmlDocument();
            elementXml.Load(new StringReader(xmlTaskDefinition));

            //Get the task reference defining the factory which will be used to create the task object.
            XmlNode element = elementXml.SelectSingleNode("//TaskElement");

            //Use the task factory to create the task based on the TaskReference Node.
            ITaskFactory factory = new TaskReferenceFactory();
            factory.Initialize(_appshell);

            //Assign the task to the factory product.
            _task = factory.CreateTask(element.OuterXml);

            //Now process the task definition.  We check to make sure it is valid.
            XmlNode taskInfoNode = element.SelectSingleNode("child::TaskInfo");

            //Now read the subelements of the task and cache these for later initialization.
            if (taskInfoNode != null)
            {
                // A missing SubElements is valid and means no sub-tasks; a missing TaskInfo is
                // not, and throws below.
                XmlNode subElementsNode = taskInfoNode.SelectSingleNode("child::SubElements");
                if (subElementsNode != null)
                {
                    _subElementXml = subElementsNode.OuterXml;
                }
            }
            else
            {
                // By this point _task has already been created from the factory even though the
                // definition is rejected.
                throw new InvalidOperationException(Strings.InvalidXmlTaskDefinition);
            }
        }

        /// <summary>
        /// LoadSubElements
        ///     Loads all the subelements of this task.
        /// </summary>
        private void LoadSubElements()
        {
            if (_subTaskElements != null)
            {
                throw new InvalidOperationException(Strings.DoubleInitializingSubTasks);
            }
            _subTaskElements = new TaskElements();

            //First get the SubElements node.
            if (_subElementXml != null)
            {
                XmlDocument elementXml = new XmlDocument();
                elementXml.LoadXml(_subElementXml);
                XmlNode element = elementXml.SelectSingleNode("child::SubElements");

                //Now iterate all the task elements which are children of this node.
                foreach (XmlNode taskElementNode in element.SelectNodes("child::TaskElement"))
                {
                    // Now create the object used for this element
                    ITaskElement taskElement = (ITaskElement)TypeFactory.CreateObject(taskElementNode);
                    // Elements lacking a TaskInfo child are skipped without an error, as are null
                    // results from the factory.
                    if (taskElement != null)
                    {
                        XmlNode taskInfo = taskElementNode.SelectSingleNode("child::TaskInfo");
                        if (taskInfo != null)
                        {
                            //Initialize the task from the XML.
                            taskElement.InitializeFromXml(_appshell, taskInfo.OuterXml);

                            //Add it to our internal list.
                            _subTaskElements.Add(taskElement);
                        }
                    }
                }
            }
        }
		#endregion
    }
}
