/*
 * Shows a searchable list of country strings held by SelectCountryModel. Tapping a row clears its
 * highlight, raises CountryPressed with the tapped string, then pops this page. Search text
 * changes pass the filter to the model.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TorroVik.Utils.Extensions;

namespace TorroVik.Utils.ArcSensor.SetupArcSensorWizardModelDetail.WlanDetail
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectCountryPage : ContentPage
    {
        private SelectCountryModel model;

        public event System.EventHandler<SelectCountryEventArgs> CountryPressed;

        public SelectCountryPage(List<string> countryList)
        {
			InitializeComponent();
			BindingContext = model = new SelectCountryModel(countryList);

            lstView.ItemTapped += (sender, e) =>
            {
                string country = e.Item as string;

                ((ListView)sender).SelectedItem = null; // de-select the row

                // CountryPressed is invoked directly, so a handler must be attached before any row
                // is tapped.
                CountryPressed(this, new SelectCountryEventArgs(country));
                Navigation.PopAsync();
            };
		}


        private void SearchBarChanged(object sender, System.EventArgs e)
        {
            string filter = Search.Text;

            // Null search text becomes an empty string, so FilterView always receives a string.
            if (filter == null) filter = "";

			model.FilterView(filter);
        }
    }
}
