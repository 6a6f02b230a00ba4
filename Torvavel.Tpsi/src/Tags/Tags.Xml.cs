/*
 * Reads tag and constant definitions from XML through the FSharp.Data runtime helpers and turns a
 * numeric tag value into display text. A tags document becomes a map from uid to the definition
 * chosen for a unit system, and a constants document becomes a map from value to label.
 * formatTagWithDefinition combines these pieces. It first tries the constants map on the raw
 * value; otherwise it scales the value by the definition's factor, picks a range to get a format
 * pattern and appends the unit. Formatter pairs are memoized per metadata and unit system in a
 * shared concurrent cache, and several public members expose values held by TagRegistry.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Comparers;
using FSharp.Data.Runtime;
using FSharp.Data.Runtime.BaseTypes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Torvavel.Tpsi.Tags
{
    using TagFormatters = System.Tuple<Microsoft.FSharp.Core.FSharpFunc<Tag<float>, Microsoft.FSharp.Core.FSharpOption<FormattedTagValue>>, Microsoft.FSharp.Core.FSharpFunc<Tag<float>, Microsoft.FSharp.Core.FSharpOption<float>>>;

    public static partial class Xml
    {
        internal static string defaultTagsXml => TagRegistry.TagsXml;

        internal static string defaultConstantsXml => TagRegistry.ConstantsXml;

        /// <summary>
        /// Identity projection passed to XmlRuntime.ConvertArray and ConvertOptional, so child
        /// elements come back as plain elements.
        /// </summary>
        private static XmlElement Self(XmlElement element) => element;

        /// Converts a constants Xml document to a map from value to text
        public static FSharpMap<float, string> toConstantsMap(XmlElement constants)
        {
            // Each "const" child becomes one entry. When several share a val, Map.ofSeq keeps the
            // last one read.
            XmlElement[] constants2 = XmlRuntime.ConvertArray<XmlElement>(constants, "const", Self);
            return MapModule.OfSeq(constants2.Select(ToConstantEntry));
        }

        private static Tuple<float, string> ToConstantEntry(XmlElement constant)
        {
            FSharpOption<string> val = XmlRuntime.TryGetAttribute(constant, "val");
            // A missing or unparsable val makes GetNonOptionalValue fail. The double is narrowed
            // to float, so keys match only values that are equal at single precision.
            float key = (float)TextRuntime.GetNonOptionalValue("Attribute val", TextRuntime.ConvertFloat("", "", val), val);
            // A missing text attribute yields an empty label instead of failing.
            string text = TextRuntime.ConvertString(XmlRuntime.TryGetAttribute(constant, "text"))?.Value ?? "";
            return Tuple.Create(key, text);
        }

        /// Converts Xml content with constants to a map from value to text
        public static FSharpFunc<string, FSharpMap<float, string>> toConstantsMapFromXml => TagRegistry.UnitLabelLookup;

        internal static XmlElement SelectDefinition(XmlElement[] definitions, UnitSystem unitSystem)
        {
            // A lone definition is used for every unit system without checking its system
            // attribute.
            if (definitions.Length == 1)
            {
                return definitions[0];
            }

            // The chosen definition is the one whose system attribute, parsed as a number, equals
            // the unit system's constant. A definition without that attribute parses to None and
            // never matches. Array.find throws when nothing matches, and that includes an empty
            // definitions array.
            FSharpOption<double> systemConstant = FSharpOption<double>.Some(Functions.unitSystemToSystemConstant(unitSystem));
            return ArrayModule.Find(
                FSharpFunc<XmlElement, bool>.FromConverter(def =>
                    LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(
                        TextRuntime.ConvertFloat("", "", XmlRuntime.TryGetAttribute(def, "system")), systemConstant)),
                definitions);
        }

        /// Converts a tags Xml document to a map from tag id to the definition for the unit system
        public static FSharpMap<int, XmlElement> toTagsMap(XmlElement tags, UnitSystem unitSystem)
        {
            XmlElement[] tags2 = XmlRuntime.ConvertArray<XmlElement>(tags, "tag", Self);
            // Tags that share a uid collapse to one entry, the last one read.
            return MapModule.OfSeq(tags2.Select(t => ToTagEntry(t, unitSystem)));
        }

        private static Tuple<int, XmlElement> ToTagEntry(XmlElement tag, UnitSystem unitSystem)
        {
            FSharpOption<string> uid = XmlRuntime.TryGetAttribute(tag, "uid");
            // uid is required and must parse as an integer.
            int id = TextRuntime.GetNonOptionalValue("Attribute uid", TextRuntime.ConvertInteger("", uid), uid);
            // GetChild requires a tagdefinitions child on every tag.
            XmlElement tagDefinitions = XmlRuntime.GetChild(tag, "tagdefinitions");
            XmlElement[] definitions = XmlRuntime.ConvertArray<XmlElement>(tagDefinitions, "definition", Self);
            return Tuple.Create(id, SelectDefinition(definitions, unitSystem));
        }

        public static float factorValue(XmlElement tagDefinition, float value)
        {
            // factor is an optional child element whose text ReadDecimal parses, failing on empty
            // or non-decimal text. Example: value 1500 with factor 0.001 gives 1.5. Without a
            // factor the value is returned unchanged.
            FSharpOption<decimal> parFactor = XmlRuntime.ConvertOptional<decimal>(tagDefinition, "factor", ReadDecimal);

            return parFactor == null ? value : value * (float)parFactor.Value;
        }

        private static decimal ReadDecimal(XmlElement element)
        {
            FSharpOption<string> text = XmlRuntime.TryGetValue(element);
            return TextRuntime.GetNonOptionalValue("Value", TextRuntime.ConvertDecimal("", text), text);
        }

        /// Search for a range using the value formatter
        public static FSharpOption<XmlElement> findFirstNumericRange(XmlElement tagDefinition)
        {
            // A definition without a ranges element has no ranges, so it returns None.
            FSharpOption<XmlElement> ranges = XmlRuntime.ConvertOptional<XmlElement>(tagDefinition, "ranges", Self);
            if (ranges == null)
            {
                return null;
            }

            // The first range that carries a format attribute wins, whatever its bounds.
            return ArrayModule.TryFind(
                FSharpFunc<XmlElement, bool>.FromConverter(HasFormat),
                XmlRuntime.ConvertArray<XmlElement>(ranges.Value, "range", Self));
        }

        private static bool HasFormat(XmlElement range) => XmlRuntime.TryGetAttribute(range, "format") != null;

        /// Search for a range that contains the value
        public static FSharpOption<XmlElement> findNumericRangeByValue(XmlElement tagDefinition, float value)
        {
            FSharpOption<XmlElement> ranges = XmlRuntime.ConvertOptional<XmlElement>(tagDefinition, "ranges", Self);
            if (ranges == null)
            {
                return null;
            }

            // Ranges are tested in document order, and the first match is returned.
            return ArrayModule.TryFind(
                FSharpFunc<XmlElement, bool>.FromConverter(r => MatchValue(r, value)),
                XmlRuntime.ConvertArray<XmlElement>(ranges.Value, "range", Self));
        }

        private static bool MatchValue(XmlElement range, float value)
        {
            // min is parsed as decimal and max as double. Both are narrowed to float before
            // comparing.
            FSharpOption<decimal> valMin = TextRuntime.ConvertDecimal("", XmlRuntime.TryGetAttribute(range, "min"));
            FSharpOption<double> valMax = TextRuntime.ConvertFloat("", "", XmlRuntime.TryGetAttribute(range, "max"));
            FSharpOption<int> tagMin = TextRuntime.ConvertInteger("", XmlRuntime.TryGetAttribute(range, "mintag"));
            FSharpOption<int> tagMax = TextRuntime.ConvertInteger("", XmlRuntime.TryGetAttribute(range, "maxtag"));

            // Both bounds and no tag limits give an inclusive check: min 0 and max 10 accept 0 and
            // 10 and reject 10.5.
            if (valMin != null && valMax != null && tagMin == null && tagMax == null)
            {
                return (float)valMin.Value <= value && (float)valMax.Value >= value;
            }
            // A lower bound plus maxtag, with no max and no mintag, tests only the lower bound.
            if (valMin != null && valMax == null && tagMin == null && tagMax != null)
            {
                return (float)valMin.Value <= value;
            }
            // With only tag limits, the range matches any value.
            if (valMin == null && valMax == null && tagMin != null && tagMax != null)
            {
                return true;
            }
            // Any other mix of attributes never matches, for example max on its own.
            return false;
        }

        /// Defines the complete format string for a given TPSI value formatter by searching through the possible
        /// values specified in the tag definitions
        public static FormattedTagValue formatTagWithDefinition(XmlElement tagDefinition, FSharpMap<float, string> constantsMap, float value)
        {
            XmlElement parName = XmlRuntime.GetChild(tagDefinition, "parname");
            FSharpOption<string> def = XmlRuntime.TryGetAttribute(parName, "def");
            // parname must have a def attribute, which names the result.
            string tagName = TextRuntime.GetNonOptionalValue("Attribute def", TextRuntime.ConvertString(def), def);

            // Try to look up a constant value by value
            FSharpOption<string> token = MapModule.TryFind(value, constantsMap);
            // The constant lookup uses the unscaled value and exact float equality. A hit returns
            // the label with no unit and the raw value.
            if (token != null)
            {
                return new FormattedTagValue(token.Value, null, value, tagName);
            }

            // If no constant value for the given value then format value as per rules given
            float factoredValue = factorValue(tagDefinition, value);

            // The range search and formatting both use the scaled value.
            FSharpOption<XmlElement> range = findNumericRangeByValue(tagDefinition, factoredValue);
            FSharpOption<string> formatValue = range == null
                ? null
                : TextRuntime.ConvertString(XmlRuntime.TryGetAttribute(range.Value, "format"));

            // Every digit in the range's format is replaced by 0, so "1.25" becomes the custom
            // numeric pattern "0.00" and 1.5 renders as "1.50". Without a range or format, plain
            // ToString is used. Both forms follow the current culture.
            string formattedValue = formatValue == null
                ? factoredValue.ToString()
                : factoredValue.ToString(Regex.Replace(formatValue.Value, "[0-9]", "0"));

            FSharpOption<XmlElement> parUnit = XmlRuntime.ConvertOptional<XmlElement>(tagDefinition, "parunit", Self);
            FSharpOption<string> unitDef = parUnit == null
                ? null
                : TextRuntime.ConvertString(XmlRuntime.TryGetAttribute(parUnit.Value, "def"));

            // When parunit has a def, that unit is appended after a space, for example "1.50 bar".
            // The unit is also passed separately in the result.
            string unit = unitDef == null
                ? formattedValue
                : string.Format("{0} {1}", formattedValue, unitDef.Value);

            return new FormattedTagValue(unit, unitDef, factoredValue, tagName);
        }

        /// <summary>
        /// Curried factory taken from TagRegistry: given metadata and then a unit system, it yields
        /// a display formatter and a numeric getter.
        /// </summary>
        public static FSharpFunc<TagMetaData, FSharpFunc<UnitSystem, TagFormatters>> createTagFormatter => TagRegistry.TagFormatterFactory;

        // Memoization so that we only add a formatter for a given tag/unit-combination once
        internal static ConcurrentDictionary<Tuple<TagMetaData, UnitSystem>, TagFormatters> FormatterCache => TagRegistry.FormatterCache;

        /// <summary>
        /// Formatter pair taken from TagRegistry, whose two halves are exposed separately below.
        /// </summary>
        internal static TagFormatters DefaultFormatterPair => TagRegistry.DefaultTagFormatters;

        public static FSharpFunc<Tag<float>, FSharpOption<FormattedTagValue>> defaultTagFormatter => TagRegistry.DefaultFormatter;

        public static FSharpFunc<Tag<float>, FSharpOption<float>> defaultFloatTagFormatter => TagRegistry.DefaultValueGetter;

        internal sealed class ConstantsMapParser : FSharpFunc<string, FSharpMap<float, string>>
        {
            internal ConstantsMapParser()
            {
            }

            public override FSharpMap<float, string> Invoke(string x)
            {
                // Parses the whole string as XML and reads the const children of its root element.
                return toConstantsMap(XmlElement.Create(new StringReader(x)));
            }
        }

        /// <summary>
        /// Two-argument closure, so F# callers that pass both arguments at once skip building an
        /// intermediate function.
        /// </summary>
        internal sealed class CachedTagFormattersFactory : OptimizedClosures.FSharpFunc<TagMetaData, UnitSystem, TagFormatters>
        {
            internal CachedTagFormattersFactory()
            {
            }

            public override TagFormatters Invoke(TagMetaData metaData, UnitSystem unitSystem)
            {
                // GetOrAdd stores one pair per metadata and unit-system key. On concurrent first
                // calls createTagFormattersInternal may run more than once, but every caller
                // receives the pair that was stored.
                return FormatterCache.GetOrAdd(
                    Tuple.Create(metaData, unitSystem),
                    key => createTagFormattersInternal(key.Item1, key.Item2));
            }
        }
    }
}
