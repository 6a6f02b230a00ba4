/*
 * Converts raw job data into typed values. It parses revision dates to UTC and formats wire
 * material and diameter text from a synergic line. It picks the synergic line that is referenced
 * by the job and matches the job's welding mode. It also reads factors and per-job-type default
 * tag values from XML tag definitions, keyed by job type and then by tag uid. Small nested
 * function classes wrap some of these steps as F# function values, and the tag-group properties
 * forward to functions in the Comparers namespace.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.IO;
using static Torvavel.Synergiclines.Synergiclines;
using static Torvavel.Tpsi.Protos.Serializers;
using Torvavel.Tpsi.Tags;
using System.Linq;
using FSharp.Data;
using FSharp.Data.Runtime;

namespace Torvavel.Tpsi.Jobs {
    public static partial class Shared {
        /// <summary>
        /// A missing date gives DateTime.MinValue, but date text that is present and matches
        /// neither format throws.
        /// </summary>
        public static JobRevision toJobRevision(int jobNumber, int revisionNumber, FSharpOption<string> dateTextOpt, FSharpOption<TpsiJob> tpsiJob) {
            var parse = FSharpFunc<string, DateTime>.FromConverter(modifiedDate => {
                var result = DateTime.MinValue;
                var formats = new [] { "yyyy-MM-ddTHH:mm:ssK", "yyyy-MM-dd HHmm" };
                if (DateTime.TryParseExact(modifiedDate, formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result)) {
                    // Text in the second format has no offset and so has Unspecified kind, which
                    // ToUniversalTime treats as local time. Rebuilding from the ticks marks the
                    // result as Utc kind in both cases.
                    return new DateTime(result.ToUniversalTime().Ticks, DateTimeKind.Utc);
                } else {
                    throw new Exception("Can't parse DateTime!");
                }

            });
            var maybeDate = OptionModule.Map(parse, dateTextOpt);
            var date = Operators.DefaultArg(maybeDate, DateTime.MinValue.ToUniversalTime());
            return new JobRevision(date, revisionNumber, tpsiJob, jobNumber);
        }

        public static string getWireMaterial(FSharpMap<float, string> constMap, Synergicline synergicline) {
            // Each material entry's ID is looked up in constMap, and MapModule.Find throws if an
            // ID is absent. For example, entries whose IDs map to "A" and "B" with names x and y
            // give "A: x, B: y".
            return String.Join(", ", SeqModule.Map(FSharpFunc<Synergicline.mapEntry, string>.FromConverter(m => String.Format("{0}: {1}", MapModule.Find(m.ID, constMap), m.name)), synergicline.material));
        }

        public static string getWireDiameter(UnitSystem unitSystem, Synergicline synergicline) {
            // Any value other than Metric or Imperial raises an exception whose message contains
            // the value.
            var unit = unitSystem switch {
                UnitSystem.Metric => "mm",
                UnitSystem.Imperial => "inch",
                _ => PrintfModule.PrintFormatToStringThenFail<FSharpFunc<UnitSystem, string>, string>(new PrintfFormat<FSharpFunc<UnitSystem, string>, Unit, string, string, UnitSystem>("Unknown unit system %A")).Invoke(unitSystem)
            };
            // Takes the first diameter entry whose ID equals the unit system's constant as a
            // float. SeqModule.Head throws when no entry matches.
            var d = SeqModule.Head(SeqModule.Filter(FSharpFunc<Synergicline.mapEntry, bool>.FromConverter(x => x.ID == (float)Torvavel.Tpsi.Tags.Functions.unitSystemToSystemConstant(unitSystem)), synergicline.diameter));
            // Commas in the name become the current culture's decimal separator, so under en-US
            // the name "1,2" with Metric gives "1.2 mm".
            return String.Format("{0} {1}", d.name.Replace(",", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator), unit);
        }
        public static a getWeldingMode<a>(FSharpList<Tag<a>> values) {
            // ListModule.Find throws if no tag satisfies the predicate. The result is the hd field
            // of the first matching tag.
            return ListModule.Find(new WeldingModeTagPredicate<a>(), values).hd;
        }

        /// <summary>
        /// Throws through getWeldingMode when the job has no welding-mode tag. The proto bytes are
        /// deserialized again on every call.
        /// </summary>
        public static FSharpOption<Synergicline> getActiveSynergicLine(FSharpList<Tag<float>> jobValues, byte[] protoBytes, int[] references) {
            var weldingMode = getWeldingMode(jobValues);
            var weldingModeFilter = FSharpFunc<Synergicline, bool>.FromConverter(line => line.weldingmode == weldingMode);
            var synergicLines = Deserialize<Torvavel.Synergiclines.Synergiclines>(protoBytes).synergiclines;
            // Keeps the lines whose humanID is in references and whose welding mode matches, and
            // returns the first of them, or None when none is left.
            return SeqModule.TryHead(SeqModule.Filter(weldingModeFilter, SeqModule.Filter(FSharpFunc<Synergicline, bool>.FromConverter(line => references.Contains(line.humanID)), synergicLines)));
        }

        public static float getUnitSystemFactor(FSharp.Data.Runtime.BaseTypes.XmlElement tagDefinition) {
            // An absent factor element gives 1.0. A factor element whose text is not a decimal
            // throws.
            return (float)Operators.DefaultArg(XmlRuntime.ConvertOptional(tagDefinition, "factor", t =>
                    TextRuntime.GetNonOptionalValue("Value", TextRuntime.ConvertDecimal("", XmlRuntime.TryGetValue(t)), XmlRuntime.TryGetValue(t)))
                , 1.0M);
        }

        public static FSharpMap<int, FSharpMap<int, float>> buildDefaultValueMaps(FSharp.Data.Runtime.BaseTypes.XmlElement tags) {
            // Tags that lack jobtype or defaultvalue are skipped. The comma-separated jobtype list
            // emits one tuple per job type, so jobtype "1,3" with uid 10 and default 2.5 yields
            // (1,10,2.5) and (3,10,2.5).
            var parsedDefault = from t in XmlRuntime.ConvertArray(tags, "tag", t => t)
                let jobTypes = OptionModule.Bind(FSharpFunc<FSharp.Data.Runtime.BaseTypes.XmlElement, FSharpOption<int[]>>.FromConverter(x => OptionModule.Map(FSharpFunc<string, int[]>.FromConverter(s => s.Split(',').Select(n => int.Parse(n)).ToArray()), TextRuntime.ConvertString(XmlRuntime.TryGetValue(x)))), XmlRuntime.ConvertOptional(t, "jobtype", tt => tt))
                let defaultValue = XmlRuntime.ConvertOptional(t, "defaultvalue", tt => TextRuntime.GetNonOptionalValue("Value", TextRuntime.ConvertFloat("", "", XmlRuntime.TryGetValue(tt)), XmlRuntime.TryGetValue(tt)))
                where jobTypes != null && defaultValue != null
                from jt in jobTypes.Value
                select Tuple.Create(jt, TextRuntime.GetNonOptionalValue("Attribute uid", TextRuntime.ConvertInteger("", XmlRuntime.TryGetAttribute(t, "uid")), XmlRuntime.TryGetAttribute(t, "uid")), (float)defaultValue.Value);
            // Groups the tuples by job type into uid-to-value maps, which turns the example into
            // {1:{10:2.5}, 3:{10:2.5}}. If a uid repeats within a job type, Map.ofSeq keeps the
            // later value.
            return MapModule.OfSeq(from entry in parsedDefault group entry by entry.Item1 into g select Tuple.Create(g.Key, MapModule.OfSeq(from tag in g select Tuple.Create(tag.Item2, tag.Item3))));
        }

        /// <summary>
        /// These properties read their value from Comparers.JobTagFunctions.Functions on each
        /// access.
        /// </summary>
        public static FSharpFunc<string, FSharpMap<int, FSharpMap<int, float>>> buildDefaultValueMapsFromXml => global::Comparers.JobTagFunctions.Functions.BuildDefaultValueMapsFromXml;

        public static FSharpList<FSharpSet<int>> tagGroups => global::Comparers.JobTagFunctions.Functions.TagGroupList;

        public static FSharpMap<int, FSharpSet<int>> tagGroupMap => global::Comparers.JobTagFunctions.Functions.TagGroupsById;

        public static FSharpSet<int> tagGroupTags => global::Comparers.JobTagFunctions.Functions.AllGroupedTags;

        /// <summary>
        /// Collects the tagUid of each correction on the line into a set, and passes that option
        /// and an empty set to the |? operator.
        /// </summary>
        public static FSharpSet<int> getCorrectionTagsOrEmpty(FSharpOption<Synergicline> synergicLine) => FSharpFunc<FSharpOption<FSharpSet<int>>, FSharpSet<int>>.InvokeFast(Functions.op_BarQmark<FSharpSet<int>>(), OptionModule.Map(FSharpFunc<Synergicline, FSharpSet<int>>.FromConverter(s => new FSharpSet<int>(from c in s.corrections select c.tagUid)), synergicLine), SetModule.Empty<int>());

        internal sealed partial class WeldingModeTagPredicate<a> : FSharpFunc<Tag<a>, bool> {
            internal WeldingModeTagPredicate() {
            }
        }

        /// <summary>
        /// Parses XML text into an element and hands it to buildDefaultValueMaps.
        /// </summary>
        internal sealed class DefaultValueMapsParser : FSharpFunc<string, FSharpMap<int, FSharpMap<int, float>>> {
            internal DefaultValueMapsParser() {
            }
            public override FSharpMap<int, FSharpMap<int, float>> Invoke(string x) {
                return buildDefaultValueMaps(FSharp.Data.Runtime.BaseTypes.XmlElement.Create(new StringReader(x)));
            }
        }

        /// <summary>
        /// Duplicate elements in the list collapse into a single set member.
        /// </summary>
        internal sealed class IntListToSet : FSharpFunc<FSharpList<int>, FSharpSet<int>> {
            internal IntListToSet() {
            }
            public override FSharpSet<int> Invoke(FSharpList<int> elements) {
                return new FSharpSet<int>(elements);
            }
        }

        /// <summary>
        /// Closes over one group, so every tag passed to it is paired with that same set.
        /// </summary>
        internal sealed class TagGroupPairer : FSharpFunc<int, Tuple<int, FSharpSet<int>>> {
            public FSharpSet<int> group;
            internal TagGroupPairer(FSharpSet<int> group) {
                this.group = group;
            }
            public override Tuple<int, FSharpSet<int>> Invoke(int tag) {
                return Tuple.Create(tag, group);
            }
        }

        /// <summary>
        /// Emits one (tag, group) pair per member of the group. A tag that belongs to two groups
        /// therefore appears in two pairs once the groups are concatenated.
        /// </summary>
        internal sealed class GroupTagPairsExpander : FSharpFunc<FSharpSet<int>, System.Collections.Generic.IEnumerable<Tuple<int, FSharpSet<int>>>> {
            internal GroupTagPairsExpander() {
            }
            public override System.Collections.Generic.IEnumerable<Tuple<int, FSharpSet<int>>> Invoke(FSharpSet<int> group) {
                return SeqModule.Map(new TagGroupPairer(group), group);
            }
        }

        /// <summary>
        /// Returns its argument unchanged.
        /// </summary>
        internal sealed class IntSetIdentity : FSharpFunc<FSharpSet<int>, FSharpSet<int>> {
            internal IntSetIdentity() {
            }
            public override FSharpSet<int> Invoke(FSharpSet<int> x) {
                return x;
            }
        }
    }
}
