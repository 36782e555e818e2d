/*
 * Tests a folder element that lists a directory's files as tasks. Load builds one from a TaskInfo
 * whose FileMap maps file extensions to task classes, each with its own task policies, and whose
 * folder policy shows the folder. The tests expect only mapped files to become tasks,
 * subdirectories to become nested folders, a missing directory or TaskInfo to be rejected, and a
 * new file, but not an appended one, to raise FolderContentsChanged. DocumentTask shows how an
 * extension class names its task through IDocumentBasedTask.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using static Sage.UI.AppShell.Tests.TestShell;

namespace Sage.UI.AppShell.Tests
{
    /// <summary>An extension author's task for one document.</summary>
    public class DocumentTask : BaseTask, IDocumentBasedTask
    {
        /// <summary>
        /// Names the task after the file with a prefix, so a path ending in b.doc gives "Document
        /// b.doc", the name the first test looks up.
        /// </summary>
        public void Initialize(IAppShell appshell, string filePath)
        {
            Initialize(appshell);
            Name = "Document " + Path.GetFileName(filePath);
        }
    }

    public class FileMonitorTaskFolderTests
    {
        private static FileMonitorTaskFolder Load(string folder)
        {
            FileMonitorTaskFolder docs = new FileMonitorTaskFolder();
            // A .txt file maps to ExternalTask with a Disable policy of value true, so text tasks
            // are expected to be disabled. A .doc file maps to DocumentTask with a Hide policy of
            // value false, which leaves it visible. A .bad file maps to the activation type SOAP
            // and names no class.
            docs.InitializeFromXml(new TestShell(), "<TaskInfo Name=\"Docs\" Folder=\"" + folder + "\" UseSubFolders=\"true\"><FolderPolicies>"
                + Policy("FolderPolicy", "Show", true) + "</FolderPolicies><FileMap>"
                + "<File Ext=\".txt\" ActivationType=\"DOT_NET\" Assembly=\"Sage.UI.AppShell\" Type=\"Sage.UI.AppShell.ExternalTask\"><TaskPolicies>"
                + Policy("TaskPolicy", "Disable", true) + "</TaskPolicies></File>"
                + "<File Ext=\".doc\" ActivationType=\"DOT_NET\" Assembly=\"Sage.UI.AppShell.Tests\" Type=\"Sage.UI.AppShell.Tests.DocumentTask\"><TaskPolicies>"
                + Policy("TaskPolicy", "Hide", false) + "</TaskPolicies></File>"
                + "<File Ext=\".bad\" ActivationType=\"SOAP\"/>"
                + "</FileMap></TaskInfo>");
            return docs;
        }

        private static BaseTask Task(ITaskFolder folder, string name)
        {
            // Single throws when no task has the name or more than one does, so each lookup also
            // checks uniqueness.
            return folder.SubElements.OfType<BaseTask>().Single(task => task.Name == name);
        }

        [Fact]
        public void ListsATaskForEachMappedFileWithItsTypesPolicies()
        {
            string folder = NewFolder();
            foreach (string file in new[] { "a.txt", "LOUD.TXT", "b.doc", "c.md", "x.bad", Path.Combine("Sub", "d.txt") })
            {
                // Creating Sub is what lets Sub/d.txt be written; for the top-level files the
                // directory already exists, and CreateDirectory leaves it as it is.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, file)));
                File.WriteAllText(Path.Combine(folder, file), file);
            }

            FileMonitorTaskFolder docs = Load(folder);

            Assert.Equal("Docs", docs.Name);
            Assert.True(docs.Visible);
            // The three elements are a.txt, b.doc and the Sub folder. LOUD.TXT is expected to be
            // left out, so the extension match is case-sensitive; c.md has no mapping, and x.bad's
            // entry gives no task.
            Assert.Equal(3, docs.SubElements.Count);
            Assert.IsType<ExternalTask>(Task(docs, "a.txt"));
            Assert.False(Task(docs, "a.txt").Enabled);
            Assert.True(Task(docs, "Document b.doc").Visible);
            FileMonitorTaskFolder sub = docs.SubElements.OfType<FileMonitorTaskFolder>().Single();
            Assert.Equal("Sub", sub.Name);
            // The subfolder is expected to use the same FileMap, so its d.txt task is disabled
            // too.
            Assert.False(Task(sub, "d.txt").Enabled);
        }

        [Fact]
        public void RejectsAMissingFolderOrTaskInfo()
        {
            string missing = Path.Combine(NewFolder(), "missing");
            // A missing directory is expected to be rejected while loading, with a message saying
            // it does not exist.
            Assert.Contains("does not exist", Assert.Throws<DirectoryNotFoundException>(() => Load(missing)).Message);
            // A definition with no TaskInfo element is expected to be rejected with
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => new FileMonitorTaskFolder().InitializeFromXml(new TestShell(), "<Folder/>"));
        }

        [Fact]
        public void RefreshesWhenAFileIsCreatedButNotWhenOneChanges()
        {
            string folder = NewFolder();
            File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
            FileMonitorTaskFolder docs = Load(folder);
            Assert.Equal(1, docs.SubElements.Count);
            ManualResetEvent changed = new ManualResetEvent(false);
            docs.FolderContentsChanged += (sender, e) => changed.Set();

            File.AppendAllText(Path.Combine(folder, "a.txt"), "more");
            // The handler only signals the event, and the timed waits let a notification that
            // arrives after the write returns still be seen. Two seconds without a signal is taken
            // to mean that appending raised nothing.
            Assert.False(changed.WaitOne(2000));
            File.WriteAllText(Path.Combine(folder, "b.txt"), "b");
            Assert.True(changed.WaitOne(10000));
            // The names are sorted because the test asserts no order.
            Assert.Equal(new[] { "a.txt", "b.txt" }, docs.SubElements.Cast<BaseTask>().Select(task => task.Name).OrderBy(name => name));
        }
    }
}
