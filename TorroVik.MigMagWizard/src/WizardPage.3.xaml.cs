using Xamarin.Forms;

namespace TorroVik.MigMagWizard
{
    public partial class WizardPage : ContentPage
    {
    }
}
