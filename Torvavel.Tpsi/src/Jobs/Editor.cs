/*
 * Converts between a stored TPSI job and an editable form that groups values for display, and
 * writes edited values back into a job. `toEditableJob` turns each visible tag into a typed
 * editable value through tag definitions and constants read from metadata. It also builds change
 * rules keyed by tag ID from the synergic line's host parameters and the numeric ranges.
 * `toTpsiJob` reverses this: it converts enum and numeric values back to floats, merges them with
 * the original job's untouched tags, and takes the name from the value labelled
 * `Translations.Name`. The `ValueEditors` methods return a null option when a tag definition does
 * not fit their kind, so callers can try one after another.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FSharp.Data.Runtime;
using FSharp.Data.Runtime.BaseTypes;
using Torvavel.Synergiclines.Synergiclines;
using Torvavel.Tpsi.Tags;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Torvavel.Tpsi.Jobs
{
    public static partial class Editor
    {
        /// <summary>
        /// Merges rule lists that share a tag ID by concatenating them in input order, so each key
        /// in the resulting map is unique. For example, two entries for tag 102 holding [a] and [b,
        /// c] become one entry 102 → [a, b, c].
        /// </summary>
        internal static FSharpMap<int, IEnumerable<TpsiJobValueChangeRule>> GroupRulesByTag(IEnumerable<Tuple<int, IEnumerable<TpsiJobValueChangeRule>>> rulesTuples)
        {
            return MapModule.OfSeq(
                rulesTuples
                    .GroupBy(rule => rule.Item1)
                    .Select(group => Tuple.Create(group.Key, group.SelectMany(rule => rule.Item2))));
        }

        public static EditableTpsiJob toEditableJob(TpsiJob tpsiJob, TagMetaData formatInfo, Synergicline synergicLine, UnitSystem unitSystem, FSharpFunc<string, string> translateValueName)
        {
            // The first map resolves tag IDs to their XML definitions and the second resolves
            // constant values to names; both later steps depend on these lookups.
            var maps = Xml.metaInfoToMaps(formatInfo, unitSystem);
            var tagsMap = maps.Item1;
            var constantsMap = maps.Item2;

            // A null option stands for None here, so tags without a definition are dropped by
            // `ListModule.Choose` instead of raising an error.
            var toJobValue = FSharpFunc<Tag<float>, FSharpOption<EditableTpsiJobValue>>.FromConverter(t =>
            {
                var tagDefinition = MapModule.TryFind(t.TagID, tagsMap);
                if (tagDefinition == null)
                    return null;
                return FSharpOption<EditableTpsiJobValue>.Some(toEditableValue(translateValueName, tagDefinition.Value, constantsMap, t));
            });

            var corrections = Shared.getCorrectionTagsOrEmpty(FSharpOption<Synergicline>.Some(synergicLine));
            // Only tags that `Shared.isTagVisible` accepts against the synergic line's correction
            // tags are offered for editing; hidden tags stay in the job and are kept by
            // `toTpsiJob`, since they are never edited.
            var jobValues = ListModule.Choose(
                toJobValue,
                ListModule.Filter(FSharpFunc<Tag<float>, bool>.FromConverter(x => Shared.isTagVisible(corrections, x.TagID)), tpsiJob.Tags));
            // Tags 16, 13 and 10 are created with value 0 and are not read from the job. They are
            // the targets of the wire feed speed interpolation rules, so the editor shows them and
            // the rules fill in their values.
            var computedValues = ListModule.Choose(
                toJobValue,
                ListModule.OfArray(new[] { new Tag<float>(16, 0f), new Tag<float>(13, 0f), new Tag<float>(10, 0f) }));

            var wireMaterial = Shared.getWireMaterial(constantsMap, synergicLine);
            var wireDiameter = Shared.getWireDiameter(unitSystem, synergicLine);

            // Common values all use key -1 so `toTpsiJob` never writes them back as tags. Only the
            // name is editable (read-only flag false), and `toTpsiJob` later finds it by its
            // `Translations.Name` label.
            var commonValues = new EditableTpsiJobValue[]
            {
                new StringEditableTpsiJobValue(Translations.Name, -1, false, tpsiJob.Name),
                new StringEditableTpsiJobValue(Translations.Gas, -1, true, synergicLine.gas),
                new StringEditableTpsiJobValue(Translations.WireDiameter, -1, true, wireDiameter),
                new StringEditableTpsiJobValue(Translations.Wire, -1, true, wireMaterial),
                new StringEditableTpsiJobValue(Translations.Characteristic, -1, true, synergicLine.humanID.ToString())
            };

            var groups = new[]
            {
                new EditableTpsiJobValueGroup(Translations.Common, commonValues),
                new EditableTpsiJobValueGroup(Translations.CommandValues, ListModule.ToArray(ListModule.Append(jobValues, computedValues)))
            };

            var wireFeedSpeedRules = Utils.createWireFeedSpeedInterpolationRules(synergicLine, tagsMap);
            // Format rules are derived from the values already placed in the groups, so only
            // numeric values that reached the editor get step and format rules.
            var formatRules = Utils.createNumericFormatRules(tagsMap, groups.SelectMany(group => group.Values));

            var changeRules = new Dictionary<int, TpsiJobValueChangeRule[]>();
            // Wire feed speed rules and format rules for the same tag are merged before insertion,
            // which keeps `Dictionary.Add` from meeting a duplicate key.
            foreach (var entry in GroupRulesByTag(wireFeedSpeedRules.Concat(formatRules)))
                changeRules.Add(entry.Key, entry.Value.ToArray());

            return new EditableTpsiJob(tpsiJob.Name, tpsiJob.Id, groups, changeRules);
        }

        public static EditableTpsiJob toEditableJobCs(TpsiJob job, TagMetaData metaData, Synergicline synergicLine, UnitSystem unitSystem, Func<string, string> translateValueName)
        {
            // Adapts a .NET delegate to the F# function type so C# callers can use the same
            // conversion.
            return toEditableJob(job, metaData, synergicLine, unitSystem, FSharpFunc<string, string>.FromConverter(x => translateValueName(x)));
        }

        /// <summary>
        /// Turns an editable value back into the float stored in a tag. Enum values parse their
        /// selected ID with the invariant culture. Numeric values are divided by the tag's
        /// unit-system factor and rounded to three decimals, e.g. 12.5 with factor 10 gives 1.25.
        /// Any other value type throws.
        /// </summary>
        internal static float ReadValueAsFloat(FSharpMap<int, XmlElement> tagDefinitionLookup, EditableTpsiJobValue jobValue)
        {
            var enumValue = jobValue as EnumEditableTpsiJobValue;
            if (enumValue != null)
                return float.Parse(enumValue.SelectedEnumId, NumberStyles.Float, CultureInfo.InvariantCulture);

            var numericValue = jobValue as NumericEnumEditableTpsiJobValue;
            if (numericValue != null)
            {
                // The FSharpMap indexer throws if the key has no definition, so every numeric
                // value written back needs a tag definition in the supplied XML.
                var tagDefinition = tagDefinitionLookup[numericValue.ValueKey];
                var factor = Shared.getUnitSystemFactor(tagDefinition);
                return (float)Math.Round((double)(numericValue.NumericAmount / factor), 3);
            }

            throw new Exception("invalid editable value");
        }

        public static TpsiJob toTpsiJob(EditableTpsiJob job, TpsiJob originalJob, string tagsXml, UnitSystem unitSystem)
        {
            // Tag definitions are parsed again from the given XML with the chosen unit system, so
            // the factors used here match those used when the value was shown.
            var tagDefinitionLookup = Xml.toTagsMap(XmlElement.Create(new StringReader(tagsXml)), unitSystem);
            var editedValues = job.Groups.SelectMany(group => group.Values);

            // Only enum and numeric values with a real tag key are written back; common values
            // (key -1) and the tags in `compuatedTags` are skipped.
            var editedTags = ListModule.OfSeq(
                editedValues
                    .Where(x => x is EnumEditableTpsiJobValue || x is NumericEnumEditableTpsiJobValue)
                    .Where(x => x.ValueKey > -1)
                    .Where(x => !SetModule.Contains(x.ValueKey, Utils.compuatedTags))
                    .Select(x => new Tag<float>(x.ValueKey, ReadValueAsFloat(tagDefinitionLookup, x))));

            var editedTagIds = new FSharpSet<int>(editedTags.Select(x => x.TagID));
            var originalTagIds = new FSharpSet<int>(originalJob.Tags.Select(x => x.TagID));
            // Set difference yields the original tag IDs with no edited counterpart. For example,
            // original {1, 2, 3} and edited {2} gives {1, 3}.
            var missingTagIds = originalTagIds - editedTagIds;

            // Original tags that were not edited are kept first, then edited tags follow, so each
            // tag ID appears once when the original job had no duplicates.
            var keptTags = ListModule.Filter(FSharpFunc<Tag<float>, bool>.FromConverter(x => missingTagIds.Contains(x.TagID)), originalJob.Tags);
            var tags = ListModule.Append(keptTags, editedTags);

            // `SeqModule.Find` throws if no value carries the `Translations.Name` label, and the
            // cast expects that value to be a string value.
            var nameValue = (StringEditableTpsiJobValue)SeqModule.Find(
                FSharpFunc<EditableTpsiJobValue, bool>.FromConverter(x => string.Equals(x.ValueName, Translations.Name)),
                editedValues);

            // ID, mode and settings are carried over unchanged from the original job; only the
            // name and tags come from the editor.
            return new TpsiJob(nameValue.TextValue, originalJob.Id, originalJob.Mode, originalJob.Settings, tags);
        }

        internal static class ValueEditors
        {
            internal static FSharpOption<EditableTpsiJobValue> stringEditableJobValue<T>(FSharpFunc<string, string> translateValueName, FSharpMap<T, string> constantsMap, XmlElement tagDefinition, Tag<T> value)
            {
                // Tag 110 is always shown read-only with its constant name in place of the raw
                // value; `MapModule.Find` throws if that value is not a known constant.
                var isReadOnly = Utils.isReadOnlyTag(value.TagID);

                if (value.TagID == 110)
                {
                    var val = MapModule.Find(value.Value, constantsMap);
                    var parNameDef = XmlRuntime.TryGetAttribute(XmlRuntime.GetChild(tagDefinition, "parname"), "def");
                    var name = translateValueName.Invoke(TextRuntime.GetNonOptionalValue("Attribute def", TextRuntime.ConvertString(parNameDef), parNameDef));
                    return FSharpOption<EditableTpsiJobValue>.Some(new StringEditableTpsiJobValue(name, value.TagID, true, val));
                }

                // A tag with no `ranges` element is shown as plain text of its raw value. A tag
                // that has ranges yields None here so an enum or numeric editor can handle it.
                var ranges = XmlRuntime.ConvertOptional(tagDefinition, "ranges", new Func<XmlElement, XmlElement>(t => t));
                if (ranges == null)
                {
                    var parNameDef = XmlRuntime.TryGetAttribute(XmlRuntime.GetChild(tagDefinition, "parname"), "def");
                    var name = translateValueName.Invoke(TextRuntime.GetNonOptionalValue("Attribute def", TextRuntime.ConvertString(parNameDef), parNameDef));
                    return FSharpOption<EditableTpsiJobValue>.Some(new StringEditableTpsiJobValue(name, value.TagID, isReadOnly, value.Value.ToString()));
                }

                return null;
            }

            internal static FSharpOption<EditableTpsiJobValue> enumEditableJobValue(FSharpFunc<string, string> translateValueName, FSharpMap<float, string> constantsMap, XmlElement tagDefinition, Tag<float> value)
            {
                var rangesElement = XmlRuntime.ConvertOptional(tagDefinition, "ranges", new Func<XmlElement, XmlElement>(t => t));
                if (rangesElement == null)
                    return null;

                var ranges = XmlRuntime.ConvertArray(rangesElement.Value, "range", new Func<XmlElement, XmlElement>(t => t));
                // An enum editor is produced only when there is at least one range and every range
                // has a `const` attribute that parses as a float; a single range without a
                // constant rejects the whole tag.
                if (!(ranges.Length > 0 && ranges.All(r => TextRuntime.ConvertFloat("", "", XmlRuntime.TryGetAttribute(r, "const")) != null)))
                    return null;

                // The selected key uses the same invariant float-to-string form as the keys from
                // `createEnumValuesMap`, so 2f becomes "2" and matches the entry for constant 2.
                var key = value.Value.ToString(CultureInfo.InvariantCulture);
                var rangesMap = Utils.createEnumValuesMap(ranges, constantsMap);
                var enumValues = new Dictionary<string, string>((IDictionary<string, string>)rangesMap);
                var isReadOnly = Utils.isReadOnlyTag(value.TagID);
                var parNameDef = XmlRuntime.TryGetAttribute(XmlRuntime.GetChild(tagDefinition, "parname"), "def");
                var name = translateValueName.Invoke(TextRuntime.GetNonOptionalValue("Attribute def", TextRuntime.ConvertString(parNameDef), parNameDef));

                return FSharpOption<EditableTpsiJobValue>.Some(new EnumEditableTpsiJobValue(name, value.TagID, isReadOnly, enumValues, key));
            }

            internal static FSharpOption<EditableTpsiJobValue> numericEditableJobValue(FSharpFunc<string, string> translateValueName, FSharpMap<float, string> constantsMap, XmlElement tagDefinition, Tag<float> value)
            {
                var numRangeOption = Xml.findFirstNumericRange(tagDefinition);
                if (numRangeOption == null)
                    return null;
                var numRange = numRangeOption.Value;

                var formatAttribute = TextRuntime.ConvertString(XmlRuntime.TryGetAttribute(numRange, "format"));
                // Every digit in the range's format becomes 0, turning a pattern such as "0.5"
                // into the display format "0.0"; a missing format gives an empty string.
                var format = formatAttribute == null ? "" : Regex.Replace(formatAttribute.Value, "[0-9]", "0");
                var isReadOnly = Utils.isReadOnlyTag(value.TagID);
                var num = Xml.factorValue(tagDefinition, value.Value);
                var parNameDef = XmlRuntime.TryGetAttribute(XmlRuntime.GetChild(tagDefinition, "parname"), "def");
                var name = translateValueName.Invoke(TextRuntime.GetNonOptionalValue("Attribute def", TextRuntime.ConvertString(parNameDef), parNameDef));
                var parUnit = XmlRuntime.ConvertOptional(tagDefinition, "parunit", new Func<XmlElement, XmlElement>(t => t));
                var unitDef = parUnit == null ? null : TextRuntime.ConvertString(XmlRuntime.TryGetAttribute(parUnit.Value, "def"));
                var unit = unitDef == null ? "" : unitDef.Value;

                var rangesElement = XmlRuntime.ConvertOptional(tagDefinition, "ranges", new Func<XmlElement, XmlElement>(t => t));
                var enumConstraints = rangesElement == null
                    ? null
                    : Utils.createEnumValuesMap(XmlRuntime.ConvertArray(rangesElement.Value, "range", new Func<XmlElement, XmlElement>(t => t)), constantsMap);

                // Without enum constants, the value is a plain number scaled by its tag
                // definition, with no selected key and an empty choice list.
                if (enumConstraints == null || MapModule.IsEmpty(enumConstraints))
                    return FSharpOption<EditableTpsiJobValue>.Some(new NumericEnumEditableTpsiJobValue(name, value.TagID, isReadOnly, num, null, unit, format, new Dictionary<string, string>()));

                var knownValues = enumConstraints;
                var valueStr = value.Value.ToString(CultureInfo.InvariantCulture);
                // The raw value, not the scaled one, is compared against enum keys, because the
                // keys are the raw constants from the ranges.
                var isEnumSelected = MapModule.ContainsKey(valueStr, knownValues);
                var minValue = TextRuntime.ConvertDecimal("", XmlRuntime.TryGetAttribute(numRange, "min"));
                // When the raw value is one of the enum constants, the numeric amount shown is the
                // range's `min` attribute (or the scaled value if `min` is absent), while the
                // constant stays selected.
                var min = isEnumSelected && minValue != null ? (float)minValue.Value : num;

                return FSharpOption<EditableTpsiJobValue>.Some(new NumericEnumEditableTpsiJobValue(name, value.TagID, isReadOnly, min, valueStr, unit, format, new Dictionary<string, string>((IDictionary<string, string>)knownValues)));
            }
        }

        public static partial class Utils
        {
            /// <summary>Tag ID's of values to be predicted by the tpsi controller when switching control mode</summary>
            public static FSharpSet<int> compuatedTags
            {
                // `toTpsiJob` never writes these tags back from the editor.
                get { return global::Comparers.JobTagFunctions.Functions.ControlCodes; }
            }

            /// <summary>
            /// Builds choice entries from range `const` attributes, keyed by their invariant string
            /// form; ranges without a numeric constant are skipped. `MapModule.Find` throws if a
            /// constant has no name in the constants map.
            /// </summary>
            public static FSharpMap<string, T> createEnumValuesMap<T>(XmlElement[] ranges, FSharpMap<float, T> constantsMap)
            {
                return MapModule.OfSeq(
                    ranges
                        .Select(r => TextRuntime.ConvertFloat("", "", XmlRuntime.TryGetAttribute(r, "const")))
                        .Where(constant => constant != null)
                        .Select(constant => (float)constant.Value)
                        .Select(key => Tuple.Create(key.ToString(CultureInfo.InvariantCulture), MapModule.Find(key, constantsMap))));
            }

            /// <summary>
            /// The tag definition is looked up only when the returned function runs, so a missing
            /// tag throws at that point. Each value is scaled with `Xml.factorValue`.
            /// </summary>
            internal static FSharpFunc<List<float>, IEnumerable<float>> CreateTagValueScaler(FSharpMap<int, XmlElement> tagsMap, int tagId)
            {
                return FSharpFunc<List<float>, IEnumerable<float>>.FromConverter(list =>
                {
                    var tagDefinition = MapModule.Find(tagId, tagsMap);
                    return list.Select(value => Xml.factorValue(tagDefinition, value));
                });
            }

            public static IEnumerable<Tuple<int, IEnumerable<TpsiJobValueChangeRule>>> createWireFeedSpeedInterpolationRules(Synergicline line, FSharpMap<int, XmlElement> tagsMap)
            {
                //synergicline host params lookup
                var hostParams = MapModule.OfSeq(line.hostParameter.Select(p => Tuple.Create((int)p.number, p.values)));

                // Host parameter 1028 gives the x values of every support point, scaled with tag
                // 102's definition. The map indexer throws if the line lacks this parameter.
                var wireFeedSpeedValues = CreateTagValueScaler(tagsMap, 102).Invoke(hostParams[1028]);

                //conversion des x- (synergicline host parameter) y- (wallstation controll parameter) werte
                //auf interpolations stuetzpunkte
                Func<Tuple<int, int>, TpsiJobValueChangeRule> toInterpolationRule = mapping =>
                {
                    // Each mapping pairs a host parameter (y values) with the tag it drives. The y
                    // values are scaled with that tag's own definition, then zipped with the wire
                    // feed speed x values; `Zip` stops at the shorter list.
                    var hostParamValues = hostParams[mapping.Item1];
                    var supportPoints = wireFeedSpeedValues
                        .Zip(CreateTagValueScaler(tagsMap, mapping.Item2).Invoke(hostParamValues), (x, y) => new RefPoint<float>(x, y))
                        .ToArray();
                    return new InterpolationChangeRule(mapping.Item2, supportPoints);
                };

                // Host parameters 1026, 1027 and 1025 drive tags 16, 13 and 10, the same tags
                // added as computed values in `toEditableJob`.
                var wirefeedInterpolationRules = new[]
                    {
                        Tuple.Create(1026, 16),
                        Tuple.Create(1027, 13),
                        Tuple.Create(1025, 10)
                    }
                    .Select(toInterpolationRule)
                    .ToList();

                //default rule to constraint wire feed speed
                TpsiJobValueChangeRule wirefeedSpeedRule = new RangeConstraintChangeRule(102, wireFeedSpeedValues.First(), wireFeedSpeedValues.Last());

                // All four rules are keyed by tag 102, so they apply when tag 102 changes: the
                // range constraint spans the first and last scaled speeds (not the list's minimum
                // and maximum), followed by the three interpolations.
                return new[]
                {
                    Tuple.Create(102, (IEnumerable<TpsiJobValueChangeRule>)new[] { wirefeedSpeedRule }.Concat(wirefeedInterpolationRules).ToList())
                };
            }

            /// <summary>
            /// Produces a format rule and a fixed-step rule for each numeric editable value, in the
            /// order the values appear.
            /// </summary>
            public static IEnumerable<Tuple<int, IEnumerable<TpsiJobValueChangeRule>>> createNumericFormatRules(FSharpMap<int, XmlElement> tagsMap, IEnumerable<EditableTpsiJobValue> editableValues)
            {
                var numericVals = editableValues.OfType<NumericEnumEditableTpsiJobValue>();

                Func<NumericEnumEditableTpsiJobValue, Tuple<int, IEnumerable<TpsiJobValueChangeRule>>> toFixedStepRule = numVal =>
                {
                    // These defaults are kept when the tag has no definition or no numeric range,
                    // giving an unbounded range with step 0.
                    var min = float.MinValue;
                    var max = float.MaxValue;
                    var step = 0f;

                    var tag = MapModule.TryFind(numVal.ValueKey, tagsMap);
                    var numRange = tag == null ? null : Xml.findFirstNumericRange(tag.Value);
                    if (numRange != null)
                    {
                        var minValue = TextRuntime.ConvertDecimal("", XmlRuntime.TryGetAttribute(numRange.Value, "min"));
                        min = minValue == null ? float.MinValue : (float)minValue.Value;
                        var maxValue = TextRuntime.ConvertFloat("", "", XmlRuntime.TryGetAttribute(numRange.Value, "max"));
                        max = maxValue == null ? float.MaxValue : (float)maxValue.Value;
                        // The step is the range's `format` attribute read as a number, e.g. "0.5"
                        // gives a step of 0.5; a format that does not parse as a number gives step
                        // 0.
                        var stepValue = TextRuntime.ConvertDecimal("", XmlRuntime.TryGetAttribute(numRange.Value, "format"));
                        step = stepValue == null ? 0f : (float)stepValue.Value;
                    }

                    var enumVals = new TpsiJobValueChangeRule[]
                    {
                        new FormatChangeRule(numVal.ValueKey, numVal.FormatString),
                        new FixedStepChangeRule(numVal.ValueKey, min, max, step)
                    };
                    return Tuple.Create(numVal.ValueKey, (IEnumerable<TpsiJobValueChangeRule>)enumVals);
                };

                return numericVals.Select(toFixedStepRule);
            }
        }
    }
}
