/*
 * Keeps a name, a visible flag and an enabled flag (both start true), and a list of policies.
 * Initialize only stores the shell. InitializeFromXml also keeps the definition text and reads the
 * name from the first TaskInfo element found anywhere in it. ApplyPolicies folds the policies into
 * new flag values, in the order AppendPolicy added them, and assigns them through the properties,
 * so VisibleChanged fires only when visibility really changes. A policy appended after
 * ApplyPolicies has no effect until ApplyPolicies runs again.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// A task named by its TaskInfo, whose visibility and availability its policies decide.
    /// </summary>
    public class BaseTask : ITask
    {
        #region Constants
        public const string ACTION_ATTRIBUTE = "Action";
        public const string POLICY_INFO_ELEMENT = "PolicyInfo";

        private const string DO_SHOW = "Show";
        private const string DO_HIDE = "Hide";
        private const string DO_ENABLE = "Enable";
        private const string DO_DISABLE = "Disable";
        #endregion

        #region Protected Members
        protected IAppShell _appshell;
        protected string _xmlTaskDefinition;
        protected string _name;
        protected bool _visible = true;
        protected bool _enabled = true;
        private readonly ArrayList _policies = new ArrayList();
        #endregion

        #region ITaskElement Members
        public void Initialize(IAppShell appshell)
        {
            _appshell = appshell;
        }

        public void InitializeFromXml(IAppShell appshell, string xmlTaskDefinition)
        {
            _appshell = appshell;
            _xmlTaskDefinition = xmlTaskDefinition;

            // The shell and the text are stored before parsing. A null definition makes
            // StringReader throw ArgumentNullException, and malformed XML throws XmlException, so
            // those two fields stay set even though the name does not.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(new StringReader(xmlTaskDefinition));
            // "//TaskInfo" matches at any depth, and with nested TaskInfo elements the outermost
            // one comes first in document order and wins.
            XmlElement taskInfoNode = xmlDoc.SelectSingleNode("//TaskInfo") as XmlElement;
            if (taskInfoNode == null)
                throw new InvalidOperationException(Strings.InvalidXmlTaskDefinition);
            // A TaskInfo without a Name attribute gives an empty name, not null.
            _name = taskInfoNode.GetAttribute("Name");
        }

        public string Xml
        {
            get { return _xmlTaskDefinition; }
        }
        #endregion

        #region IListableTaskElement Members
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                // Assigning the current value raises no event.
                if (_visible != value)
                {
                    _visible = value;
                    if (null != VisibleChanged)
                        VisibleChanged(this, new EventArgs());
                }
            }
        }

        public bool Enabled
        {
            get { return _enabled; }
            // Unlike Visible, a change here raises no event.
            set { _enabled = value; }
        }
        #endregion

        public event EventHandler VisibleChanged;

        #region Policies
        public void AppendPolicy(ITaskPolicy policy)
        {
            _policies.Add(policy);
        }

        /// <summary>
        /// Applies the policies in the order they were appended, as a folder applies its folder policies.
        /// </summary>
        public void ApplyPolicies()
        {
            // The fold starts from the current flags, and each action can only keep a true flag or
            // turn it false, so nothing here makes a hidden or disabled task come back. Trace with
            // Show, Enable, Disable and Hide, all with value true: Show keeps visible true, Enable
            // keeps enabled true, Disable sets enabled false, and Hide sets visible false, which
            // stops the loop.
            bool visible = _visible;
            bool enabled = _enabled;
            foreach (ITaskPolicy policy in _policies)
            {
                bool value = policy.ValueForTask;
                // An action other than the four named ones changes neither flag.
                switch (policy.Action)
                {
                    case DO_SHOW:
                        if (visible)
                            visible = value;
                        break;
                    case DO_HIDE:
                        if (visible)
                            visible = !value;
                        break;
                    case DO_ENABLE:
                        if (enabled)
                            enabled = value;
                        break;
                    case DO_DISABLE:
                        if (enabled)
                            enabled = !value;
                        break;
                }
                // Once hidden, the loop stops, so later Enable or Disable policies are not
                // consulted.
                if (!visible)
                    break;
            }
            // Enabled is assigned first, so VisibleChanged handlers already see the new Enabled
            // value.
            Enabled = enabled;
            Visible = visible;
        }
        #endregion
    }
}
