/*
 * A numeric entry for the job value identified by valueId. Its bounds come from the constructor or
 * from the range and fixed-step rules stored for that id. Text is clamped into [min, max] when the
 * field loses focus or when set through setTextWithCheck, and TextChangedAfterCheck is raised
 * after each check.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Torvavel.Tpsi.Jobs;
using Xamarin.Forms;

namespace TorroVik.Utils.CustomViews
{
    public class JobEntry:Entry
    {
		public EventHandler TextChangedAfterCheck { get; set; }
        public int valueId;
        public float min, max, step;
        public JobEntry(
				int valueId, 
				IReadOnlyDictionary<int, TpsiJobValueChangeRule[]> changeRules, 
				float minValue = Single.MinValue, 
				float maxValue = Single.MaxValue 
				)
        {
            VerticalOptions = LayoutOptions.CenterAndExpand;
            HorizontalOptions = LayoutOptions.FillAndExpand;
            FontAttributes = Xamarin.Forms.FontAttributes.Bold;
            FontSize = 15;
            Keyboard = Keyboard.Numeric;
            HorizontalTextAlignment = TextAlignment.End;
            min = minValue;
            max = maxValue;
            // Runs after min and max receive the passed bounds, so matching rules can replace
            // them.
            generateParameters(minValue, maxValue, valueId, changeRules);
            this.valueId = valueId;
            Unfocused += newText;
        }

        /// <summary>
        /// Empty text becomes min. A value such as "12,5" is read as 12.5 and, with max 10,
        /// replaced by "10". Text that does not parse also becomes min, and in-range text stays
        /// exactly as typed.
        /// </summary>
        private void newText(object sender, FocusEventArgs e)
        {
            if (String.IsNullOrEmpty(Text))
            {
                // With no bounds passed and no matching rule, min is Single.MinValue, so an empty
                // field fills with that number.
                Text = min.ToString();
            }
            else
            {
                try
                {
                    // Commas become dots, so values typed with a comma, or produced by ToString in
                    // a comma-decimal culture, still parse under the invariant culture.
                    Single d = Single.Parse(Text.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                    if (d > max)
                    {
                        Text = max.ToString();
                    }
                    else if (d < min)
                    {
                        Text = min.ToString();
                    }
                }
                catch (Exception ex)
                {
                    Text = min.ToString();
                }
            }
			TextChangedAfterCheck?.Invoke( this, e );
        }

        private void generateParameters(float minValue, float maxValue, int valueId, IReadOnlyDictionary<int, TpsiJobValueChangeRule[]> changeRules)
        {
            TpsiJobValueChangeRule[] changeRule;
            if (changeRules.TryGetValue(valueId, out changeRule))
            {
                foreach(var rule in changeRule)
                {
                    var rangeRule = rule as RangeConstraintChangeRule;
                    if (rangeRule != null)
                    {
                        // If either bound was left at its default, both are taken from the rule,
                        // so a single supplied bound is overwritten too. For example, minValue 0
                        // with a 1..10 rule gives min 1 and max 10. With several rules, the last
                        // one wins.
                        if(minValue == Single.MinValue || maxValue == Single.MaxValue)
                        {
                            min = rangeRule.MinValue;
                            max = rangeRule.MaxValue;
                        }
                        continue;
                    }
                    var stepRule = rule as FixedStepChangeRule;
                    if (stepRule != null)
                    {
                        if (minValue == Single.MinValue || maxValue == Single.MaxValue)
                        {
                            min = stepRule.MinValue;
                            max = stepRule.MaxValue;
                        }
                    }
                }
            }
        }

		/*===================================================================*\ 
		|* 							Methods
		\*===================================================================*/

		public void setTextWithCheck( string text )
		{
			// Clamps the same way as the focus handler, except that unparseable text throws from
			// Single.Parse to the caller and in-range text is assigned unchanged.
			if ( String.IsNullOrEmpty( text ) )
			{
				Text = min.ToString();
			}
			else
			{
				Single d = Single.Parse( text.Replace(',','.'), System.Globalization.CultureInfo.InvariantCulture.NumberFormat );
				if ( d > max )
				{
					Text = max.ToString();
				}
				else if ( d < min )
				{
					Text = min.ToString();
				}
				else
				{
					Text = text;
				}
			}

			TextChangedAfterCheck?.Invoke( this, EventArgs.Empty );
		}
    }
}
