/*
 * Keeps the wire feed speed, welding speed and the resulting current, voltage and energy labels in
 * step for the bead picked from raupen. setupSlider sets the slider range, clamps the bead's
 * wireFeedSpeed into it and then calls SliderChanged. SliderChanged stores the slider's upper
 * value, recomputes weldingSpeed, fills the labels in metric or imperial form and calls
 * interpolate. interpolate looks up current and voltage for that speed in strom and spannung,
 * using the same index positions as vD. PickerChanged changes selectedRaupe and reruns this chain.
 */
using System;
using static Torvavel.Synergiclines.Synergiclines;
using TorroVik.MigMagWizard.Helper;
using TorroVik.MigMagWizard.Model;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;
using System.Globalization;

namespace TorroVik.MigMagWizard.Steps {
    public partial class Step7 : ContentView {

        //Tools	

        // Slider

        private void setupSlider() {

            // The slider's lower end is taken from the first vD entry, so the clamp below treats
            // that entry as the smallest allowed speed.
            var min = vD.values[0];
            var calcMax = calcMaxVd();

            SliderVd.MinimumValue = min;
            SliderVd.MaximumValue = (float)calcMax;
            double newMax;
            // With no StorageName, the speed is derived from the bead's percentage share of
            // nahtfläche. Otherwise the bead's stored wireFeedSpeed is reused.
            if (string.IsNullOrEmpty(((MigMagModel)BindingContext).StorageName)) {
                newMax = Calculations.calcDrahtvorschub((nahtfläche / 100) * raupen[selectedRaupe].beadCrossSection, raupen[selectedRaupe].weldingSpeed, ((MigMagModel)BindingContext).DiameterMetrisch);
            } else {
                newMax = raupen[selectedRaupe].wireFeedSpeed;
            }

            //Sonderfall: Vdmin ungültig
            if (newMax < vD.values[0]){
              raupen[selectedRaupe].wireFeedSpeed = vD.values[0];
            } else if (newMax > calcMax){
              raupen[selectedRaupe].wireFeedSpeed = calcMax;
            } else {
              raupen[selectedRaupe].wireFeedSpeed = newMax;
            }

            // The lower thumb stays at min, and only the upper thumb carries the bead's speed.
            SliderVd.LowerValue = min;
            SliderVd.UpperValue = (float)raupen[selectedRaupe].wireFeedSpeed;

            // Called directly so the labels and interpolation refresh at once. The event argument
            // is never read.
            SliderChanged(SliderVd, null);
        }

        private double calcMaxVd() {
            return Calculations.calcVdMax(((MigMagModel)BindingContext).SqName, strom.values, vD);
        }

        private void setupPicker() {

            pickerStrings.Clear();
            for (int i = 0; i < raupen.Length; i++) {
                // Each entry holds the resource prefix, the 1-based bead number and the
                // cross-section percentage.
                pickerStrings.Add(AppResources.Raupe + (i + 1) + " " + raupen[i].beadCrossSection + "%");
            }
            PickerLagen.SelectedIndex = selectedRaupe;
        }

        public void PickerChanged(object sender, EventArgs e) {

            // Only indexes 0 to 4 are accepted, so -1 (no selection) is ignored.
            if (PickerLagen.SelectedIndex >= 0 && PickerLagen.SelectedIndex < 5) {
                selectedRaupe = PickerLagen.SelectedIndex;
                setupSlider();
                setEntryTp();
            }

        }

        private void SliderChanged(object s, EventArgs e) {

            var slider = s as RangeSliderWithEffect;
            var diameterMetrisch = ((MigMagModel)BindingContext).DiameterMetrisch;
            raupen[selectedRaupe].wireFeedSpeed = slider.UpperValue;
            // weldingSpeed must be recomputed here, because interpolate reads it afterwards for
            // LabelQ.
            raupen[selectedRaupe].weldingSpeed = Calculations.calcSchweißgeschw((nahtfläche / 100) * raupen[selectedRaupe].beadCrossSection, slider.UpperValue, diameterMetrisch);

            if (Application.Current.Properties["SettingIsMetric"] as string == "true") {
                LabelVd.Text = string.Format("{0:0.0}", slider.UpperValue);
                LabelMab.Text = string.Format("{0:0.0}", Calculations.calcAbschmelzleistung(raupen[selectedRaupe].wireFeedSpeed, diameterMetrisch, ((MigMagModel)BindingContext).FillerFileName, ((MigMagModel)BindingContext).FillerTypeId));
                
            } else {
                // Converts with 39.37 inches per metre and rounds to the nearest 5, for example
                // 8.0 gives 314.96, plus 2.5 gives 317.46, divided by 5 and truncated gives 63,
                // times 5 gives 315.
                LabelVd.Text = (((int)((slider.UpperValue * 39.37 + 2.5) / 5)) * 5).ToString();
                // Divides by 0.454 to turn kilograms into pounds.
                LabelMab.Text = String.Format(CultureInfo.InvariantCulture, "{0:0.0}",  Calculations.calcAbschmelzleistung(raupen[selectedRaupe].wireFeedSpeed, diameterMetrisch, ((MigMagModel)BindingContext).FillerFileName, ((MigMagModel)BindingContext).FillerTypeId) / 0.454);
            }

            setVdUnit();
            interpolate();
            updateT85();

            // A zero in either intermediate-arc bound hides both arc-type labels.
            if (filteredLine.FdMinIntermediateArc == 0 || filteredLine.FdMaxIntermediateArc == 0) {
                LabelArcType.IsVisible = false;
                LabelCurrentArcType.IsVisible = false;
            } else {
                LabelArcType.IsVisible = true;
                LabelCurrentArcType.IsVisible = true;
                LabelCurrentArcType.TextColor = Color.Black;
                // Speeds below the lower bound show short arc and speeds above the upper bound
                // show spray arc, which turns red in position PF. Anything in between shows the
                // transitional arc.
                if(slider.UpperValue < filteredLine.FdMinIntermediateArc) {
                    LabelCurrentArcType.Text = AppResources.Kurzlichtbogen;
                } else if (slider.UpperValue > filteredLine.FdMaxIntermediateArc) {
                    LabelCurrentArcType.Text = AppResources.Sprühlichtbogen;
                    if (((MigMagModel)BindingContext).Position == "PF")
                        LabelCurrentArcType.TextColor = Color.Red;
                } else {
                    LabelCurrentArcType.Text = AppResources.Übergangslichtbogen;
                }

            }
        }

        private void interpolate() {
            int lowerIndex = 0;
            int higherIndex = 0;
            double d = raupen[selectedRaupe].wireFeedSpeed;

            bool foundExact = false;
            // On an exact match the table values are used directly. Otherwise lowerIndex ends as
            // the last entry below d and higherIndex as the first entry above it.
            for (int i = 0; i < vD.values.Count; i++) {
                if (d == vD.values[i]) {
                    double v = spannung.values[i];
                    double c = strom.values[i];
                    setIandU(c, v);
                    foundExact = true;
                    break;
                }
                if (vD.values[i] < d)
                    lowerIndex = i;
                if (vD.values[i] > d) {
                    higherIndex = i;
                    break;
                }
            }

            if (!foundExact) {
                double lineDistance = vD.values[higherIndex] - vD.values[lowerIndex];
                // Linear interpolation, for example vD entries 4 and 6 with d 5 give step 0.5, and
                // strom entries 100 and 140 then give 120.
                double step = (d - vD.values[lowerIndex]) / lineDistance;

                double u = getInterpolatedValue(spannung, lowerIndex, higherIndex, step);
                double c = getInterpolatedValue(strom, lowerIndex, higherIndex, step);

                setIandU(c, u);
            }

            if (Application.Current.Properties["SettingIsMetric"] as string == "true") {
                LabelQ.Text = string.Format("{0:0.0}", Calculations.calcStreckenenergie(raupen[selectedRaupe].currentI, raupen[selectedRaupe].currentU, raupen[selectedRaupe].weldingSpeed, wirkungsgrad));    
            } else {
                // The imperial energy value is multiplied by 2.54.
                LabelQ.Text = String.Format(CultureInfo.InvariantCulture, "{0:0.0}", Calculations.calcStreckenenergie(raupen[selectedRaupe].currentI, raupen[selectedRaupe].currentU, raupen[selectedRaupe].weldingSpeed, wirkungsgrad)*2.54);
            }
            
        }

        private double getInterpolatedValue(Synergicline.parTable p, int lowerIndex, int higherIndex, double x) {
            // The result is rounded to one decimal.
            return Math.Round((p.values[higherIndex] - p.values[lowerIndex]) * x + p.values[lowerIndex], 1);
        }

        private void setIandU(double i, double u) {
            raupen[selectedRaupe].currentI = i;
            // The stored current stays unrounded, while the label shows a whole number rounded
            // away from zero, so 120.5 shows as 121.
            LabelStrom.Text = Math.Round(i, MidpointRounding.AwayFromZero).ToString();
            raupen[selectedRaupe].currentU = u;
            LabelSpannung.Text = string.Format("{0:0.0}", u);
        }
    }
}
