/*
 * Runs a two-stage picker over synergic lines for the bound MigMagModel. StartView keeps the lines
 * matching the model's filler, diameter and gas, then shows one button per distinct welding mode.
 * Picking a mode narrows that stored set to the mode and shows one button per distinct property.
 * Picking a property copies its property, ID and host parameters into the model and sends
 * "ShowContent" for step 6. StartView must run before NextViewProperty, because the second stage
 * filters the set that StartView stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FFImageLoading.Svg.Forms;
using static Torvavel.Synergiclines.Synergiclines;
using TorroVik.MigMagWizard.Helper;
using TorroVik.MigMagWizard.Model;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.Firebase;
using TorroVik.Utils.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TorroVik.MigMagWizard.Steps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Step5 : ContentView
    {
        /// <summary>
        /// Holds a lazy LINQ query, not a list. NextViewProperty builds its query on top of this
        /// one, and the whole chain runs again against the original list each time it is
        /// enumerated.
        /// </summary>
        IEnumerable<Synergicline> filteredLines;

		public Step5()
        {
            InitializeComponent();

			Back5.Clicked += (a, b) =>
			{
				NextStep(4);
			};

			Back5_Property.Clicked += (a, b) => {
				NextStep(5);
			};
		}

		private void NextStep(int i, Prozess p = null)
		{
			// The back buttons pass no Prozess, so only the property buttons change the model.
			if (p != null)
			{
				((MigMagModel)BindingContext).Property = p.Property;
				((MigMagModel)BindingContext).SynergicID = p.KennlinienID;
                ((MigMagModel)BindingContext).Parameters = p.HostParameter;
			}

			MessagingCenter.Send<object , int>(this, "ShowContent", i);
		}

		internal void StartView(List<Synergicline> synergiclines)
		{
			Step5_base.IsVisible = true;
			Step5_property.IsVisible = false;

			ButtonStack.Children.Clear();
			ButtonStackProperty.Children.Clear();

			string norm_en = ((MigMagModel)BindingContext).Filler_en;

			// N1 plus the comma swap turns 1.2 into "1,2", matching diameter names written with a
			// decimal comma.
			string diameter = ((MigMagModel)BindingContext).DiameterMetrisch.ToString("N1").Replace('.', ',');
			string gas = ((MigMagModel)BindingContext).Gas;

            // The check is case-sensitive. Only a SqName containing "adv" keeps lines whose
            // property contains "ADV"; the other branch drops them.
            if (((MigMagModel)BindingContext).SqName.Contains("adv"))
            {
                // Indexes 0 and 1 are read on every line, so each material and diameter array
                // needs at least two entries.
                filteredLines = from x in synergiclines
                                where (x.material[0].name == norm_en ||
                                    x.material[1].name == norm_en) &&
                                    (x.diameter[0].name == diameter ||
                                    x.diameter[1].name == diameter) &&
                                    x.gas == gas
                                select x;
            }
            else
            {
                filteredLines = from x in synergiclines
                                where (x.material[0].name == norm_en ||
                                    x.material[1].name == norm_en) &&
                                    (x.diameter[0].name == diameter ||
                                    x.diameter[1].name == diameter) &&
                                    x.gas == gas &&
                                    !x.property.Contains("ADV")
                                select x;
            }

			List<string> weldingmodes = new List<string>();

			foreach (Synergicline i in filteredLines)
			{
				if (!weldingmodes.Contains(i.weldingmode.ToString()))
				{
					weldingmodes.Add(i.weldingmode.ToString());
				}
			}

			// This is a string sort, so a mode "10" sorts before "2".
			weldingmodes.Sort();

			foreach (string i in weldingmodes)
			{
				StackLayout stack = new StackLayout { Orientation = StackOrientation.Horizontal };

				ButtonFlatGray b = new ButtonFlatGray()
				{
					Text = ProcessNamen.Weldingmode2Process(i),
                    Style = (Style)Application.Current.Resources["Button_Menu"],
                    HorizontalOptions = LayoutOptions.FillAndExpand
				};

				// Each loop pass gets its own i, so each button opens its own welding mode.
				b.Clicked += (a, e) =>
				{
					NextViewProperty(i);
				};

				stack.Children.Add(b);

				SvgCachedImage c = new SvgCachedImage()
				{
					Source = "resource://TorroVik.Utils.Images.info_circle_blue.svg?assembly=TorroVik.Utils",
					VerticalOptions = LayoutOptions.Center,
					HeightRequest = 32,
                    WidthRequest = 32
				};

				TapGestureRecognizer tap = new TapGestureRecognizer();
				tap.Tapped += (s, e) =>
				{
					infoProzess(ProcessNamen.Weldingmode2Process(i));
				};
				c.GestureRecognizers.Add(tap);

				stack.Children.Add(c);

				ButtonStack.Children.Add(stack);
			}
		}

		private void infoProzess(string p)
		{
            // The page is not pushed if an HTML_Page is already on top, so repeated taps don't
            // stack info pages.
            if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(HTML_Page))
            {
                Navigation.PushAsync(new HTML_Page(AppResources.Information, AppResources.ResourceManager.GetString(p)));

                FirebaseAnalytics.LogShowInformation("MIG " + p);
            }
		}

		private void NextViewProperty(string prozess)
		{
			Step5_base.IsVisible = false;
			Step5_property.IsVisible = true;

			MessagingCenter.Send<object, int>(this, "ShowSubTitle", 5);

			((MigMagModel)BindingContext).Process = ProcessNamen.Weldingmode2Process(prozess);

			// This narrows the set StartView stored. A second call without StartView would filter
			// the already narrowed set again.
			filteredLines = from x in filteredLines
							where x.weldingmode.ToString() == prozess
							select x;

			List<Prozess> properties = new List<Prozess>();

			foreach (Synergicline i in filteredLines)
			{
				// When several lines share a property, only the first one is kept, and its humanID
				// and hostParameter stand for that property.
				if (!properties.Any(x => x.Property == i.property))
				{
					properties.Add(new Prozess(i.property, i.humanID, i.hostParameter));
				}
			}

            properties = properties.OrderBy(o => o.Property).ToList();

			foreach (Prozess p in properties)
			{
				StackLayout stack = new StackLayout { Orientation = StackOrientation.Horizontal };

				ButtonFlatGray b = new ButtonFlatGray()
				{
					Text = p.Property + " ID " + p.KennlinienID.ToString(),
                    Style = (Style)Application.Current.Resources["Button_Menu"],
                    HorizontalOptions = LayoutOptions.FillAndExpand
				};

				b.Clicked += (a, e) =>
				{
					NextStep(6, p);
				};

				stack.Children.Add(b);

				SvgCachedImage c = new SvgCachedImage()
				{
					Source = "resource://TorroVik.Utils.Images.info_circle_blue.svg?assembly=TorroVik.Utils",
					VerticalOptions = LayoutOptions.Center,
					HeightRequest = 32,
                    WidthRequest = 32
				};

				TapGestureRecognizer tap = new TapGestureRecognizer();
				tap.Tapped += (s, e) =>
				{
					infoProperty(p.Property);
				};
				c.GestureRecognizers.Add(tap);

				stack.Children.Add(c);

				ButtonStackProperty.Children.Add(stack);
			}
		}

		private void infoProperty(string p)
		{
            // The property is turned into a resource key, so "a b+" becomes "a_bplus".
            p = p.Replace(" ", "_");
            p = p.Replace("+", "plus");

            // "mix" under the CMT process uses its own key instead of the shared "mix" text.
            if (((MigMagModel)BindingContext).Process == "CMT" && p == "mix")
            {
                p = "MIG_CMT_mix";
            }

            // GetString gives null when the key is missing, and the check below then falls back to
            // property_default.
            string content = AppResources.ResourceManager.GetString(p);

            if (Navigation.NavigationStack.Count == 0 || Navigation.NavigationStack.Last().GetType() != typeof(HTML_Page))
            {
                if (content != null)
                {
                    Navigation.PushAsync(new HTML_Page(AppResources.Information, content));
                }
                else
                {
                    Navigation.PushAsync(new HTML_Page(AppResources.Information, AppResources.property_default));
                }
                // This logs the derived key, while infoProzess logs the process name with a "MIG "
                // prefix.
                FirebaseAnalytics.LogShowInformation(p);
            }
		}
	}
}
