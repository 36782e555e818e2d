/*
 * Tests TaskFolder through XML built with the Element and Policy helpers. The tests cover which
 * sub-elements it keeps, how folder policies set Visible and Enabled, and how its Name can be
 * replaced by a reply on the shell's message board. They also check that a task hiding itself
 * makes the folder rebuild its sub-elements and raise FolderContentsChanged. The last test checks
 * BaseTask's policy order directly.
 */
using System.Linq;
using Sage.Messaging;
using Xunit;
using static Sage.UI.AppShell.Tests.TestShell;

namespace Sage.UI.AppShell.Tests
{
    public class TaskFolderTests
    {
        private static TaskFolder Load(TestShell shell, string taskInfo)
        {
            TaskFolder folder = new TaskFolder();
            folder.InitializeFromXml(shell, taskInfo);
            return folder;
        }

        [Fact]
        public void BuildsItsSubElementsFromXml()
        {
            TaskFolder folder = Load(new TestShell(), "<TaskInfo Name=\"Reports\"><SubElements>"
                + Element("BaseTask", "<TaskInfo Name=\"Aging\"/>")
                + "<TaskElement NoAutoLoad=\"true\" Assembly=\"Sage.UI.AppShell\" Type=\"Sage.UI.AppShell.BaseTask\"><TaskInfo Name=\"Skipped\"/></TaskElement>"
                + Element("NoSuchTask", "<TaskInfo Name=\"Missing\"/>")
                + Element("TaskFolder", "<TaskInfo Name=\"Hidden\"><FolderPolicies>" + Policy("FolderPolicy", "Hide", true) + "</FolderPolicies></TaskInfo>")
                + Element("TaskFolder", "<TaskInfo Name=\"Archive\"/>")
                + Element("ParentTask", "<TaskInfo>" + Element("BaseTask", "<TaskInfo Name=\"Month end\"/>") + "</TaskInfo>")
                + "</SubElements></TaskInfo>");

            Assert.Equal("Reports", folder.Name);
            // Three of the six elements are expected to be kept: Aging, Archive and the
            // ParentTask, in XML order. The NoAutoLoad element is skipped, NoSuchTask cannot be
            // created, and Hidden is left out because its own Hide policy hides it.
            Assert.Equal(3, folder.SubElements.Count);
            Assert.Equal("Aging", ((BaseTask)folder.SubElements[0]).Name);
            Assert.Equal("Archive", ((TaskFolder)folder.SubElements[1]).Name);
            Assert.Equal("Month end", ((ParentTask)folder.SubElements[2]).Task.Name);
        }

        /// <summary>
        /// Only the flag that an action names is expected to change. A null value is expected to
        /// act as false, so Show with it hides the folder, just as Show with false does.
        /// </summary>
        [Theory]
        [InlineData("Show", false, false, true)]
        [InlineData("Show", null, false, true)]
        [InlineData("Hide", true, false, true)]
        [InlineData("Enable", false, true, false)]
        [InlineData("Disable", true, true, false)]
        public void FolderPoliciesDecideVisibleAndEnabled(string action, bool? value, bool visible, bool enabled)
        {
            TaskFolder folder = Load(new TestShell(), "<TaskInfo Name=\"Reports\"><FolderPolicies>" + Policy("FolderPolicy", action, value) + "</FolderPolicies></TaskInfo>");

            Assert.Equal(visible, folder.Visible);
            Assert.Equal(enabled, folder.Enabled);
        }

        [Fact]
        public void NameIsTheFirstCustomNameFromTheMessageBoard()
        {
            TestShell shell = new TestShell();
            TaskFolder folder = Load(shell, "<TaskInfo Name=\"Reports\"/>");
            Assert.Equal("Reports", folder.Name);

            // The handler is given the current name, "Reports", and replies with
            // "&lt;Reports&gt;". The expected "<Reports>" shows that the reply is expected to be
            // unescaped.
            shell.LocalMessageBoard.Subscribe("GET_CUSTOM_TASKITEM_NAME", name => new MessageParams { new MessageParam("CustomName", "&lt;" + name + "&gt;") });
            Assert.Equal("<Reports>", folder.Name);

            shell.LocalMessageBoard.Subscribe("GET_CUSTOM_TASKITEM_NAME", name => new MessageParams { new MessageParam("CustomName", "Second") });
            // With a second subscriber there are two replies, and the first is expected to be kept
            // while the extra one is logged.
            string log = CaptureLog(() => Assert.Equal("<Reports>", folder.Name));
            Assert.Contains("Received more than one response with custom name", log);
        }

        [Fact]
        public void ATaskChangingItsVisibilityRefreshesTheFolder()
        {
            TaskFolder folder = Load(new TestShell(), "<TaskInfo Name=\"Reports\"><SubElements>" + Element("BaseTask", "<TaskInfo Name=\"Aging\"/>") + "</SubElements></TaskInfo>");
            // Kept so that the test can check the folder replaces its collection after a task
            // hides.
            ITaskElements before = folder.SubElements;
            int changes = 0;
            folder.FolderContentsChanged += (sender, e) => changes++;

            BaseTask aging = (BaseTask)before[0];
            TestPolicy hide = new TestPolicy { Action = "Hide" };
            hide.InitializeFromXml(null, "<PolicyInfo Value=\"true\"/>");
            aging.AppendPolicy(hide);
            // Hide with value true hides Aging, and that one VisibleChanged is expected to give
            // exactly one FolderContentsChanged.
            aging.ApplyPolicies();

            Assert.False(aging.Visible);
            Assert.Equal(1, changes);
            Assert.NotSame(before, folder.SubElements);
            aging.Visible = true;
            // Making the old Aging task visible again is expected to leave the count at 1.
            Assert.Equal(1, changes);

            ((BaseTask)folder.SubElements[0]).Visible = false;
            // Hiding the first element of the current collection is expected to raise a second
            // change.
            Assert.Equal(2, changes);
        }

        [Fact]
        public void TaskPoliciesApplyInOrder()
        {
            BaseTask task = new BaseTask();
            int visibleChanges = 0;
            task.VisibleChanged += (sender, e) => visibleChanges++;
            // Trace, all with value true: Show keeps the task visible, Enable keeps it enabled,
            // Disable disables it, and Hide hides it. Visible is assigned once at the end, so
            // VisibleChanged fires once.
            foreach (string action in new[] { "Show", "Enable", "Disable", "Hide" })
            {
                TestPolicy policy = new TestPolicy { Action = action };
                policy.InitializeFromXml(null, "<PolicyInfo Value=\"true\"/>");
                task.AppendPolicy(policy);
            }

            task.ApplyPolicies();

            Assert.False(task.Visible);
            Assert.False(task.Enabled);
            Assert.Equal(1, visibleChanges);
        }
    }
}
