/*
 * Tests ParentTask. It is built from a TaskInfo holding one task element, whose own TaskInfo
 * carries the SubElements that become the sub-tasks. The second test lists what is expected to be
 * rejected: an empty or a null definition with ArgumentNullException, and with
 * InvalidOperationException both a task element given empty content and Initialize called without
 * XML.
 */
using System;
using System.Linq;
using Xunit;
using static Sage.UI.AppShell.Tests.TestShell;

namespace Sage.UI.AppShell.Tests
{
    public class ParentTaskTests
    {
        [Fact]
        public void LoadsItsTaskAndSubTasks()
        {
            ParentTask parent = new ParentTask();
            parent.InitializeFromXml(new TestShell(), "<TaskInfo>" + Element("BaseTask", "<TaskInfo Name=\"Month end\"><SubElements>"
                + Element("BaseTask", "<TaskInfo Name=\"Close period\"/>") + Element("BaseTask", "<TaskInfo Name=\"Print statements\"/>")
                + "</SubElements></TaskInfo>") + "</TaskInfo>");

            Assert.Equal("Month end", parent.Task.Name);
            // The sub-tasks are expected in the order the XML lists them.
            Assert.Equal(new[] { "Close period", "Print statements" }, parent.SubTasks.Cast<BaseTask>().Select(task => task.Name));
        }

        [Fact]
        public void RejectsWhatItCannotLoad()
        {
            TestShell shell = new TestShell();
            Assert.Contains("Attempting to load empty or null Xml Task Definition", Assert.Throws<ArgumentNullException>(() => new ParentTask().InitializeFromXml(shell, "")).Message);
            Assert.Throws<ArgumentNullException>(() => new ParentTask().InitializeFromXml(shell, null));
            Assert.Throws<InvalidOperationException>(() => new ParentTask().InitializeFromXml(shell, "<TaskInfo>" + Element("BaseTask", "") + "</TaskInfo>"));
            Assert.Throws<InvalidOperationException>(() => new ParentTask().Initialize(shell));
        }
    }
}
