/*
 * Holds, for one seam type, the allowed min/max range and the visibility flag of each seam
 * dimension, all filled in the constructor from Enum_Nahtform extension methods. MigMagModel
 * builds a new instance whenever its seam type changes and clamps each dimension against these
 * ranges, with Item1 as the minimum and Item2 as the maximum. MigMagModel later overwrites
 * MinMaxWidth, MinMaxRootFace, MinMaxReinforcement and MinMaxThroatThickness from the material
 * thickness. Those four setters are the only ones here that raise PropertyChanged; the other
 * ranges and all visibility flags change silently.
 */
using System;

using System.Runtime.CompilerServices;
using System.ComponentModel;
using TorroVik.Utils.Enums;
using TorroVik.Utils;
using TorroVik.Utils.Resources;
using Xamarin.Forms;

namespace TorroVik.MigMagWizard.Model
{
    public class SeamparameterModel : INotifyPropertyChanged
    {
        //isVisible
        private bool _isSeamDistanceVisible;

        private Tuple<float, float> _minMaxSeamDistance;

        private bool _isWidthVisible;

        private Tuple<float, float> _minMaxWidth;

        private bool _isRootFaceVisible;

        private Tuple<float, float> _minMaxRootFace;

        private bool _isReinforcementVisible;

        private Tuple<float, float> _minMaxReinforcement;

        private bool _isAngleVisible;

        private Tuple<float, float> _minMaxAngle;

        private bool _isGapVisible;

        private Tuple<float, float> _minMaxGap;

        private bool _isThroatThicknessVisible;

        private Tuple<float, float> _minMaxThroatThickness;

        private bool _isMaterialThicknessVisible;

        private Tuple<float, float> _minMaxMaterialThickness;

        /// <summary>
        /// Ranges are assigned before visibility flags. No handler can be attached during
        /// construction, so the notifications raised by some range setters here reach nobody.
        /// </summary>
        public SeamparameterModel(Enum_Nahtform e)
        {
           // A null range from an extension method makes MigMagModel's checkForRange return 0 for
           // that dimension.
           MinMaxSeamDistance = e.GetMinMaxVersatz();

           MinMaxMaterialThickness = e.GetMinMaxMaterial();

           MinMaxReinforcement = e.GetMinMaxNahtüberhöhung();

           MinMaxGap = e.GetMinMaxSpalt();

           MinMaxThroatThickness = e.GetMinMaxNahtdicke();

           MinMaxAngle = e.GetMinMaxÖffnungswinkel();

           MinMaxWidth = e.GetMinMaxNahtbreite();

           MinMaxRootFace = e.GetMinMaxSteg();



            IsSeamDistanceVisible = e.IsVersatzVisible();

            IsWidthVisible = e.IsNahtbreiteVisible();

            IsRootFaceVisible = e.IsStegVisible();

            IsReinforcementVisible = e.IsNahtüberhöhungVisible();

            IsAngleVisible = e.IsÖffnungswinkelVisible();

            IsGapVisible = e.IsSpaltVisible();

            IsThroatThicknessVisible = e.IsNahtdickeVisible();

            IsMaterialThicknessVisible = e.IsMaterialdickeVisible();
        }


        /// <summary>
        /// Visibility flags raise no notification of their own. A view sees them through
        /// MigMagModel's SeamparameterModel notification when the whole instance is replaced.
        /// </summary>
        public bool IsSeamDistanceVisible
        {
            get
            {
                return _isSeamDistanceVisible;
            }
            set
            {
                _isSeamDistanceVisible = value;
            }
        }

        public Tuple<float, float> MinMaxSeamDistance
        {
            get
            {
                return _minMaxSeamDistance;
            }
            set
            {
                _minMaxSeamDistance = value;
            }
        }

        public bool IsWidthVisible
        {
            get
            {
                return _isWidthVisible;
            }
            set
            {
                _isWidthVisible = value;
            }
        }

        /// <summary>
        /// MigMagModel replaces this for Plug as (1, 3·t) and for Fillet as (1, 3·max_a). That is
        /// why it notifies.
        /// </summary>
        public Tuple<float, float> MinMaxWidth
        {
            get
            {
                return _minMaxWidth;
            }
            set
            {
                _minMaxWidth = value;
                OnPropertyChanged("MinMaxWidth");
            }
        }

        public bool IsRootFaceVisible
        {
            get
            {
                return _isRootFaceVisible;
            }
            set
            {
                _isRootFaceVisible = value;
            }
        }

        /// <summary>
        /// MigMagModel replaces this for VBevelled and UBevelled as (0, t − 1).
        /// </summary>
        public Tuple<float, float> MinMaxRootFace
        {
            get
            {
                return _minMaxRootFace;
            }
            set
            {
                _minMaxRootFace = value;
                OnPropertyChanged("MinMaxRootFace");
            }
        }

        public bool IsReinforcementVisible
        {
            get
            {
                return _isReinforcementVisible;
            }
            set
            {
                _isReinforcementVisible = value;
            }
        }

        /// <summary>
        /// MigMagModel replaces this for Plug as (1, 2·t).
        /// </summary>
        public Tuple<float, float> MinMaxReinforcement
        {
            get
            {
                return _minMaxReinforcement;
            }
            set
            {
                _minMaxReinforcement = value;
                OnPropertyChanged("MinMaxReinforcement");
            }
        }

        public bool IsAngleVisible
        {
            get
            {
                return _isAngleVisible;
            }
            set
            {
                _isAngleVisible = value;
            }
        }

        /// <summary>
        /// MigMagModel rounds Angle to whole numbers when clamping against this range.
        /// </summary>
        public Tuple<float, float> MinMaxAngle
        {
            get
            {
                return _minMaxAngle;
            }
            set
            {
                _minMaxAngle = value;
            }
        }

        public bool IsGapVisible
        {
            get
            {
                return _isGapVisible;
            }
            set
            {
                _isGapVisible = value;
            }
        }

        public Tuple<float, float> MinMaxGap
        {
            get
            {
                return _minMaxGap;
            }
            set
            {
                _minMaxGap = value;
            }
        }

        public bool IsThroatThicknessVisible
        {
            get
            {
                return _isThroatThicknessVisible;
            }
            set
            {
                _isThroatThicknessVisible = value;
            }
        }

        /// <summary>
        /// MigMagModel replaces this for Square as (1, t + 1).
        /// </summary>
        public Tuple<float, float> MinMaxThroatThickness
        {
            get
            {
                return _minMaxThroatThickness;
            }
            set
            {
                _minMaxThroatThickness = value;
                OnPropertyChanged("MinMaxThroatThickness");
            }
        }

        public bool IsMaterialThicknessVisible
        {
            get
            {
                return _isMaterialThicknessVisible;
            }
            set
            {
                _isMaterialThicknessVisible = value;
            }
        }

        /// <summary>
        /// Never replaced after construction. The Seamtype setter re-clamps the existing thickness
        /// to the new instance's range.
        /// </summary>
        public Tuple<float, float> MinMaxMaterialThickness
        {
            get
            {
                return _minMaxMaterialThickness;
            }
            set
            {
                _minMaxMaterialThickness = value;
            }
        }

        // INotificationcode
        public event PropertyChangedEventHandler PropertyChanged;
        // Notify Method
        public void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

    }
}
