/*
 * Shared base for task folders. InitializeFromXml stores the shell and the XML definition, lets
 * the subclass read its own fields, then runs FolderPolicy elements to set the starting visibility
 * and enablement. Sub-elements load lazily under a lock on the first read of SubElements. They are
 * discarded whenever a loaded task changes visibility, so the next read rebuilds them from the
 * XML. Visibility, enablement and content events are raised on the shell form's thread, marshalled
 * with Invoke when needed.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;
using System.Windows.Forms;
using Sage.Xml;
using Sage.Activation;
using Sage.Messaging;
using Sage.Diagnostics;

namespace Sage.UI.AppShell
{
    public abstract class TaskFolderBase : ITaskFolder
    {
        #region Private Constants
        private const string DO_SHOW = "Show";
        private const string DO_HIDE = "Hide";
        private const string DO_ENABLE = "Enable";
        private const string DO_DISABLE = "Disable";
        #endregion

        #region Protected Members

        /// <summary>
        /// Each instance gets a new GUID string as its ID when it is created.
        /// </summary>
        protected string _id = Guid.NewGuid().ToString();

        protected string _xmlTaskDefinition;
        protected IAppShell _appshell;

        /// <summary>
        /// Null means not yet loaded or invalidated; SubElements rebuilds it on demand.
        /// </summary>
        protected TaskElements _subTaskElements = null;

        protected bool _visible = true;
        protected bool _enabled = true;

        protected string _name;
        
        /// <summary>
        /// Tasks whose VisibleChanged this folder has subscribed to, kept so the subscriptions can
        /// be removed later.
        /// </summary>
        protected readonly ArrayList _tasks = new ArrayList();

        #region TaskReferenceFactory
        /// <summary>
        /// Provies easy access to a TaskReferenceFactory.
        /// </summary>
        protected TaskReferenceFactory TaskReferenceFactory
        {
            get
            {
                // Created and given the shell on first access, so _appshell must already be set,
                // as InitializeFromXml does.
                if (null == _taskReferenceFactory)
                {
                    _taskReferenceFactory = new TaskReferenceFactory();
                    _taskReferenceFactory.Initialize(_appshell);
                }
                return _taskReferenceFactory;
            }
        } private TaskReferenceFactory _taskReferenceFactory;
        #endregion

        protected abstract void LoadFromXml();
        protected abstract void LoadSubElements();

        #endregion

        #region Public Members
        public static string FOLDERPOLICIES_ELEMENT = "FolderPolicies";
        public static string FOLDERPOLICY_ELEMENT = "FolderPolicy";
        #endregion
        #region IManagedTaskElement Members
        public string ID
        {
            get { return _id; }
        }

        /// <summary>
        /// Name of the Folder.
        /// </summary>
        public string Name
        {
            // Every read passes the stored name through GetCustomName with the TASKITEM category,
            // so a message handler can supply a replacement. The setter stores the raw name.
            get { return GetCustomName(_name, "TASKITEM"); }
            set { _name = value; }
        }

        public bool Visible
        {
            get
            { // return result of policies
                // Returns the stored flag, which the policy pass in
                // LoadAndApplyFolderPoliciesFromXml may have cleared.
                return _visible;
            }
            set
            {
                // Only a real change raises VisibleChanged; assigning the current value does
                // nothing.
                if (_visible != value)
                {
                    _visible = value;
                    OnVisibleChanged();
                }
            }
        }


        public bool Enabled
        {
            get
            { // return result of policies
                return _enabled;
            }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    OnEnabledChanged();
                }
            }
        }

        /// <summary>
        /// Obtain underlyng collection for elements constining this folder.
        /// </summary>
        public ITaskElements SubElements
        {
            get 
            {
                // The lock makes concurrent first reads load only once. It also keeps this read
                // from racing OnFolderContentsChanged, which nulls the field under the same lock.
                lock (this)
                {
                    if (null == _subTaskElements)
                        LoadSubElements();
                    return _subTaskElements;
                }
            }
        }

        #endregion


        #region ITaskElement Members

        /// <summary>
        /// The shell argument is not stored here. The base InitializeFolder throws, so this path
        /// works only for subclasses that override it, such as TaskProviderFolder.
        /// </summary>
        public void Initialize(IAppShell appshell)
        {
            InitializeFolder();
        }


        protected virtual void InitializeFolder()
        {
            throw new InvalidOperationException(Strings.YouMustCallInitializeFromXml);
        }


        /// <summary>
        /// The shell and XML must be stored first because LoadFromXml and the policy pass both read
        /// them.
        /// </summary>
        public void InitializeFromXml(IAppShell appshell, string xmlTaskDefinition)
        {
            _appshell = appshell;
            _xmlTaskDefinition = xmlTaskDefinition;

            LoadFromXml();

            LoadAndApplyFolderPoliciesFromXml();
        }
        #endregion

        public string Xml
        {
            get { return _xmlTaskDefinition; }
        }

        public event EventHandler VisibleChanged;
        public event EventHandler EnabledChanged;
        public event EventHandler FolderContentsChanged;
        private void OnVisibleChanged()
        {
            if (null != VisibleChanged)
            {
                // Handlers run directly when the caller is already on the form's thread; otherwise
                // Invoke blocks until the form's thread has run them.
                if (CanExecuteOnCurrentThread())
                    VisibleChanged(this, new EventArgs());
                else
                    FireEventOnUIThread(VisibleChanged);
            }
        }

        private void OnEnabledChanged()
        {
            if (null != EnabledChanged)
            {
                if (CanExecuteOnCurrentThread())
                    EnabledChanged(this, new EventArgs());
                else
                    FireEventOnUIThread(EnabledChanged);
            }
        }


        protected void OnFolderContentsChanged()
        {
            lock (this)
            {
                _subTaskElements = null; //invalidating sub elements collection so that when it gets requested, it is loaded with latest info
            }
            // The collection is invalidated before listeners hear of it, so a handler that reads
            // SubElements gets a freshly loaded collection.
            if (null != FolderContentsChanged)
            {
                if (CanExecuteOnCurrentThread())
                    FolderContentsChanged(this, new EventArgs());
                else
                    FireEventOnUIThread(FolderContentsChanged);
            }
        }


        private bool CanExecuteOnCurrentThread()
        {
            // The shell must be a Windows Forms Form; InvokeRequired tells whether the caller is
            // on the thread that owns the form's handle.
            Form form = _appshell as Form;
            return (!form.InvokeRequired);
        }

        private void FireEventOnUIThread(EventHandler handler)
        {
            Form form = _appshell as Form;
            // Invoke runs HandlerExec on the form's thread, with the handler as its single
            // argument, and waits for it to finish.
            form.Invoke(new FireEventOnUIThreadDelegate(HandlerExec), new object[] { handler });
        }



        private delegate void FireEventOnUIThreadDelegate(EventHandler handler);
        private void HandlerExec(EventHandler handler)
        {
            handler(this, new EventArgs());
        }
        /// <summary>
        /// Loads the folder policies element if it has a folder policies elements from the xml so policies can be calculated.
        /// </summary>
        protected virtual void LoadAndApplyFolderPoliciesFromXml()
        {
            // loads policies for this task folder 
            XmlDocument xmlDoc = new XmlDocument();
            // The definition is parsed again here, separately from the parse done in LoadFromXml.
            xmlDoc.Load(new StringReader(_xmlTaskDefinition));

            XmlNode taskInfoNode = xmlDoc.SelectSingleNode("//TaskInfo");
            if (taskInfoNode != null)
            {
                XmlNode folderPolicies = taskInfoNode.SelectSingleNode("child::" + TaskFolderBase.FOLDERPOLICIES_ELEMENT);
                if (folderPolicies != null)
                {
                    // Policies run in document order. Each can only turn visibility or enablement
                    // off, never back on.
                    foreach (XmlNode policyElement in folderPolicies.SelectNodes("child::" + TaskFolderBase.FOLDERPOLICY_ELEMENT))
                    {
                        ITaskElement te = null;
                        try
                        {
                            te = (ITaskElement)TypeFactory.CreateObject(policyElement);
                        }
                        catch (Exception createFolderExceptionError)
                        {
                            throw createFolderExceptionError;
                        }


                        // valid policy ?
                        if (te != null)
                        {
                            // Show is used when the policy element has no action attribute.
                            string policyAction = DO_SHOW;  // default action
                        
                            // only try to get policy action if this is a policy...
                            XmlNode policyAttribute = policyElement.Attributes.GetNamedItem(BaseTask.ACTION_ATTRIBUTE);
                            ITaskPolicy folderPolicy = te as ITaskPolicy;
                            
                            if (policyAttribute != null)
                            {
                                policyAction = policyAttribute.Value;
                                // The attribute value is pushed into the policy object, which may
                                // change it during initialization; the final action is read back
                                // below.
                                if (folderPolicy != null)
                                    folderPolicy.Action = policyAction;
                            }


                            XmlNode policyInfoNode = policyElement.SelectSingleNode("child::" + BaseTask.POLICY_INFO_ELEMENT);
                            // A child named by BaseTask.POLICY_INFO_ELEMENT gives the policy its
                            // own XML definition. Without one, the policy is initialized with just
                            // the shell.
                            if (policyInfoNode != null)
                                te.InitializeFromXml(_appshell, policyInfoNode.OuterXml);
                            else
                                te.Initialize(_appshell);

                            // Every policy element must also implement ITaskFolderPolicy.
                            // Otherwise this cast throws and ends the whole initialization.
                            ITaskFolderPolicy folderPolicyForFolder = (ITaskFolderPolicy)te;
                            bool value = folderPolicyForFolder.ValueForFolder;

                            if (folderPolicy != null)
                                policyAction = folderPolicy.Action;

                            // Example: with _visible true, a Show policy whose value is false sets
                            // it false, and so does a Hide policy whose value is true. Once a flag
                            // is false, later policies for it are skipped by the guard. Actions
                            // other than the four constants change nothing.
                            switch (policyAction)
                            {
                                case DO_SHOW:
                                    if(_visible == true)
                                        _visible = value;
                                    break;
                                case DO_HIDE:
                                    if (_visible == true)
                                        _visible = !value;
                                    break;
                                case DO_ENABLE:
                                    if (_enabled == true)
                                        _enabled = value;
                                    break;
                                case DO_DISABLE:
                                    if (_enabled == true)
                                        _enabled = !value;
                                    break;
                            }
                            // After the folder is hidden, the remaining policies are skipped,
                            // including any enablement policies listed after it.
                            if (!_visible)
                                break;

                        }
                        
                    }
                }
            }
            else
            {
                // A definition with no TaskInfo element at all is rejected.
                throw new InvalidOperationException(Strings.InvalidXmlTaskDefinition);
            }
        }

        /// <summary>
        /// Fills the child collection from the TaskElement children of the first SubElements
        /// element, skipping any marked NoAutoLoad. The caller must create _subTaskElements first,
        /// as TaskFolder.LoadSubElements does.
        /// </summary>
        protected void LoadSubElementsFromXml()
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(new StringReader(_xmlTaskDefinition));

            XmlNode subElements = xmlDoc.SelectSingleNode("//SubElements");
            if(subElements != null)
            {
                foreach (XmlNode taskElementNode in subElements.SelectNodes("child::TaskElement"))
                {
                    if ( taskElementNode.Attributes.GetNamedItem("NoAutoLoad") == null ) 
                    {
                        try
                        {
                            ITaskElement taskElement = (ITaskElement)TypeFactory.CreateObject(taskElementNode);
                            if (taskElement != null)
                            {
                                XmlNode taskInfoNode = taskElementNode.SelectSingleNode("child::TaskInfo");
                                if (taskInfoNode != null)
                                {
                                    bool add = true;
                                    // For a task, a new TaskReferenceFactory builds the task from
                                    // the full TaskElement XML, replacing the object TypeFactory
                                    // created.
                                    if (taskElement is ITask)
                                    {
                                        TaskReferenceFactory tf = new TaskReferenceFactory();
                                        tf.Initialize(_appshell);
                                        taskElement = tf.CreateTask(taskElementNode.OuterXml);
                                    }
                                    else
                                    {
                                        taskElement.InitializeFromXml(_appshell, taskInfoNode.OuterXml);
                                        TaskFolderBase taskElementAsFolder = taskElement as TaskFolderBase;
                                        // A nested folder hidden by its own policies is left out
                                        // of this collection.
                                        if (taskElementAsFolder != null && !(taskElementAsFolder.Visible))
                                            add = false;
                                    }
                                    if (add)
                                        _subTaskElements.Add(taskElement);
                                }
                                // Every task is subscribed, even one skipped for lacking a
                                // TaskInfo child, so a visibility change on any of them triggers a
                                // reload.
                                if (taskElement is ITask)
                                {
                                    ((ITask)taskElement).VisibleChanged += new EventHandler(OnTaskVisabilityChanged);
                                    _tasks.Add(taskElement);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // failing to load an element (for any reason should not prevent the remaining
                            // elements from being loaded).
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A visibility change on any one task unsubscribes from all tracked tasks and clears the
        /// list before invalidating. The next SubElements read reloads and subscribes again.
        /// </summary>
        private void OnTaskVisabilityChanged(object sender, EventArgs arguments)
        {
            foreach( ITask task in _tasks)
            {
                task.VisibleChanged -= new EventHandler(OnTaskVisabilityChanged);
            }
            _tasks.Clear();

            OnFolderContentsChanged();
        }

        /// <summary>
        /// Sends a GET_CUSTOM_&lt;category&gt;_NAME message carrying the original name. If there is
        /// no shell, no successful response, or no CustomName in the first success, the original
        /// name is returned. With several successes, a warning is logged and only the first one's
        /// unescaped value is used.
        /// </summary>
        protected string GetCustomName(string orginalName, string catagory)
        {
            string newName = orginalName;

            if (_appshell != null)
            {
                IMessageTypeDescriptor md = new MessageTypeDescriptor();
                md.MessageId = string.Format("GET_CUSTOM_{0}_NAME", catagory);

                MessageResponseCollection responses = new MessageResponseCollection(_appshell.LocalMessageBoard.SendMessage(md.Xml, orginalName));
                if (responses.SuccessCount > 0)
                {
                    if (responses.SuccessCount > 1)
                    {
                        EventLogger.WriteMessage("ShellBaseTask", Strings.ReceivedMoreThanOneResponseWithCustomName, MessageType.Warning);
                    }
                    if (responses.Successes.Item(0).ReturnParams.Find("CustomName") != null)
                    {
                        newName = responses.Successes.Item(0).ReturnParams.Find("CustomName").Value;
                        newName = XmlStringEscape.UnEscape(newName);
                    }
                }
            }
            return newName;
        }
    }
}
