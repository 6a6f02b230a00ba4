using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.ArcSensor.SetupArcSensorWizardModelDetail.RCompensationDetail
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RCompensationCalculation : ContentPage
    {

    }
}
