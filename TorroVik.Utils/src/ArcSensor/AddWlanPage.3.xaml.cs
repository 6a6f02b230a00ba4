using Torvavel.MCUConnect;
using Torvavel.MCUConnect.Logging;
using Torvavel.MCUConnect.SpeedNetSupport;
using Torvavel.MCUConnect.Utils;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.Utils.Resources;
using Xamarin.Forms;
using TorroVik.Utils.ArcSensor.SetupArcSensorWizardModelDetail.WlanDetail;
using TorroVik.Utils.CrudCommand;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.ArcSensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddWlanPage : ContentPage
    {
    }
}
