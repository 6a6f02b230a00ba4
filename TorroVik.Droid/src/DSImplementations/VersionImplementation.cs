/*
 * Reads this app's version name and version code from the package manager.
 */
using Android.Content.PM;
using TorroVik.DependecyServices;
using Xamarin.Forms;

[assembly: Dependency(typeof(TorroVik.Droid.DSImplementations.VersionImplementation))]
namespace TorroVik.Droid.DSImplementations
{
    public class VersionImplementation : IAppVersion
    {
        public string GetVersion()
        {
            var context = Android.App.Application.Context;
            var pm = context.PackageManager;
            PackageInfo info = pm.GetPackageInfo(context.PackageName, 0);

            return info.VersionName;
        }

        public long GetBuild()
        {
            var context = Android.App.Application.Context;
            var pm = context.PackageManager;
            PackageInfo info = pm.GetPackageInfo(context.PackageName, 0);

            // API 28 and later expose the 64-bit LongVersionCode; older versions only have the int
            // VersionCode, which is widened to long.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 28)
            {
                return (long)info.LongVersionCode;
            }
            else
            {
                return info.VersionCode;
            }
        }
    }
}
