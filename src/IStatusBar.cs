/*
 * Holds status text, and progress that is shown at a value and then stepped forward.
 */
namespace Sage.UI.AppShell
{
    public interface IStatusBar
    {
        string Text { get; set; }
        void ShowProgress(string text, int minimum, int maximum, int value, int step);
        void IncrementProgress();
    }
}
