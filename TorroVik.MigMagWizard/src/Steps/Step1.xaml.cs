/*
 * Drives the first wizard step, where the user picks a base material by button, by a T85 panel or
 * by scanning a QR code, and stores the choice in the MigMagModel found in BindingContext. Three
 * panels (base list, T85 and custom overview) are switched by visibility, with one shown at a
 * time. Scanned codes are normalized, split into a material key and an optional five-character
 * thickness, and looked up in the QR material list. Moving on to the next step is done by a
 * "ShowContent" message sent through MessagingCenter rather than by a direct call.
 */
using FFImageLoading.Svg.Forms;
using Plugin.NativeBarcodeScanner;
using TorroVik.MigMagWizard.Helper;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.Enums;
using TorroVik.Utils.Firebase;
using TorroVik.Utils.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Web;
using TorroVik.MigMagWizard.Model;
using TorroVik.Utils.CustomViews.Popup;
using TorroVik.Utils.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PCLStorage;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;

namespace TorroVik.MigMagWizard.Steps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class Step1 : ContentView
    {
        // Set handler
        public Step1()
        {
            // InitializeComponent must run first because every handler and the button list below
            // use controls created from the XAML.
            InitializeComponent();

            // Set Backbutton for T85
            Back1_t85.Clicked += (a, b) => this.StartView();
            this.Next1_t85.Clicked += (a, b) => this.NextViewfromt85(2);

            this.Back1_custom.Clicked += (a, b) => this.StartView();
            this.Next1_custom.Clicked += (a, b) => this.NextView(2);

            // Tapping the info icon opens the T85 help text as an HTML page.
            T85Info.Tapped += (a, b) => OpenHtml(AppResources.TPS_html_title, AppResources.T85Info);

            // Set Event handler for the QrCode Button
            TabQRFrame.Tapped += async (a, b) => await QrClicked();

            // Builds the material buttons once, when the view is constructed.
            this.GenerateMaterialButtons();
        }

        private void OpenHtml(string html_title, string t85Info)
        {
            // Skips the push when an HTML_Page is already on top of the stack, so a repeated tap
            // does not stack a second copy.
            if ((this.Navigation.NavigationStack.Count == 0 || this.Navigation.NavigationStack.Last().GetType() != typeof(HTML_Page)))
            {
                FirebaseAnalytics.LogShowInformation("t85_info");
                Navigation.PushAsync(new HTML_Page(html_title, t85Info));
            }
        }

        private async Task QrClicked()
        {
            var baseMaterials = Components.GetQRBaseMaterials("Grundmaterial");
            // An empty or whitespace result leaves the model and the view unchanged.
            string code = await Xamarin.Forms.DependencyService.Get<IQRCodeScanner>().ScanCode(true);

            if (!string.IsNullOrWhiteSpace(code))
            {
                // Runs of two or more spaces become a tab, so "KEY   00150" becomes "KEY\t00150"
                // and splits into the key and thickness fields.
                code = Regex.Replace(code, "( ){2,}", "\t");
                if (code.StartsWith("http://www.calnevo.at/?"))
                {
                    var uri = new Uri(code);

                    // For URL codes, query parameter "a" holds the material key and "d" holds the
                    // thickness.
                    code = HttpUtility.ParseQueryString(uri.Query).Get("a");
                    ((MigMagModel)BindingContext).MaterialThickness = this.parseDicke(HttpUtility.ParseQueryString(uri.Query).Get("d"));
                }
                else if (code.StartsWith("calnevo"))
                {
                    if (code.Split('\t').Length > 1)
                    {
                        ((MigMagModel)BindingContext).MaterialThickness = this.parseDicke(code.Split('\t')[1]);
                    }
                    // Without a tab the whole code is the key and the thickness already in the
                    // model is kept.
                    code = code.Split('\t')[0];
                }

                // Keys are matched exactly, including case.
                int index = baseMaterials.FindIndex(m => m.key == code);


                // On a match the model's thickness is copied into the material's defaultThickness
                // before the custom overview is shown.
                if (index >= 0)
                {
                    ((MigMagModel)BindingContext).QrMaterial = baseMaterials[index];
                    ((MigMagModel)BindingContext).QrMaterial.defaultThickness = ((MigMagModel)BindingContext).MaterialThickness;
                    NextViewCustomOverview();
                }
                else
                {
                    // An unknown key shows an information dialog that also offers a mail action.
                    await PopupHelper.OpenInfoAlertDialogMailAsync(AppResources.Information, AppResources.Info_NoMaterialInDB + "<br><br>" + AppResources.Info_PreMail + "<br>", AppResources.Ok, AppResources.Mail);
                }
            }
        }

        private double parseDicke(string v)
        {
            // The first four characters are whole units and the fifth is tenths, so "00125" gives
            // 12 + 5/10 = 12.5; a shorter string makes Substring or the indexer throw.
            return double.Parse(v.Substring(0, 4)) + double.Parse(v[4] + "") / 10.0;
        }

        private void NextViewCustomOverview()
        {
            Step1_base.IsVisible = false;
            Step1_t85.IsVisible = false;
            Step1_CustomView.IsVisible = true;
        }

        private void NextViewfromt85(int v)
        {
            // When IsTminGrtTmax is set, a dialog is shown on the UI thread and the step does not
            // advance.
            if (((MigMagModel)BindingContext).IsTminGrtTmax)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await PopupHelper.OpenInfoAlertDialogAsync(AppResources.Information, AppResources.TminIsGrtTmax, AppResources.Ok);
                });
                return;
            }
            this.NextView(v);
        }

        public void StartView()
        {
            ((MigMagModel)BindingContext).Seamtype = Enum_Nahtform.None;
            ((MigMagModel)BindingContext).MaterialThickness = 0;
            ((MigMagModel)BindingContext).QrMaterial = new QrMaterial();
            ((MigMagModel)BindingContext).StorageName = "";
            // StartView first clears the seam type, thickness, QR material and storage name, then
            // shows only the base list.
            Step1_base.IsVisible = true;
            Step1_t85.IsVisible = false;
            Step1_CustomView.IsVisible = false;
        }

        private void GenerateMaterialButtons()
        {
            //On Generate ButtonMenu List (run actions on loading of page)
            foreach (Enum_Grundmaterial e in Components.GetBaseMaterials())
            {
                var button = new ButtonFlatGray()
                {
                    Text = e.ToLocalizationString(),
                    Style = (Style)Xamarin.Forms.Application.Current.Resources["Button_Menu"]
                };
                // Each loop iteration captures its own e, so every button reports its own
                // material.
                button.Clicked += (a, b) => this.OnButtonClicked(e);
                ButtonList.Children.Add(button);
            }
        }

        private void OnButtonClicked(Enum_Grundmaterial e)
        {
            ((MigMagModel)BindingContext).Basematerial = e;
            // T85 opens its own settings panel first; every other material goes straight to the
            // next step.
            if (Enum_Grundmaterial.T85 == e)
            {
                this.NextViewT85();
                return;
            }
            this.NextView(2);
        }

        private void NextViewT85()
        {
            Step1_base.IsVisible = false;
            Step1_t85.IsVisible = true;
            Step1_CustomView.IsVisible = false;
        }

        private void NextView(int i)
        {
            // Broadcasts "ShowContent" with the value 2 to whatever has subscribed to that
            // message.
            MessagingCenter.Send<object, int>(this, "ShowContent", 2);
        }
    }
}
