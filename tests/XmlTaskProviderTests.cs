/*
 * Builds a config folder whose Extensions.xml maps the shell's own name and "Sales" to two
 * provider folders. It fills those folders with encrypted .acx files and one plain-text file, then
 * runs the provider's Iniitialize while capturing standard error. It checks the task tree that
 * results, the logged skip of the bad file and the exact status-bar sequence.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Sage.UI.AppShell.Tests
{
    public class XmlTaskProviderTests
    {
        [Fact]
        public void LoadsEachProviderAtTheRootOrInItsFolderAndSkipsBadFiles()
        {
            string config = TestShell.NewFolder();
            string own = Directory.CreateDirectory(Path.Combine(config, "Own")).FullName;
            string sales = Directory.CreateDirectory(Path.Combine(config, "Sales")).FullName;
            Directory.CreateDirectory(Path.Combine(config, "Extensions"));
            // The first Key equals the shell name, and its tasks are expected at the root. The
            // "Sales" key is expected to become a folder of that name.
            File.WriteAllText(Path.Combine(config, "Extensions", "Extensions.xml"), string.Format(
                "<Extensions><TaskProviders><Add Key=\"{0}\" Value=\"{1}\"/><Add Key=\"Sales\" Value=\"{2}\"/></TaskProviders></Extensions>",
                TestShell.ShellName, own, sales));

            TestShell.WriteAcx(Path.Combine(own, "welcome.acx"), "<TaskSource>" + TestShell.Element("BaseTask", "<TaskInfo Name=\"Welcome\"/>") + "</TaskSource>");
            TestShell.WriteAcx(Path.Combine(sales, "reports.acx"), "<TaskSource>" + TestShell.Element("TaskFolder",
                "<TaskInfo Name=\"Reports\"><SubElements>" + TestShell.Element("BaseTask", "<TaskInfo Name=\"Aging\"/>") + "</SubElements></TaskInfo>") + "</TaskSource>");
            // A folder with a Hide policy whose value is true, which is expected to be absent from
            // the Sales contents.
            TestShell.WriteAcx(Path.Combine(sales, "hidden.acx"), "<TaskSource>" + TestShell.Element("TaskFolder",
                "<TaskInfo Name=\"Hidden\"><FolderPolicies>" + TestShell.Policy("FolderPolicy", "Hide", true) + "</FolderPolicies></TaskInfo>") + "</TaskSource>");
            TestShell.WriteAcx(Path.Combine(sales, "invoice.acx"), "<TaskSource>" + TestShell.Element("BaseTask", "<TaskInfo Name=\"Invoice\"/>") + "</TaskSource>");
            // Plain text is not valid ciphertext, so this file is expected to be named in the log
            // and skipped.
            File.WriteAllText(Path.Combine(sales, "bad.acx"), "not an encrypted task file");

            TestShell shell = new TestShell(config);
            XmlTaskProvider provider = new XmlTaskProvider();
            string log = TestShell.CaptureLog(() => provider.Iniitialize(shell));

            // Two entries: Welcome from the shell's own folder and the Sales provider folder.
            Assert.Equal(2, provider.Tasks.Count);
            Assert.Equal("Welcome", ((BaseTask)provider.Tasks[0]).Name);
            TaskProviderFolder salesFolder = Assert.IsType<TaskProviderFolder>(provider.Tasks[1]);
            Assert.Equal("Sales", salesFolder.Name);
            // The names are sorted so the assertion does not depend on the order in which files
            // are enumerated.
            Assert.Equal(new[] { "Invoice", "Reports" }, salesFolder.SubElements.Cast<IListableTaskElement>().Select(e => e.Name).OrderBy(n => n));
            TaskFolder reports = salesFolder.SubElements.OfType<TaskFolder>().Single();
            Assert.Equal("Aging", ((BaseTask)reports.SubElements[0]).Name);

            Assert.Contains("bad.acx", log);
            // The expected sequence pins the progress range 0..4, exactly four steps, and a final
            // reset of the text to Ready.
            Assert.Equal(new[] { "progress Updating Test Catalog... 0..4", "step", "step", "step", "step", "text Ready" }, shell.StatusLog);
        }
    }
}
