/*
 * Builds this page's view tree in code. Styles go into a page resource dictionary. An input grid
 * holds hose package and ground cable length and cross-section entries and a transitions picker,
 * followed by a gray result frame and No/Yes buttons, all inside a scroll view. Bindings supply
 * the values, and the entries and buttons raise Completed and Pressed events on this class.
 */
using System.Collections.Generic;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Svg.Forms;

namespace TorroVik.Utils.ArcSensor.SetupArcSensorWizardModelDetail.RCompensationDetail
{
	/// <summary>
	/// Seite zur Berechnung eines neuen R-Werts aus Länge und Querschnitt von Schlauchpaket und Massekabel
	/// sowie der Anzahl der Übergänge
	/// </summary>
	public partial class RCompensationCalculation : ContentPage
	{
		private DecimalEntry Length, CrossSection, LengthMasse, CrossSectionMasse;
		private Picker TransitionsPicker;
		private Label Solution;

		/// <summary>
		/// "Button_Blue" is looked up before Resources is assigned, so it must come from
		/// application resources.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new ResourceDictionary();
			resources.Add("pickerValue", new Style(typeof(Picker))
			{
				Setters =
				{
					new Setter { Property = Picker.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Default, typeof(Picker)) },
					new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start },
					new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center }
				}
			});
			resources.Add("entryLabel", new Style(typeof(Label))
			{
				Setters =
				{
					new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Default, typeof(Label)) },
					new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start },
					new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center }
				}
			});
			resources.Add("entryHeaderLabel", new Style(typeof(Label))
			{
				Setters =
				{
					new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Large, typeof(Label)) },
					new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
					new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start },
					new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center }
				}
			});
			resources.Add("entryHeaderValue", new Style(typeof(Entry))
			{
				Setters =
				{
					new Setter { Property = Entry.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Large, typeof(Entry)) },
					new Setter { Property = Entry.FontAttributesProperty, Value = FontAttributes.Bold },
					new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Fill },
					new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center }
				}
			});
			resources.Add("entryValue", new Style(typeof(Entry))
			{
				Setters =
				{
					new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Fill },
					new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center }
				}
			});
			resources.Add("entryButton", new Style(typeof(Button))
			{
				BasedOn = (Style)FindResource("Button_Blue"),
				Setters =
				{
					new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d },
					new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Fill },
					new Setter { Property = VisualElement.WidthRequestProperty, Value = 100d }
				}
			});
			resources.Add("storeButton", new Style(typeof(Button))
			{
				BasedOn = (Style)FindResource("Button_Blue"),
				Setters =
				{
					new Setter { Property = VisualElement.HeightRequestProperty, Value = 40d },
					new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Start },
					new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Fill }
				}
			});
			Resources = resources;

			Title = Translate("ArcSenseSetupCalcTitle");
			ControlTemplate = (ControlTemplate)FindResource("SubWindowTemplate");
			SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
			BackgroundColor = (Color)FindResource("PageBackground");

			// Eingaben: Schlauchpaket, Massekabel, Übergänge
			var inputGrid = new Grid { RowSpacing = 0 };
			for (int i = 0; i < 8; i++)
				inputGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			inputGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(32) });
			inputGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200) });
			inputGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			Place(inputGrid, CreateHeaderLabel("ArcSenseSetupHosePackage"), 0, 0, 3);
			Place(inputGrid, CreateIcon("length.svg"), 1, 0);
			Place(inputGrid, CreateLabel("ArcSenseSetupLength"), 1, 1);
			Length = CreateValueEntry("Length");
			Length.Completed += Length_Completed;
			Place(inputGrid, Length, 1, 2);
			Place(inputGrid, CreateIcon("cross_section.svg"), 2, 0);
			Place(inputGrid, CreateLabel("ArcSenseSetupCrossSection"), 2, 1);
			CrossSection = CreateValueEntry("CrossSection");
			CrossSection.Completed += CrossSection_Completed;
			Place(inputGrid, CrossSection, 2, 2);

			Place(inputGrid, CreateHeaderLabel("ArcSenseSetupGroundCable"), 3, 0, 3);
			Place(inputGrid, CreateIcon("length.svg"), 4, 0);
			Place(inputGrid, CreateLabel("ArcSenseSetupLength"), 4, 1);
			LengthMasse = CreateValueEntry("LengthMasse");
			LengthMasse.Completed += LengthMasse_Completed;
			Place(inputGrid, LengthMasse, 4, 2);
			Place(inputGrid, CreateIcon("cross_section.svg"), 5, 0);
			Place(inputGrid, CreateLabel("ArcSenseSetupCrossSection"), 5, 1);
			CrossSectionMasse = CreateValueEntry("CrossSectionMasse");
			CrossSectionMasse.Completed += CrossSectionMasse_Completed;
			Place(inputGrid, CrossSectionMasse, 5, 2);

			Place(inputGrid, CreateHeaderLabel("ArcSenseSetupTransitions"), 6, 0, 3);
			Place(inputGrid, CreateIcon("transitions.svg"), 7, 0);
			Place(inputGrid, CreateLabel("ArcSenseSetupNumber"), 7, 1);
			TransitionsPicker = new Picker();
			TransitionsPicker.SetBinding(Picker.ItemsSourceProperty, "TransitionsList");
			TransitionsPicker.SetBinding(Picker.SelectedItemProperty, "SelectedTransition");
			Place(inputGrid, TransitionsPicker, 7, 2);

			// Ergebnis
			var solutionGrid = new Grid { Margin = new Thickness(8, 0) };
			solutionGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			solutionGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			solutionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(212) });
			solutionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20) });
			solutionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var solutionLabel = CreateLabel("ArcSenseSetupCalcSolution");
			solutionLabel.TextColor = Color.White;
			Place(solutionGrid, solutionLabel, 0, 0);
			Solution = new Label();
			Solution.SetBinding(Label.TextProperty, "Solution");
			Solution.Style = (Style)FindResource("entryHeaderValue");
			Solution.FontAttributes = FontAttributes.Bold;
			Solution.TextColor = Color.White;
			Place(solutionGrid, Solution, 0, 2);

			var solutionFrame = new Frame
			{
				CornerRadius = 10f,
				OutlineColor = Color.Gray,
				BackgroundColor = Color.Gray,
				Padding = new Thickness(0),
				Margin = new Thickness(0, 20),
				Content = solutionGrid
			};

			var applyLabel = new Label
			{
				Text = Translate("ArcSenseSetupApplyNewR"),
				HorizontalTextAlignment = TextAlignment.Center,
				Margin = new Thickness(0, 0, 0, 20)
			};

			// Nein / Ja
			var buttonGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0, 0, 0, 20)
			};
			buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			var noButton = new Button
			{
				Text = Translate("No"),
				Style = (Style)FindResource("Button_Borderless"),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			noButton.Pressed += Back_Pressed;
			noButton.SetBinding(VisualElement.IsEnabledProperty, "IsPreviousStepPossible");
			Place(buttonGrid, noButton, 0, 0);

			var yesButton = new Button { Text = Translate("Yes") };
			yesButton.Pressed += Calculate_Pressed;
			yesButton.Style = (Style)FindResource("entryButton");
			yesButton.HorizontalOptions = LayoutOptions.FillAndExpand;
			Place(buttonGrid, yesButton, 0, 1);

			var stack = new StackLayout { Margin = new Thickness(15, 0) };
			stack.Children.Add(inputGrid);
			stack.Children.Add(solutionFrame);
			stack.Children.Add(applyLabel);
			stack.Children.Add(buttonGrid);

			Content = new ScrollView { Content = stack };
		}

		/// <summary>
		/// Page resources take precedence over application resources. An unknown key throws, which
		/// aborts building the page.
		/// </summary>
		private object FindResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}

		private static string Translate(string key)
		{
			return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
		}

		/// <summary>
		/// A span of 1 is the default, so it is only set when wider.
		/// </summary>
		private static void Place(Grid grid, View view, int row, int column, int columnSpan = 1)
		{
			Grid.SetRow(view, row);
			Grid.SetColumn(view, column);
			if (columnSpan > 1)
				Grid.SetColumnSpan(view, columnSpan);
			grid.Children.Add(view);
		}

		private Label CreateHeaderLabel(string textKey)
		{
			return new Label
			{
				Text = Translate(textKey),
				Style = (Style)FindResource("entryHeaderLabel"),
				Margin = new Thickness(0, 15, 0, 0)
			};
		}

		private Label CreateLabel(string textKey)
		{
			return new Label
			{
				Text = Translate(textKey),
				Style = (Style)FindResource("entryLabel")
			};
		}

		private static SvgCachedImage CreateIcon(string imageName)
		{
			return new SvgCachedImage
			{
				Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString(
					"resource://TorroVik.Utils.Images." + imageName + "?assembly=TorroVik.Utils"),
				WidthRequest = 32,
				HeightRequest = 32
			};
		}

		/// <summary>
		/// The numeric keyboard and the Next return key suit consecutive value input.
		/// </summary>
		private DecimalEntry CreateValueEntry(string bindingPath)
		{
			var entry = new DecimalEntry();
			entry.SetBinding(Entry.TextProperty, bindingPath);
			entry.ReturnType = ReturnType.Next;
			entry.Style = (Style)FindResource("entryValue");
			entry.Keyboard = Keyboard.Numeric;
			return entry;
		}
	}
}
