/*
 * Serves one step of a MIG/MAG welding wizard, working on the MigMagModel held in BindingContext.
 * StartView must run first: it loads the beads, efficiency and seam area, and clamps or
 * pre-calculates wire feed speeds to the slider range. A changed interpass temperature runs
 * EntryTpChanged, which stores it in °C on the selected bead and calls updateT85. updateT85
 * computes heat input, takes the larger of the 2D and 3D cooling times, and searches down from 490
 * °C for the temperatures that hit the model's time limits. Every displayed value follows the
 * SettingIsMetric flag, converted to Fahrenheit or inches as needed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using static Torvavel.Synergiclines.Synergiclines;
using TorroVik.MigMagWizard.Helper;
using TorroVik.MigMagWizard.Model;
using TorroVik.MigMagWizard.ViewModel.SubViewModels;
using TorroVik.Utils;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.Enums;
using TorroVik.Utils.Firebase;
using TorroVik.Utils.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.MigMagWizard.Steps {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Step7 : ContentView {
        /// <summary>
        /// Index into raupen of the bead being shown and edited; StartView resets it to 0.
        /// </summary>
        int selectedRaupe;
        ObservableCollection<string> pickerStrings = new ObservableCollection<string>();
        /// <summary>
        /// Seam cross-section from calcNahtfläche, already scaled by the wire-type factor;
        /// preCalcRaupen splits it by each bead's percentage share.
        /// </summary>
        double nahtfläche;
        /// <summary>
        /// Bead data from the model; t0, weldingSpeed and wireFeedSpeed are read and written here
        /// by index.
        /// </summary>
        BeadModel[] raupen;
        Synergicline.parTable vD, strom, spannung;
        /// <summary>
        /// Thermal efficiency read from app properties in StartView and passed to the heat-input
        /// calculation.
        /// </summary>
        int wirkungsgrad;
        /// <summary>
        /// Cycles 0–3 to choose which unit setVdUnit uses for welding speed.
        /// </summary>
        int counterVview;
        /// <summary>
        /// Picks the scaling factor at the end of calcNahtfläche.
        /// </summary>
        bool isSolidWire;
        /// <summary>
        /// First synergic line whose humanID equals the model's SynergicID, or null when none
        /// matches.
        /// </summary>
        Synergicline filteredLine;
        public Step7() {
            //Initialization
            this.InitializeComponent();

            // The picker shows pickerStrings directly, so changes to that collection reach the
            // picker.
            PickerLagen.ItemsSource = this.pickerStrings;
            PickerLagen.SelectedIndexChanged += PickerChanged;
            SliderVd.UpperValueChanged += (s, e) => SliderChanged(s, e);
            EntryTp.TextChanged += (s, e) => EntryTpChanged(s, e);
            tapNahtdetail.Tapped += (a, b) => OpenNahtDetailPage();
            tapVchanged.Tapped += (a, b) => ChangeVview();
            // Both info taps open an HTML page and log which information was shown.
            tapt85_info.Tapped += (a,b) => {OpenHtmlPage(AppResources.Information, AppResources.T85Info2); FirebaseAnalytics.LogShowInformation("t85_info_2"); };
            tapSolution_info.Tapped += (a,b) => {OpenHtmlPage(AppResources.Information,AppResources.SolutionInfo); FirebaseAnalytics.LogShowInformation("solution_info"); };
        }

        #region Events
        /// <summary>
        /// Pushes only when the top page is not already an HTML_Page, so repeated taps don't stack
        /// copies; the push is not awaited.
        /// </summary>
        void OpenHtmlPage(string html_title, string html_content) {
            if (this.Navigation.NavigationStack.Count == 0 || (this.Navigation.NavigationStack.Last().GetType() != typeof(HTML_Page)))
            {
                _ = this.Navigation.PushAsync(new HTML_Page(html_title, html_content, null), false);
            }
        }

        /// <summary>
        /// The Disappearing handler is attached before the push, so returning from the seam editor
        /// recomputes the area and slider from the edited parameters.
        /// </summary>
        void OpenNahtDetailPage() {
            var nahtdetailpage = new SeamParameterPage((MigMagModel)BindingContext);
            nahtdetailpage.Disappearing += (s, e) => { calcNahtfläche(); setupSlider(); };
            if (this.Navigation.NavigationStack.Count == 0 || (this.Navigation.NavigationStack.Last().GetType() != typeof(SeamParameterPage)))
            {
                _ = this.Navigation.PushAsync(nahtdetailpage, false);
            }
        }

        /// <summary>
        /// Replaces a comma with a dot and parses with the invariant culture, so both "150,5" and
        /// "150.5" give 150.5. The warning bounds 25/500 °C match 77/932 °F. A failed parse, such
        /// as empty text, letters or null text, clears the entry and returns before t0 changes.
        /// </summary>
        void EntryTpChanged(object s, TextChangedEventArgs e) {
            var entry = s as DecimalEntry;
            double tp = 25;
            try {
                tp = double.Parse(entry.Text.Replace(",", "."), CultureInfo.InvariantCulture);
                if (Application.Current.Properties["SettingIsMetric"] as string == "true") {
                    Tp2low.IsVisible = tp < 25;
                    Tp2high.IsVisible = tp >= 500;
                }
                else {
                    Tp2low.IsVisible = tp < 77;
                    Tp2high.IsVisible = tp >= 932;
                }
            }
            catch (Exception) {
                entry.Text = "";
                return;
            }
            if (Application.Current.Properties["SettingIsMetric"] as string == "true") {
                // t0 is always stored in °C. A Fahrenheit entry is converted and rounded, e.g. 212
                // °F gives 5/9·180 = 100; 5.0 keeps the division in floating point.
                raupen[selectedRaupe].t0 = (int)tp;
            }
            else {
                raupen[selectedRaupe].t0 = (int)Math.Round(5.0 / 9 * (tp - 32));
            }

            updateT85();    //Interpassemperatur geändert
        }
        #endregion

        #region Berechnungen t8/5
        /// <summary>
        /// Fillet welds use a shape factor of 0.67 for both formulas, others 1. With t0 = 0 both
        /// times stay 0, so updateZeiten shows 0.0 in the 2D branch. The min/max search runs
        /// whatever t0 is.
        /// </summary>
        void updateT85() {
            double q = calcQ();
            float twoD = 0;
            float threeD = 0;
            float f2, f3;
            if (((MigMagModel)BindingContext).Seamtype == Enum_Nahtform.Kehlnaht) {
                f2 = 0.67f;
                f3 = 0.67f;
            }
            else {
                f2 = 1f;
                f3 = 1f;
            }

            int t0 = raupen[selectedRaupe].t0;
            if ((t0 != 0)) {
                twoD = formel2d(t0, q, f2, ((MigMagModel)BindingContext).MaterialThickness);
                threeD = formel3d(t0, q, f3);
            }
            updateZeiten(twoD, threeD); //Anzeige aktualisieren

            // The search starts at 490 °C, below the 500 that would make 1/(500 − t0) divide by
            // zero.
            calcT85min(490, f2, f3);        //tp min
            calcT85max(490, f2, f3);        //tp max
        }

        /// <summary>
        /// Results below 25 mean no step from 490 down to 25 met the limit, so only "&lt; 25" (or
        /// "&lt; 77" °F) is shown. Otherwise °C is shown, or 1.8·r + 32, e.g. 200 gives 392 °F.
        /// </summary>
        void calcT85min(double t, float f2, float f3) {
            double result = getTminmax(t, formel2d(t, calcQ(), f2, ((MigMagModel)BindingContext).MaterialThickness), formel3d(t, calcQ(), f3), f2, f3, ((MigMagModel)BindingContext).CurrentTmin);

            if (result < 25) {
                if (Application.Current.Properties["SettingIsMetric"] as string == "true") {
                    LabelMinTp.Text = "< 25";
                }
                else {
                    LabelMinTp.Text = "< 77";
                }
            }
            else {
                if (Application.Current.Properties["SettingIsMetric"] as string == "true") {
                    LabelMinTp.Text = $"{Math.Round(result):0}";
                }
                else {
                    LabelMinTp.Text = $"{Math.Round(1.8 * result + 32):0}";
                }
            }
        }
        /// <summary>
        /// Same as calcT85min, but searches against CurrentTmax and fills the max label.
        /// </summary>
        void calcT85max(double t, float f2, float f3) {
            double result = getTminmax(t, formel2d(t, calcQ(), f2, ((MigMagModel)BindingContext).MaterialThickness), formel3d(t, calcQ(), f3), f2, f3, ((MigMagModel)BindingContext).CurrentTmax);

            if (result < 25) {
                if (Application.Current.Properties["SettingIsMetric"] as string == "true") {
                    LabelMaxTp.Text = "< 25";
                }
                else {
                    LabelMaxTp.Text = "< 77";
                }
            }
            else {
                if (Application.Current.Properties["SettingIsMetric"] as string == "true") {
                    LabelMaxTp.Text = $"{Math.Round(result):0}";
                }
                else {
                    LabelMaxTp.Text = $"{Math.Round(1.8 * result + 32):0}";
                }
            }
        }

        /// <summary>
        /// Recursive descent in 5 °C steps. It compares the governing time, the larger of 2D and
        /// 3D, with the limit and returns the first t where that time is below limit + 0.25. Both
        /// formulas grow with t0, so this is the highest such temperature. Example: with limit 10
        /// and 40 s at 490, it keeps stepping 485, 480, … until the time drops below 10.25.
        /// Otherwise it stops once t falls below 25, returning 20 at most, after at most 95 calls.
        /// </summary>
        double getTminmax(double t, float twoD, float threeD, float f2, float f3, int tminmax) {

            if (twoD >= threeD) {

                if ((((twoD - tminmax) < 0.25) || t < 25)) {
                    return t;
                }
            }
            else {
                if ((((threeD - tminmax) < 0.25) || t < 25)) {
                    return t;
                }
            }
            t -= 5;
            // The passed twoD/threeD are only used for the check; each step recomputes both at the
            // new t.
            return getTminmax(t, formel2d(t, calcQ(), f2, ((MigMagModel)BindingContext).MaterialThickness), formel3d(t, calcQ(), f3), f2, f3, tminmax);
        }

        /// <summary>
        /// Shows only the governing mode, the larger time; a tie goes to 2D. Example: 2D 11.36 s
        /// against 3D 5.29 s shows the 2D label.
        /// </summary>
        void updateZeiten(float twoD, float threeD) {
            if (twoD >= threeD) {
                Time2D.IsVisible = true;
                Time3D.IsVisible = false;
                setTimeValue(twoD);
            }
            else {
                Time2D.IsVisible = false;
                Time3D.IsVisible = true;
                setTimeValue(threeD);
            }

        }

        /// <summary>
        /// Times over 500 s show "&gt; 500" in red. Otherwise the time is rounded to one decimal,
        /// red outside [CurrentTmin, CurrentTmax] and green inside. E.g. limits 5–20 and 12.34 show
        /// a green "12.3".
        /// </summary>
        void setTimeValue(float timeValue) {
            if (timeValue > 500) {
                LabelTime.Text = "> 500";
                LabelTime.TextColor = Color.FromHex("#e2001a");
            }
            else {
                LabelTime.Text = $"{Math.Round(timeValue, 1):0.0}";

                if (timeValue < ((MigMagModel)BindingContext).CurrentTmin || timeValue > ((MigMagModel)BindingContext).CurrentTmax) {
                    LabelTime.TextColor = Color.FromHex("#e2001a");
                }
                else {
                    LabelTime.TextColor = Color.FromHex("#88b291");
                }
            }
        }
        #endregion

        #region Formel & Kalkulationen

        /// <summary>
        /// Zero welding speed returns 0 without calling the energy calculation, and q = 0 makes
        /// both cooling formulas 0. The calculation result is divided by 10 before use.
        /// </summary>
        double calcQ() {
            if (raupen[selectedRaupe].weldingSpeed != 0) {
                return Calculations.calcStreckenenergie(raupen[selectedRaupe].currentI, raupen[selectedRaupe].currentU, raupen[selectedRaupe].weldingSpeed, wirkungsgrad) / 10;
            }
            else {
                return 0;
            }
        }

        /// <summary>
        /// Three-dimensional cooling time. Example: t0 = 20, q = 1, f3 = 1 gives 6600·(1/480 −
        /// 1/780) ≈ 5.29.
        /// </summary>
        float formel3d(double t0, double q, float f3) {
            return (float)((6700 - 5 * t0) * q * (1 / (500 - t0) - 1 / (800 - t0)) * f3);
        }

        /// <summary>
        /// Two-dimensional cooling time; it grows with q² and shrinks with thickness². Example: t0
        /// = 20, q = 1, thickness 10, f2 = 1 gives 4214·10⁵/100·(1/480² − 1/780²) ≈ 11.36.
        /// </summary>
        float formel2d(double t0, double q, float f2, double materialdicke) {
            return (float)(((4300 - 4.3 * t0) * Math.Pow(10, 5) * (q * q)) / (Math.Pow(materialdicke, 2)) * (Math.Pow((1 / (500 - t0)), 2) - Math.Pow((1 / (800 - t0)), 2)) * f2);
        }


        #endregion

        #region Öffentliche Methoden
        /// <summary>
        /// The order matters. raupen and the seam area must be set before setupSlider, and the
        /// slider bounds before preCalcRaupen or checkIfOldSolutionIsInRange clamp against them.
        /// </summary>
        internal void StartView(List<Synergicline> synergiclines) {
            filteredLine = synergiclines.Where(x => x.humanID == ((MigMagModel)BindingContext).SynergicID).FirstOrDefault();

            var updated = Application.Current.Properties["SettingsThermalEfficency"];
            // The stored setting is converted to an int, e.g. "80" gives 80.
            wirkungsgrad = Convert.ToInt32(updated);
            isSolidWire = ((MigMagModel)BindingContext).IsSolidWire;
            MessagingCenter.Send<object, int>(this, "ShowSubTitle", 7);
            selectedRaupe = 0;
            counterVview = 0;
            raupen = ((MigMagModel)BindingContext).Beads;
            // Parameter tables looked up by fixed number; List.Find yields the default value when
            // nothing matches.
            vD = ((MigMagModel)BindingContext).Parameters.Find(x => x.number == 1028u);
            strom = ((MigMagModel)BindingContext).Parameters.Find(x => x.number == 1027u);
            spannung = ((MigMagModel)BindingContext).Parameters.Find(x => x.number == 1026u);
            calcNahtfläche();
            NahtDetail.Source = ((MigMagModel)BindingContext).Seamtype.ImageSourceStringohneBemassung(((MigMagModel)BindingContext).Layer);

            FirebaseAnalytics.LogAnzahlRaupen(((MigMagModel)BindingContext).Layer.ToString());
            setupSlider();
            setupPicker();
            setEntryTp();

            if (Application.Current.Properties["SettingIsMetric"] as string == "true") {
                UnitVd.Text = AppResources.m_min;
                UnitMab.Text = AppResources.kg_h;
                UnitQ.Text = AppResources.kj_cm;
                UnitT0.Text = AppResources.GradCelsius;
                UnitMinTp.Text = AppResources.GradCelsius;
                UnitMaxTp.Text = AppResources.GradCelsius;


            }
            else {
                UnitVd.Text = AppResources.ipm;
                UnitMab.Text = AppResources.lb_h;
                UnitQ.Text = AppResources.kj_inch;
                UnitT0.Text = AppResources.GradFarenheit;
                UnitMinTp.Text = AppResources.GradFarenheit;
                UnitMaxTp.Text = AppResources.GradFarenheit;
            }
            setVdUnit();

            // Unsaved data, or saved data whose second bead has no wire feed, is recalculated;
            // other saved data with several beads is only clamped. A saved single bead is left as
            // is.
            if (String.IsNullOrEmpty(((MigMagModel)BindingContext).StorageName)) {
                preCalcRaupen();
            }
            else {
                if ((raupen.Count() > 1)) {
                    if ((raupen[1].wireFeedSpeed == 0)) {
                        preCalcRaupen();
                    }
                    else {
                        //Prüfe ob gespeicherte Daten noch innen Einstellungs-Range sind
                        checkIfOldSolutionIsInRange();
                    }
                }
            }
        }

        /// <summary>
        /// Clamps saved feed speeds of beads from index 1 up into the current slider range, so a
        /// range change since saving doesn't leave values outside it. Values inside the range are
        /// kept.
        /// </summary>
        void checkIfOldSolutionIsInRange() {
            for (int i = 1; i < raupen.Count(); i++) {
                if (raupen[i].wireFeedSpeed < SliderVd.MinimumValue) {
                    raupen[i].wireFeedSpeed = SliderVd.MinimumValue;
                }
                else if (raupen[i].wireFeedSpeed > SliderVd.MaximumValue) {
                    raupen[i].wireFeedSpeed = SliderVd.MaximumValue;
                }
            }
        }

        /// <summary>
        /// Beads from index 1 get a position-based speed only when theirs is 0. Feed is computed
        /// from the bead's share of the area, e.g. 30 mm² at 40 % gives 12 mm², then clamped to the
        /// slider range.
        /// </summary>
        void preCalcRaupen() {
            for (int i = 1; i < raupen.Count(); i++) {
                if (raupen[i].weldingSpeed == 0) {
                    raupen[i].weldingSpeed = raupen[i].getSpeedFromPoisition(((MigMagModel)BindingContext).Position);
                }
                var check = Calculations.calcDrahtvorschub(nahtfläche / 100 * raupen[i].beadCrossSection, raupen[i].weldingSpeed, ((MigMagModel)BindingContext).DiameterMetrisch);

                if (check < SliderVd.MinimumValue) {
                    raupen[i].wireFeedSpeed = SliderVd.MinimumValue;
                }
                else if (check > SliderVd.MaximumValue) {
                    raupen[i].wireFeedSpeed = SliderVd.MaximumValue;
                }
                else {
                    raupen[i].wireFeedSpeed = check;
                }
            }
        }

        /// <summary>
        /// Returns the id of the first group with an entry whose norm_en equals the filler exactly
        /// (case-sensitive), or "" when none does.
        /// </summary>
        string searchType(List<Fillers> list, string filler) {
            foreach (var element in list) {
                foreach (var innerdic in element.list) {
                    if (innerdic.norm_en.Equals(filler)) {
                        return element.id;
                    }
                }
            }

            return "";
        }
        #endregion

        #region private Methoden

        /// <summary>
        /// Fahrenheit is truncated, e.g. 21 °C gives 69.8 and shows 69. If the text changes,
        /// EntryTpChanged runs and stores round(5/9·37) = 21 again, then recomputes t8/5.
        /// </summary>
        void setEntryTp() {
            if (Application.Current.Properties["SettingIsMetric"] as string == "true") {
                EntryTp.Text = raupen[selectedRaupe].t0.ToString();
            }
            else {
                EntryTp.Text = ((int)(1.8 * raupen[selectedRaupe].t0 + 32)).ToString();
            }
        }

        void ChangeVview() {
            // Cycles 0→1→2→3→0.
            counterVview = (counterVview + 1) % 4;
            setVdUnit();
        }

        /// <summary>
        /// weldingSpeed is held in cm/min. cm per 10 s and mm per s are the same number (v/60·10),
        /// so cases 2 and 3 share that expression. Example: 30 cm/min shows 30.0, 20.0 s/10cm, then
        /// 5.0.
        /// </summary>
        void setVdUnit() {
            if (Application.Current.Properties["SettingIsMetric"] as string == "true") {
                switch (counterVview) {
                    //cm/min
                    case 0:
                        LabelV.Text = $"{raupen[selectedRaupe].weldingSpeed:0.0}";
                        UnitV.Text = AppResources.cm_min;
                        break;
                    //s/10cm
                    case 1:
                        LabelV.Text = $"{10 / (raupen[selectedRaupe].weldingSpeed / 60):0.0}";
                        UnitV.Text = AppResources.sek_10cm;
                        break;
                    //cm/10s
                    case 2:
                        LabelV.Text = $"{raupen[selectedRaupe].weldingSpeed / 60 * 10:0.0}";
                        UnitV.Text = AppResources.cm_10sek;
                        break;
                    //mm/s
                    case 3:
                        LabelV.Text = $"{raupen[selectedRaupe].weldingSpeed / 60 * 10:0.0}";
                        UnitV.Text = AppResources.mm_sek;
                        break;
                }
            }
            else {
                // Despite its name, this holds inches per minute, e.g. 25.4 cm/min gives 10 ipm,
                // 6.0 s/inch and 1.7 inch/10s.
                double valueCMpMin = raupen[selectedRaupe].weldingSpeed / 2.54;

                switch (counterVview) {
                    //ipm
                    case 0:
                        LabelV.Text = $"{valueCMpMin:0.0}";
                        UnitV.Text = AppResources.ipm;
                        break;
                    //s/inch
                    case 1:
                        LabelV.Text = $"{(1 / (valueCMpMin / 60)):0.0}";
                        UnitV.Text = AppResources.sek_inch;
                        break;
                    //inch/10s
                    case 2:
                        LabelV.Text = $"{(valueCMpMin / 60 * 10):0.0}";
                        UnitV.Text = AppResources.inch_10sek;
                        break;
                    //mm/s
                    case 3:
                        // The mm/s view converts from cm/min even in imperial mode.
                        LabelV.Text = $"{raupen[selectedRaupe].weldingSpeed / 60 * 10:0.0}";
                        UnitV.Text = AppResources.mm_sek;
                        break;
                }
            }
        }

        /// <summary>
        /// Each seam type has its own area formula with its own model fields; a type not listed
        /// leaves nahtfläche as it was.
        /// </summary>
        void calcNahtfläche() {
            MigMagModel model = ((MigMagModel)BindingContext);
            switch (model.Seamtype) {
                //Kehlnaht
                case Enum_Nahtform.Kehlnaht:
                    nahtfläche = Calculations.calcNahtflächeKehlnaht(model.ThroatThickness, model.Reinforcement, model.Gap, model.Angle);
                    break;

                //V-Stumpfnaht
                case Enum_Nahtform.VStumpf:
                    nahtfläche = Calculations.calcNahtflächeVnaht(model.MaterialThickness, model.Gap, model.Angle, model.Reinforcement, model.RootFace);
                    break;

                //Überlappnaht
                case Enum_Nahtform.Überlapp:
                    nahtfläche = Calculations.calcNahtflächeÜberlappnaht(model.MaterialThickness, model.Gap, model.Reinforcement, model.Width);
                    break;

                //HV-Naht
                case Enum_Nahtform.HVnaht:
                    nahtfläche = Calculations.calcNahtflächeHVnaht(model.MaterialThickness, model.Gap, model.Angle, model.RootFace, model.Reinforcement);
                    break;

                //Ecknaht
                case Enum_Nahtform.Ecknaht:
                    nahtfläche = Calculations.calcNahtflächeEcknaht(model.MaterialThickness, model.Gap, model.Reinforcement, model.Angle);
                    break;

                //I-Naht
                case Enum_Nahtform.Inaht:
                    nahtfläche = Calculations.calcNahtflächeInaht(model.MaterialThickness, model.Gap, model.Reinforcement, model.Width);
                    break;

                //Stirnflanken-Naht
                case Enum_Nahtform.Stirnflanken:
                    nahtfläche = Calculations.calcNahtflächeStirnflankennaht(model.MaterialThickness, model.Reinforcement, model.Gap);
                    break;

                //Oberflächenauftragung
                case Enum_Nahtform.Oberfläche:
                    nahtfläche = Calculations.calcNahtflächeAuftragung(model.ThroatThickness, model.Reinforcement, model.Seamdistance);
                    break;
            }

            // The factor is 25/24 (≈ 1.042) for solid wire, else 25/20.75 (≈ 1.205); e.g. 24 mm²
            // of solid wire becomes 25.
            if (isSolidWire) {
                nahtfläche *= 25.0 / 24.0;
            }
            else {
                nahtfläche *= 25.0 / 20.75;
            }
        }
        #endregion
    }
}
