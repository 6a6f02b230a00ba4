/*
 * Builds a Xamarin.Forms page whose bindings read the given WigModel, and passes the synergic
 * lines to the XAML-declared StackStep22 view.
 */
using System.Collections.Generic;
using TorroVik.Utils.SynergicLines.Wig;
using TorroVik.WigWizard.ViewModel;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.WigWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SeamParmeterPage : ContentPage
    {
        public SeamParmeterPage(WigModel bindingContext, List<WigSynergicLine> sLines)
        {
            InitializeComponent();
            BindingContext = bindingContext;
            // Must follow InitializeComponent, which creates the StackStep22 field from the XAML.
            StackStep22.StartViewWithouNavigation(sLines);
        }
    }
}
