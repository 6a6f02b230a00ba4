/*
 * Reads and changes the Bluetooth state through the device's default adapter.
 */
using TorroVik.DependecyServices;
using Xamarin.Forms;

[assembly: Dependency(typeof(TorroVik.Droid.DSImplementations.IsBluetoothOnImplementation))]
namespace TorroVik.Droid.DSImplementations
{
    public class IsBluetoothOnImplementation : ICheckBluetoothState
    {
        public void EnableBluetooth()
        {
            // DefaultAdapter is null on hardware without Bluetooth, and this call then throws.
            var mBluetoothAdapter = Android.Bluetooth.BluetoothAdapter.DefaultAdapter;
            mBluetoothAdapter.Enable();
        }

        public bool IsBluetoothLeSupported()
        {
            var mBluetoothAdapter = Android.Bluetooth.BluetoothAdapter.DefaultAdapter;

            // Bluetooth LE support is decided only from the package manager's feature flag, not
            // from the adapter.
            if (Android.App.Application.Context.PackageManager.HasSystemFeature(Android.Content.PM.PackageManager.FeatureBluetoothLe)) {
                return true;
            }
            else{
                return false;
            }
        }

        public bool IsBluetoothOn()
        {
            var mBluetoothAdapter = Android.Bluetooth.BluetoothAdapter.DefaultAdapter;

            return mBluetoothAdapter.IsEnabled;
        }
    }
}
