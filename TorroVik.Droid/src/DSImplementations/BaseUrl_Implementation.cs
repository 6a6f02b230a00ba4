/*
 * Returns the Android asset folder URL to shared code through the Xamarin.Forms dependency service
 * for the IBaseUrl contract.
 */
using TorroVik.Utils.DendecyServices;
using Xamarin.Forms;

[assembly: Dependency(typeof(TorroVik.Droid.DSImplementations.BaseUrl_Implementation))]
namespace TorroVik.Droid.DSImplementations
{
    public class BaseUrl_Implementation : IBaseUrl
    {
        public string Get()
        {
            return "file:///android_asset/";
        }
    }
}
