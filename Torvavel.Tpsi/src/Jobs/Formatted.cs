/*
 * Turns a TPSI job and an optional synergic line into a FormattedTpsiJob with two groups: common
 * identity values and command values. toCommonDomainJob builds a tag formatter and a constants map
 * from the tag metadata. It takes the job's single tag 102 and derives three rounded values from
 * numbered parameter tables of the synergic line. Those values come first in the command group,
 * followed by the job's own visible formatted tags. toCommonDomainJobCs only adapts a .NET Func
 * and delegates. Without a synergic line, the identity fields are empty strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Torvavel.Tpsi.Tags;
using Synergicline = Torvavel.Synergiclines.Synergiclines.Synergicline;

namespace Torvavel.Tpsi.Jobs
{
    public static class Formatted
    {
        private static FSharpOption<List<float>> GetParameterValues(FSharpOption<Synergicline> synergicLine, uint number)
        {
            // With no synergic line the result is None. Otherwise Seq.find returns the first
            // hostParameter entry with a matching number, and it throws if none matches.
            if (synergicLine == null)
            {
                return null;
            }
            var parTable = SeqModule.Find(
                FuncConvert.ToFSharpFunc<Synergicline.parTable, bool>(hp => hp.number == number),
                synergicLine.Value.hostParameter);
            return FSharpOption<List<float>>.Some(parTable.values);
        }

        private static FSharpOption<double> RoundedValueWhere(Tag<float> vdCommand, FSharpOption<List<float>> values, FSharpOption<List<float>> vdValues)
        {
            // A result is produced only when both tables exist. The looked-up value is rounded to
            // one decimal, so 12.34 becomes 12.3.
            if (values != null && vdValues != null)
            {
                return FSharpOption<double>.Some(Math.Round(SynergicLines.Functions.getValueWhere(values.Value, vdValues.Value, vdCommand.hd), 1));
            }
            return null;
        }

        private static FSharpOption<TpsiJobValue> JobValueBuilder(
            FSharpFunc<string, string> translateValueName,
            FSharpFunc<Tag<float>, FSharpOption<FormattedTagValue>> tagFormatter,
            int tag,
            FSharpOption<double> slValue)
        {
            // A None value is formatted as 0 only to obtain the tag's label. Its displayed text is
            // blanked on the next lines, so the row keeps its name but shows "".
            var constantValue = (float)(slValue == null ? 0d : slValue.Value);
            var formatted = tagFormatter.Invoke(new Tag<float>(tag, constantValue));
            // A tag the formatter rejects yields no row at all.
            if (formatted == null)
            {
                return null;
            }
            var valAsString = slValue == null ? "" : formatted.Value.he;
            var name = translateValueName.Invoke(formatted.Value.hh);
            return FSharpOption<TpsiJobValue>.Some(new TpsiJobValue(name, valAsString, tag));
        }

        private static FSharpOption<TpsiJobValue> TagToJobValue(
            FSharpFunc<string, string> translateValueName,
            Tag<float> tag,
            FSharpOption<FormattedTagValue> frmValue)
        {
            // Tags that the formatter could not format are dropped by the caller's null filter.
            if (frmValue == null)
            {
                return null;
            }
            var value = frmValue.Value;
            return FSharpOption<TpsiJobValue>.Some(new TpsiJobValue(translateValueName.Invoke(value.hh), value.he, tag.hc));
        }

        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1 })]
        public static FormattedTpsiJob toCommonDomainJob(
            TpsiJob job,
            TagMetaData metaData,
            FSharpOption<Synergicline> synergicLine,
            UnitSystem unitSystem,
            FSharpFunc<string, string> translateValueName,
            int revisionNumber)
        {
            var constantsMap = Xml.toConstantsMapFromXml.Invoke(metaData.hj);
            var formatter = Xml.createTagFormatter.Invoke(metaData).Invoke(unitSystem).Item1;

            // ExactlyOne throws if the job has no tag 102 or has more than one.
            var vd = SeqModule.ExactlyOne(job.ht.Where(x => x.hc == 102));
            var ia = GetParameterValues(synergicLine, 1026u);
            var ch = GetParameterValues(synergicLine, 1027u);
            var ss = GetParameterValues(synergicLine, 1028u);
            var va = GetParameterValues(synergicLine, 1025u);
            // All three derivations use table 1028 as the second table and tag 102 as the input.
            // Only the first table differs: 1026, 1027 and 1025.
            var slVda = RoundedValueWhere(vd, ia, ss);
            var slVdp = RoundedValueWhere(vd, ch, ss);
            var slVdva = RoundedValueWhere(vd, va, ss);

            // Derived rows keep the fixed order 16, 13, 10 and are placed ahead of the job's own
            // tag rows.
            var slValues = new[]
                {
                    Tuple.Create(16, slVda),
                    Tuple.Create(13, slVdp),
                    Tuple.Create(10, slVdva)
                }
                .Select(t => JobValueBuilder(translateValueName, formatter, t.Item1, t.Item2))
                .Where(o => o != null)
                .Select(o => o.Value)
                .ToArray();

            // The correction tags decide which job tags count as visible below.
            FSharpSet<int> correctionTags = Shared.getCorrectionTagsOrEmpty(synergicLine);

            var values = job.ht
                .Where(x => Shared.isTagVisible(correctionTags, x.hc))
                .Select(v => Tuple.Create(v, formatter.Invoke(v)))
                .Select(p => TagToJobValue(translateValueName, p.Item1, p.Item2))
                .Where(o => o != null)
                .Select(o => o.Value)
                .ToArray();

            Tuple<string, string, string, string> id;
            // Without a synergic line, gas, wire, diameter and characteristic are all shown as
            // empty strings.
            if (synergicLine == null)
            {
                id = Tuple.Create("", "", "", "");
            }
            else
            {
                var l = synergicLine.Value;
                id = Tuple.Create(
                    Shared.getWireMaterial(constantsMap, l),
                    Shared.getWireDiameter(unitSystem, l),
                    l.gas,
                    l.humanID.ToString(CultureInfo.InvariantCulture));
            }

            // Rows that do not come from a tag carry -1 as their tag number.
            var commonGroup = new TpsiJobGroup(Translations.Common, new[]
            {
                new TpsiJobValue(Translations.Name, job.ho, -1),
                new TpsiJobValue(Translations.Gas, id.Item3, -1),
                new TpsiJobValue(Translations.Wire, id.Item1, -1),
                new TpsiJobValue(Translations.WireDiameter, id.Item2, -1),
                new TpsiJobValue(Translations.Characteristic, id.Item4, -1)
            });
            var commandValues = new TpsiJobGroup(Translations.CommandValues, slValues.Concat(values).ToArray());

            // The common group always comes before the command values group.
            return new FormattedTpsiJob(job.ho, job.hq, revisionNumber, new TpsiJobGroup[] { commonGroup, commandValues });
        }

        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1 })]
        public static FormattedTpsiJob toCommonDomainJobCs(
            TpsiJob job,
            TagMetaData metaData,
            FSharpOption<Synergicline> synergicLine,
            UnitSystem unitSystem,
            Func<string, string> translateValueName,
            int revisionNumber)
        {
            // The .NET delegate is wrapped as an F# function so that both entry points share one
            // implementation.
            return toCommonDomainJob(
                job,
                metaData,
                synergicLine,
                unitSystem,
                FuncConvert.ToFSharpFunc<string, string>(s => translateValueName(s)),
                revisionNumber);
        }
    }
}
