/*
 * Turns the wizard's selections into a recommended welding setup and shows it as a speed slider
 * with current, voltage, heat input and travel speed. StartView filters the synergic lines for the
 * machine and reads the settings, then calls startSetup. startSetup picks the line that matches
 * the model, derives one speed factor per parameter row and the seam length per rod, then calls
 * setupSpinner. setupSpinner sets the slider range and start value. Each slider move goes through
 * SliderChanged, which picks the gas nozzle, interpolates the row values in
 * interpolate/setParameter and reformats the speed in setVdUnit.
 */
using System;
using System.Collections.Generic;
using TorroVik.Utils;
using Xamarin.Forms;
using System.Diagnostics;
using System.Linq;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.Firebase;
using TorroVik.Utils.Resources;
using TorroVik.Utils.SynergicLines.Wig;
using TorroVik.WigWizard.ViewModel;
using TorroVik.WigWizard.Helper;
using TorroVik.Utils.Enums;
using Xamarin.Forms.Xaml;

namespace TorroVik.WigWizard.Steps {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Step6 : ContentView {
        /// <summary>
        /// The synergic line chosen by startSetup, whose parameter rows drive the slider, the
        /// interpolation and the nozzle choice; it is null until a match is found.
        /// </summary>
        WigSynergicLine currentLine;
        /// <summary>
        /// Kept parallel to currentLine.parameter, so index i belongs to row i; it is rebuilt on
        /// each startSetup.
        /// </summary>
        List<double> speedFactors;
        double currentSpeedFactor;
        /// <summary>
        /// Thermal efficiency setting, passed unchanged to the heat input calculation.
        /// </summary>
        int wirkungsgrad;
        /// <summary>
        /// Filler rod length and unused remainder from the settings; only their difference is used,
        /// for the seam length per rod.
        /// </summary>
        int stablänge, stabrest;
        /// <summary>
        /// Holds the list passed to StartView after the machine filters, not a copy.
        /// </summary>
        List<WigSynergicLine> sLines;
        /// <summary>
        /// Selects one of five speed display formats (0–4) and is shared by both unit systems.
        /// </summary>
        int counterVview = 0;
        bool isMetrisch;
        /// <summary>
        /// Thicknesses saved just before the seam detail page opens, so that closing it reruns the
        /// setup only when one of them changed.
        /// </summary>
        double oldMaterial, oldThroatThickness;
        public Step6 () {
            InitializeComponent();
            // Only the exact string "true" counts as metric; a missing or other value falls back
            // to inch units.
            isMetrisch = (Application.Current.Properties["SettingIsMetric"] as string) == "true";
            // Only the upper handle of the range slider is wired, so it alone sets the speed.
            SliderSpeed.UpperValueChanged += (s, e) => {
                SliderChanged(s, e);
            };
            tapNahtdetail.Tapped += (d, e) => {
                OpenNahtDetailPage();
            };

            tapVchanged.Tapped += (d, e) => {
                ChangeVview();
            };
            tapSolution_info.Tapped += (d, e) => {
                // Picks the information text by process; a process other than "AC" or "DC-" opens
                // no page but is still logged.
                if (((WigModel) BindingContext).Process == "AC") {
                    OpenHtmlPage(AppResources.Information, AppResources.SolutionInfoWigAC);
                } else if (((WigModel) BindingContext).Process == "DC-") {
                    OpenHtmlPage(AppResources.Information, AppResources.SolutionInfoWigDC);
                }
                FirebaseAnalytics.LogShowInformation("solution_info");
            };
        }

        void OpenHtmlPage(string html_title, string html_content) {
            // Skips the push when an HTML_Page is already on top, so repeated taps do not stack
            // copies.
            if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(HTML_Page)) {
                Navigation.PushAsync(new HTML_Page(html_title, html_content), false);
            }
        }

        void OpenNahtDetailPage () {
            SeamParmeterPage p = new SeamParmeterPage((WigModel) BindingContext, sLines);
            // Added before the push check, so the handler is attached even when the page is not
            // shown.
            p.Disappearing += (s, e) => {
                if (((WigModel) BindingContext).MaterialThickness != oldMaterial || ((WigModel) BindingContext).ThroatThickness != oldThroatThickness) {
                    startSetup();
                }
            };
            if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(SeamParmeterPage)) {
                // Taken only when the page is actually pushed, so the Disappearing comparison uses
                // the values from before the edit.
                oldMaterial = ((WigModel) BindingContext).MaterialThickness;
                oldThroatThickness = ((WigModel) BindingContext).ThroatThickness;
                Navigation.PushAsync(p, false);
            }
        }

        #region Vd Uint / value on click
        void ChangeVview () {
            // Each tap moves to the next format and wraps from 4 back to 0.
            counterVview = (counterVview + 1) % 5;

            setVdUnit();
        }
        void setVdUnit () {
            double dicke = ((WigModel) BindingContext).ThroatThickness;
            // Speed factor divided by throat thickness gives cm/min; e.g. factor 60 with throat 3
            // gives 20.0.
            double v_cm_min = (currentSpeedFactor / dicke);
            if (isMetrisch) {
                switch (counterVview) {
                    case 0:
                        LabelV.Text = $"{v_cm_min:0.0}"; //cm/min
                        UnitV.Text = AppResources.cm_min;
                        break;
                    case 1:
                        // Time for 10 cm: at 20 cm/min, 10 / (20/60) = 30.0 seconds.
                        double v_sek_10cm = 10 / (v_cm_min / 60);
                        LabelV.Text = $"{v_sek_10cm:0.0}"; //sek/10cm
                        UnitV.Text = AppResources.sek_10cm;
                        break;
                    case 2:
                        double v_10cm_sek = v_cm_min / 60 * 10;
                        LabelV.Text = $"{v_10cm_sek:0.0}"; //cm/10sek
                        UnitV.Text = AppResources.cm_10sek;
                        break;
                    case 3:
                        double v_10mm_sek = v_cm_min / 60 * 10;
                        LabelV.Text = $"{v_10mm_sek:0.0}"; //mm/sek
                        UnitV.Text = AppResources.mm_sek;
                        break;
                    case 4:
                        double v_m_min = v_cm_min / 100;
                        // Three decimals because m/min values are small, e.g. 20 cm/min shows
                        // 0.200.
                        LabelV.Text = $"{v_m_min:0.000}"; //m/min
                        UnitV.Text = AppResources.m_min;
                        break;
                    default:
                        break;
                }
            } else {
                // Converts the same cm/min base to inches, e.g. 20 / 2.54 ≈ 7.9 in/min.
                double v_inch_min = v_cm_min / 2.54;
                switch (counterVview) {
                    case 0:
                        LabelV.Text = $"{v_inch_min:0.0}";//inch/min
                        UnitV.Text = AppResources.ipm;
                        break;
                    case 1:
                        // Seconds per inch: at 7.87 in/min, 1 / (7.87/60) ≈ 7.6.
                        double v_sek_inch = 1 / (v_inch_min / 60);
                        LabelV.Text = $"{v_sek_inch:0.0}";  //sek/inch
                        UnitV.Text = AppResources.sek_inch;
                        break;
                    case 2:
                        double v_10inch_sek = v_inch_min / 60 * 10;
                        LabelV.Text = $"{v_10inch_sek:0.0}";//inch/10sek
                        UnitV.Text = AppResources.inch_10sek;
                        break;
                    case 3:
                        double v_10mm_sek = v_cm_min / 60 * 10;
                        LabelV.Text = $"{v_10mm_sek:0.0}"; //mm/sek
                        UnitV.Text = AppResources.mm_sek;
                        break;
                    case 4:
                        double v_m_min = v_cm_min / 100;
                        LabelV.Text = $"{v_m_min:0.000}"; //m/min
                        UnitV.Text = AppResources.m_min;
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion

        void SliderChanged (object s, EventArgs e) {
            float value = (s as RangeSliderWithEffect).UpperValue;
            ((WigModel) BindingContext).Speed = value;
            // Starts with the first row's nozzle, then each row whose speed is at or below the
            // slider value overrides it, so the last such row in list order wins.
            string opebe = currentLine.parameter[0].nozzle.ToString();
            for (int i = 0; i < currentLine.parameter.Count; i++) {
                if (value >= currentLine.parameter[i].speed) {
                    opebe = currentLine.parameter[i].nozzle.ToString();
                }
            }
            ((WigModel) BindingContext).Gasdüse = opebe;

            interpolate(value);
            setVdUnit();
        }

        void interpolate (double value) {
            // Rounded to one decimal so that slider floats can equal a table speed exactly.
            value = Math.Round(value, 1);
            int lower_index = 0, higher_index = 0;
            bool others = false;
            // Scans in list order: an exact speed match takes that row as is, and otherwise the
            // last row below the value becomes the lower bound and the first row above it ends the
            // scan as the upper bound.
            for (int i = 0; i < currentLine.parameter.Count; i++) {
                if (value == currentLine.parameter[i].speed) {
                    double interpolate_U = currentLine.parameter[i].voltage;
                    double interpolate_I = currentLine.parameter[i].power;
                    currentSpeedFactor = speedFactors[i];
                    setParameter(interpolate_I, interpolate_U);
                    others = true;
                    break;

                } else if (currentLine.parameter[i].speed < value) {
                    lower_index = i;
                }
                if (currentLine.parameter[i].speed > value) {
                    higher_index = i;
                    break;
                }
            }

            // Linear blend between the bounding rows; e.g. speeds 10 and 20 with value 12.5 give x
            // = 0.25, so powers 100 and 140 give 110.
            if (!others) {
                var speed_gap = currentLine.parameter[higher_index].speed - currentLine.parameter[lower_index].speed;
                double x = (value - currentLine.parameter[lower_index].speed) / speed_gap;
                double interpolate_U = getInterpolatedValueU(currentLine.parameter, lower_index, higher_index, x);

                double interpolate_I = getInterpolatedValueI(currentLine.parameter, lower_index, higher_index, x);
                currentSpeedFactor = getInterpolatedValueSpeed(lower_index, higher_index, x);

                setParameter(interpolate_I, interpolate_U);
            }
        }

        double getInterpolatedValueSpeed (int lowerIndex, int higherIndex, double x) {
            // Interpolates the derived speed factors rather than the table speeds, rounded to one
            // decimal.
            return Math.Round((speedFactors[higherIndex] - speedFactors[lowerIndex]) * x + speedFactors[lowerIndex], 1);
        }

        double getInterpolatedValueI (List<WigParameter> p, int lowerIndex, int higherIndex, double x) {
            return Math.Round((p[higherIndex].power - p[lowerIndex].power) * x + p[lowerIndex].power, 1);
        }
        double getInterpolatedValueU (List<WigParameter> p, int lowerIndex, int higherIndex, double x) {
            return Math.Round((p[higherIndex].voltage - p[lowerIndex].voltage) * x + p[lowerIndex].voltage, 1);
        }
        double getInterpolatedValueSpeed (List<WigParameter> p, int lowerIndex, int higherIndex, double x) {
            // Overload that works on the table speeds, rounded to whole numbers; only
            // interpolatemaxSpeed calls it.
            return Math.Round((p[higherIndex].speed - p[lowerIndex].speed) * x + p[lowerIndex].speed, 0);
        }

        void setParameter (double i, double u) {
            double thickness = ((WigModel) this.BindingContext).ThroatThickness;
            LabelStrom.Text = $"{i:0}"; ((WigModel) BindingContext).Power = i;
            LabelSpannung.Text = $"{u:0.0}";
            if (isMetrisch) {
                // Heat input from current, voltage, the travel speed (speed factor divided by
                // throat thickness) and the efficiency setting.
                LabelStreckenenergie.Text = $"{Calculations.calcStreckenenergie(i, u, (currentSpeedFactor / thickness), wirkungsgrad):0.0}";
            } else {
                // Multiplied by 2.54 to turn the per-cm value into per inch, matching the kJ/inch
                // unit that setUnits sets.
                LabelStreckenenergie.Text = $"{Calculations.calcStreckenenergie(i, u, (currentSpeedFactor / thickness), wirkungsgrad) * 2.54 :0.0}";
            }
        }

        internal void StartView (List<WigSynergicLine> synergicLines) {
            // The seam length per rod is shown only when a filler diameter is set.
            WeldSeamLengthPerRod.IsVisible = ((WigModel) this.BindingContext).FillerDiameter != 0.0;
            // remove AC from polarity
            if (((WigModel) this.BindingContext).SqName == "TT 230i") {
                synergicLines.RemoveAll(item => item.polarity == "AC");
            }
            if (((WigModel) this.BindingContext).SqName == "MW 190") {
                // For this machine, lines whose first row already exceeds 190 current are dropped;
                // setupSpinner also caps the slider at 190.
                synergicLines.RemoveAll(item => item.parameter[0].power > 190);
            }

            // RemoveAll changes the caller's list in place, and sLines keeps that same list for
            // the seam detail page and later startSetup runs.
            sLines = synergicLines;
            MessagingCenter.Send<object, int>(this, "ShowSubTitle", 6);

            NahtDetail.Source = ((WigModel) this.BindingContext).Seamtype.ImageSourceStringohneBemassung();
            MessagingCenter.Send<object, int>(this, "ShowSubTitle", 5);

            // Settings are read through Convert.ToInt32, so they must hold values it can convert.
            this.wirkungsgrad = Convert.ToInt32(Application.Current.Properties["SettingsThermalEfficency_Wig"]);
            this.stablänge = Convert.ToInt32(Application.Current.Properties["SettingsFillerLengthWig"]);
            this.stabrest = Convert.ToInt32(Application.Current.Properties["SettingsFillerLengthRestWig"]);
            startSetup();
        }

        void startSetup () {
            setUnits();
            Enum_Grundmaterial material = ((WigModel) this.BindingContext).Basematerial;
            Enum_Nahtform naht = ((WigModel) this.BindingContext).Seamtype;
            double dicke = ((WigModel) this.BindingContext).MaterialThickness;
            double fd = ((WigModel) this.BindingContext).FillerDiameter;
            string gas = ((WigModel) this.BindingContext).Gas;
            double elektrodendurchmesser = ((WigModel) this.BindingContext).Elektrodendurchmesser;
            // Cleared so that a line left from an earlier run is never reused; the first line
            // matching all six model fields is taken.
            currentLine = null;
            foreach (var line in sLines) {
                if (line.material == material
                        && line.seamtype == naht
                        && line.materialThikness == dicke
                        && line.fillerThikness == fd
                        && line.gas == gas
                        && line.electrodeDiameter == elektrodendurchmesser) {
                    currentLine = line;
                    ((WigModel) BindingContext).NegWave = line.negWave;
                    ((WigModel) BindingContext).PosWave = line.posWave;
                    ((WigModel) BindingContext).Frequence = line.frequence;
                    ((WigModel) BindingContext).Balance = line.balance;
                    ((WigModel) BindingContext).Process = line.polarity;
                    // Wave details apply only to AC lines.
                    this.WaveDetail.IsVisible = line.polarity == "AC";
                    break;
                }
            }

            // With filler, the factor comes from the filler consumption and bead length of each
            // row; without filler it is the speed times the line's default throat thickness.
            speedFactors = new List<double>();
            foreach (var p in currentLine.parameter) {
                if (currentLine.fillerThikness != 0.0) {
                    double fs = p.fillerConsumption; double w = p.beadLength;
                    // g = sqrt(2·π·(fd/2)²·fs/w) with π taken as 3.14, and f = sqrt(2g²)/2 =
                    // g·√2/2; e.g. fd 2 and fs/w 1 give g ≈ 2.51 and f ≈ 1.77, so speed 10 gives
                    // factor 17.7.
                    double g = Math.Sqrt(2 * Math.Pow((fd / 2), 2) * 3.14 * fs / w);
                    double f = (Math.Sqrt(Math.Pow(g, 2) + Math.Pow(g, 2))) / 2;
                    speedFactors.Add(p.speed * f);
                } else {
                    speedFactors.Add(p.speed * currentLine.throatThicknessdefault);
                }
                
            }

            // Rod cross-section (π·d²/4) times the usable rod length (length minus remainder,
            // times 10); e.g. fd 2, length 100 and remainder 10 give 3.14 × 900 = 2826.
            double Lploy = (Math.Pow(fd, 2) * 3.14 / 4) * ((this.stablänge - this.stabrest) * 10);

            string rodLength;
            string seamUnit;
            if (isMetrisch) {
                // Divides by throat thickness squared and by 10, rounded to whole numbers; e.g.
                // 2826 / 9 / 10 ≈ 31.
                rodLength = Math.Round((Lploy / Math.Pow(((WigModel) this.BindingContext).ThroatThickness, 2)) / 10, 0).ToString();
                seamUnit = AppResources.CM;
            } else {
                // Also divides by 25.4 for inches, with three decimals; the same example gives
                // about 1.236.
                rodLength = Math.Round((Lploy / Math.Pow(((WigModel) this.BindingContext).ThroatThickness, 2)) / 25.4 / 10, 3).ToString();
                seamUnit = AppResources.Inch;
            }
            WeldSeamLengthPerRod.Text = AppResources.Schweißnahtlaenge + " <b>" + rodLength + "</b> " + seamUnit;
            setupSpinner();
        }

        void setUnits () {
            if (!isMetrisch) {
                // Only the inch unit is set here; the metric unit keeps its value from the layout.
                UnitQ.Text = AppResources.kj_inch;
            }
        }

        void setupSpinner () {
            // The slider range runs from the first row's speed to the last row's speed.
            double minValue = currentLine.parameter[0].speed;
            double maxValue = currentLine.parameter[currentLine.parameter.Count - 1].speed;
            double defaultValue = 0.0;
            double maxPower = 0.0;
            for (int i = 0; i < currentLine.parameter.Count; i++) {
                // The loop does not break, so the last "advanced" row sets the default speed, the
                // reference power and the nozzle; with no such row the default stays 0.
                if (currentLine.parameter[i].type == "advanced") {
                    defaultValue = currentLine.parameter[i].speed;
                    maxPower = currentLine.parameter[i].power;
                    ((WigModel) BindingContext).Gasdüse = currentLine.parameter[i].nozzle.ToString();
                }
            }

            SliderSpeed.MinimumValue = (float) minValue;
            SliderSpeed.LowerValue = (float) minValue;
            // For this machine the maximum is cut to the speed at which the interpolated power
            // reaches 190.
            if ("MW 190" == ((WigModel) BindingContext).SqName) {
                if (currentLine.parameter[currentLine.parameter.Count - 1].power > 190) {
                    SliderSpeed.MaximumValue = (float) interpolatemaxSpeed(190);
                } else {
                    SliderSpeed.MaximumValue = (float) maxValue;
                }
                if (!String.IsNullOrEmpty(((WigModel) BindingContext).StorageName)) {
                    // A non-empty storage name restores the saved speed, rounded to one decimal
                    // and compared as decimal; outside the range the slider keeps its current
                    // value.
                    decimal speed = (decimal) Math.Round(((WigModel) BindingContext).Speed, 1);
                    bool smaller = speed <= (decimal) SliderSpeed.MaximumValue;
                    bool bigger = speed >= (decimal) SliderSpeed.MinimumValue;
                    if (smaller && bigger) {
                        SliderSpeed.UpperValue = (float) speed;
                        SliderChanged(SliderSpeed, null);
                    }
                } else {
                    if (maxPower > 190) {
                        SliderSpeed.UpperValue = (float) interpolatemaxSpeed(190);
                    } else {
                        SliderSpeed.UpperValue = (float) defaultValue;
                    }
                }
            } else {
                SliderSpeed.MaximumValue = (float) maxValue;
                if (!String.IsNullOrEmpty(((WigModel) BindingContext).StorageName)) {
                    decimal speed = (decimal) Math.Round(((WigModel) BindingContext).Speed, 1);
                    bool smaller = speed <= (decimal) SliderSpeed.MaximumValue;
                    bool bigger = speed >= (decimal) SliderSpeed.MinimumValue;
                    if (smaller && bigger) {
                        SliderSpeed.UpperValue = (float) speed;
                        SliderChanged(SliderSpeed, null);
                    }
                } else {
                    SliderSpeed.UpperValue = (float) defaultValue;
                }
            }
            // Always runs once more, so the nozzle, values and labels match the final slider
            // position.
            SliderChanged(SliderSpeed, null);
        }

        double interpolatemaxSpeed (double value) {
            // Same bracketing search as interpolate, but over power: it returns the table speed at
            // which power equals the given value, e.g. 180 at speed 8 and 200 at speed 10 give 9
            // for 190.
            value = Math.Round(value, 1);
            int lower_index = 0, higher_index = 0;
            for (int i = 0; i < currentLine.parameter.Count; i++) {
                if (value == currentLine.parameter[i].power) {
                    return (currentLine.parameter[i].speed);

                } else if (currentLine.parameter[i].power < value) {
                    lower_index = i;
                }
                if (currentLine.parameter[i].power > value) {
                    higher_index = i;
                    break;
                }
            }
            var power_gap = currentLine.parameter[higher_index].power - currentLine.parameter[lower_index].power;
            double x = (value - currentLine.parameter[lower_index].power) / power_gap;
            return getInterpolatedValueSpeed(currentLine.parameter, lower_index, higher_index, x);
        }

    }
}
