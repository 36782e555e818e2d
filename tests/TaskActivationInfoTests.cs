/*
 * Tests TaskActivationInfo, built from an activation type, an assembly, a type name and a ProgID.
 * DOT_NET is expected to create the named class from its assembly, and COM to create the class
 * carrying the matching ProgId, here ComTask. An unknown type, or a missing or empty name for the
 * chosen type, is expected to be rejected in the constructor, with the unknown type also written
 * to the captured log as an error. A class that cannot be found is expected to fail only in
 * CreateTask, with a logged message.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;
using static Sage.UI.AppShell.Tests.TestShell;

namespace Sage.UI.AppShell.Tests
{
    [ProgId("AppShellTests.ComTask")]
    public class ComTask : BaseTask
    {
    }

    public class TaskActivationInfoTests
    {
        [Fact]
        public void CreatesTasksByDotNetOrComActivation()
        {
            Assert.IsType<ExternalTask>(new TaskActivationInfo("DOT_NET", "Sage.UI.AppShell", "Sage.UI.AppShell.ExternalTask", null).CreateTask());
            Assert.IsType<ComTask>(new TaskActivationInfo("COM", null, null, "AppShellTests.ComTask").CreateTask());
        }

        [Fact]
        public void RejectsUnknownOrIncompleteActivationAndLogsFailures()
        {
            string log = CaptureLog(() => Assert.Throws<ArgumentException>(() => new TaskActivationInfo("CORBA", "Sage.UI.AppShell", "Sage.UI.AppShell.ExternalTask", null)));
            Assert.Contains("Error", log);
            Assert.Contains("Unknown activation type information: 'CORBA'", log);

            Assert.ThrowsAny<ArgumentException>(() => new TaskActivationInfo("DOT_NET", "Sage.UI.AppShell", "", null));
            Assert.ThrowsAny<ArgumentException>(() => new TaskActivationInfo("DOT_NET", null, "Sage.UI.AppShell.ExternalTask", null));
            Assert.ThrowsAny<ArgumentException>(() => new TaskActivationInfo("COM", "Sage.UI.AppShell", "Sage.UI.AppShell.ExternalTask", null));

            TaskActivationInfo missing = new TaskActivationInfo("DOT_NET", "Sage.UI.AppShell", "Sage.UI.AppShell.NoSuchTask", null);
            log = CaptureLog(() => Assert.ThrowsAny<Exception>(() => missing.CreateTask()));
            Assert.Contains("Error creating task of type", log);
        }
    }
}
