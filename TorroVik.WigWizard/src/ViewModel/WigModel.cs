/*
 * Collects the choices the WIG wizard makes and turns each one into display text on its
 * SubTitleModel as it is set. Several setters raise PropertyChanged; others, such as SqName,
 * Basematerial, Seamtype and the storage, thickness, wave, balance and frequency fields, only
 * store the value. Metric or imperial text is chosen on every set from the "SettingIsMetric"
 * application property. The object is serialized with Json.NET for saving, with SubTitle and
 * SeamtypeImageLink excluded, and SeamparameterModel supplies the range that ThroatThickness is
 * clamped to.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TorroVik.Utils.Enums;
using TorroVik.WigWizard.Helper;
using TorroVik.WigWizard.ViewModel.SubViewModels;
using Xamarin.Forms;

namespace TorroVik.WigWizard.ViewModel
{
    public class WigModel : INotifyPropertyChanged
    {
        #region Attribute
        private string _storageName;
        private string _storageTime;

        private string _sqName;

        private Enum_Grundmaterial _basematerial;
        private SubTitleModel _subTitle;

        private Enum_Nahtform _seamtype;
        private string _seamtypeImageLink;
        private double _materialThickness;
        private double _fillerDiameter;

        private string _gas;
        private string _process;
        private string _gasdüse;

        private double _elektrodendurchmesser;

        private SeamparameterModel _seamparameterModel;
        private bool _isWithoutFiller;
        #endregion

        /// <summary>
        /// SubTitle must exist before any setter runs, because SqName, Basematerial, Seamtype,
        /// FillerDiameter, Gas, Elektrodendurchmesser and ThroatThickness write into it; Json.NET
        /// also goes through this parameterless constructor, so deserialized values find it in
        /// place.
        /// </summary>
        public WigModel()
        {
            SubTitle = new SubTitleModel();
            SeamparameterModel = new SeamparameterModel();
        }

        #region Properties
        public string StorageName
        {
            get { return _storageName; }
            set { _storageName = value; }
        }

        /// <summary>
        /// Stamped with the short time text just before the model is mailed or saved.
        /// </summary>
        public string StorageTime
        {
            get { return _storageTime; }
            set { _storageTime = value; }
        }

        public string SqName
        {
            get { return _sqName; }
            set
            {
                _sqName = value;
                SubTitle.SubTitleSolution = TorroVik.Utils.Resources.AppResources.SubtitelSolution + " " + _sqName;
            }
        }

        public Enum_Grundmaterial Basematerial
        {
            get { return _basematerial; }
            set
            {
                _basematerial = value;
                SubTitle.SubTitleBaseMaterial = _basematerial.ToLocalizationString();
            }
        }

        [JsonIgnore]
        public SubTitleModel SubTitle { get => _subTitle; set => _subTitle = value; }

        /// <summary>
        /// The image link is written to its backing field, so no SeamtypeImageLink change is raised
        /// here; the localized seam name goes to SubTitleSeamname, which refreshes
        /// SubTitleSeamtype.
        /// </summary>
        public Enum_Nahtform Seamtype
        {
            get { return _seamtype; }
            set
            {
                _seamtype = value;
                _seamtypeImageLink = _seamtype.ImageSourceStringohneBemassung(1);
                SubTitle.SubTitleSeamname = _seamtype.ToLocalizationString();
            }
        }

        [JsonIgnore]
        public string SeamtypeImageLink
        {
            get { return _seamtypeImageLink; }
            set
            {
                _seamtypeImageLink = value;
                OnPropertyChanged("SeamtypeImageLink");
            }
        }

        public double MaterialThickness
        {
            get { return _materialThickness; }
            set { _materialThickness = value; }
        }

        /// <summary>
        /// Zero means no filler and gets the NoFiller text; otherwise a value of 1.6 becomes "1.6"
        /// followed by the MM resource when SettingIsMetric holds the string "true", else an inch
        /// text from Calculations.zusatz2inch. The Properties indexer needs the SettingIsMetric key
        /// to exist; a non-string value counts as imperial.
        /// </summary>
        public double FillerDiameter
        {
            get { return _fillerDiameter; }
            set
            {
                _fillerDiameter = value;

                if (_fillerDiameter == 0) SubTitle.SubTitleFiller = TorroVik.Utils.Resources.AppResources.NoFiller;
                else if ((Application.Current.Properties["SettingIsMetric"] as string == "true") == true) SubTitle.SubTitleFiller = _fillerDiameter.ToString() + " " + TorroVik.Utils.Resources.AppResources.MM;
                else SubTitle.SubTitleFiller = Calculations.zusatz2inch(_fillerDiameter);

                OnPropertyChanged("FillerDiameter");
            }
        }

        public string Gas
        {
            get { return _gas; }
            set
            {
                _gas = value;
                SubTitle.SubTitleGas = _gas;
                OnPropertyChanged("Gas");
            }
        }

        public string Process
        {
            get { return _process; }
            set
            {
                _process = value;
                OnPropertyChanged("Process");
            }
        }

        public string Gasdüse
        {
            get { return _gasdüse; }
            set
            {
                _gasdüse = value;
                OnPropertyChanged("Gasdüse");
            }
        }

        /// <summary>
        /// Same metric switch as FillerDiameter, but zero gets no special text.
        /// </summary>
        public double Elektrodendurchmesser
        {
            get { return _elektrodendurchmesser; }
            set
            {
                _elektrodendurchmesser = value;

                if ((Application.Current.Properties["SettingIsMetric"] as string == "true") == true) SubTitle.SubTitleElectrodeDiameter = _elektrodendurchmesser.ToString() + " " + TorroVik.Utils.Resources.AppResources.MM;
                else SubTitle.SubTitleElectrodeDiameter = Calculations.eletrode2inch(_elektrodendurchmesser);

                OnPropertyChanged("Elektrodendurchmesser");
            }
        }

        public SeamparameterModel SeamparameterModel { get => _seamparameterModel; set { _seamparameterModel = value; OnPropertyChanged("SeamparameterModel"); } }
        public bool IsWithoutFiller { get => _isWithoutFiller; set { _isWithoutFiller = value; } }

        private double _throatThickness;
        /// <summary>
        /// The stored value is the input clamped to SeamparameterModel's range and rounded to one
        /// decimal, so reading it back can differ from what was set. Example: with range (2, 4),
        /// 5.37 stores 4 and 2.46 stores 2.5. The subtitle is rewritten only for Kehlnaht_3W; in
        /// imperial mode 3 mm becomes 3 / 25.4 = 0.1181…, formatted "#.000" as ".118" with no
        /// leading zero.
        /// </summary>
        public double ThroatThickness
        {
            get
            {
                return _throatThickness;
            }
            set
            {
                // SeamparameterModel must be non-null here; a null range inside it makes
                // checkForRange return 0.
                _throatThickness = checkForRange(_seamparameterModel.MinMaxThroatThickness, value, 1);

                if (_seamtype == Enum_Nahtform.Kehlnaht_3W)
                {
                    if ((Application.Current.Properties["SettingIsMetric"] as string == "true") == true) SubTitle.SubTitleSeamParameter = " a = " + _throatThickness.ToString() + " " + TorroVik.Utils.Resources.AppResources.MM;
                    else SubTitle.SubTitleSeamParameter = " a = " + ((_throatThickness / 25.4).ToString("#.000", System.Globalization.CultureInfo.InvariantCulture) + " " + TorroVik.Utils.Resources.AppResources.Inch);
                }

                OnPropertyChanged("ThroatThickness");
            }
        }

        private double _speed;

        public double Speed
        {
            get { return _speed; }
            set { _speed = value; OnPropertyChanged("Speed"); }
        }

        private double _power;

        public double Power
        {
            get { return _power; }
            set { _power = value; OnPropertyChanged("Power"); }
        }

        private string _posWave;

        public string PosWave
        {
            get { return _posWave; }
            set { _posWave = value; }
        }

        private string _negWave;

        public string NegWave
        {
            get { return _negWave; }
            set { _negWave = value; }
        }

        private int _balance;

        public int Balance
        {
            get { return _balance; }
            set { _balance = value; }
        }

        private int _frequence;

        public int Frequence
        {
            get { return _frequence; }
            set { _frequence = value; }
        }
        #endregion

        #region OnPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        
        public void OnPropertyChanged([CallerMemberName]string name="")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        /// <summary>
        /// Clamps value to [Item1, Item2] and rounds to the given number of decimals with
        /// Math.Round's default midpoint-to-even rule; a null range yields 0 rather than the input.
        /// The float bounds are widened to double before rounding.
        /// </summary>
        private double checkForRange(System.Tuple<float, float> minMax, double value, int places)
        {
            if (minMax == null)
            {
                return 0;
            }
            else if (value < minMax.Item1)
            {
                return System.Math.Round(minMax.Item1, places);
            }
            else if (value > minMax.Item2)
            {
                return System.Math.Round(minMax.Item2, places);
            }
            else return System.Math.Round(value, places);
        }

    }
}
