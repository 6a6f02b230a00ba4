/*
 * Shows calculated values for the model passed in through BusinessObject and lets the user pick
 * one of its precomputed variants with a slider. Setting BusinessObject dumps the model to debug
 * output, binds the labels, entry and slider to model properties, and hooks the slider. Each
 * slider change finds the ListVd index nearest CalcVd, rebuilds texts, layer flags and two-value
 * ranges from the lists at that index, then saves the model. The start buttons confirm, publish
 * this view and the model into Configuration.ObjectParameter, and tag the model.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using TorroVik.MigMagWizard.Model;
using static Torvavel.Synergiclines.Synergiclines.Synergicline;
using Rg.Plugins.Popup.Services;
using TorroVik.Utils.Services;
using TorroVik.MigMagWizard.Detail;
using TorroVik.Utils.Base;
using TorroVik.Utils.Plugins;
using TorroVik.Utils.Licensing;
using TorroVik.Utils;
using System.Collections.ObjectModel;
using TorroVik.Projektmanager.Services.Plugins;
using TorroVik.Utils.Resources;
using TorroVik.Utils.CustomViews;
using TorroVik.Utils.CustomViews.Popup;

namespace TorroVik.MigMagWizard.Steps
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Step7 : ContentView
	{
		/// <summary>
		/// Set only through BusinessObject, and every handler below reads it, so the setter must
		/// run first.
		/// </summary>
		private MigMagModel _businessObject;
		public MigMagModel BusinessObject
		{
			set
			{
				_businessObject = value;

				// INFO: Hier werden die Übergabeparameter für den Benutzer abgefangen
				// dabei sind die Arrays von Objekten und die Ausgabe des counts entscheidend
				System.Diagnostics.Debug.Print("Lagen:  " + _businessObject.CalcLayers);
				System.Diagnostics.Debug.Print("q=v l/60:  " + _businessObject.CalcQ);
				System.Diagnostics.Debug.Print("v_wire m/min :  " + _businessObject.CalcVwire);
				System.Diagnostics.Debug.Print("time_op s:  " + _businessObject.CalcTBetriebsdauer);
				System.Diagnostics.Debug.Print("T0 En MJ/m:  " + _businessObject.CalcT0);
				System.Diagnostics.Debug.Print("Strom A:  " + _businessObject.PrimaryAAvg);
				System.Diagnostics.Debug.Print("Spannung V:  " + _businessObject.PrimaryULinear);
				System.Diagnostics.Debug.Print("_nahtdetail:   " + _businessObject.PrimaryLiftarc);
				System.Diagnostics.Debug.Print("Kennlininenstring:  " + _businessObject.Kennlinie);
				System.Diagnostics.Debug.Print("Lagenliste  ");

				// Only the ListArcType loops and counts are wrapped in try. A null list among the
				// other loops throws out of the setter before any binding below is made.
				foreach (int liste in _businessObject.ListVwire) { System.Diagnostics.Debug.Print("_listvwire:   " + liste + "     "); }
				foreach (int liste in _businessObject.ListQ) { System.Diagnostics.Debug.Print("_listq:   " + liste + "     "); }
				foreach (double liste in _businessObject.ListVd) { System.Diagnostics.Debug.Print("_listvd:   " + liste + "    "); }
				try { foreach (int liste in _businessObject.ListArcType) { System.Diagnostics.Debug.Print("_listarctype:   " + liste + "    "); } } catch { }
				try { foreach (int liste in _businessObject.ListArcTypeUi) { System.Diagnostics.Debug.Print("_listarctypeui:   " + liste + "    "); } } catch { }

				foreach (int trans in _businessObject.TransitonLs) { System.Diagnostics.Debug.Print("_translist:  " + trans + "    "); }
				foreach (float trans in _businessObject.TransitionThickness) { System.Diagnostics.Debug.Print("_transithick:  " + trans + "    "); }
				foreach (double trans in _businessObject.Tp2Calc) { System.Diagnostics.Debug.Print("Tp2Calc:  " + trans + "    "); }
				foreach (int trans in _businessObject.PrimaryAActual) { System.Diagnostics.Debug.Print("PrimaryAActual:  " + trans + "    "); }
				foreach (int trans in _businessObject.PrimaryAPeak) { System.Diagnostics.Debug.Print("PrimaryAPeak:  " + trans + "    "); }
				foreach (int trans in _businessObject.PrimaryAAvg) { System.Diagnostics.Debug.Print("PrimaryAAvg:  " + trans + "    "); }
				foreach (int trans in _businessObject.PrimaryAMin) { System.Diagnostics.Debug.Print("PrimaryAMin:  " + trans + "    "); }
				foreach (int trans in _businessObject.PrimaryULinear) { System.Diagnostics.Debug.Print("ListUl:  " + trans + "    "); }
				foreach (int trans in _businessObject.PrimaryWireFeedSpeed) { System.Diagnostics.Debug.Print("PrimaryWFSpeed:  " + trans + "    "); }



				System.Diagnostics.Debug.Print("count Lagen:  " + _businessObject.ListVd.Count);
				System.Diagnostics.Debug.Print("count Vwire:  " + _businessObject.ListVwire.Count);
				System.Diagnostics.Debug.Print("count Q:  " + _businessObject.ListQ.Count);

				try { System.Diagnostics.Debug.Print("count Arc Type:  " + _businessObject.ListArcTypeUi.Count); } catch { }
				try { System.Diagnostics.Debug.Print("count Arc Type:  " + _businessObject.ListArcType.Count); } catch { }
				System.Diagnostics.Debug.Print("count time_2d:  " + _businessObject.TransitonLs.Count);
				System.Diagnostics.Debug.Print("count time_3d:  " + _businessObject.TransitionThickness.Count);
				System.Diagnostics.Debug.Print("count time_3d:  " + _businessObject.Tp2Calc.Count);
				System.Diagnostics.Debug.Print("count actual:  " + _businessObject.PrimaryAActual.Count);
				System.Diagnostics.Debug.Print("count peak:  " + _businessObject.PrimaryAPeak.Count);
				System.Diagnostics.Debug.Print("count tmin:  " + _businessObject.PrimaryAAvg.Count);
				System.Diagnostics.Debug.Print("count avg:  " + _businessObject.PrimaryAMin.Count);
				System.Diagnostics.Debug.Print("count UL:  " + _businessObject.PrimaryULinear.Count);



				// Binding für Parameter
				LabelV.BindingContext = _businessObject;
				// Each control gets the model as its own BindingContext plus one property path;
				// UnitMab, UnitMinTp and UnitMaxTp all show CalcTp1.
				LabelV.SetBinding(Label.TextProperty, new Binding("TextVelocity"));

				UnitVd.BindingContext = _businessObject;
				UnitVd.SetBinding(Label.TextProperty, new Binding("CalcVd"));

				UnitV.BindingContext = _businessObject;
				UnitV.SetBinding(Label.TextProperty, new Binding("CalcVwire"));

				UnitMab.BindingContext = _businessObject;
				UnitMab.SetBinding(Label.TextProperty, new Binding("CalcTp1"));

				LabelStrom.BindingContext = _businessObject;
				LabelStrom.SetBinding(Label.TextProperty, new Binding("PrimaryAAvg"));

				LabelSpannung.BindingContext = _businessObject;
				LabelSpannung.SetBinding(Label.TextProperty, new Binding("PrimaryULinear"));

				UnitQ.BindingContext = _businessObject;
				UnitQ.SetBinding(Label.TextProperty, new Binding("CalcQText"));

				UnitMinTp.BindingContext = _businessObject;
				UnitMinTp.SetBinding(Label.TextProperty, new Binding("CalcTp1"));

				UnitMaxTp.BindingContext = _businessObject;
				UnitMaxTp.SetBinding(Label.TextProperty, new Binding("CalcTp1"));

				EntryTp.BindingContext = _businessObject;
				EntryTp.SetBinding(DecimalEntry.ValueProperty, new Binding("CalcTp2"));

				UnitT0.BindingContext = _businessObject;
				UnitT0.SetBinding(Label.TextProperty, new Binding("CalcT0Text"));

				LabelTime.BindingContext = _businessObject;
				LabelTime.SetBinding(Label.TextProperty, new Binding("CalcTBetriebsdauerText"));

				Time2D.BindingContext = _businessObject;
				Time2D.SetBinding(LabelHtml.HTMLTextProperty, new Binding("CalcTJoin2lhigh"));

				Time3D.BindingContext = _businessObject;
				Time3D.SetBinding(LabelHtml.HTMLTextProperty, new Binding("CalcTJoin3lhigh"));

				SliderVd.BindingContext = _businessObject;
				// The handler below reads the selected value from the model's CalcVd, not from the
				// slider itself.
				SliderVd.SetBinding(RangeSliderWithEffect.ValueProperty, new Binding("CalcVd"));

				// The whole handler sits in one try block. An out-of-range index or a null list
				// stops the update where it fails, keeps earlier assignments and is only logged.
				SliderVd.ValueChanged += (sender, e) =>
				{
					try
					{

						// Index of the dragged thumb; it decides how many entries of ListLayers
						// are switched on further down.
						int akt = SliderVd.ActiveThumbIndex;

						MigMagModel actual = _businessObject;
						System.Diagnostics.Debug.Print("actual vd:   " + actual.CalcVd);
						double selectVd = actual.CalcVd;
						// Scales to whole thousandths before comparing: ListVd 0.25, 0.30, 0.35
						// and CalcVd 0.31 become 250, 300, 350 and 310, giving index 1. That index
						// then selects from every index-aligned list below.
						List<int> list = (from info in actual.ListVd select (int)(Math.Round((info) * 1000))).ToList();
						int closest = ClosestNumberIndex(list, (int)Math.Round((selectVd) * 1000));

						// CalcT0 holds thousandths shown with three decimals, so 1234 becomes
						// 1.234 followed by the unit text.
						double erg_t0 = (actual.CalcT0[closest] / 1000.0);
						string result_t0 = erg_t0.ToString("0.000") + " " + AppResources.Unit_MJ_per_m_Text;

						// Seconds become hh:mm:ss, so 3725 gives 01:02:05. hh is only the hours
						// component, so whole days are not shown.
						int erg = actual.CalcTBetriebsdauer[closest];
						TimeSpan t = TimeSpan.FromSeconds(erg);
						string result = "" + t.ToString(@"hh\:mm\:ss");

						if (_businessObject.CalcLayers > 0)
						{
							List<string> temp_tjoin2l = new List<string>();
							List<string> temp_tjoin3l = new List<string>();


							// Layers are added from the last index down, so element 0 is the value
							// at layer index CalcLayers - 1, and that value becomes
							// CalcTJoin2lhigh.
							for (int i = _businessObject.CalcLayers; i > 0; i--)
							{
								temp_tjoin2l.Add(_businessObject.CalcTJoin2l[closest, (i - 1)].ToString());
							}

							_businessObject.CalcTJoin2lhigh = temp_tjoin2l[0];

							// Same order for CalcTJoin3l, so CalcTJoin3lhigh is its value at layer
							// index CalcLayers - 1.
							for (int i = _businessObject.CalcLayers; i > 0; i--)
							{
								temp_tjoin3l.Add(_businessObject.CalcTJoin3l[closest, (i - 1)].ToString());
							}

							_businessObject.CalcTJoin3lhigh = temp_tjoin3l[0];


							// Flags every layer after the active thumb false and every layer up to
							// it true. For example, four layers and thumb 1 give true, true,
							// false, false.
							for (int i = _businessObject.ListLayers.Length - 1; i >= akt + 1; i--)
							{
								_businessObject.ListLayers[i] = false;
							}
							for (int i = 0; i <= akt; i++)
							{
								_businessObject.ListLayers[i] = true;
							}
						}

						// Each collection is replaced by a new ObservableCollection copied from
						// itself, and its text is set from the chosen index.
						actual.CalcTBetriebsdauer = new ObservableCollection<int>(actual.CalcTBetriebsdauer);
						actual.CalcTBetriebsdauerText = result;

						actual.CalcT0 = new ObservableCollection<int>(actual.CalcT0);
						actual.CalcT0Text = result_t0;

						actual.CalcQ = new ObservableCollection<int>(actual.CalcQ);
						actual.CalcQText = "" + actual.ListQ[closest];

						actual.CalcVwire = new ObservableCollection<int>(actual.CalcVwire);
						actual.CalcVwireText = "" + actual.ListVwire[closest];

						// Rounded host parameter value, subtracted from ListA entries below to
						// form the lower end of the current ranges.
						int wert = (int)Math.Round(actual.Kennlinie.Hostparameter[311].Value.Value);

						actual.TransitionThickness = actual.ListTransition.ToList();
						actual.TransitonLs = actual.ListTransitionLs.ToList();

						// With more than one layer, the middle point lowers CalcTp2 at the index
						// by the destination slider's Value[2] minus Value[1]. That amount is
						// scaled by how far this CalcTp2 lies below the rounded maximum, relative
						// to the rounded max-to-min span.
						if (_businessObject.CalcLayers > 1)
						{
							actual.Tp2Calc =
							  new List<double>(
								  new double[]{
							 0,
							 (actual.CalcTp2[closest]) - ((destinationSliderVd.Value[2]) - destinationSliderVd.Value[1]) /
								 (max2(_businessObject.CalcTp2) - min2(_businessObject.CalcTp2)) *
								 (max2(_businessObject.CalcTp2) - actual.CalcTp2[closest]),
							 actual.CalcTp2[closest]});
						}
						else
						{
							actual.Tp2Calc = new List<double>(new double[] { 0, actual.CalcTp2[closest] });
						}

						// Each range is a two-element list, lower then upper. PrimaryAPeak reads
						// ListA five places after the index, so ListA needs at least closest + 6
						// entries or this line throws.
						actual.PrimaryAActual = new List<int>(new int[] { actual.ListA.ToList()[closest] - wert, actual.ListA.ToList()[closest] });
						actual.PrimaryAPeak = new List<int>(new int[] { actual.ListA.ToList()[closest + 5] - wert, actual.ListA.ToList()[closest + 5] });
						actual.PrimaryULinear = new List<int>(new int[] { actual.ListUl.ToList()[closest] - 2, actual.ListUl.ToList()[closest] });
						actual.PrimaryWireFeedSpeed = new List<int>(new int[] { actual.ListVwire.ToList()[closest] - 2, actual.ListVwire.ToList()[closest] });

						// Without PrimaryLiftarc, the minimum range runs from ListLimit minus 80
						// to ListLimit minus 60, so 300 gives 220 to 240. With PrimaryLiftarc,
						// both ranges are fixed values.
						if (_businessObject.PrimaryLiftarc == false)
						{
							actual.PrimaryAAvg = new List<int>(new int[] { actual.ListA.ToList()[closest] - wert, actual.ListA.ToList()[closest] });
							actual.PrimaryAMin = new List<int>(new int[] { actual.ListLimit.ToList()[closest] - 80, actual.ListLimit.ToList()[closest] - 60 });
						}
						else
						{
							actual.PrimaryAAvg = new List<int>(new int[] { 200, 210 });
							actual.PrimaryAMin = new List<int>(new int[] { 80, 110 });
						}

						// The model's BindingContext is cleared and set back to the model, so it
						// changes twice instead of receiving the same object; the pair repeats
						// after Save.
						actual.BindingContext = default(MigMagModel);
						actual.BindingContext = actual;
						System.Diagnostics.Debug.Print("before save");
						actual.Save(); // vollständiges objekt speichern
						System.Diagnostics.Debug.Print("after save");


						actual.BindingContext = default(MigMagModel);
						actual.BindingContext = actual;
					}
					catch (Exception ex)
					{
						System.Diagnostics.Debug.Print("SliderVd ValueChanged Fehler:  " + ex);
					}

				};
			}
		}
		private int _kapitel;
		public int Kapitel
		{
			get { return _kapitel; }
			set { _kapitel = value; }
		}

		/// <summary>
		/// Convert.ToInt32 rounds halves to even, so 2.5 gives 2, and an empty list throws.
		/// </summary>
		public int min2(List<double> zahlen)
		{
			return Convert.ToInt32(zahlen.Min());
		}
		/// <summary>
		/// Same rounding for the largest value, so 3.5 gives 4, and an empty list throws.
		/// </summary>
		public int max2(List<double> zahlen)
		{
			return Convert.ToInt32(zahlen.Max());
		}

		/// <summary>
		/// Linear scan for the index nearest the target. The strict comparison keeps the first of
		/// equally near entries, so 100, 200 with target 150 gives 0, and an empty list returns 0.
		/// </summary>
		public int ClosestNumberIndex(List<int> list, int target)
		{
			var closestIndex = 0;
			for (var i = 0; i < list.Count; i++)
			{
				if (Math.Abs(target - list[i]) < Math.Abs(target - list[closestIndex]))
				{
					closestIndex = i;
				}
			}
			return closestIndex;
		}

		public event ProcessConfirmedEventHandler RequestNext;
		public event ProcessInfoEventHandler RequestInfo;
		public event ProcessBackEventHandler RequestBack;

		//INFO: Button Abbrechen
		void BtnBack_Tap(System.Object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Acts only after the user confirms. LoadData publishes the objects first, so with a
		/// license state other than OK or OfflineLicense they are still published but the model
		/// stays untagged.
		/// </summary>
		async void BtnStep7_Tap_ProcessStart(System.Object sender, System.EventArgs e)
		{
			if (await Facade.Instance.DisplayAlert(AppResources.Interspot, AppResources.Please_connect_wf, AppResources.Yes, AppResources.No))
			{
				LoadData();
				if (LicenceService.Instance.LicenseState == LicenceState.OK || LicenceService.Instance.LicenseState == LicenceState.OfflineLicense)
				{
					// INFO: HIER ROUTE ZUM ABGLEICH PRÜFEN
					this._businessObject.Tag = "withoutrouteinspection";
				}
			}
		}

		/// <summary>
		/// Same flow as the process start button, with its own save prompt and the tag sparc_Check.
		/// </summary>
		async void BtnStep7_Tap(object sender, System.EventArgs e)
		{
			if (await Facade.Instance.DisplayAlert(AppResources.Interspot_save, AppResources.Please_connect_wf_save, AppResources.Yes, AppResources.No))
			{
				LoadData();
				if (LicenceService.Instance.LicenseState == LicenceState.OK || LicenceService.Instance.LicenseState == LicenceState.OfflineLicense)
				{
					// INFO: HIER SPARC CHECKER !!!!
					_businessObject.Tag = "sparc_Check";
				}
			}
		}

		/// <summary>
		/// With PrimaryLiftarc, the alert is awaited before the liftarc image is set; otherwise the
		/// plain image is set with no alert.
		/// </summary>
		public async void ToggleNahtdetail_Tapped(object sender, EventArgs e)
		{
			if (_businessObject.PrimaryLiftarc == true)
			{
				await Facade.Instance.DisplayAlert(AppResources.Nahtdetail, AppResources.Liftarc_info, AppResources.Ok, null);
				NahtDetail.Source = "nahtdetail_liftarc.svg";
			}
			else
			{
				NahtDetail.Source = "nahtdetail.svg";
			}
		}

		/// <summary>
		/// Uses the first non-negative ListArcType entry, so -1, 3, 2 gives 3 and the dynamic text.
		/// If no entry is non-negative, First throws.
		/// </summary>
		public async void Arctyp_Tapped(object sender, EventArgs e)
		{
			if (_businessObject.ListArcType.First(c => !(c < 0)) == 2)
			{
				await Facade.Instance.DisplayAlert(AppResources.Arctype, AppResources.Arc_pulse_dynamic, AppResources.Ok, null);
			}
			else if (_businessObject.ListArcType.First(c => !(c < 0)) == 3)
			{
				await Facade.Instance.DisplayAlert(AppResources.Arctype, AppResources.Arc_pulse_dynamic, AppResources.Ok, null);
			}
			else
			{
				await Facade.Instance.DisplayAlert(AppResources.Arctype, AppResources.Arc_pulse_synergic, AppResources.Ok, null);
			}
		}

		/// <summary>
		/// Raises RequestInfo with the general info text; SliderInfo_Tapped and Changelagen_Tapped
		/// do the same with their own texts.
		/// </summary>
		void BtnStep7_TapInfo(object sender, System.EventArgs e)
		{
			RequestInfo(this, new ProcessInfoEventArgs
			{
				InfoText = AppResources.Infobutton
			});
		}

		public void SliderInfo_Tapped(object sender, EventArgs e)
		{
			RequestInfo(this, new ProcessInfoEventArgs
			{
				InfoText = AppResources.VdInfo
			});
		}
		/// <summary>
		/// Parses the text as a float in the current culture, raises it to at least 2.0, then
		/// rounds to one decimal: 1.5 gives 2.0 and 3.46 gives 3.5. Unparseable text throws.
		/// </summary>
		void UpdateValue(object sender, System.EventArgs e)
		{
			if (!string.IsNullOrWhiteSpace(EntryTp.Text))
			{
				_businessObject.CalcTp2 = Math.Round(Math.Max((Convert.ToSingle(EntryTp.Text)), 2.0), 1);
			}
		}
		public void Changelagen_Tapped(object sender, EventArgs e)
		{
			RequestInfo(this, new ProcessInfoEventArgs
			{
				InfoText = AppResources.Changelayers
			});
		}

		/// <summary>
		/// Creates the shared dictionary when missing, then stores this view and the model under
		/// Step7 and MigMagModel, replacing values from an earlier call.
		/// </summary>
		private void LoadData()
		{
			if (Configuration.ObjectParameter == null) Configuration.ObjectParameter = new Dictionary<string, object>();
			Configuration.ObjectParameter[nameof(Step7)] = this;

			Configuration.ObjectParameter[nameof(MigMagModel)] = _businessObject;
		}
	}
}
