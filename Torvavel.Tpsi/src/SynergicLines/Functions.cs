/*
 * Reads values out of synergic line records using F# options and sequence helpers. tryFindMapEntry
 * scans map entries for one whose ID equals a given float and turns that entry's name into a value
 * through a converter function. The wire diameter and material lookups call it with a fixed ID and
 * a converter each, and tryFindSynergicLine picks a line by its number. The nested classes are F#
 * function objects that keep their constructor arguments in fields so that the sequence helpers
 * can call them.
 */
using System.Collections.Generic;
using System.Globalization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Synergicline = Torvavel.Synergiclines.Synergiclines.Synergicline;
using MapEntry = Torvavel.Synergiclines.Synergiclines.Synergicline.mapEntry;

namespace Torvavel.Tpsi.SynergicLines
{
    public static partial class Functions
    {
        /// <summary>
        /// TryPick calls the lookup on each entry in order and stops at the first Some. If several
        /// entries share the ID, a later one is used only when conversion of the earlier ones gave
        /// None. The result is None (null) when no entry matches or no conversion succeeds.
        /// </summary>
        public static FSharpOption<T> tryFindMapEntry<T>(IEnumerable<MapEntry> mapEntries, float id, FSharpFunc<string, FSharpOption<T>> converter)
        {
            return SeqModule.TryPick<MapEntry, T>(new MapEntryLookup<T>(id, converter), mapEntries);
        }

        public static FSharpOption<decimal> tryParseWireDiameterMetric(string x)
        {
            decimal value;
            // The German culture reads a comma as the decimal separator, and NumberStyles.Any also
            // admits signs, whitespace, group separators and exponents; for example "1,2" parses
            // to 1.2, which is returned as 0.0012.
            if (decimal.TryParse(x, NumberStyles.Any, new CultureInfo("de"), out value))
            {
                return FSharpOption<decimal>.Some(value / 1000.0m);
            }
            // Null is how the F# None of an option is represented in C#.
            return null;
        }

        public static FSharpOption<decimal> tryFindWireDiameterMetric(Synergicline synLine)
        {
            // The diameter map is searched for the entry with this fixed ID, and that entry's name
            // is turned into a decimal by ParseDecimalConverter.
            return tryFindMapEntry<decimal>(synLine.diameter, 3.7e+35f, new ParseDecimalConverter());
        }

        public static FSharpOption<string> tryFindWireMaterialCEN(Synergicline synLine)
        {
            // The entry's name is turned into the result by StringConverter.
            return tryFindMapEntry<string>(synLine.material, 5.7e+35f, new StringConverter());
        }

        public static FSharpOption<Synergicline> tryFindSynergicLine(int synergicLineNumber, IEnumerable<Synergicline> synergicLines)
        {
            // Returns the first line the matcher accepts, or None when there is none.
            return SeqModule.TryFind<Synergicline>(new SynergicLineNumberMatcher(synergicLineNumber), synergicLines);
        }

        internal sealed class MapEntryLookup<T> : FSharpFunc<MapEntry, FSharpOption<T>>
        {
            /// <summary>
            /// The ID and converter are kept so that Invoke can use them for each entry TryPick
            /// passes in.
            /// </summary>
            public float id;
            public FSharpFunc<string, FSharpOption<T>> converter;

            internal MapEntryLookup(float id, FSharpFunc<string, FSharpOption<T>> converter)
            {
                this.id = id;
                this.converter = converter;
            }

            public override FSharpOption<T> Invoke(MapEntry entry)
            {
                // This is an exact float equality test, so the ID passed in must equal the stored
                // ID exactly.
                if (entry.ID == id)
                {
                    // The converter gets the entry's name, not its ID, and its option is returned
                    // as it is.
                    return converter.Invoke(entry.name);
                }
                return null;
            }
        }

        internal sealed partial class ParseDecimalConverter : FSharpFunc<string, FSharpOption<decimal>>
        {
            internal ParseDecimalConverter()
            {
            }
        }

        internal sealed partial class StringConverter : FSharpFunc<string, FSharpOption<string>>
        {
            internal StringConverter()
            {
            }
        }

        internal sealed partial class SynergicLineNumberMatcher : FSharpFunc<Synergicline, bool>
        {
            /// <summary>
            /// The line number the matcher compares against, kept for its whole life.
            /// </summary>
            public int synergicLineNumber;

            internal SynergicLineNumberMatcher(int synergicLineNumber)
            {
                this.synergicLineNumber = synergicLineNumber;
            }
        }

        internal sealed partial class ReferencePointTest : FSharpFunc<float, bool>
        {
            /// <summary>
            /// Each reference point and value class only stores the float it is built with, for its
            /// calls to use.
            /// </summary>
            public float referencePoint;

            internal ReferencePointTest(float referencePoint)
            {
                this.referencePoint = referencePoint;
            }
        }

        internal sealed partial class ReferencePointCheck : FSharpFunc<float, bool>
        {
            public float referencePoint;

            internal ReferencePointCheck(float referencePoint)
            {
                this.referencePoint = referencePoint;
            }
        }

        internal sealed partial class ReferencePointFilter : FSharpFunc<float, bool>
        {
            public float referencePoint;

            internal ReferencePointFilter(float referencePoint)
            {
                this.referencePoint = referencePoint;
            }
        }

        internal sealed partial class LowerValueMatcher : FSharpFunc<float, bool>
        {
            public float refLowerValue;

            internal LowerValueMatcher(float refLowerValue)
            {
                this.refLowerValue = refLowerValue;
            }
        }

        internal sealed partial class UpperValueMatcher : FSharpFunc<float, bool>
        {
            public float refUpperValue;

            internal UpperValueMatcher(float refUpperValue)
            {
                this.refUpperValue = refUpperValue;
            }
        }
    }
}
