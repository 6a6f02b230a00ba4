/*
 * Builds a compiled-XAML page, binds it to the given model, then starts the StackStep22 view by
 * calling StartViewWithouNavigation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TorroVik.MigMagWizard.Model;

namespace TorroVik.MigMagWizard
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class SeamParameterPage : ContentPage
	{
        public SeamParameterPage (MigMagModel bindingContext)
		{
			InitializeComponent ();
            BindingContext = bindingContext;
            
            // Called last, after InitializeComponent has created StackStep22 and the model is
            // bound.
            StackStep22.StartViewWithouNavigation();
        }
    }
}
