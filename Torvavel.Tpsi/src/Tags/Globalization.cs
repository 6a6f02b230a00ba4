/*
 * Translates tag names into the text for a given culture, taken from the tag translations
 * resource, and falls back to the name itself. CultureTranslator wraps this as an F# function
 * bound to one culture.
 */
using System.Globalization;
using Comparers;
using Microsoft.FSharp.Core;

namespace Torvavel.Tpsi.Tags
{
    public static class Globalization
    {
        public static string translate(CultureInfo culture, string name)
        {
            string translated = TagTranslations.ResourceManager.GetString(name, culture);
            // A resource that is missing or empty gives back the untranslated name.
            if (string.IsNullOrEmpty(translated))
            {
                return name;
            }
            return translated;
        }

        public static FSharpFunc<string, string> defaultTranslator
        {
            get
            {
                // This gives the formatter from TagRegistry, not a CultureTranslator.
                return TagRegistry.LocalizedStringFormatter;
            }
        }

        internal sealed class CultureTranslator : FSharpFunc<string, string>
        {
            public CultureInfo culture;

            internal CultureTranslator(CultureInfo culture)
            {
                this.culture = culture;
            }

            /// <summary>
            /// Each call uses the culture fixed when this object was built.
            /// </summary>
            public override string Invoke(string name)
            {
                return Globalization.translate(culture, name);
            }
        }
    }
}
