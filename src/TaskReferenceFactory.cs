/*
 * Parses one XML element, has TypeFactory create the object it names and casts that object to
 * ITask. The task is then initialized from the element's TaskInfo child if there is one, and
 * otherwise from the shell alone. Without a prior call to Initialize, every created task is given
 * a null shell.
 */
using System.Xml;
using Sage.Activation;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// Creates the task that a TaskElement names and initializes it from the element's TaskInfo.
    /// </summary>
    public class TaskReferenceFactory : ITaskFactory
    {
        private IAppShell _appshell;

        public void Initialize(IAppShell appshell)
        {
            _appshell = appshell;
        }

        public ITask CreateTask(string xmlTaskElement)
        {
            XmlDocument elementXml = new XmlDocument();
            elementXml.LoadXml(xmlTaskElement);
            XmlNode element = elementXml.DocumentElement;

            ITask task = (ITask)TypeFactory.CreateObject(element);
            // "child::TaskInfo" looks only at direct children, so a TaskInfo nested deeper falls
            // to plain Initialize.
            XmlNode taskInfoNode = element.SelectSingleNode("child::TaskInfo");
            if (taskInfoNode != null)
                task.InitializeFromXml(_appshell, taskInfoNode.OuterXml);
            else
                task.Initialize(_appshell);
            return task;
        }
    }
}
