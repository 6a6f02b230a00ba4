using System.Threading.Tasks;
using TorroVik.Machine;
using TorroVik.Utils.ArcSensor;
using Xamarin.Forms;
using Xunit;

namespace TorroVik.Tests
{
    public class ArcSensorTests
    {
        [Fact]
        public void SetupWizardStoresItsStepsOnTheDeviceAndFinishesTheInstallation()
        {
            var arcSensor = MachineTests.Device<StandInArcSensor>();
            var host = AppShellTests.StartFresh();
            host.Run("tap Accept");
            // nothing in the app opens the wizard: it is pushed as SetupArcSensor pushes it
            var pushed = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                var navigation = ((MasterDetailPage)Application.Current.MainPage).Detail.Navigation;
                await navigation.PushAsync(new SetupArcSensorWizard(MachineTests.StoredConnection(arcSensor.Id)));
                pushed.SetResult(true);
            });
            pushed.Task.Wait();
            // connected, the first step shows the device's id as its name until it has one
            Assert.Contains("[entry Name] \"" + arcSensor.Id, MachineTests.WaitFor(host, arcSensor.Id));

            host.Run("set Name Cell 7");
            host.Run("set Plant Linz");
            host.Run("tap NextStep");
            Assert.Contains("2/6", MachineTests.WaitFor(host, "2/6"));
            Assert.Equal("<location><name>Cell 7</name><plant>Linz</plant><hall></hall><cell></cell><useritem1></useritem1></location>", arcSensor["LocationData"]);

            // LAN, WLAN, time, R compensation: the wire type is the last step before the finish
            for (int step = 3; step <= 6; step++)
            {
                host.Run("tap NextStep");
                Assert.Contains(step + "/6", MachineTests.WaitFor(host, step + "/6"));
            }
            Assert.False(arcSensor.InstallationFinished);
            host.Run("tap NextStep");
            Assert.Contains("ArcSenseSetupFinish", MachineTests.WaitFor(host, "ArcSenseSetupTimer"));
            Assert.True(arcSensor.InstallationFinished);
        }
    }
}
