/*
 * Shows timezone strings bound to a SelectTimezoneModel and filters them as the search text
 * changes. A tap raises TimezonePressed with the tapped string, then pops the page.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.ArcSensor.SetupArcSensorWizardModelDetail.TimeDetail
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectTimezonePage : ContentPage
    {
        SelectTimezoneModel model;
        public event EventHandler<SelectTimezoneEventArgs> TimezonePressed;

        public SelectTimezonePage(List<string> timezoneList)
        {
            InitializeComponent();
            BindingContext = model = new SelectTimezoneModel(timezoneList);
            
            lstView.ItemTapped += (sender, e) =>
            {
                var s = e.Item as string;
                ((ListView)sender).SelectedItem = null;
                // The event is raised before PopAsync, so subscribers get the choice while this
                // page is still on the stack.
                TimezonePressed.Invoke(this, new SelectTimezoneEventArgs(s));
                Navigation.PopAsync();
            };
        }


        void SearchBarChanged(object sender, EventArgs e)
        {
            // Null Text becomes an empty string before the model filters.
            var searchStr = Search.Text ?? "";
            model.FilterView(searchStr);
        }
    }
}
