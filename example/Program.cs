/*
 * Runs a console version of the shell. ExampleShell serves as the shell, its application info and
 * its status bar at once: status text and progress go to standard output, three fixed property
 * names are answered, and the settings folder comes from the first command-line argument. Main
 * hands this shell to an XmlTaskProvider through Iniitialize, then prints each top-level element
 * of its Tasks with Print. Print recurses, giving each element's type, and for listable ones its
 * name, visibility and enablement. Folders recurse into their sub-elements, and parent tasks into
 * their task and sub-tasks.
 */
using System;
using System.Windows.Forms;
using Sage.AppShellServices;
using Sage.Messaging;

namespace Sage.UI.AppShell.Example
{
    /// <summary>
    /// A shell whose status bar is the console, and whose settings folder is given on the command line.
    /// </summary>
    public class ExampleShell : Form, IAppShell, IApplicationInfo, IStatusBar
    {
        /// <summary>
        /// Handed out as the VersionIndependentConfigPath property.
        /// </summary>
        private readonly string _configPath;
        private readonly MessageBoard _messageBoard = new MessageBoard();
        private string _status = string.Empty;
        private int _progress;
        private int _progressMaximum;

        public ExampleShell(string configPath)
        {
            _configPath = configPath;
        }

        public IApplicationInfo ApplicationInfo { get { return this; } }
        public IStatusBar StatusBar { get { return this; } }
        public MessageBoard LocalMessageBoard { get { return _messageBoard; } }

        public object GetPropertyValue(string name)
        {
            switch (name)
            {
                case "VersionIndependentConfigPath": return _configPath;
                case "Name": return "Example";
                case "CatalogName": return "Example Catalog";
                // Any other name, including a null one, falls through to here and gives null.
                default: return null;
            }
        }

        /// <summary>
        /// This is implemented explicitly because Form already has a Text property, so through
        /// IStatusBar it writes to the console and leaves the window caption alone.
        /// </summary>
        string IStatusBar.Text
        {
            get { return _status; }
            set { _status = value; Console.WriteLine("[status] {0}", value); }
        }

        /// <summary>
        /// Keeps value and maximum so that IncrementProgress can count on; minimum and step are not
        /// used. For example, ShowProgress("Load", 0, 5, 2, 1) prints "[status] Load 2/5", and a
        /// following IncrementProgress prints "[status] 3/5".
        /// </summary>
        public void ShowProgress(string text, int minimum, int maximum, int value, int step)
        {
            _progress = value;
            _progressMaximum = maximum;
            Console.WriteLine("[status] {0} {1}/{2}", text, value, maximum);
        }

        public void IncrementProgress()
        {
            Console.WriteLine("[status] {0}/{1}", ++_progress, _progressMaximum);
        }

        /// <summary>
        /// Windows Forms expects its main thread to run in a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            XmlTaskProvider provider = new XmlTaskProvider();
            // Without an argument, the settings folder is a relative path.
            provider.Iniitialize(new ExampleShell(args.Length > 0 ? args[0] : "example/data"));
            foreach (ITaskElement element in provider.Tasks)
                Print(element, 0);
        }

        private static void Print(ITaskElement element, int depth)
        {
            // The indent is two spaces per level, so depth 2 gives four spaces.
            Console.Write("{0}{1}", new string(' ', 2 * depth), element.GetType().Name);
            IListableTaskElement listable = element as IListableTaskElement;
            if (listable != null)
                Console.Write(" \"{0}\" Visible={1} Enabled={2}", listable.Name, listable.Visible, listable.Enabled);
            Console.WriteLine();

            ITaskFolder folder = element as ITaskFolder;
            if (folder != null)
            {
                foreach (ITaskElement subElement in folder.SubElements)
                    Print(subElement, depth + 1);
            }
            IParentTask parent = element as IParentTask;
            if (parent != null)
            {
                // The parent's own task goes one level deeper and its sub-tasks two levels deeper,
                // so they print beneath the task.
                Print(parent.Task, depth + 1);
                foreach (ITaskElement subTask in parent.SubTasks)
                    Print(subTask, depth + 2);
            }
        }
    }
}
