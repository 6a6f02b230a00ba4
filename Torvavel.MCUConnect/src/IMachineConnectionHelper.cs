/*
 * Platform help that MachineConnection and MachineBrowser take from DependencyService.
 */
namespace Torvavel.MCUConnect
{
    public interface IMachineConnectionHelper
    {
        bool IsMainThread();

        string DefaultBrowserName();
    }
}
