/*
 * Holds the allowed throat-thickness range for a seam and notifies bindings when the range is
 * replaced; WigModel clamps its ThroatThickness into this range.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TorroVik.Utils.Enums;

namespace TorroVik.WigWizard.ViewModel.SubViewModels
{
    public class SeamparameterModel : INotifyPropertyChanged
    {
        private Tuple<float, float> _minMaxThroatThickness;
        int maxThicknesPlus1 = 10;

        /// <summary>
        /// The range depends only on material thickness t: t ≤ 2 gives (1, t+1), t exactly 3 gives
        /// (2, 4), anything else gives (t/2, t+1). Example: t = 6 yields (3, 7); t = 2.5 falls to
        /// the last branch and yields (1.25, 3.5).
        /// </summary>
        public SeamparameterModel(Enum_Nahtform nahtform,float materialThickness)
        {
            if (materialThickness <= 2)
            {
                MinMaxThroatThickness = new Tuple<float, float>(1, materialThickness + 1);
            }
            else if (materialThickness == 3)
            {
                MinMaxThroatThickness = new Tuple<float, float>(2, materialThickness + 1);
            }
            else
            {
                MinMaxThroatThickness = new Tuple<float, float>(materialThickness / 2, materialThickness + 1);
            }

        }

        /// <summary>
        /// Without a thickness the range is 1 to maxThicknesPlus1, that is 1 to 10.
        /// </summary>
        public SeamparameterModel()
        {
            MinMaxThroatThickness = new Tuple<float, float>(1, maxThicknesPlus1);
        }

        public Tuple<float, float> MinMaxThroatThickness { get => _minMaxThroatThickness; set { _minMaxThroatThickness = value; OnPropertyChanged("MinMaxThroatThickness"); } }


        #region OnPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;


        public void OnPropertyChanged([CallerMemberName]string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
