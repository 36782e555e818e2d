using Sage.AppShellServices;
using Sage.Messaging;

namespace Sage.UI.AppShell
{
    /// <summary>
    /// The shell that hosts the task elements; implemented by the shell's main Form.
    /// </summary>
    public interface IAppShell
    {
        IApplicationInfo ApplicationInfo { get; }
        IStatusBar StatusBar { get; }
        MessageBoard LocalMessageBoard { get; }
    }
}
