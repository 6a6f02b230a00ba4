/*
 * Provides Xamarin.Forms binding converters. NegateBooleanConverter flips a bool in both
 * directions. StandardUnitConverter turns a stored double into display text and turns edited text
 * back into a value. It reads the application property "SettingIsMetric" on every call: the string
 * "true" keeps metric units, and any other value converts between millimetres and inches using
 * 25.4.
 */
using Torvavel.Tpsi;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace TorroVik.Utils.ValueConverter
{
    #region OffsetValueConverter
    public class NegateBooleanConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed bool; null or any other type throws here.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        #endregion
    }

    public class StandardUnitConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int val;
            // Commas become dots so that "2,5" is read as "2.5". A null value throws here, outside
            // the try block.
            var teststring = value.ToString().Replace(",",".");

            if (!String.IsNullOrEmpty(teststring))
            {
                try
                {
                    // Unboxing needs an actual double; an int, a string or a missing settings key
                    // lands in the catch, which returns 0.0.
                    double pValue = (double)value;

                    var isMetric = Application.Current.Properties["SettingIsMetric"] as string;

                    if (isMetric == "true")
                    {
                        if (teststring.ToString().EndsWith(".")|| teststring.ToString().EndsWith(","))
                            return teststring;

                        // Whole numbers come back as int, so "3" gives 3. Other values are
                        // formatted to one decimal, so 2.46 gives "2.5".
                        if (int.TryParse(teststring, out val))
                            return val;
                        else
                            return pValue.ToString("0.0", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // Divides millimetres by 25.4 to get inches, so 50.8 gives "2.000".
                        return (pValue / 25.4).ToString("0.000", CultureInfo.InvariantCulture);
                    }

                }
                catch (Exception)
                {
                    return 0.0 as double?;
                }
            }
            else
                return 0.0 as double?;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int val;
            var teststring = value.ToString().Replace(",", ".");
            if (!String.IsNullOrEmpty(teststring))
            {
                try
                {
                    // Parsing with the invariant culture after the comma swap accepts both "12,5"
                    // and "12.5".
                    double pValue = double.Parse(teststring, CultureInfo.InvariantCulture);

                    var isMetric = Application.Current.Properties["SettingIsMetric"] as string;

                    if (isMetric == "true")
                    {
                        // Text with a trailing separator, such as "3.", is returned unchanged so
                        // the user can go on typing decimals.
                        if (teststring.EndsWith(".") || teststring.EndsWith(","))
                            return teststring;

                        if (int.TryParse(teststring, out val))
                            return val;
                        else
                            return pValue.ToString("0.0", CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // Multiplies inches by 25.4 to get millimetres, so "2" gives "50.800".
                        return (pValue * 25.4).ToString("0.000", CultureInfo.InvariantCulture);
                    }

                }
                catch (Exception)
                {
                    // Unparseable text such as "abc" leaves the bound source value untouched.
                    return Binding.DoNothing;
                }
            }
            else
                return 0.0 as double?;
        }

        #endregion
    }
    #endregion
}
