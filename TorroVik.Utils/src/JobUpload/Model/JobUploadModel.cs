/*
 * Models the jobs the app can upload to a machine and renders them into the machine's userjobs
 * XML. A caller asks GetCount for the number of jobs, shows that many name entries, position
 * values and upload switches, and later passes those arrays back to GetJobXml, which reads them by
 * the same index. Every array must therefore hold at least GetCount items. GetRetVal supplies a
 * name for each index, taken from a stored name, the source XML or a localized default. The wizard
 * models build new job elements from their parameters, while the XML models edit job XML they were
 * given.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using TorroVik.Utils.Resources;
using Xamarin.Forms;

namespace TorroVik.Utils.JobUpload.Model
{
    /// <summary>
    /// type records which welding family the model belongs to; storageName is set by the
    /// constructors that take one and is read by GetRetVal.
    /// </summary>
    public abstract class JobUploadModel
    {
        public const string TypeMig = "mig";
        public const string TypeWig = "wig";

        public const string TypeMigXML = "mig";

        public String type { get; set; }

        public String storageName { get; set; }

        protected JobUploadModel()
        {
        }

        /// <summary>
        /// machineFamily may be null, which the shown implementations treat as supporting the job
        /// type.
        /// </summary>
        public abstract String GetJobXml(MachineJobtypes.MachineFamily machineFamily, Entry[] jobNameEntrys,
            String jobPrefix, int?[] beadPos, Switch[] uploadJobSwitches);

        public abstract int GetCount();

        /// <summary>
        /// count is the total number of jobs being uploaded; the wizard models only prefer
        /// storageName when count is 1.
        /// </summary>
        public abstract String GetRetVal(int index, int count);
    }

    public class MigMultipleXmlUploadModel : JobUploadModel
    {
        /// <summary>
        /// Each string is a full XML fragment whose root holds exactly one job element, with a uid
        /// attribute and exactly one name child. Single() throws otherwise.
        /// </summary>
        private List<String> list;

        public MigMultipleXmlUploadModel(List<string> list)
        {
            type = TypeMig;
            this.list = list;
        }

        public override int GetCount()
        {
            return list.Count;
        }

        public override String GetJobXml(MachineJobtypes.MachineFamily machineFamily, Entry[] jobNameEntrys,
            String jobPrefix, int?[] beadPos, Switch[] uploadJobSwitches)
        {
            // Built by string concatenation of the edited job elements. If the family lacks MIG
            // job type 1, or no switch is toggled, the result is just '<userjobs></userjobs>'.
            var retval = "<userjobs>";

            if (machineFamily == null || machineFamily.MigJobType1)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (uploadJobSwitches[i].IsToggled)
                    {
                        var job = XElement.Parse(list[i]);
                        var jobElement = job.Elements("job").Single();
                        // A null position in beadPos formats as an empty string, leaving uid="".
                        jobElement.Attribute("uid").Value = beadPos[i].ToString();
                        // This path reaches the same element as jobElement, so the edit shows up
                        // in the string appended on the next line.
                        job
                            .Elements("job").Single()
                            .Elements("name").Single()
                            .Value = jobNameEntrys[i].Text;
                        retval += jobElement.ToString();
                    }
                }
            }

            retval += "</userjobs>";

            return retval;
        }

        /// <summary>
        /// Returns the name as it stands in the source XML at index, re-parsing that XML on each
        /// call.
        /// </summary>
        public override String GetRetVal(int index, int count)
        {
            var job = XElement.Parse(list[index]);
            var jobElement = job.Elements("job").Single();

            return jobElement.Elements("name").Single().Value;
        }
    }

    public class MigWizardUploadModel : JobUploadModel
    {
        public int mig_synergicID { get; set; }
        public String mig_process { get; set; }
        public List<double> mig_wireFeedSpeeds { get; set; }
        public List<int> mig_beadCrossSection { get; set; }

        /// <summary>
        /// wireFeedSpeeds and beadCrossSection are read by the same index. GetCount follows
        /// wireFeedSpeeds, so beadCrossSection needs at least as many entries for GetRetVal.
        /// </summary>
        public MigWizardUploadModel(int synergicID, string proces, string storageName, List<double> wireFeedSpeeds,
            List<int> beadCrossSection)
        {
            type = TypeMig;

            mig_synergicID = synergicID;
            mig_process = proces;
            this.storageName = storageName;
            mig_wireFeedSpeeds = wireFeedSpeeds;
            mig_beadCrossSection = beadCrossSection;
        }

        public override String GetJobXml(MachineJobtypes.MachineFamily machineFamily, Entry[] jobNameEntrys,
            String jobPrefix, int?[] beadPos, Switch[] uploadJobSwitches)
        {
            // The returned text is the StringWriter's content after the closing userjobs tag has
            // been written.
            using (var sout = new StringWriter())
            {
                var writer = new XmlTextWriter(sout);
                writer.WriteStartElement("userjobs");

                if (machineFamily == null || machineFamily.MigJobType1)
                {
                    // Writes one job per wire feed speed, skipping it unless its switch is on. The
                    // job name is jobPrefix followed by the entry text: prefix 'A-' and text
                    // 'Root' give 'A-Root'.
                    for (int i = 0; i < mig_wireFeedSpeeds.Count; i++)
                    {
                        if (uploadJobSwitches[i].IsToggled)
                        {
                            writer.WriteStartElement("job");
                            writer.WriteAttributeString("uid", $"{beadPos[i]}");
                            writer.WriteStartElement("name");
                            writer.WriteValue(jobPrefix + jobNameEntrys[i].Text);
                            writer.WriteEndElement();
                            writer.WriteStartElement("reference");
                            writer.WriteValue(mig_synergicID);
                            writer.WriteEndElement();
                            writer.WriteStartElement("type");
                            // type is written as the integer value of MigTransfer1, after
                            // reference has carried the synergic ID.
                            writer.WriteValue((int) MachinecharJobtypes.MigTransfer1);
                            writer.WriteEndElement();
                            writer.WriteStartElement("values");
                            writer.WriteStartElement("value");
                            writer.WriteAttributeString("tag", "102");
                            // The invariant culture keeps '.' as the decimal separator regardless
                            // of device language, so 7.5 stays '7.5' rather than '7,5'.
                            writer.WriteValue(mig_wireFeedSpeeds[i].ToString(CultureInfo.InvariantCulture));
                            writer.WriteEndElement();
                            writer.WriteStartElement("value");
                            writer.WriteAttributeString("tag", "110");
                            writer.WriteValue(mig_process);
                            writer.WriteEndElement();
                            writer.WriteStartElement("value");
                            writer.WriteAttributeString("tag", "245");
                            writer.WriteValue("0.1");
                            writer.WriteEndElement();
                            // Closes values, then job.
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                        }
                    }
                }

                writer.WriteEndElement();
                return sout.ToString();
            }
        }

        public override int GetCount()
        {
            return mig_wireFeedSpeeds.Count;
        }

        /// <summary>
        /// With a single job and a non-empty storageName, that name is returned. Otherwise the
        /// localized default is formatted with the one-based position and the bead cross section:
        /// index 2 with section 45 gives the arguments 3 and 45.
        /// </summary>
        public override String GetRetVal(int index, int count)
        {
            if (count == 1)
            {
                if (storageName?.Length > 0)
                {
                    return storageName;
                }
            }

            return string.Format(AppResources.JobUpload_Page_DefaultJobname, index + 1, mig_beadCrossSection[index]);
        }
    }

    /// <summary>
    /// Wraps one ready-made job XML string, so it always counts as one job.
    /// </summary>
    public class MigXmlUploadModel : JobUploadModel
    {
        public String xml { get; set; }

        public MigXmlUploadModel(String xml, string storageName)
        {
            type = TypeMig;

            this.storageName = storageName;
            this.xml = xml;
        }

        public override int GetCount()
        {
            return 1;
        }

        /// <summary>
        /// Uses only the first entries of beadPos and jobNameEntrys; machineFamily, jobPrefix and
        /// the switches do not change the output. The whole edited root is returned, not a new
        /// userjobs wrapper.
        /// </summary>
        public override String GetJobXml(MachineJobtypes.MachineFamily machineFamily, Entry[] jobNameEntrys,
            String jobPrefix, int?[] beadPos, Switch[] uploadJobSwitches)
        {
            var job = XElement.Parse(xml);
            var jobElement = job.Elements("job").Single();
            jobElement.Attribute("uid").Value = beadPos[0].ToString();
            job
                .Elements("job").Single()
                .Elements("name").Single()
                .Value = jobNameEntrys[0].Text;

            return job.ToString();
        }

        /// <summary>
        /// Returns storageName for any index, or null if none was given.
        /// </summary>
        public override String GetRetVal(int index, int count)
        {
            return storageName;
        }
    }

    /// <summary>
    /// Starts with exactly one job: the constructor wraps the single power in a list and fixes the
    /// bead cross section at 100, so GetRetVal's default name uses 100.
    /// </summary>
    public class WigWizardUploadModel : JobUploadModel
    {
        public List<double> wig_powers { get; set; }
        public List<int> wig_beadCrossSection { get; set; }
        public double wig_elektrodendurchmesser { get; set; }
        public String wig_process { get; set; }
        public String wig_negWave { get; set; }
        public String wig_posWave { get; set; }
        public int wig_frequence { get; set; }
        public int wig_balance { get; set; }

        public WigWizardUploadModel(double power, double elektrodendurchmesser, string process, string storageName,
            String negWave, String posWave, int frequence, int balance)
        {
            type = TypeWig;
            wig_powers = new List<double> {power};
            wig_beadCrossSection = new List<int> {100};
            wig_elektrodendurchmesser = elektrodendurchmesser;
            wig_process = process;
            this.storageName = storageName;
            wig_balance = balance;
            wig_frequence = frequence;
            wig_posWave = posWave;
            wig_negWave = negWave;
        }

        public override String GetJobXml(MachineJobtypes.MachineFamily machineFamily, Entry[] jobNameEntrys,
            String jobPrefix, int?[] beadPos, Switch[] uploadJobSwitches)
        {
            using (var sout = new StringWriter())
            {
                var writer = new XmlTextWriter(sout);
                writer.WriteStartElement("userjobs");

                // Jobs are written only when the family supports TIG job type 5 or is null.
                if (machineFamily == null || machineFamily.TigJobType5)
                {
                    for (int i = 0; i < wig_powers.Count; i++)
                    {
                        if (uploadJobSwitches[i].IsToggled)
                        {
                            writer.WriteStartElement("job");
                            writer.WriteAttributeString("uid", $"{beadPos[i]}");
                            writer.WriteStartElement("name");
                            writer.WriteValue(jobPrefix + jobNameEntrys[i].Text);
                            writer.WriteEndElement();
                            writer.WriteStartElement("reference");
                            // reference is written as an empty element for these jobs.
                            writer.WriteEndElement();
                            writer.WriteStartElement("type");
                            writer.WriteValue((int) MachinecharJobtypes.TigMachine5);
                            writer.WriteEndElement();
                            writer.WriteStartElement("values");
                            writer.WriteStartElement("value");
                            writer.WriteAttributeString("tag", "88");
                            writer.WriteValue(wig_powers[i].ToString(CultureInfo.InvariantCulture));
                            writer.WriteEndElement();
                            writer.WriteStartElement("value");
                            writer.WriteAttributeString("tag", "110");
                            writer.WriteValue("9.6e+35");
                            writer.WriteEndElement();
                            writer.WriteStartElement("value");
                            writer.WriteAttributeString("tag", "245");
                            writer.WriteValue("0.1");
                            writer.WriteEndElement();
                            writer.WriteStartElement("value");
                            writer.WriteAttributeString("tag", "252");
                            writer.WriteValue(wig_elektrodendurchmesser.ToString(CultureInfo.InvariantCulture));
                            writer.WriteEndElement();
                            writer.WriteStartElement("value");
                            writer.WriteAttributeString("tag", "275");
                            writer.WriteValue("2e+34");
                            writer.WriteEndElement();
                            // The extra values depend on an exact match of the process string.
                            // 'DC-' adds one tag-283 value; 'AC' adds tag 283 plus the frequency,
                            // balance and both wave values; any other string adds none.
                            if (wig_process == "DC-")
                            {
                                writer.WriteStartElement("value");
                                writer.WriteAttributeString("tag", "283");
                                writer.WriteValue("7.8e+35");
                                writer.WriteEndElement();
                            }
                            else if (wig_process == "AC")
                            {
                                writer.WriteStartElement("value");
                                writer.WriteAttributeString("tag", "283");
                                writer.WriteValue("8.0e+35");
                                writer.WriteEndElement();
                                writer.WriteStartElement("value");
                                writer.WriteAttributeString("tag", "261");
                                writer.WriteValue(wig_frequence);
                                writer.WriteEndElement();
                                writer.WriteStartElement("value");
                                writer.WriteAttributeString("tag", "253");
                                writer.WriteValue(wig_balance);
                                writer.WriteEndElement();
                                writer.WriteStartElement("value");
                                writer.WriteAttributeString("tag", "264");
                                writer.WriteValue(wig_posWave);
                                writer.WriteEndElement();
                                writer.WriteStartElement("value");
                                writer.WriteAttributeString("tag", "265");
                                writer.WriteValue(wig_negWave);
                                writer.WriteEndElement();
                            }

                            // Closes values, then job.
                            writer.WriteEndElement();
                            writer.WriteEndElement();
                        }
                    }
                }

                writer.WriteEndElement();
                return sout.ToString();
            }
        }

        public override int GetCount()
        {
            return wig_powers.Count;
        }

        /// <summary>
        /// Follows the same naming rule as MigWizardUploadModel.GetRetVal.
        /// </summary>
        public override String GetRetVal(int index, int count)
        {
            if (count == 1)
            {
                if (storageName?.Length > 0)
                {
                    return storageName;
                }
            }

            return string.Format(AppResources.JobUpload_Page_DefaultJobname, index + 1, wig_beadCrossSection[index]);
        }
    }
}
