/*
 * Decides whether to use metric units from the device's default locale.
 */
using System;
using Android.Content;
using TorroVik.DependecyServices;
using Xamarin.Forms;

[assembly: Dependency(typeof(TorroVik.Droid.DSImplementations.UnitPreferenceImplementation))]
namespace TorroVik.Droid.DSImplementations
{
    public class UnitPreferenceImplementation : IUnitPreference
    {
        public bool IsUsingMetric()
        {
            String ISO3Language = Java.Util.Locale.Default.ISO3Language;
            String ISO3Country = Java.Util.Locale.Default.ISO3Country;
            // Only English language together with the US country code gives imperial; for example
            // "spa" with "USA" still returns true.
            if (ISO3Language == "eng" && ISO3Country == "USA")
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }
}
