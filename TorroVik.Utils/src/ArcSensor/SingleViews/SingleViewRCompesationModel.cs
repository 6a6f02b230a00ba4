/*
 * Wraps a machine connection in a speed-net model that owns an R-compensation setup model and
 * starts loading it on the UI thread at construction.
 */
using Torvavel.MCUConnect;
using Torvavel.MCUConnect.SpeedNetSupport;
using Microsoft.FSharp.Core;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

using static TorroVik.Utils.ArcSensor.SetupArcSensorWizardModel;
namespace TorroVik.Utils.ArcSensor.SingleViews
{
    public class SingleViewRCompesationModel
        : Torvavel.MCUConnect.SpeedNetSupport.SpeedNetModel
    {
        public SingleViewRCompesationModel(MachineConnection machineConnection)
        {
            // Set before the setup model is built from this instance.
            MachineConnection = machineConnection;
            SetupRCompensation = new SetupRCompensationModel(this);

            // Queued and not awaited, so Load may still be running after the constructor returns.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await SetupRCompensation.Load(CancellationToken.None);
            });
        }

        public SetupRCompensationModel SetupRCompensation
        {
            get;
        }

        protected override async Task OnConnectionStateChangedAsync()
        {
            await base.OnConnectionStateChangedAsync();
        }
    }
}
