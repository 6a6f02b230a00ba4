/*
 * Picker whose items are the dictionary's values (display strings, not keys), optionally followed
 * by one extra item taken from the specific-value resource. The dictionary and value id stay in
 * public fields.
 */
using System.Collections.Generic;
using System.Linq;
using TorroVik.Utils;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.Resources;
using Xamarin.Forms;

namespace TorroVik.Utils.CustomViews
{
    public class JobEnumPicker : Picker
    {
        public IReadOnlyDictionary<string, string> enumValues;
        public int valueId;

        public JobEnumPicker(IReadOnlyDictionary<string, string> enumValues, int valueId, string title, bool addCustomToList = false)
        {
            this.enumValues = enumValues;
            this.valueId = valueId;
            Margin = new Thickness(0, 0, 4, 0);
            FontSize = 15;

            if (addCustomToList)
            {
                // The extra item always lands after every dictionary value; with three values it
                // gets index 3.
                var items = enumValues.Values.ToList();
                items.Add(AppResources.JobManager_specific);
                ItemsSource = items;
            }
            else
            { 
                ItemsSource = enumValues.Values.ToList(); 
            }

            VerticalOptions = LayoutOptions.Center;
            Title = title;
            // Needs a current Application whose resources hold a "ButtonBlue" entry that is a
            // Color, or this lookup or cast throws.
            TitleColor = (Color)Xamarin.Forms.Application.Current.Resources["ButtonBlue"];
            FontAttributes = FontAttributes.Bold;
        }
    }
}
