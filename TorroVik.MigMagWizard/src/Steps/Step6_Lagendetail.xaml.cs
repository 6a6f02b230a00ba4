/*
 * Shows a seam's weld layers as a pie chart and lets the user adjust how the total is shared
 * between beads. StartView reads the seam type from the bound MigMagModel, derives a default layer
 * count and selects it in the picker. The picker's change handler then rebuilds the chart with
 * equal slices. Tapping a slice selects it, and the range slider moves value between that slice
 * and one neighbour. NextStep writes the layer count and slice values back to the model as beads
 * and asks for another step through MessagingCenter.
 */
using FFImageLoading.Svg.Forms;
using OxyPlot;
using OxyPlot.Series;
using PCLStorage;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using OxyPlot.Xamarin.Forms;
using Xamarin.RangeSlider.Forms;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.Enums;
using TorroVik.Utils.Resources;
using TorroVik.MigMagWizard.Model;

namespace TorroVik.MigMagWizard.Steps
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Step6_Lagendetail : ContentView
	{
        /// <summary>
        /// Seam type, copied from the model in StartView; it drives the layer rules and the seam
        /// image.
        /// </summary>
        Enum_Nahtform nahtform;
        /// <summary>
        /// Current layer count, set by setLagen or by the picker.
        /// </summary>
        int lagen;
        /// <summary>
        /// Index of the selected slice. It is reset to 0 whenever the chart is rebuilt.
        /// </summary>
        int curIndex;
        /// <summary>
        /// Replaced on every rebuild, so handlers always read the current chart's slices.
        /// </summary>
        PieSeries seriesP1;

        public Step6_Lagendetail()
		{
			InitializeComponent();
            // Both buttons save the beads before the step change is requested. They differ only in
            // the step number sent.
            Back6_detail.Clicked += delegate { NextStep(6); };
            Next6_detail.Clicked += delegate { NextStep(7); };
            RaupenSlider.UpperValueChanged += (s, e) => SliderChanged(s, e);
            tapNahtDetail.Tapped += (s, e) =>
            {
                PickerLagen.Focus();
            };
            PickerLagen.SelectedIndexChanged += PickerChanged;
        }
        public void PickerChanged(object sender, EventArgs e)
        {
            // The picker items are numeric text, so the chosen layer count is parsed from the
            // label instead of derived from the index.
            var selItem = PickerLagen.Items[PickerLagen.SelectedIndex];

            lagen = Int32.Parse(selItem);
            changeViewDependingOn();
        }
        void NextStep(int i)
        {
            MigMagModel migmagModel = (MigMagModel)BindingContext;
            migmagModel.Layer = lagen;
            string pos = migmagModel.Position;
            // One bead per slice, each given the slice value truncated to int and the model's
            // position. For example, slices 33, 33 and 34 become beads 33, 33 and 34.
            var beads = new List<TorroVik.MigMagWizard.ViewModel.SubViewModels.BeadModel>();
            foreach (PieSlice slice in seriesP1.Slices)
            {
                beads.Add(new TorroVik.MigMagWizard.ViewModel.SubViewModels.BeadModel((Int32)slice.Value, pos));
            }
            migmagModel.Beads = beads.ToArray();
            // The storage name is cleared after the beads are overwritten.
            migmagModel.StorageName = "";
            MessagingCenter.Send<Object, Int32>(this, "ShowContent", i);
        }
        void setLagen()
        {
            double thickness = ((MigMagModel)BindingContext).MaterialThickness;
            // HV1 seams look up the count from throat thickness and position. For example, PB with
            // throat 6.0 passes the 5.0 check, fails it, and meets the 7.0 limit, so it gets 2. A
            // position not listed here leaves lagen unchanged.
            if (nahtform == Enum_Nahtform.HV1)
            {               
                string pos = ((MigMagModel)BindingContext).Position;
                double throatThickness = ((MigMagModel)BindingContext).ThroatThickness;
                switch (pos)
                {
                    case "PA":
                        if (throatThickness <= 7.0)
                            lagen = 1;
                        else if (throatThickness <= 10.0)
                            lagen = 3;
                        else
                            lagen = 5;
                        break;
                    case "PB":
                        if (throatThickness <= 5.0)
                            lagen = 1;
                        else if (throatThickness <= 7.0)
                            lagen = 2;
                        else if (throatThickness <= 10.0)
                            lagen = 4;
                        else
                            lagen = 5;
                        break;
                    case "PF":
                        if (throatThickness <= 7.0)
                            lagen = 1;
                        else if (throatThickness <= 9.0)
                            lagen = 2;
                        else
                            lagen = 3;
                        break;
                    case "PC":
                    case "PE":
                    case "PD":
                    case "PG":
                        if (throatThickness <= 4.0)
                            lagen = 1;
                        else if (throatThickness <= 6.0)
                            lagen = 2;
                        else if (throatThickness <= 8.0)
                            lagen = 4;
                        else
                            lagen = 5;
                        break;
                }
            }

            //Mindestens eine Raupe (Annahme Wanddicke 3mm)
            else
            {
                // Truncating division. For example, 10 mm gives 3 layers, and 2 mm gives 0, which
                // Max raises to 1.
                lagen = Math.Max((int)(thickness / 3), 1);
            }
        }
        void changeViewDependingOn()
        {
            NahtDetail.Source = (ImageSource)nahtform.ImageSourceStringohneBemassung(lagen);
            curIndex = 0;
            // A fresh series drops any earlier slider edits and resets the selection.
            seriesP1 = new PieSeries
            {
                StrokeThickness = 2.0,
                InsideLabelPosition = 0.6,
                AngleSpan = 360,
                StartAngle = 0.0,
                Diameter = 0.9,
            };
            seriesP1.TouchStarted += (s, e) => touchChart(s, e);
            OxyColor gruen = ((Color)Xamarin.Forms.Application.Current.Resources["TorvavelGreen"]).ToOxyColor();
            OxyColor blue = ((Color)Xamarin.Forms.Application.Current.Resources["TorvavelBlue"]).ToOxyColor();
            // Slices split 100 by integer division. The first one starts green and selected, to
            // match curIndex 0. With more than five layers only five slices are made.
            if (lagen >= 1)
                seriesP1.Slices.Add(new PieSlice(AppResources.Raupe1, 100/lagen) { IsExploded = false, Fill = gruen  });
            if (lagen >= 2)
                seriesP1.Slices.Add(new PieSlice(AppResources.Raupe2, 100/lagen) { IsExploded = true, Fill = blue });
            if (lagen >= 3)
            {
                // With three layers, 100/3 is 33, and the extra 1 on the third slice makes
                // 33+33+34 equal 100.
                if (lagen == 3)
                    seriesP1.Slices.Add(new PieSlice(AppResources.Raupe3, (100 / lagen) + 1) { IsExploded = true, Fill = blue });
                else
                    seriesP1.Slices.Add(new PieSlice(AppResources.Raupe3, 100/lagen) { IsExploded = true, Fill = blue });
            }
            if (lagen >= 4)
                seriesP1.Slices.Add(new PieSlice(AppResources.Raupe4, 100/lagen) { IsExploded = true, Fill = blue });
            if (lagen >= 5)
                seriesP1.Slices.Add(new PieSlice(AppResources.Raupe5, 100 / lagen) { IsExploded = true, Fill = blue });

            var pl = new PlotModel();
            pl.Series.Add(seriesP1);
            Chart.Model = pl;
            // With one layer there is no neighbour to trade with, and setSliderValues would index
            // slice -1, so the slider is hidden instead.
            if (lagen == 1)
            {
                RaupenSlider.IsVisible = false;
            }
            else
            {
                RaupenSlider.IsVisible = true;
                setSliderValues();
            }
        }
        void SliderChanged(object s, EventArgs e)
        {
            OxyColor gruen = ((Color)Xamarin.Forms.Application.Current.Resources["TorvavelGreen"]).ToOxyColor();
            OxyColor blue = ((Color)Xamarin.Forms.Application.Current.Resources["TorvavelBlue"]).ToOxyColor();
            RangeSliderWithEffect myRange = s as RangeSliderWithEffect;
            // The current slice value and its partner's value are summed, and the partner gets
            // whatever the slider leaves. This keeps the pair's total and so the chart total
            // constant.
            double holeValue = seriesP1.Slices[curIndex].Value;
            seriesP1.Slices[curIndex] = new PieSlice(AppResources.Raupe + " " + (curIndex + 1), myRange.UpperValue) { IsExploded = false, Fill = gruen };
            // The last slice trades with its predecessor and every other slice trades with its
            // successor. For example, with 33, 33 and 34 and slice 0 set to 40, the partner slice
            // 1 becomes 66 - 40 = 26.
            if (curIndex + 1 == lagen)
            {
                holeValue += seriesP1.Slices[curIndex - 1].Value;
                seriesP1.Slices[curIndex - 1] = new PieSlice(AppResources.Raupe + " " + curIndex, holeValue - myRange.UpperValue) { IsExploded = false, Fill = blue };
            }
            else
            {
                holeValue += seriesP1.Slices[curIndex + 1].Value;
                seriesP1.Slices[curIndex + 1] = new PieSlice(AppResources.Raupe + " " + (curIndex + 2), holeValue - myRange.UpperValue) { IsExploded = false, Fill = blue };
            }
            Chart.Model.InvalidatePlot(true);
        }
        void touchChart(object s, OxyTouchEventArgs e)
        {
            OxyColor gruen = ((Color)Xamarin.Forms.Application.Current.Resources["TorvavelGreen"]).ToOxyColor();
            OxyColor blue = ((Color)Xamarin.Forms.Application.Current.Resources["TorvavelBlue"]).ToOxyColor();
            // The nearest pie point's index identifies the touched slice.
            var point = seriesP1.GetNearestPoint(e.Position, true);
            for (int i = 0; i < seriesP1.Slices.Count; i++)
            {
                // All slices are repainted blue first, so only the new selection ends up green.
                seriesP1.Slices[i].Fill = blue;
            }
            curIndex = (Int32)point.Index;
            seriesP1.Slices[curIndex].Fill = gruen;
            Chart.Model.InvalidatePlot(true);
            // The slider range is refreshed only when a partner slice exists.
            if (lagen != 1)
                setSliderValues();
        }
        void setSliderValues()
        {
            double compValue = 0.0;
            // The same partner rule as SliderChanged. The partner must keep at least 10, so the
            // maximum is the pair's sum minus 10. For example, 33 and 33 give a maximum of 56.
            if (curIndex + 1 == lagen)
            {
                compValue = seriesP1.Slices[curIndex - 1].Value - 10.0;
            }
            else
            {
                compValue = seriesP1.Slices[curIndex + 1].Value - 10.0;
            }
            RaupenSlider.MaximumValue = (Single)(seriesP1.Slices[curIndex].Value + compValue);
            RaupenSlider.UpperValue = (Single)seriesP1.Slices[curIndex].Value;
        }
        internal void StartView()
        {
            // This needs the BindingContext to be a MigMagModel already.
            this.nahtform = ((MigMagModel)BindingContext).Seamtype;

            this.setLagen();
            // Picker indices are zero-based, so layer count n maps to index n - 1. When the index
            // changes, PickerChanged rebuilds the chart.
            PickerLagen.SelectedIndex = lagen - 1;
        }
        internal void RedrawPlot()
        {
            // Redraws the existing model without rebuilding the slices, so slider edits are kept.
            Chart.Model.InvalidatePlot(true);
        }
    }
}
