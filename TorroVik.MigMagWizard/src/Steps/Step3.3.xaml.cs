/*
 * Wizard step view that loads its XAML layout, then hides the QR frame.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.MigMagWizard.Steps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Step3 : ContentView
    {

        public Step3()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which assigns the named QrFrame element.
            QrFrame.IsVisible = false;
        }
    }
}
