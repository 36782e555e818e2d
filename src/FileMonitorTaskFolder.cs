using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using Sage.Activation;
using Sage.Configuration;
using Sage.Xml;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// Shell element which iterates the contents of a folder mapped with approved file extensions.
    /// </summary>
    public class FileMonitorTaskFolder : FileSystemFolderBase
    {
        #region Private Data Members
        /// <summary>
        /// Holds the monitored directory; LoadSubElements throws when it is still null, so it must
        /// be set by the internal constructor or by LoadFromXml first.
        /// </summary>
        private DirectoryInfo _folder;
        private bool _includeSubDirectories;
        /// <summary>
        /// Keyed by extension, and each key maps to one TaskActivationInfo. SortedList keys compare
        /// case-sensitively by default, so ".TXT" and ".txt" are distinct entries and a file only
        /// matches the exact case written in the XML.
        /// </summary>
        private readonly SortedList _fileMap;
        #endregion
        #region Constructors And Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FileMonitorTaskFolder"/> class.
        /// </summary>
        public FileMonitorTaskFolder() => _fileMap = new SortedList();

        /// <summary>
        /// Initializes a new instance of the <see cref="FileMonitorTaskFolder"/> class.
        /// </summary>
        /// <param name="appshell">The shell in which this task executes.</param>
        /// <param name="name">The name of this element.</param>
        /// <param name="folder">The name of the folder within this element.</param>
        /// <param name="includeSubDirectories">A flag indicating if the sub folders of this folder should be monitored.</param>
        /// <param name="fileMap">The map of file extensions for files which should be added to this task.</param>
        internal FileMonitorTaskFolder(IAppShell appshell, string name, string folder, bool includeSubDirectories, SortedList fileMap)
        {
            _appshell = appshell;
            Name = name;
            _folder = new DirectoryInfo(folder);
            _includeSubDirectories = includeSubDirectories;
            _fileMap = fileMap;
            // The watcher starts before any sub-elements are loaded, so change events can arrive
            // while the element is still being populated.
            InitializeWatcher(folder);
        }
        #endregion
        #region Protected Members
        /// <summary>
        /// Processes the xml which was provided to the <see cref="FileSystemFolderBase.InitializeFromXml"/> method to acquire
        /// all the parameters for this shell element.
        /// </summary>
        /// <exception cref="ArgumentException">Thrown if the xml document does not specify the requried <c>TaskInfo</c> node.</exception>
        /// <exception cref="DirectoryNotFoundException">Thrown if the folder specified by this element does not exist.</exception>
        protected override void LoadFromXml()
        {
            //Load the XML document, and extract the TaskInfo node
            XPathNavigator docNav = new XPathDocument(new StringReader(_xmlTaskDefinition)).CreateNavigator();
            // "//TaskInfo" matches at any depth; only the first match is used for Name, Folder and
            // UseSubFolders.
            XPathNodeIterator iter= docNav.Select("//TaskInfo");
            if (iter.MoveNext() !=true)
            {
                throw new ArgumentException(
                    string.Format(Strings.NoTaskInfoNodeInXmlTaskDefinitionFormat, Xml));
            }
            //Get the name and folder parameters required to process the folder
            Name = XPathHelper.GetRequiredAttribute(iter, "Name");
            // The folder path is resolved through PathRegistrar before the existence check, so the
            // XML may hold a registered alias rather than a literal path.
            string folderName = PathRegistrar.ResolveUrl(XPathHelper.GetRequiredAttribute(iter, "Folder"));

            // The folder must exist.
            if (Directory.Exists(folderName) != true)
            {
                throw new DirectoryNotFoundException(
                    string.Format(Strings.SpecifiedFolderDoesNotExistFormat, Xml));
            }
            _folder = new DirectoryInfo(folderName);
            // The watcher is started before the file map is read, so an event raised at this point
            // sees an empty map.
            InitializeWatcher(folderName);

            //Iterate the extension nodes in the document and add them to the task mapping
            _includeSubDirectories = Convert.ToBoolean(XPathHelper.GetRequiredAttribute(iter, "UseSubFolders"));
            // This selects every FileMap/File under any TaskInfo in the document, not only under
            // the first one.
            iter = docNav.Select("//TaskInfo/FileMap/File");
            while (iter.MoveNext())
            {
                try
                {
                    // A duplicate Ext makes SortedList.Add throw, so the first mapping wins and
                    // later ones are silently dropped, as are entries with invalid activation
                    // data.
                    AddFileTypeToFileMap(iter);
                }
                catch (Exception)
                {
                    // Skip file types which cannot be mapped.
                }
            }
        }

        /// <summary>
        /// Adds the type of the file to the file mapping.
        /// </summary>
        /// <param name="fileIter">An iterator to the File element in the task definition xml.</param>
        private void AddFileTypeToFileMap(XPathNodeIterator fileIter)
        {
            string extension = XPathHelper.GetRequiredAttribute(fileIter, "Ext");
            // An empty Ext adds no mapping. The stored key must carry its leading dot to match
            // FileInfo.Extension, for example ".txt".
            if (extension != null && extension != string.Empty)
            {
                TaskActivationInfo info = CreateTaskActivationInfo(fileIter);
                _fileMap.Add(extension, info);
            }
        }
        /// <summary>
        /// Creates the activation info for the specified iterator.
        /// </summary>
        /// <param name="itr">The iterator. <see cref="XPathNodeIterator" /></param>
        /// <returns><see cref="TaskActivationInfo" /></returns>
        protected TaskActivationInfo CreateTaskActivationInfo(XPathNodeIterator itr)
        {
            // The attributes are only read here; TaskActivationInfo rejects an activation type
            // other than DOT_NET or COM, and rejects an empty field the chosen type needs.
            string activationType = XPathHelper.GetRequiredAttribute(itr, "ActivationType");
            string asm = null;
            string dotNetType = null;
            string progId = null;
            if (XPathHelper.AttributeExists(itr, "Assembly"))
            {
                asm = XPathHelper.GetRequiredAttribute(itr, "Assembly");
            }
            if (XPathHelper.AttributeExists(itr, "Type"))
            {
                dotNetType = XPathHelper.GetRequiredAttribute(itr, "Type");
            }
            if (XPathHelper.AttributeExists(itr, "ProgID"))
            {
                progId = XPathHelper.GetRequiredAttribute(itr, "ProgID");
            }
            return new TaskActivationInfo(activationType, asm, dotNetType, progId);
        }

        /// <summary>
        /// Once initialization has occurred, this method may be called to create the sub elements for this
        /// shell element.  
        /// </summary>
        /// <exception cref="InvalidOperationException">Thrown if the method is called before initialization has completed.</exception>
        protected override void LoadSubElements()
        {
            //We must be double initializing..
            if (_subTaskElements != null)
            {
                // Sub-elements are built once per instance; a second call throws instead of
                // rebuilding.
                throw new InvalidOperationException(Strings.DoubleInitializingSubTasks);
            }
            _subTaskElements = new TaskElements();

            // Prevent a null reference exception on _folder below.
            if (_folder == null)
            {
                throw new InvalidOperationException(Strings.FolderHasNotBeenInitialized);
            }

            //Iterate the folder and add files which have extensions mapped in the file map
            // Only the top level is listed here; nested folders become child FileMonitorTaskFolder
            // elements that each list their own level.
            foreach (FileInfo file in _folder.GetFiles())
            {
                LoadFile(file);
            }

            //Iterate the folders in the folder, and call LoadFolder to add the elements to the folder.
            if (_includeSubDirectories)
            {
                foreach (DirectoryInfo subFolderInfo in _folder.GetDirectories())
                {
                    LoadFolder(subFolderInfo);
                }
            }
        }

        /// <summary>
        /// Loads a file into the file element.
        /// </summary>
        /// <param name="file">The file element to add to this element.</param>
        private void LoadFile(FileInfo file)
        {
            try
            {
                // The lookup uses FileInfo.Extension, which includes the dot; a file without an
                // extension yields "" and never matches.
                if (_fileMap.Contains(file.Extension))
                {
                    TaskActivationInfo info = (TaskActivationInfo)_fileMap[file.Extension];

                    //Create the task using the defined activation type
                    ITaskElement task = info.CreateTask();

                    //Initialize the task based on what kind of task it is.
                    if (task is IDocumentBasedTask)
                    {
                        (task as IDocumentBasedTask).Initialize(_appshell, file.FullName);
                    }
                    else if(task is ExternalTask)
                    {
                        // External tasks are initialized with empty program parameters.
                        (task as ExternalTask).Initialize(_appshell, file.FullName, "");
                    }

                    //If the task is a base task, we'd like to add the policies to it for this instantiation.
                    BaseTask bTask = task as BaseTask;
                    // Only BaseTask derivatives receive per-extension policies. Policies are
                    // appended first and applied afterwards, so ApplyPolicies sees the full set.
                    if (bTask != null)
                    {
                        //First append the new policies for this file type to the task.
                        ArrayList policies = CreatePoliciesForFileType(file.Extension);
                        foreach (ITaskPolicy policy in policies)
                        {
                            bTask.AppendPolicy(policy);
                        }

                        //Now invoke apply policies on the task
                        bTask.ApplyPolicies();
                    }
                    // Any failure in creating, initializing or applying policies skips only this
                    // file; the remaining files still load.
                    _subTaskElements.Add(task);
                }
            }
            catch (Exception)
            {
                // Ignore this exception.
            }
        }

        /// <summary>
        /// Creates the policies for file type.
        /// </summary>
        /// <param name="extension">The extension of the file.</param>
        /// <returns><see cref="ArrayList" /> containing the <see cref="ITaskPolicy" />.</returns>
        private ArrayList CreatePoliciesForFileType(string extension)
        {
            //Setup the array list to be returned.
            ArrayList list = new ArrayList();

            //Create an xpath query to all the policies in the file extension.
            string xPathQuery = string.Format("//FileMap/File[@Ext='{0}']/*/TaskPolicy", extension);

            //Create an xml document object with the task definition.
            XmlDocument xmlDocument = new XmlDocument();
            // The definition is parsed again for every matched file, so its cost grows with the
            // file count.
            xmlDocument.Load(new StringReader(_xmlTaskDefinition));

            //Now select all the nodes in the xml task xml definition which contain the policies for this
            //file type.
            XmlNodeList nodeList = xmlDocument.SelectNodes(xPathQuery);

            //Iterate all the nodes in the node list to create new policies from the xml.
            foreach (XmlNode node in nodeList)
            {
                // Create this task polcy.
                ITaskPolicy policy = (ITaskPolicy)TypeFactory.CreateObject(node);

                //Now process the action attribute.  This is an attribute on the task policy not
                //in the <TaskInfo> section, therefore we need to do it here after the object
                //is created.
                XmlNode actionNode = node.Attributes.GetNamedItem(BaseTask.ACTION_ATTRIBUTE, "");
                // Action is set before InitializeFromXml, so the policy's initialization can see
                // it.
                if (actionNode != null)
                {
                    policy.Action = actionNode.Value;
                }

                //Now select the PolicyInfo section of the policy element, and initialize this
                //policy from it.
                XmlNode policyNode = node.SelectSingleNode("child::" + BaseTask.POLICY_INFO_ELEMENT);
                if (policyNode != null)
                {
                    //Initialize the policy
                    ((ITaskElement)policy).InitializeFromXml(_appshell, policyNode.OuterXml);
                }
                list.Add(policy);
            }

            // Now return the array list of policy elements.
            return list;
        }

        /// <summary>
        /// Loads a sub folder into the file element.
        /// </summary>
        /// <param name="folderInfo">The folder information.<see cref="DirectoryInfo" />.</param>
        private void LoadFolder(DirectoryInfo folderInfo)
        {
            //Write all the attributes into the xml for this task.
            XmlAttributeWriter writer = new XmlAttributeWriter(Xml);
            // The parent's XML is copied with only Name and Folder replaced. The child keeps the
            // same FileMap and UseSubFolders, so recursion continues through the whole tree.
            writer.WriteAttribute("//TaskInfo", "Name", folderInfo.Name);
            writer.WriteAttribute("//TaskInfo", "Folder", folderInfo.FullName);

            //Create the sub folder.
            FileMonitorTaskFolder folder = new FileMonitorTaskFolder();
            folder.InitializeFromXml(_appshell, writer.ToString());
            _subTaskElements.Add(folder);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Fires when changes occur in the folder which is being watched.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="arguments"><see cref="FileSystemEventArgs"/>.</param>
        protected override void OnFolderChanges(object sender, FileSystemEventArgs arguments)
        {
            // If we get WatcherChanged, it may not necessarily mean that the directory contents has changed. 
            //The status of the file itself has changed.
            if (arguments.ChangeType !=WatcherChangeTypes.Changed)
            {
                // Pure attribute or content changes are ignored; Created, Deleted and Renamed
                // trigger a contents refresh.
                OnFolderContentsChanged();
            }
        }
        #endregion
    }
}
