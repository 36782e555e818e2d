using System.IO;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// A task for a file that an external program opens; it is named after the file.
    /// </summary>
    public class ExternalTask : BaseTask
    {
        public void Initialize(IAppShell appshell, string filePath, string programParameters)
        {
            Initialize(appshell);
            Name = Path.GetFileName(filePath);
        }
    }
}
