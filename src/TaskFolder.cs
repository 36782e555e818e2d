/*
 * A task folder defined by its own XML. LoadFromXml takes the folder name from the first TaskInfo
 * element, and LoadSubElements builds the child collection once from the same XML through the base
 * class.
 */
using System;
using System.Xml.XPath;
using System.IO;
using Sage.Xml;


namespace Sage.UI.AppShell
{
	public class TaskFolder : TaskFolderBase 	
	{
        public TaskFolder()
		{
		}

        protected override void LoadFromXml()
        {
            XPathNavigator taskDescriptionDocument = new XPathDocument(new StringReader(_xmlTaskDefinition)).CreateNavigator();
            XPathNodeIterator resultsIterator = taskDescriptionDocument.Select("//TaskInfo");
            // A definition with no TaskInfo element is rejected instead of leaving the name unset.
            if(resultsIterator.MoveNext())
            {
                _name = resultsIterator.Current.GetAttribute("Name", string.Empty);                
            }
            else 
            {
                throw new InvalidOperationException(Strings.InvalidXmlTaskDefinition);
            }

        }
        protected override void LoadSubElements()
        {
            // SubElements calls this only while the collection is null, so reaching this throw
            // means a second direct call.
            if(_subTaskElements != null)
                throw new InvalidOperationException(Strings.DoubleInitializingSubTasks);

            _subTaskElements = new TaskElements();
            LoadSubElementsFromXml();            
        }
    }

}
