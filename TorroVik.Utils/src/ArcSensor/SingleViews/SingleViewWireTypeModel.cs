/*
 * Standalone view model for the wire type setting: it stores the connection, creates a
 * SetupWireTypeModel bound to itself, and at construction schedules that model's Load on the main
 * thread with no cancellation.
 */
using System.Threading;
using System.Threading.Tasks;
using Torvavel.MCUConnect;
using Torvavel.MCUConnect.SpeedNetSupport;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.Utils.Resources;
using Xamarin.Forms;
using static TorroVik.Utils.ArcSensor.SetupArcSensorWizardModel;

namespace TorroVik.Utils.ArcSensor.SingleViews
{
    public class SingleViewWireTypeModel : SpeedNetModel
    {
        public SingleViewWireTypeModel(MachineConnection machineConnection)
        {
            MachineConnection = machineConnection;
            SetupWireType = new SetupWireTypeModel(this);
            Device.BeginInvokeOnMainThread(async () => await SetupWireType.Load(CancellationToken.None));
        }

        public SetupWireTypeModel SetupWireType { get; }

        /// <summary>
        /// Adds no behaviour beyond the base handler.
        /// </summary>
        protected override async Task OnConnectionStateChangedAsync()
        {
            await base.OnConnectionStateChangedAsync();
        }
    }
}
