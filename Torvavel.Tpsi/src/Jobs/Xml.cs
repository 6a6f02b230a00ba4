/*
 * Converts between XML text and job records using FSharp.Data runtime helpers. parseJobList and
 * parseJob turn text into job values, with toTpsiJob doing the per-element work for parseJob.
 * tpsiJobsToXml goes the other way, wrapping each element built by singleJobToJobXml under a
 * userjobs root. The name, uid, reference, type and tag values are written in the same shapes that
 * toTpsiJob reads them.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FSharp.Data;
using Microsoft.FSharp.Collections;
using Torvavel.Tpsi.Tags;
using Microsoft.FSharp.Core;

namespace Torvavel.Tpsi.Jobs
{
    public static partial class Xml
    {
        /// <summary>
        /// Reads the required integer stamp attribute from the root, throwing if it is missing or
        /// not an integer, then converts each job child with jx in document order.
        /// </summary>
        public static JobList parseJobList(string jobListXml)
        {
            var r = FSharp.Data.Runtime.BaseTypes.XmlElement.Create(new System.IO.StringReader(jobListXml));
            var stamp = FSharp.Data.Runtime.XmlRuntime.TryGetAttribute(r, "stamp");
            return new JobList(
                FSharp.Data.Runtime.TextRuntime.GetNonOptionalValue("Attribute stamp", FSharp.Data.Runtime.TextRuntime.ConvertInteger("", stamp), stamp),
            FSharp.Data.Runtime.XmlRuntime.ConvertArray<FSharp.Data.Runtime.BaseTypes.XmlElement>(r, "job", t => t).Select(jx).ToArray());
        }

        /// <summary>
        /// Returns a job only when the element has reference, values and type children. If any of
        /// the three is missing the result is null, which is F# None.
        /// </summary>
        public static FSharpOption<Jobs.TpsiJob> toTpsiJob(FSharp.Data.Runtime.BaseTypes.XmlElement job)
        {
            var idOpt = FSharp.Data.Runtime.XmlRuntime.ConvertOptional(job, "reference", t => FSharp.Data.Runtime.TextRuntime.GetNonOptionalValue("Value", FSharp.Data.Runtime.TextRuntime.ConvertString(FSharp.Data.Runtime.XmlRuntime.TryGetValue(t)), FSharp.Data.Runtime.XmlRuntime.TryGetValue(t)));
            var valuesOpt = FSharp.Data.Runtime.XmlRuntime.ConvertOptional<FSharp.Data.Runtime.BaseTypes.XmlElement>(job, "values", t => t);
            var typeOpt = FSharp.Data.Runtime.XmlRuntime.ConvertOptional<int>(job, "type", t => FSharp.Data.Runtime.TextRuntime.GetNonOptionalValue("Value", FSharp.Data.Runtime.TextRuntime.ConvertInteger("", FSharp.Data.Runtime.XmlRuntime.TryGetValue(t)), FSharp.Data.Runtime.XmlRuntime.TryGetValue(t)));

            if (idOpt != null)
            {
                var id = idOpt.Value;
                if (valuesOpt != null)
                {
                    var values = valuesOpt.Value;
                    if (typeOpt != null)
                    {
                        // The reference text is a semicolon-separated list of integers with empty
                        // entries dropped, so "3;;7;" yields [3, 7]; a non-numeric entry makes
                        // int.Parse throw.
                        var idList = id.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();

                        // Each value child becomes a tag. Its id is the required integer tag
                        // attribute, and its value is the element text read as a number and
                        // narrowed to float; a missing or malformed part throws.
                        var tagsSeq = SeqModule.ToList(SeqModule.Map(FSharpFunc<FSharp.Data.Runtime.BaseTypes.XmlElement, Tag<float>>.FromConverter(value => new Tag<float>(FSharp.Data.Runtime.TextRuntime.GetNonOptionalValue("Attribute tag", FSharp.Data.Runtime.TextRuntime.ConvertInteger("", FSharp.Data.Runtime.XmlRuntime.TryGetAttribute(value, "tag")), FSharp.Data.Runtime.XmlRuntime.TryGetAttribute(value, "tag")), (float)FSharp.Data.Runtime.TextRuntime.GetNonOptionalValue("Value", FSharp.Data.Runtime.TextRuntime.ConvertFloat("", "", FSharp.Data.Runtime.XmlRuntime.TryGetValue(value)), FSharp.Data.Runtime.XmlRuntime.TryGetValue(value)))), FSharp.Data.Runtime.XmlRuntime.ConvertArray<FSharp.Data.Runtime.BaseTypes.XmlElement>(values, "value", t => t)));

                        // A missing name child gives an empty name rather than rejecting the job.
                        var name = Operators.DefaultArg(FSharp.Data.Runtime.XmlRuntime.ConvertOptional(job, "name", t => FSharp.Data.Runtime.TextRuntime.GetNonOptionalValue("Value", FSharp.Data.Runtime.TextRuntime.ConvertString(FSharp.Data.Runtime.XmlRuntime.TryGetValue(t)), FSharp.Data.Runtime.XmlRuntime.TryGetValue(t))), "");
                        var uidAttribute = FSharp.Data.Runtime.XmlRuntime.TryGetAttribute(job, "uid");
                        // Unlike name, uid is required: a missing or non-integer uid attribute
                        // throws instead of producing null.
                        var uid = FSharp.Data.Runtime.TextRuntime.GetNonOptionalValue("Attribute uid", FSharp.Data.Runtime.TextRuntime.ConvertInteger("", uidAttribute), uidAttribute);
                        var type = Operators.DefaultArg(FSharp.Data.Runtime.XmlRuntime.ConvertOptional(job, "type", t => FSharp.Data.Runtime.TextRuntime.GetNonOptionalValue("Value", FSharp.Data.Runtime.TextRuntime.ConvertInteger("", FSharp.Data.Runtime.XmlRuntime.TryGetValue(t)), FSharp.Data.Runtime.XmlRuntime.TryGetValue(t))), -1);

                        return FSharpOption<TpsiJob>.Some(new TpsiJob(name, uid, idList, type, tagsSeq));
                    }
                }
            }

            return null;

        }

        public static FSharpOption<Jobs.TpsiJob> parseJob(string jobXmlText)
        {
            // The text must wrap the job in a root element. The first job child is converted and
            // any further ones are ignored, while having none makes the indexing throw.
            var job = FSharp.Data.Runtime.BaseTypes.XmlElement.Create(new System.IO.StringReader(jobXmlText));
            return toTpsiJob(FSharp.Data.Runtime.XmlRuntime.ConvertArray(job, "job", t => t)[0]);
        }

        internal static FSharp.Data.Runtime.BaseTypes.XmlElement singleJobToJobXml(TpsiJob job)
        {
            // Item3 is joined with semicolons, the inverse of the split in toTpsiJob, so [3, 7]
            // becomes "3;7". Each tag value is widened to double and written as the text of a
            // value element carrying its tag attribute.
            return FSharp.Data.Runtime.XmlRuntime.CreateRecord<object>("job", new[] { new Tuple<string, object>("uid", job.Item2) }, new[] { new Tuple<string, object>("name", FSharpOption<string>.Some(job.Item1)), new Tuple<string, object>("reference", FSharpOption<string>.Some(string.Join(";", job.Item3))), new Tuple<string, object>("type", FSharpOption<int>.Some(job.Item4)), new Tuple<string, object>("created", null), new Tuple<string, object>("modified", null), new Tuple<string, object>("values", FSharpOption<FSharp.Data.Runtime.BaseTypes.XmlElement>.Some(FSharp.Data.Runtime.XmlRuntime.CreateRecord<object>("values", new Tuple<string, object>[0], new[] { new Tuple<string, object>("value", ListModule.ToArray<FSharp.Data.Runtime.BaseTypes.XmlElement>(ListModule.Map<Tag<float>, FSharp.Data.Runtime.BaseTypes.XmlElement>(FSharpFunc<Tag<float>, FSharp.Data.Runtime.BaseTypes.XmlElement>.FromConverter(v => FSharp.Data.Runtime.XmlRuntime.CreateRecord<object>("value", new[] { new Tuple<string, object>("tag", v.Tag) }, new[] { new Tuple<string, object>("", (double)v.Value) }, "")), job.Item5))) }, ""))) }, "");
        }

        public static string tpsiJobsToXml(FSharpList<TpsiJob> jobs)
        {
            // Jobs are emitted in list order as job children of the userjobs root.
            var userJobs = FSharp.Data.Runtime.XmlRuntime.CreateRecord<object>("userjobs", new Tuple<string, object>[0], new[] { new Tuple<string, object>("job", Microsoft.FSharp.Collections.SeqModule.ToArray<FSharp.Data.Runtime.BaseTypes.XmlElement>(Microsoft.FSharp.Collections.SeqModule.Map(FSharpFunc<TpsiJob, FSharp.Data.Runtime.BaseTypes.XmlElement>.FromConverter(job => singleJobToJobXml(job)), jobs))) }, "");
            return userJobs.XElement.ToString();
        }
    }
}
