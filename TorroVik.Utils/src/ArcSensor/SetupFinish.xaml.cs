/*
 * A Xamarin.Forms content view whose layout comes from compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.ArcSensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetupFinish : ContentView
    {

        public SetupFinish()
        {
            // Builds the XAML-declared elements; named fields stay unset until this runs.
            InitializeComponent();
        }
	}
}
