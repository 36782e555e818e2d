// Stand-in for the shell's Sage.AppShellServices library: the application information a shell hands out.
namespace Sage.AppShellServices
{
    public interface IApplicationInfo
    {
        object GetPropertyValue(string name);
    }
}
