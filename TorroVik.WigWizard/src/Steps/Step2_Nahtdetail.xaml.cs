/*
 * A wizard step view that lets the user pick a material thickness from the synergic lines that
 * match the chosen base material and seam form, then set a throat thickness and whether to weld
 * without filler, writing each choice into the WigModel held as BindingContext. StartView or
 * StartViewWithouNavigation runs startSetup, which filters and stores the lines and fills the
 * thickness picker; picking a thickness then sets up the seam parameter model, the slider and the
 * filler options. The model holds millimetres, and under the imperial setting the picker and entry
 * work in inches, converted by 25.4.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.Enums;
using TorroVik.Utils.SynergicLines.Wig;
using TorroVik.WigWizard.ViewModel;
using TorroVik.WigWizard.ViewModel.SubViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.WigWizard.Steps
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Step2_Nahtdetail : ContentView
	{
		/// <summary>
		/// Lines kept by startSetup; thickness selection and StartViewWithouNavigation filter them
		/// again.
		/// </summary>
		private List<WigSynergicLine> sLines;
		Enum_Grundmaterial basematerial;
		Enum_Nahtform nahtform;
		double fillerThickness;
		/// <summary>
		/// Set only by StartViewWithouNavigation so the next thickness selection keeps the throat
		/// thickness already in the model instead of loading defaults.
		/// </summary>
		bool isFirstTimeFromSolution;

		bool isMetrisch;

		public Step2_Nahtdetail()
		{
			InitializeComponent();
			// Metric only when the stored setting is exactly the string "true"; any other value
			// means inches.
			isMetrisch = Application.Current.Properties["SettingIsMetric"] as string == "true";
			if(isMetrisch == false)
            {
				UnitDicke.Text = Utils.Resources.AppResources.Inch;
				UnitNahtüberhöhung.Text = Utils.Resources.AppResources.Inch;
			}
			Back3_detail.Clicked += (d, e) => NextView(1);
			Next3_detail.Clicked += (d, e) => NextView(3);
			EntryThroatThickness.Unfocused += ThroatThickness_Completed;
			DickePicker.SelectedIndexChanged += (sender, args) =>
			{
				if (DickePicker.SelectedItem != null)
				{
					// Picker items are shown in inches when imperial, so they are converted back
					// to millimetres and rounded to one decimal to match the stored line
					// thickness, e.g. "0.079" gives 2.0066, rounded to 2.0.
					double MaterialThickness = double.Parse(DickePicker.SelectedItem.ToString().Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
					if (isMetrisch == false)
						MaterialThickness = Math.Round(MaterialThickness * 25.4, 1);
					((WigModel)BindingContext).MaterialThickness = MaterialThickness;

					SeamparameterModel uvm = new SeamparameterModel(nahtform, (float)MaterialThickness);
					SliderThroatThickness.LowerValue = uvm.MinMaxThroatThickness.Item1;
					// In the normal flow the throat thickness is reset to the default of the first
					// line matching material, seam form and thickness.
					if (isFirstTimeFromSolution == false)
					{
						var list = sLines.Where(l => l.material == basematerial && l.seamtype == nahtform && l.materialThikness == MaterialThickness).ToList();
						var sline = list.First();
						((WigModel)BindingContext).ThroatThickness = uvm.MinMaxThroatThickness.Item1;
						((WigModel)BindingContext).SeamparameterModel = uvm;
						((WigModel)BindingContext).ThroatThickness = sline.throatThicknessdefault;
						setVisibilityDependingOnMaterialThickness(list);
					}
					else
					{
						// The flag is cleared here so later thickness changes follow the normal
						// flow; the model's throat thickness is pushed into the slider and copied
						// back through SliderChanged.
						isFirstTimeFromSolution = false;
						((WigModel)BindingContext).SeamparameterModel = uvm;
						SliderThroatThickness.UpperValue  = (float)((WigModel)BindingContext).ThroatThickness;
						SliderChanged(SliderThroatThickness , null);
					}
				}
			};

			WithoutFillerPicker.SelectedIndexChanged += (sender, args) =>
			{
				// Compared against the localized Yes text, which is what
				// setVisibilityDependingOnMaterialThickness and StartViewWithouNavigation put in
				// the picker.
				if (WithoutFillerPicker.SelectedItem.ToString() == Utils.Resources.AppResources.Yes)
				{
					LayoutThroatThickness.IsVisible = false;
					((WigModel)BindingContext).IsWithoutFiller = true;
				}
				else
				{
					LayoutThroatThickness.IsVisible = true;
					((WigModel)BindingContext).IsWithoutFiller = false;
				}
			};
		}

		/// <summary>
		/// A filler thickness of 0 marks a line for welding without filler. With both kinds the
		/// choice is shown and defaults to No; with only zero lines the choice and throat thickness
		/// are hidden and Yes is forced; with only filler lines the choice is hidden and No is set.
		/// An empty list changes nothing. Setting SelectedItem fires the picker handler that
		/// updates IsWithoutFiller.
		/// </summary>
		private void setVisibilityDependingOnMaterialThickness(List<WigSynergicLine> filterdList)
		{
			var containsYes = filterdList.Any(item => item.fillerThikness == 0);
			var containsNo = filterdList.Any(item => !(item.fillerThikness == 0));

			if (containsYes && containsNo)
			{
				LayoutWithoutFiller.IsVisible = true;
				LayoutThroatThickness.IsVisible = true;
				WithoutFillerPicker.SelectedItem = Utils.Resources.AppResources.No;
			}
			else if (containsYes)
			{
				LayoutWithoutFiller.IsVisible = false;
				LayoutThroatThickness.IsVisible = false;
				WithoutFillerPicker.SelectedItem = Utils.Resources.AppResources.Yes;
			}
			else if (containsNo)
			{
				LayoutWithoutFiller.IsVisible = false;
				LayoutThroatThickness.IsVisible = true;
				WithoutFillerPicker.SelectedItem = Utils.Resources.AppResources.No;
			}

		}

		/// <summary>
		/// Imperial input is taken as inches and stored as millimetres, unrounded; text that cannot
		/// be parsed stores 0.
		/// </summary>
		private void ThroatThickness_Completed(object sender, FocusEventArgs e)
		{
			string value = ((Entry)sender).Text.Replace(",", ".");
			try
			{
				double throatThickness = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
				((WigModel)BindingContext).ThroatThickness = isMetrisch ? throatThickness : throatThickness * 25.4;
			}
			catch (Exception) { ((WigModel)BindingContext).ThroatThickness = 0; }
		}

		void SliderChanged(Object s, EventArgs e)
		{
			var rswe = s as RangeSliderWithEffect;
			var value = rswe.UpperValue;
			((WigModel)BindingContext).ThroatThickness = value;
 		}
		/// <summary>
		/// The image source is cleared before the message asks the host to show step i (1 back, 3
		/// next).
		/// </summary>
		private void NextView(int i)
		{
			NahtDetail.Source = "";
			MessagingCenter.Send<object, int>(this, "ShowContent", i);
		}

		public void StartView(List<WigSynergicLine> synergicLines)
		{
			NavigationButtons.IsVisible = true;
			startSetup(synergicLines);
			// Selecting the first, thinnest thickness triggers the picker handler that loads the
			// defaults.
			DickePicker.SelectedIndex = 0;
		}

		internal void StartViewWithouNavigation(List<WigSynergicLine> synergicLines)
		{
			// Read before setup because setVisibilityDependingOnMaterialThickness may reset the
			// picker to No, which overwrites IsWithoutFiller; Yes is restored afterwards.
			var isWithoutFiller = ((WigModel)BindingContext).IsWithoutFiller;
			isFirstTimeFromSolution = true;
			NavigationButtons.IsVisible = false;
			startSetup(synergicLines);
			// The string must be formatted exactly like the picker items in startSetup, or no item
			// is selected.
			if (isMetrisch)
				DickePicker.SelectedItem = ((WigModel)BindingContext).MaterialThickness.ToString(System.Globalization.CultureInfo.InvariantCulture);
			else
				DickePicker.SelectedItem = Math.Round(((WigModel)BindingContext).MaterialThickness / 25.4, 3).ToString("#.000", System.Globalization.CultureInfo.InvariantCulture);

			var list = sLines.Where(l => l.material == basematerial && l.seamtype == nahtform && l.materialThikness == ((WigModel)BindingContext).MaterialThickness).ToList();
			setVisibilityDependingOnMaterialThickness(list);
			if (isWithoutFiller)
				WithoutFillerPicker.SelectedItem = Utils.Resources.AppResources.Yes;

		}

		private void startSetup(List<WigSynergicLine> synergicLines)
		{
			// RemoveAll changes the caller's list in place, so the removed lines are gone for the
			// caller too.
			if (((WigModel)BindingContext).SqName == "TT 230i")
			{
				synergicLines.RemoveAll(item => item.polarity == "AC");

			}
			if (((WigModel)BindingContext).SqName == "MW 190")
			{
				synergicLines.RemoveAll(item => item.parameter[0].power > 190);

			}

			sLines = synergicLines;
			NahtDetail.Source = ((WigModel)BindingContext).Seamtype.ImageSourceStringmitBemassung(1, "wig");
			basematerial = ((WigModel)BindingContext).Basematerial;
			nahtform = ((WigModel)BindingContext).Seamtype;
			fillerThickness = ((WigModel)BindingContext).FillerDiameter;

			List<string> items = new List<string>();
			foreach (var line in synergicLines)
			{
				if (line.material == basematerial && line.seamtype == nahtform)
				{
					string newItem;
					if (isMetrisch)
						newItem = line.materialThikness.ToString(System.Globalization.CultureInfo.InvariantCulture);
					else
						newItem = Math.Round(line.materialThikness / 25.4, 3).ToString("#.000", System.Globalization.CultureInfo.InvariantCulture);

					// Several lines can share a thickness, so each value appears once.
					if (!items.Contains(newItem))
					{
						items.Add(newItem);
					}
				}
			}
			// Sorted by numeric value rather than as text, so "10" comes after "2".
			items.Sort((a, b) => double.Parse(a, System.Globalization.CultureInfo.InvariantCulture).CompareTo(double.Parse(b, System.Globalization.CultureInfo.InvariantCulture)));
			DickePicker.ItemsSource = items;
		}
	}

}
