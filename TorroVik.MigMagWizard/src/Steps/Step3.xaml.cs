/*
 * Runs the third wizard step, where the user picks a filler wire in one of three ways: by material
 * group, then type, norm and diameter; from a list of recommended wires; or by scanning a QR code.
 * Each navigation method hides all six panels through setAllInvisible, shows one, builds that
 * panel's buttons and writes the choices into the MigMagModel held in BindingContext. Diameters
 * come from the synergicLines entries that match the chosen EN norm. The final choice leaves
 * through a MessagingCenter "ShowContent" message. StartView has to run on entry, because it shows
 * the base panel and empties the button lists that the other methods only append to.
 */
namespace TorroVik.MigMagWizard.Steps
{
    using static Torvavel.Synergiclines.Synergiclines;
    using FFImageLoading.Svg.Forms;
    using TorroVik.Utils.CustomViews;
    using TorroVik.MigMagWizard.Helper;
    using TorroVik.MigMagWizard.Model;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using Plugin.NativeBarcodeScanner;
    using TorroVik.Utils.CustomViews.Popup;
    using TorroVik.Utils.Resources;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Step3 : ContentView
    {
        /// <summary>
        /// Filler types of the material group chosen last. NextViewGroup fills it and
        /// NextViewDetail reads it, so the detail view depends on a group having been chosen first.
        /// </summary>
        private List<Fillers> drähte;
        /// <summary>
        /// Read by getAWSNormforQR and NextViewDurchmesser, both to map one norm name to the other
        /// and to list the available diameters.
        /// </summary>
        private List<Synergicline> synergicLines;
        private List<string> referenceWires;
        /// <summary>
        /// Kept so the previous data sheet handler can be detached before a new one is attached.
        /// </summary>
        private EventHandler datenblattHandler;

        public Step3()
        {
            // This has to come first, because it creates the named controls that the handlers
            // below are attached to.
            InitializeComponent();

            // Each material button passes a file suffix and a subtitle. NextViewGroup loads the
            // filler types from "Fillers." plus that suffix, so "steel" reads "Fillers.steel".
            B_Stahl.Clicked += (a, b) => NextViewGroup("steel", AppResources.Zusatz_Stahl);
            B_Cu.Clicked += (a, b) => NextViewGroup("cu", AppResources.Zusatz_Cu);
            B_Al.Clicked += (a, b) => NextViewGroup("al", AppResources.Zusatz_Al);
            B_CrNi.Clicked += (a, b) => NextViewGroup("crni", AppResources.Zusatz_CrNi);
            B_Ni.Clicked += (a, b) => NextViewGroup("ni", AppResources.Zusatz_Ni);
            B_Verschleißschutz.Clicked += (a, b) => NextViewGroup("verschleissschutz", AppResources.Zusatz_Verschleissschutz);
            B_Empfehlungen.Clicked += (a, b) => NextViewEmpfehlungen();
            // The QR frame starts a scan and, when the code is known, jumps straight to the scan
            // overview panel.
            TabQRFrame.Tapped+= async(a,b) => await QrClicked();

            // Base
            Back3.Clicked += (a, b) => NextStep(2);
            // Group
            Back3_group.Clicked += (a, b) => NextStep(3);
            // Detail
            Back3_detail.Clicked += (a, b) => NextStep(3);
            // Durchmesser
            Back3_durchmesser.Clicked += (a, b) => NextStep(3);
            // Empfehlungen
            Back3_Empfehlung.Clicked += (a, b) => NextStep(3);
            // Overview
            Back3_ScanOverview.Clicked += (a, b) => NextStep(3);
            // Next on the scan overview sends 33, the same step number that NextStep(string,
            // string) sends once a diameter is picked. The scan path skips the diameter list
            // because the QR entry already carries both diameters.
            Next3_ScanOverview.Clicked += (a, b) => NextStep(33);
        }

        /// <summary>
        /// The scanned code is matched against the "Zusatzmaterial" list. An empty or whitespace
        /// result, as returned when no code is read, does nothing at all.
        /// </summary>
        private async Task QrClicked()
        {
            List<QrFiller> fillerMaterials = Components.GetQRFillerMaterials("Zusatzmaterial");

            string code = await DependencyService.Get<IQRCodeScanner>().ScanCode(true);

            if (!string.IsNullOrWhiteSpace(code))
            {
                // Only the text after the last "##" is kept, so "a##b##c" becomes "c". A code
                // without "##" is used as it is.
                if (code.Contains("##")) {
                    var tmp = code.Split(new string[]{"##"}, StringSplitOptions.None);
                    code = tmp[tmp.Length - 1];
                }

                // The code must match a key exactly, with case counted. If nothing matches, an
                // info dialog with a mail option opens instead.
                int index = fillerMaterials.FindIndex(m => m.key == code);

                if (index >= 0)
                {
                    NextViewCustomOverview(fillerMaterials[index]);
                }
                else
                {
                    await PopupHelper.OpenInfoAlertDialogMailAsync(AppResources.Information, AppResources.Info_NoDrahtInDB + "<br><br>" + AppResources.Info_PreMail + "<br>", AppResources.Ok, AppResources.Mail);
                }
            }
        }

        /// <summary>
        /// Shows the scanned filler's maker, product, norm and diameter, and stores its names and
        /// both diameters in the model. Filler_aws is derived from synergicLines, not taken from
        /// the scan entry.
        /// </summary>
        private void NextViewCustomOverview(QrFiller qrFiller)
        {
            setAllInvisible();
            Step3_ScanOverview.IsVisible = true;

            ((MigMagModel)BindingContext).Filler_ProductName = qrFiller.pname;
            ((MigMagModel)BindingContext).Filler_en = qrFiller.fname;
            // This throws if no synergic line lists the scanned fname among its materials.
            string aws = getAWSNormforQR(qrFiller);
            ((MigMagModel)BindingContext).Filler_aws = aws;
            ((MigMagModel)BindingContext).DiameterMetrisch = qrFiller.diameter;
            ((MigMagModel)BindingContext).DiameterImperial = qrFiller.diameterImperial;

            Produzent.Text = qrFiller.cname;
            Produkt.Text = qrFiller.pname;
            Norm.Text = qrFiller.sname;
            // The setting is stored as a string, and any value other than "true" counts as
            // imperial.
            bool isMetric = (Xamarin.Forms.Application.Current.Properties["SettingIsMetric"] as string) == "true";
            if (isMetric)
                Durchmesser.Text = qrFiller.diameter + AppResources.MM;
            else
                Durchmesser.Text = qrFiller.diameterImperial + AppResources.Inch;
            // Without this detach, every scan would add one more handler, and a single tap would
            // open the data sheet once for each scan so far.
            if (datenblattHandler != null)
                DatenblattLink.Tapped -= datenblattHandler;
            // The lambda captures the current qrFiller, so the link always belongs to the filler
            // shown last.
            datenblattHandler = (a, b) => NextViewDatenblatt(qrFiller);
            DatenblattLink.Tapped += datenblattHandler;
        }

        private void NextViewDatenblatt(QrFiller qrFiller)
        {
            // A German UI culture opens link_de, and every other language opens link_en.
            if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de")
                Launcher.OpenAsync(new Uri(qrFiller.link_de));
            else
                Launcher.OpenAsync(new Uri(qrFiller.link_en));
        }

        /// <summary>
        /// Builds one row per recommended wire name. The button chooses that wire and goes on to
        /// the diameters, while the info icon opens its data sheet.
        /// </summary>
        private void NextViewEmpfehlungen()
        {
            setAllInvisible();

            Step3_Empfehlungen.IsVisible = true;

            // Rows are appended to the existing list, which only StartView clears.
            foreach (var item in referenceWires)
            {
                StackLayout sl = new StackLayout() { Orientation = StackOrientation.Horizontal };
                ButtonFlatGray buttonFiller = new ButtonFlatGray { Text = item, Style = (Style)Application.Current.Resources["Button_Menu"], HorizontalOptions = LayoutOptions.FillAndExpand };
                ((Button)buttonFiller).Clicked += (a, b) => NextFindParameterForDurchmesser(item);
                sl.Children.Add(buttonFiller);
                SvgCachedImage icon = new SvgCachedImage { Source = "resource://TorroVik.Utils.Images.info_circle_blue.svg?assembly=TorroVik.Utils", VerticalOptions = LayoutOptions.Center, HeightRequest = 32, WidthRequest = 32 };
                TapGestureRecognizer gest = new TapGestureRecognizer();
                // Each closure captures its own item, so every icon opens the sheet for its own
                // row.
                gest.Tapped += (sender, e) => infoFiller(item);
                icon.GestureRecognizers.Add(gest);
                sl.Children.Add(icon);

                Step3_Empfehlungen_ButtonList.Children.Add(sl);
            }
        }

        /// <summary>
        /// Looks the wire up by product name and opens the data sheet in the UI language. If no
        /// product name matches, nothing happens.
        /// </summary>
        private void infoFiller(string s)
        {
            List<QrFiller> fillerMaterials = Components.GetQRFillerMaterials("Zusatzmaterial");
            int index = fillerMaterials.FindIndex(m => m.pname == s);
            if (index >= 0)
            {
                if (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de")
                    Launcher.OpenAsync(new Uri(fillerMaterials[index].link_de));
                else
                    Launcher.OpenAsync(new Uri(fillerMaterials[index].link_en));
            }
        }

        /// <summary>
        /// Turns a recommended product name into norm names. The EN norm is fname and the AWS norm
        /// is derived, and both are handed to the diameter view.
        /// </summary>
        private void NextFindParameterForDurchmesser(string s)
        {
            MessagingCenter.Send<object, int>(this, "ShowSubTitle", 3);
            List<QrFiller> fillerMaterials = Components.GetQRFillerMaterials("Zusatzmaterial");
            // If no product name matches, only the subtitle message has been sent and the view
            // stays as it is.
            int index = fillerMaterials.FindIndex(m => m.pname == s);
            if (index >= 0)
            {
                string aws = getAWSNormforQR(fillerMaterials[index]);
                ((MigMagModel)BindingContext).Filler_ProductName = s;
                NextViewDurchmesser(fillerMaterials[index].fname, aws);
            }
        }

        /// <summary>
        /// Finds the first synergic line whose materials include fname and returns the other name
        /// in it. For materials [X, Y] with fname X the result is Y.
        /// </summary>
        private string getAWSNormforQR(QrFiller qrFiller)
        {
            // First throws when no line matches, so callers need an fname that appears in
            // synergicLines.
            Synergicline synergicline = synergicLines.First(x => x.material.Any(y => y.name == qrFiller.fname));
            string aws = "";
            // The last entry whose name differs from fname wins. If every entry equals fname, the
            // result stays "".
            foreach (Synergicline.mapEntry entry in synergicline.material)
            {
                if (entry.name != qrFiller.fname)
                    aws = entry.name;
            }
            return aws;
        }

        /// <summary>
        /// With several filler types it lists one button per type. With exactly one type it skips
        /// straight to the detail view, and with none the group panel stays empty.
        /// </summary>
        private void NextViewGroup(string fileName, string subTitle)
        {
            setAllInvisible();
            Step3_group.IsVisible = true;
            MessagingCenter.Send<object, int>(this, "ShowSubTitle", 3);
            ((MigMagModel)BindingContext).SubTitle.SubTitleFiller = subTitle;
            drähte = Components.GetFillerTypes("Fillers." + fileName);
            if (drähte.Count > 1)
            {
                foreach (Fillers f in drähte)
                {
                    // The button label is the resource string looked up by the type's id.
                    string title = AppResources.ResourceManager.GetString(f.id);
                    ButtonFlatGray buttonSorte = new ButtonFlatGray { Text = title, Style = (Style)Application.Current.Resources["Button_Menu"] };
                    ((Button)buttonSorte).Clicked += (a, b) => NextViewDetail(f.id, title, fileName);
                    Step3_group_ButtonList.Children.Add(buttonSorte);
                }
            }
            else if (drähte.Count == 1)
            {
                NextViewDetail(drähte[0].id, AppResources.ResourceManager.GetString(drähte[0].id), fileName);
            }
        }

        /// <summary>
        /// Stores the chosen file and type in the model and lists that type's norms. As with
        /// groups, a single norm skips straight on to the diameters.
        /// </summary>
        private void NextViewDetail(string id, string subTitle, string fileName4Calc)
        {
            setAllInvisible();
            Step3_detail.IsVisible = true;
            ((MigMagModel)BindingContext).FillerFileName = fileName4Calc;
            ((MigMagModel)BindingContext).FillerTypeId = id;
            ((MigMagModel)BindingContext).SubTitle.SubTitleFiller = subTitle;
            bool isEN = ((MigMagModel)BindingContext).IsNormEN;
            // First throws if id is not among drähte, which NextViewGroup has to have loaded.
            List<Filler> normen = drähte.First(item => item.id == id).list;
            if (normen.Count > 1)
            {
                foreach (Filler f in normen)
                {
                    ButtonFlatGray buttonNorm;
                    // The norm setting only chooses the label text, and both norm names are passed
                    // on in every case.
                    if (isEN)
                        buttonNorm = new ButtonFlatGray { Text = f.norm_en, Style = (Style)Application.Current.Resources["Button_Menu"] };
                    else
                        buttonNorm = new ButtonFlatGray { Text = f.norm_aws, Style = (Style)Application.Current.Resources["Button_Menu"] };
                    ((Button)buttonNorm).Clicked += (a, b) => NextViewDurchmesser(f.norm_en, f.norm_aws);
                    Step3_detail_ButtonList.Children.Add(buttonNorm);
                }
            }
            else if (normen.Count == 1)
            {
                NextViewDurchmesser(normen[0].norm_en, normen[0].norm_aws);
            }
        }

        /// <summary>
        /// Stores both norm names and lists every distinct diameter pair from the synergic lines
        /// whose first or second material equals the EN norm.
        /// </summary>
        private void NextViewDurchmesser(string norm_en, string norm_aws)
        {
            setAllInvisible();
            Step3_durchmesser.IsVisible = true;
            ((MigMagModel)BindingContext).Filler_en = norm_en;
            ((MigMagModel)BindingContext).Filler_aws = norm_aws;

            IEnumerable<Synergicline> sql;

            // When SqName contains "adv", every matching line counts. Otherwise lines whose
            // property contains "ADV" are left out.
            if (((MigMagModel)BindingContext).SqName.Contains("adv"))
                sql = synergicLines.Where(x => x.material[0].name == norm_en || x.material[1].name == norm_en);
            else
                sql = synergicLines.Where(x => (x.material[0].name == norm_en || x.material[1].name == norm_en) && !x.property.Contains("ADV"));

            List<Tuple<string, string>> durchmesser = new List<Tuple<string, string>>();

            foreach (Synergicline sl in sql)
            {
                // Tuple equality compares values, so a diameter pair that several lines share gets
                // one button.
                if (!durchmesser.Contains(new Tuple<string, string>(sl.diameter[0].name, sl.diameter[1].name)))
                    durchmesser.Add(new Tuple<string, string>(sl.diameter[0].name, sl.diameter[1].name));
            }
            // Pairs are sorted as text, by the metric string first and then the imperial one.
            durchmesser.Sort();

            foreach (Tuple<string, string> item in durchmesser)
            {
                ButtonFlatGray buttonDurchmesser;
                // The label shows the metric or imperial string depending on the setting. The
                // click always stores both.
                if ((Xamarin.Forms.Application.Current.Properties["SettingIsMetric"] as string) == "true")
                {
                    buttonDurchmesser = new ButtonFlatGray { Text = item.Item1 + " " + AppResources.MM, Style = (Style)Application.Current.Resources["Button_Menu"] };
                }
                else
                {
                    buttonDurchmesser = new ButtonFlatGray { Text = item.Item2 + " " + AppResources.Inch, Style = (Style)Application.Current.Resources["Button_Menu"] };
                }
                ((Button)buttonDurchmesser).Clicked += (a, b) => NextStep(item.Item1, item.Item2);
                // Buttons are appended, so this list depends on StartView having cleared it.
                Step3_durchmesser_ButtonList.Children.Add(buttonDurchmesser);
            }
        }

        /// <summary>
        /// Every navigation method calls this first, so exactly one of the six panels is visible
        /// afterwards.
        /// </summary>
        private void setAllInvisible()
        {
            Step3_base.IsVisible = false;
            Step3_group.IsVisible = false;
            Step3_detail.IsVisible = false;
            Step3_durchmesser.IsVisible = false;
            Step3_Empfehlungen.IsVisible = false;
            Step3_ScanOverview.IsVisible = false;
        }

        /// <summary>
        /// Commas are turned into dots before parsing with the invariant culture, so "0,8" becomes
        /// 0.8. A string that isn't a number throws FormatException.
        /// </summary>
        private void NextStep(string metrisch, string imperial)
        {
            ((MigMagModel)BindingContext).DiameterMetrisch = double.Parse(metrisch.Replace(',', '.'), CultureInfo.InvariantCulture);
            ((MigMagModel)BindingContext).DiameterImperial = double.Parse(imperial.Replace(',', '.'), CultureInfo.InvariantCulture);
            NextStep(33);
        }

        /// <summary>
        /// Sends the step number unchanged. The base back button sends 2, and the sub-panels' back
        /// buttons send 3.
        /// </summary>
        private void NextStep(int i)
        {
            MessagingCenter.Send<object, int>(this, "ShowContent", i);
        }

        /// <summary>
        /// Resets the step: it shows the base panel, clears the product name and empties the four
        /// button lists that the navigation methods append to.
        /// </summary>
        internal void StartView()
        {
            setAllInvisible();
            Step3_base.IsVisible = true;
            ((MigMagModel)BindingContext).Filler_ProductName = "";
            setupButtons();
            // Without these clears, buttons from an earlier visit would stay in the lists next to
            // the new ones.
            Step3_group_ButtonList.Children.Clear();
            Step3_detail_ButtonList.Children.Clear();
            Step3_durchmesser_ButtonList.Children.Clear();
            Step3_Empfehlungen_ButtonList.Children.Clear();
        }
    }
}
