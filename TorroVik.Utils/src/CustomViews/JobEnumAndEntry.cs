/*
 * Stacks a picker of named values, extended with one extra "specific" item, above a row holding a
 * numeric entry and an optional bold unit label. A change of selection shows the entry row only
 * while the selected text equals the specific-value resource string. Otherwise it is hidden, so
 * the user either picks a named value or types their own. Picker and entry get the same value id
 * and are kept in public fields for callers to read.
 */
using System.Collections.Generic;
using Torvavel.Tpsi.Jobs;
using TorroVik.Utils;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.Resources;
using Xamarin.Forms;

namespace TorroVik.Utils.CustomViews
{
    public class JobEnumAndEntry : StackLayout
    {
        public JobEnumPicker picker;
        public JobEntry entry;
        private StackLayout sl;
        private int valueId;

        public JobEnumAndEntry(IReadOnlyDictionary<string, string> enumValues, int valueId, string title, IReadOnlyDictionary<int, TpsiJobValueChangeRule[]> changeRules, string unit)
        {
            this.valueId = valueId;
            Margin = new Thickness(0, 0, 4, 0);
            VerticalOptions = LayoutOptions.Center;
            //this is a hack for iOS, because Picker is set at wrong position
            if (Device.RuntimePlatform == Device.iOS)
            {
                Spacing = 2;
            }
            else
            {
                Spacing = 0;
            }

            picker = new JobEnumPicker(enumValues, valueId, title, true)
            {
                Margin = 0,
            };

            Children.Add(picker);

            sl = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Margin = 0
            };

            // The entry gets the whole float range as its bounds, so these arguments place no
            // limit on the typed value.
            entry = new JobEntry(valueId, changeRules, float.MinValue, float.MaxValue);
            sl.Children.Add(entry);

            // The unit must be non-null; an empty string adds no label and leaves the entry alone
            // in its row.
            if (unit.Length > 0)
            {
                var label = new Label
                {
                    Text = unit,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 15,
                };

                sl.Children.Add(label);
            }

            Children.Add(sl);

            // The row keeps its default visibility until the first selection change. The
            // comparison is by displayed text, not by index or key.
            picker.SelectedIndexChanged += (sender, e) =>
            {
                if (picker.SelectedItem.ToString() == AppResources.JobManager_specific)
                {
                    sl.IsVisible = true;
                }
                else
                {
                    sl.IsVisible = false;
                }
            };
        }
    }
}
