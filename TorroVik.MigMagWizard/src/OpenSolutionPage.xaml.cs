/*
 * Lists solutions from a view model and opens the tapped one in a wizard. When the page beneath is
 * not a WizardPage, a new WizardPage is inserted below this page and this page is popped.
 * Otherwise the openSolution event hands the item to the existing wizard.
 */
using System;
using System.Linq;
using TorroVik.MigMagWizard.OpenSolution;
using TorroVik.MigMagWizard.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.MigMagWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenSolutionPage : ContentPage
    {
        public event EventHandler<OpenSolutionEventArgs> openSolution;
        readonly OpenSolutionViewModel _items = new OpenSolutionViewModel();

        public OpenSolutionPage()
        {
            InitializeComponent();

            BindingContext = _items;

            // The loading notice is shown only when the list is empty at construction.
            if (_items.Items.Count() == 0)
            {
                InfoLoading.IsVisible = true;
            }

            SolutionListView.ItemTapped += (sender, e) => {
                // Disabling the list blocks further taps, and nothing here enables it again.
                SolutionListView.IsEnabled = false;
                MigMagModel businessObject = e.Item as MigMagModel;
                ((ListView)sender).SelectedItem = null;
                OnOpenSolutionAsync(businessObject);
            };

        }

        void OnOpenSolutionAsync(MigMagModel businessObject)
        {
            EventHandler<OpenSolutionEventArgs> handler = openSolution;

            // The entry at Count - 2 is the page directly beneath this one.
            if (Navigation.NavigationStack.Count < 2 || Navigation.NavigationStack[Navigation.NavigationStack.Count - 2].GetType() != typeof(WizardPage))
            {
                Navigation.InsertPageBefore(new WizardPage(businessObject), this);
                Navigation.PopAsync();
            }
            else
            {
                // With no subscribers, the tap has no effect beyond disabling the list.
                handler?.Invoke(this, new OpenSolutionEventArgs(businessObject));
            }
        }
    }
}
