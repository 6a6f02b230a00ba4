using TorroVik;

namespace TorroVik.MigMagWizard.ViewModel.SubViewModels
{
    public class BeadModel
    {
        public BeadModel(double vd, int tp, int crosssection)
        {
            wireFeedSpeed = vd;
            t0 = tp;
            beadCrossSection = crosssection;
        }
        public BeadModel() { }

        public BeadModel(int value, string position)
        {
            beadCrossSection = value;
            weldingSpeed = getSpeedFromPoisition(position);
            t0 = 25;

        }


        /// <summary>
        /// Hardcoded Welding Speed, Durch Parameter aus Probedata austauschbar
        /// </summary>
        public double getSpeedFromPoisition(string position)
        {
            switch (position)
            {
                case "PA":
                case "PB":
                    return 30;
                
                case "PF":
                    return 10;

                case "PG":
                    return 60;

                default:
                    return 20;
            }
        }
        


        /// <summary>
        /// Property Ladequerschnitt
        /// </summary>
        public int beadCrossSection { get; set; }

        /// <summary>
        /// Property Schweißgeschwindigkeit
        /// </summary>
        public double weldingSpeed { get; set; }

        /// <summary>
        /// Property Drahtvorschubgeschwindigkeit
        /// </summary>
        public double wireFeedSpeed { get; set; }

        /// <summary>
        /// Property Spannung
        /// </summary>
        public double currentU { get; set; }

        /// <summary>
        /// Property Stromstärke
        /// </summary>
        public double currentI { get; set; }

        /// <summary>
        /// Property Stickout
        /// </summary>
        public int t0 { get; set; }
    }
}
