/*
 * A wizard view for choosing a wire size from eight fixed buttons and typing a wire type with
 * autocomplete from earlier entries. The constructor labels the buttons in millimetres or inches,
 * depending on a stored app property. Each button handler writes its index into the bound
 * SetupWireTypeModel's CurrentIndex. The entry's focus and text events filter LastWireInputs and
 * show or hide the suggestion grid.
 */
using System;
using System.Linq;
using static TorroVik.Utils.ArcSensor.SetupArcSensorWizardModel;
using TorroVik.Utils.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.Utils.ArcSensor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetupWireType : ContentView {
        public SetupWireType() {
            InitializeComponent();

            // Only the exact string "true" selects metric labels; any other value, or a
            // non-string, gives the inch labels.
            if (Application.Current.Properties["SettingIsMetric"] as string == "true") {
                // Argument order maps onto Button0..Button7, so the label at position i is the
                // size chosen by index i.
                this.setButtonText("0.8", "0.9", "1.0", "1.2", "1.4", "1.6", "2.0", "2.4");
                DiameterLaber.Text = AppResources.ArcSenseSetupWireDiameter;
            }
            else {
                this.setButtonText(".030", ".035", ".040", ".045", ".052", ".063", ".080", ".094");
                DiameterLaber.Text = AppResources.ArcSenseSetupWireDiameterInch;
            }
            

			WireTypeEntry.Unfocused += this.Unfocus;
            WireTypeEntry.Focused += this.Focus;
            WireTypeEntry.TextChanged += this.TextChange;
            // Clearing SelectedItem removes the row highlight. Setting Text raises TextChange,
            // which drops the exact match, so the list usually empties and the grid hides.
            SuggestionList.ItemTapped += (sender, e) =>
		    {
				var id = e.Item as string;
				SuggestionList.SelectedItem = null;
				WireTypeEntry.Text = id;
			};
        }

		/// <summary>
		/// Button k gets textk, so it lines up with Handle_Buttonk_Clicked setting CurrentIndex to
		/// k.
		/// </summary>
		private void setButtonText(string text0, string text1, string text2, string text3, string text4, string text5, string text6, string text7) {
			this.Button0.Text = text0;
			this.Button1.Text = text1;
			this.Button2.Text = text2;
			this.Button3.Text = text3;
			this.Button4.Text = text4;
			this.Button5.Text = text5;
			this.Button6.Text = text6;
			this.Button7.Text = text7;
		}

		private void TextChange(object sender, TextChangedEventArgs e)
        {
            var items = (this.BindingContext as SetupWireTypeModel);
            if (items != null)
            {
                // Matching ignores case and leaves out exact matches. Example: with inputs
                // {"ER70S-6", "ER70S-3"}, the text "er70" keeps both, while "ER70S-6" keeps only
                // "ER70S-3". The query is lazy, so Count() and the list each enumerate it again.
                var possibleWireTyps = items?.LastWireInputs.Where(x => x.ToLower().Contains(WireTypeEntry.Text.ToLower()) && x.ToLower() != WireTypeEntry.Text.ToLower());
                SuggestionList.ItemsSource = possibleWireTyps;

                // A match alone isn't enough; the entry must also be focused, so changing the text
                // from code while unfocused keeps the grid hidden.
                if (possibleWireTyps.Count() > 0 && WireTypeEntry.IsFocused)
                {
                    SuggestionListGrid.IsVisible = true;
                }   
                else
                {
                    SuggestionListGrid.IsVisible = false;
                }
            }


        }

        private void Unfocus(object sender, EventArgs a)
        {
            // Hides the grid on any focus loss, even with matches pending.
            SuggestionListGrid.IsVisible = false;
        }

        /// <summary>
        /// On focus the grid shows whenever any past inputs exist, with no filtering by the current
        /// text; the next text change narrows the list.
        /// </summary>
        private void Focus(object sender, EventArgs a)
        {
            var items = (this.BindingContext as SetupWireTypeModel);
            if (items != null && items?.LastWireInputs.Count > 0)
            {
                SuggestionListGrid.IsVisible = true;
            }
        }

        void Handle_Button0_Clicked(object sender, System.EventArgs e) {
            // With no SetupWireTypeModel bound, a click does nothing; the other button handlers
            // differ only in the index they write.
            var items = (this.BindingContext as SetupWireTypeModel);
            if (items!=null) {
                items.CurrentIndex = 0;
            }
        }
        void Handle_Button1_Clicked(object sender, System.EventArgs e) {
            var items = (this.BindingContext as SetupWireTypeModel);
            if (items!=null) {
                items.CurrentIndex = 1;
            }
        }
        void Handle_Button2_Clicked(object sender, System.EventArgs e) {
            var items = (this.BindingContext as SetupWireTypeModel);
            if (items!=null) {
                items.CurrentIndex = 2;
            }
        }
        void Handle_Button3_Clicked(object sender, System.EventArgs e) {
            var items = (this.BindingContext as SetupWireTypeModel);
            if (items!=null) {
                items.CurrentIndex = 3;
            }
        }
        void Handle_Button4_Clicked(object sender, System.EventArgs e) {
            var items = (this.BindingContext as SetupWireTypeModel);
            if (items!=null) {
                items.CurrentIndex = 4;
            }
        }
        void Handle_Button5_Clicked(object sender, System.EventArgs e) {
            var items = (this.BindingContext as SetupWireTypeModel);
            if (items!=null) {
                items.CurrentIndex = 5;
            }
        }
        void Handle_Button6_Clicked(object sender, System.EventArgs e) {
            var items = (this.BindingContext as SetupWireTypeModel);
            if (items!=null) {
                items.CurrentIndex = 6;
            }
        }
        void Handle_Button7_Clicked(object sender, System.EventArgs e) {
            var items = (this.BindingContext as SetupWireTypeModel);
            if (items!=null) {
                items.CurrentIndex = 7;
            }
        }
    }
}
