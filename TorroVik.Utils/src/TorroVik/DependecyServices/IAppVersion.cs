/*
 * The app's version and build number, given by the platform host through DependencyService.
 */
namespace TorroVik.DependecyServices
{
    public interface IAppVersion
    {
        string GetVersion();

        long GetBuild();
    }
}
