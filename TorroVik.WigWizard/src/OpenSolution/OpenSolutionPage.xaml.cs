/*
 * Lists solutions from an OpenSolutionViewModel and, when one is tapped, opens it in a
 * WigWizardPage. If the page below is already a WigWizardPage, that page is notified through
 * openSolution; otherwise a new wizard for the item is placed beneath this page.
 */
using System;
using System.Linq;

using TorroVik.WigWizard.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.WigWizard.OpenSolution
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenSolutionPage : ContentPage
    {
        public event EventHandler<OpenSolutionEventArgs> openSolution;

        private readonly OpenSolutionViewModel _items = new OpenSolutionViewModel();

        public OpenSolutionPage()
        {
            InitializeComponent();
            BindingContext = _items;

            // Shows the loading notice when the view model starts with no items.
            if (_items.Items.Count() == 0)
            {
                InfoLoading.IsVisible = true;
            }

            SolutionListView.ItemTapped += (sender, e) =>
            {
                // Disables the list so further taps are ignored while navigation runs.
                SolutionListView.IsEnabled = false;
                WigModel item = e.Item as WigModel;
                ((ListView)sender).SelectedItem = null;
                OnOpenSolutionAsync(item);
            };
        }

        private void OnOpenSolutionAsync(WigModel businessObject)
        {
            var handler = openSolution;
            // The page directly below this one decides the route: with fewer than two pages, or a
            // different page type below, a new wizard is inserted under this page and this page is
            // popped, so the event is not raised.
            if (Navigation.NavigationStack.Count < 2 || Navigation.NavigationStack[Navigation.NavigationStack.Count - 2].GetType() != typeof(WigWizardPage))
            {
                Navigation.InsertPageBefore(new WigWizardPage(businessObject), this);
                Navigation.PopAsync();
                return;
            }
            // notify all subscribed pages about this page click event
            handler(this, new OpenSolutionEventArgs(businessObject));
        }
    }
}
