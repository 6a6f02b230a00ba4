/*
 * Device details and secure store that the platform host supplies through DependencyService.
 */
namespace Torvavel.MCUConnect.SpeedNetSupport
{
    public interface IDeviceInformations
    {
        string BundleIdentifier();

        string DeviceName();

        string UniqueDeviceId();

        bool StoreValueInSecureStore(string key, string value);

        string LoadValueFromSecureStore(string key);
    }
}
