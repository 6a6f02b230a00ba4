/*
 * Holds upload parameters for one of two processes, tagged by type as TypeMig or TypeWig. Each
 * constructor fills only the properties with its own prefix plus storageName. The other process's
 * lists stay null and its numbers stay zero.
 */
using System.Collections.Generic;
namespace TorroVik.Utils.JobUpload
{
    public class UploadModel
    {
        public const string TypeMig = "mig";
        public const string TypeWig = "wig";


        public string type { get; set; }
        public List<double> wig_powers { get; set; }
        public List<int> wig_beadCrossSection { get; set; }
        public double wig_elektrodendurchmesser { get; set; }
        public string wig_process { get; set; }
        public string wig_negWave { get; set; }
        public string wig_posWave { get; set; }
        public int wig_frequence { get; set; }
        public int wig_balance { get; set; }
        public  int mig_synergicID { get; set; }
        public string mig_process { get; set; }
        public string storageName { get; set; }
        public List<double> mig_wireFeedSpeeds { get; set; }
        public List<int> mig_beadCrossSection { get; set; }
        /// <summary>
        /// Stores the caller's lists as given, so later changes to them show through this object.
        /// </summary>
        public UploadModel(int synergicID, string proces, string storageName, List<double> wireFeedSpeeds, List<int> beadCrossSection)
        {
            type = TypeMig;
            mig_synergicID = synergicID;
            mig_process = proces;
            this.storageName = storageName;
            mig_wireFeedSpeeds = wireFeedSpeeds;
            mig_beadCrossSection = beadCrossSection;

        }
        /// <summary>
        /// Wraps the single power value in a one-element list and pairs it with a one-element bead
        /// cross-section list holding 100. For example, a power of 150 gives wig_powers [150] and
        /// wig_beadCrossSection [100].
        /// </summary>
        public UploadModel(double power, double elektrodendurchmesser, string process, string storageName, string negWave, string posWave, int frequence, int balance)
        {
            type = TypeWig;
            wig_powers = new List<double> { power };
            wig_beadCrossSection = new List<int> { 100 };
            wig_elektrodendurchmesser = elektrodendurchmesser;
            wig_process = process;
            this.storageName = storageName;
            wig_balance = balance;
            wig_frequence = frequence;
            wig_posWave = posWave;
            wig_negWave = negWave;
        }
    }
}
