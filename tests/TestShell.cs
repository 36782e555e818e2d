/*
 * A test shell that serves as its own application info and status bar, and records each status-bar
 * text change and progress call as a string in StatusLog so that tests can compare the whole
 * sequence. Static helpers create a unique temp folder, build TaskElement and policy XML
 * fragments, write DES-encrypted .acx files and capture what an action writes to standard error.
 * TestPolicy takes its single boolean from the Value attribute of the XML it is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Sage.AppShellServices;
using Sage.Messaging;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sage.UI.AppShell.Tests
{
    /// <summary>A shell Form that records what is shown on its status bar.</summary>
    public class TestShell : Form, IAppShell, IApplicationInfo, IStatusBar
    {
        /// <summary>
        /// Returned as the "Name" property, so tests can use it as the provider key that refers to
        /// the shell itself.
        /// </summary>
        public const string ShellName = "Shell";
        /// <summary>
        /// Entries take three forms: "text X" for each status text assignment, "progress text
        /// min..max" for each ShowProgress call and "step" for each increment.
        /// </summary>
        public readonly List<string> StatusLog = new List<string>();
        private readonly string _configPath;
        private readonly MessageBoard _messageBoard = new MessageBoard();
        private string _status = "Ready";

        public TestShell(string configPath = null)
        {
            _configPath = configPath;
        }

        public IApplicationInfo ApplicationInfo { get { return this; } }
        public IStatusBar StatusBar { get { return this; } }
        public MessageBoard LocalMessageBoard { get { return _messageBoard; } }

        public object GetPropertyValue(string name)
        {
            // Any property name other than these two returns "Test Catalog". The config path is
            // null when the constructor got none.
            return name == "VersionIndependentConfigPath" ? _configPath : name == "Name" ? ShellName : "Test Catalog";
        }

        string IStatusBar.Text
        {
            get { return _status; }
            // Each assignment is logged, including a repeat of the current value.
            set { _status = value; StatusLog.Add("text " + value); }
        }

        public void ShowProgress(string text, int minimum, int maximum, int value, int step)
        {
            // The value and step arguments are not recorded, so tests can only check the text and
            // range.
            StatusLog.Add(string.Format("progress {0} {1}..{2}", text, minimum, maximum));
        }

        public void IncrementProgress()
        {
            StatusLog.Add("step");
        }

        public static string NewFolder()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call creates a fresh
            // folder. Nothing here deletes it.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "appshell-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        public static string Element(string type, string taskInfo)
        {
            // For example, Element("BaseTask", "<TaskInfo Name=\"Welcome\"/>") wraps that TaskInfo
            // in a TaskElement whose Type is Sage.UI.AppShell.BaseTask.
            return string.Format("<TaskElement Assembly=\"Sage.UI.AppShell\" Type=\"Sage.UI.AppShell.{0}\">{1}</TaskElement>", type, taskInfo);
        }

        /// <summary>A FolderPolicy or TaskPolicy element of a TestPolicy with that Action and value; null leaves out its PolicyInfo.</summary>
        public static string Policy(string element, string action, bool? value)
        {
            return string.Format("<{0} Assembly=\"Sage.UI.AppShell.Tests\" Type=\"Sage.UI.AppShell.Tests.TestPolicy\" Action=\"{1}\">{2}</{0}>",
                element, action, value == null ? "" : string.Format("<PolicyInfo Value=\"{0}\"/>", value == true ? "true" : "false"));
        }

        /// <summary>Writes an .acx file as XmlTaskProvider reads it: DES-CBC with its key and IV.</summary>
        public static void WriteAcx(string path, string xml)
        {
            byte[] key = { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB, 0xCD, 0xEF };
            byte[] iv = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
            byte[] plain = Encoding.UTF8.GetBytes(xml);
            // TransformFinalBlock encrypts the whole UTF-8 text in one call and pads the last
            // block, so the file length is a multiple of 8 bytes.
            File.WriteAllBytes(path, new DESCryptoServiceProvider().CreateEncryptor(key, iv).TransformFinalBlock(plain, 0, plain.Length));
        }

        /// <summary>Runs the action and returns what it wrote to the event log (standard error).</summary>
        public static string CaptureLog(Action action)
        {
            TextWriter error = Console.Error;
            StringWriter log = new StringWriter();
            Console.SetError(log);
            try
            {
                action();
            }
            finally
            {
                // Standard error is restored even if the action throws. In that case the exception
                // propagates and the captured text is lost.
                Console.SetError(error);
            }
            return log.ToString();
        }
    }

    /// <summary>An extension author's policy: its value is the Value attribute of its PolicyInfo.</summary>
    public class TestPolicy : ITaskElement, ITaskPolicy, ITaskFolderPolicy
    {
        private bool _value;

        public string Action { get; set; }
        public bool ValueForTask { get { return _value; } }
        public bool ValueForFolder { get { return _value; } }
        public string Xml { get; private set; }

        /// <summary>
        /// No setup is needed, because all state comes from InitializeFromXml.
        /// </summary>
        public void Initialize(IAppShell appshell)
        {
        }

        public void InitializeFromXml(IAppShell appshell, string xmlTaskDefinition)
        {
            Xml = xmlTaskDefinition;
            // The root element of the given XML must carry Value, for example <PolicyInfo
            // Value="true"/>. The explicit bool conversion throws if the attribute is missing or
            // is not a valid XML boolean.
            _value = (bool)XElement.Parse(xmlTaskDefinition).Attribute("Value");
        }
    }
}
