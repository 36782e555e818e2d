/*
 * Is set up with the shell through Iniitialize, then supplies the top-level task elements.
 */
namespace Sage.UI.AppShell
{
    public interface ITaskProvider
    {
        void Iniitialize(IAppShell appshell);
        ITaskElements Tasks { get; }
    }
}
