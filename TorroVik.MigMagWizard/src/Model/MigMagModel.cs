/*
 * Holds the choices of one welding setup (base material, seam type and dimensions, filler, gas,
 * process, synergic parameters, position, layers) and reacts to each assignment inside its
 * setters. Every seam dimension is clamped and rounded by checkForRange against the current
 * SeamparameterModel. The Seamtype setter replaces that model before resetting all dimensions to
 * per-type defaults, and MaterialThickness and Gap narrow some ranges for certain seam types. Many
 * setters also write a display string into the shared SubTitelModel and log the choice through
 * FirebaseAnalytics. Setters read each other's fields, so Process, Property and SynergicID must be
 * set before Parameters.
 */
using static Torvavel.Synergiclines.Synergiclines;
using Newtonsoft.Json;
using PCLStorage;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;
using TorroVik.MigMagWizard.Helper;
using TorroVik.MigMagWizard.ViewModel.SubViewModels;
using TorroVik.Utils;
using TorroVik.Utils.Enums;
using TorroVik.Utils.Firebase;
using TorroVik.Utils.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TorroVik.MigMagWizard.Model
{
    public class MigMagModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The start values 1 and 60 match the bounds that the CurrentTmin and CurrentTmax setters
        /// clamp to.
        /// </summary>
        private int _currentTmin = 1;

        private int _currentTmax = 60;

        /// <summary>
        /// Set by the MaterialThickness setter. It is true when a scanned QrMaterial carries a
        /// nonzero default thickness that differs from the current thickness.
        /// </summary>
        private bool _isThicknessChangedAfterScan;

        private string _storageName;

        private string _storageTime;

        private string _sqName;

        private Enum_Grundmaterial _basematerial;

        private QrMaterial _qrMaterial;
        
        private SubTitelModel _subTitle;
         
        /// <summary>
        /// True for Stahl, or after a QrMaterial with a name is applied. The Basematerial setter
        /// recomputes it on every assignment.
        /// </summary>
        private bool _isT85Visible;

        /// <summary>
        /// Set by the Tmin and Tmax setters when a stored minimum exceeds the stored maximum. Their
        /// clamping branches leave it unchanged.
        /// </summary>
        private bool _isTminGrtTmax;

        private Enum_Nahtform _seamtype;

        /// <summary>
        /// Written directly by the Seamtype and Layer setters. They bypass the SeamtypeImageLink
        /// setter, so they raise no change notification for it.
        /// </summary>
        private string _seamtypeImageLink;

        /// <summary>
        /// Current min/max ranges for the seam dimensions. Every dimension setter dereferences it
        /// to clamp, so it must be non-null whenever one of them runs.
        /// </summary>
        private SeamparameterModel _seamparameterModel;

        private double _materialThickness;

        private double _throatThickness;

        private double _gap;

        private double _angle;

        private double _reinforcement;

        private double _rootFace;

        private double _width;

        private double _seamdistance;

        /// <summary>
        /// These start empty rather than null. The filler setters test _filler_ProductName with
        /// IsNullOrEmpty to decide whether a product name overrides the norm designations in the
        /// subtitle.
        /// </summary>
        private string _filler_en = "";

        private string _filler_aws = "";

        private string _filler_ProductName = "";

        private string _fillerFileName;

        private string _fillerTypeId;

        private double _diameterMetrisch;

        private double _diameterImperial;

        private string _gas;

        private string _gasProductName;

        private string _process;

        private string _property;

        private int _synergicID;

        private List<Synergicline.parTable> _parameters;

        private string _position;

        /// <summary>
        /// Fixed at five entries, matching the 1 to 5 range that the Layer setter clamps to.
        /// </summary>
        private BeadModel[] _beads;

        /// <summary>
        /// Starts at 1, the lowest value the Layer setter allows.
        /// </summary>
        private int _layer = 1;
        public MigMagModel()
        {
            // The setting is compared as the string "true". A missing string or any other value
            // makes the as-cast comparison false, which selects the AWS designation for the filler
            // subtitle.
            IsNormEN = (Application.Current.Properties["SettingIsEnNorm"] as string) == "true";
            // Created before any setter that writes subtitle text can run, since those setters
            // dereference SubTitle.
            this.SubTitle = new SubTitelModel();
            // Starts with the Stumpf ranges while _seamtype still holds its default value.
            // Dimension setters clamp against these ranges until Seamtype is assigned.
            this.SeamparameterModel = new SeamparameterModel(Enum_Nahtform.Stumpf);
            _beads = new BeadModel[5]
            {
                new BeadModel(), new BeadModel(), new BeadModel(), new BeadModel(), new BeadModel()
            };
        }

        /// <summary>
        /// The lowercase name is the one raised in the change notification, so bindings must use it
        /// exactly as written.
        /// </summary>
        public bool isThicknessChangedAfterScan
        {
            get => _isThicknessChangedAfterScan;
            set
            {
                _isThicknessChangedAfterScan = value;
                OnPropertyChanged("isThicknessChangedAfterScan");
            }
        }

        /// <summary>
        /// Name of the storage
        /// </summary>
        public string StorageName
        {
            get
            {
                return _storageName;
            }
            set
            {
                _storageName = value;
            }
        }

        /// <summary>
        /// Time of the storage
        /// </summary>
        public string StorageTime{
            get
            {
                return _storageTime;
            }
            set
            {
                _storageTime = value;
            }
        }

        /// <summary>
        /// Name of the selected SchweißgerätQuelle
        /// </summary>
        public string SqName
        {
            get
            {
                return _sqName;
            }
            set
            {
                // Each assignment rebuilds SubTitleSolution as the localized prefix, a space and
                // this name. A null name leaves only the prefix and the space.
                _sqName = value;

                //Subviews
                this.SubTitle.SubTitleSolution = AppResources.SubtitelSolution + " " + _sqName;
            }
        }

        /// <summary>
        /// Current norm
        /// is this EN or not
        /// </summary>
        [JsonIgnore]
        public bool IsNormEN { get; set; }

        /// <summary>
        /// Grundmaterial
        /// </summary>
        public Enum_Grundmaterial Basematerial
        {
            get
            {
                return _basematerial;
            }
            set
            {
                _basematerial = value;
                // A scanned material's pname is shown and logged only when the enum is Sonstiges
                // and QrMaterial already holds a name. Otherwise the localized enum text is shown
                // and the enum name is logged. After either branch, IsT85Visible is recomputed as
                // true only for Stahl.
                if(_basematerial == Enum_Grundmaterial.Sonstiges && _qrMaterial != null && _qrMaterial.pname != null)
                {
                    this.SubTitle.SubTitleBaseMaterial = _qrMaterial.pname;
                    FirebaseAnalytics.LogSelectedMaterial(_qrMaterial.pname);
                }
                else
                {
                    this.SubTitle.SubTitleBaseMaterial = _basematerial.ToLocalizationString();
                    FirebaseAnalytics.LogSelectedMaterial(_basematerial.ToString());                      
                }

                //Subelements
                this.IsT85Visible = _basematerial == Enum_Grundmaterial.Stahl;
            }
        }

        public QrMaterial QrMaterial
        {
            get
            {
                return _qrMaterial;
            }
            set
            {
                // The field is stored before Basematerial is set, so the Basematerial setter finds
                // the scanned name.
                _qrMaterial = value;
                if(_qrMaterial.pname != null)
                {
                    // Basematerial sets IsT85Visible to false for Sonstiges, so the next line must
                    // come after it to show the field for scanned materials.
                    this.Basematerial = Enum_Grundmaterial.Sonstiges;
                    IsT85Visible = true;
                    // Tmin is applied before Tmax, so it is checked against the old maximum. With
                    // an old maximum of 60 and references 20 and 40, Tmin becomes 20, then Tmax
                    // becomes 40, and IsTminGrtTmax ends false. A reference Tmin equal to the old
                    // maximum is stored as that maximum minus 1.
                    CurrentTmin = _qrMaterial.tmin_reference;
                    CurrentTmax = _qrMaterial.tmax_reference;
                }
                OnPropertyChanged("QrMaterial");
            }
        }

        /// <summary>
        /// Newtonsoft.Json leaves this out of JSON, like the other JsonIgnore members. A
        /// deserialized model gets a fresh one from the parameterless constructor.
        /// </summary>
        [JsonIgnore]
        public SubTitelModel SubTitle
        {
            get
            {
                return _subTitle;
            }
            set
            {
                _subTitle = value;
            }
        }

        [JsonIgnore]
        public bool IsT85Visible
        {
            get
            {
                return _isT85Visible;
            }
            set
            {
                _isT85Visible = value;
                OnPropertyChanged("IsT85Visible");
            }
        }

        public int CurrentTmin
        {
            get
            {
                return _currentTmin;
            }
            set
            {
                // A value equal to the maximum is pushed one below it (60 becomes 59 while the
                // maximum is 60). Zero or negative values become 1. Only the last branch refreshes
                // IsTminGrtTmax.
                if (value == _currentTmax)
                {
                    _currentTmin = _currentTmax - 1;
                }
                else if (value <= 0)
                {
                    _currentTmin = 1;
                }
                else
                {
                    _currentTmin = value;
                    // Example: with a maximum of 30, a value of 45 is stored and sets
                    // IsTminGrtTmax, rather than being rejected.
                    IsTminGrtTmax = _currentTmin > CurrentTmax;
                }
                OnPropertyChanged();
            }
        }

        public int CurrentTmax
        {
            get
            {
                return _currentTmax;
            }
            set
            {
                // Mirrors CurrentTmin: a value equal to the minimum becomes the minimum plus 1,
                // and values above 60 become 60. There is no lower bound, and only the last branch
                // refreshes IsTminGrtTmax.
                if (value == _currentTmin)
                {
                    _currentTmax = _currentTmin + 1;
                }
                else if (value > 60)
                {
                    _currentTmax = 60;
                }
                else
                {
                    _currentTmax = value;
                    IsTminGrtTmax = _currentTmin > CurrentTmax;
                }
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Notifies so the view can react to a stored Tmin above Tmax. The setters store such pairs
        /// instead of refusing them.
        /// </summary>
        public bool IsTminGrtTmax
        {
            get => _isTminGrtTmax;
            set 
            { 
                _isTminGrtTmax = value; 
                OnPropertyChanged("IsTminGrtTmax");
            }
        }

        public Enum_Nahtform Seamtype
        {
            get
            {
                return _seamtype;
            }
            set
            {
                // The order of steps matters. The image link uses the current _layer. The new
                // SeamparameterModel must exist before any dimension setter clamps against it.
                // Only then is every dimension reset.
                _seamtype = value;

                //SeamtypeImageLink
                _seamtypeImageLink = _seamtype.ImageSourceStringohneBemassung(_layer);

                //SeamparámeterModel
                this.SeamparameterModel = new SeamparameterModel(value);

                //SubTitle
                this.SubTitle.SubTitleSeamname = _seamtype.ToLocalizationString();             

                // A thickness of 0 means none was chosen yet, so it takes the type default. An
                // existing thickness is kept but clamped to the new type's range; for example, 30
                // against a range of (1, 20) becomes 20. The MaterialThickness setter then also
                // narrows the type-dependent ranges.
                if (MaterialThickness == 0)
                    MaterialThickness = _seamtype.GetMaterialDefaultValue();
                else  
                    MaterialThickness =  checkForRange(_seamparameterModel.MinMaxMaterialThickness, MaterialThickness, 1);
             
                // These defaults overwrite the values that the MaterialThickness setter just
                // re-clamped. Gap is set before Width, so for Fillet the Gap setter has already
                // recomputed MinMaxWidth with the new gap before the Width default is clamped.
                this.ThroatThickness = _seamtype.GetNahtdickeDefaultValue();

                this.Gap = _seamtype.GetSpaltDefaultValue();

                this.Angle = _seamtype.GetÖffnungswinkelDefaultValue();

                this.Reinforcement = _seamtype.GetNahtüberhöhungDefaultValue();

                this.RootFace = _seamtype.GetStegDefaultValue();

                this.Width = _seamtype.GetNahtbreiteDefaultValue();

                this.Seamdistance = _seamtype.GetVersatzDefaultValue();

                FirebaseAnalytics.LogSelectedNahtformen(_seamtype.ToString());       
            }
        }

        /// <summary>
        /// Normally written through its field by the Seamtype and Layer setters. This setter is the
        /// only path that raises a notification for it.
        /// </summary>
        [JsonIgnore]
        public string SeamtypeImageLink
        {
            get
            {
                return _seamtypeImageLink;
            }
            set
            {
                _seamtypeImageLink = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Replaced with a new instance on every Seamtype change. The notification lets bindings
        /// pick up the new ranges and visibility flags.
        /// </summary>
        [JsonIgnore]
        public SeamparameterModel SeamparameterModel
        {
            get
            {
                return _seamparameterModel;
            }
            set
            {
                _seamparameterModel = value;
                OnPropertyChanged("SeamparameterModel");
            }
        }

        public double MaterialThickness
        {
            get
            {
                return _materialThickness;
            }
            set
            {
                // Clamped and rounded to one decimal first. The ranges below are derived from this
                // clamped value, not from the raw input.
                _materialThickness = checkForRange(_seamparameterModel.MinMaxMaterialThickness, value, 1);

                // For Square the subtitle shows the throat thickness instead, which the
                // ThroatThickness setter writes.
                if (_seamtype != Enum_Nahtform.Square)
                {
                    // The imperial text divides millimetres by 25.4 and formats with "#.000",
                    // which drops the leading zero: 10 mm gives ".394".
                    if ((Application.Current.Properties["SettingIsMetric"] as string) == "true")
                    {
                        //Subtitle                
                        this.SubTitle.SubTitleSeamParameter = " t = " + _materialThickness.ToString() + " " + AppResources.MM;
                    }
                    else
                    {
                        //Subtitle                
                        this.SubTitle.SubTitleSeamParameter = " t = " + (_materialThickness / 25.4).ToString("#.000", CultureInfo.InvariantCulture) + " " + AppResources.Inch;
                    }
                }

                // Each branch derives a range from the new thickness, then reassigns the current
                // value through its setter so that it is re-clamped. Plug example: t = 4 gives a
                // width range of (1, 12) and a reinforcement range of (1, 8), so a stored width of
                // 15 becomes 12.
                if (_seamtype == Enum_Nahtform.Plug)
                {
                    _seamparameterModel.MinMaxWidth = new Tuple<float, float>(1,(float)(3*_materialThickness));
                    this.Width = _width;
                    _seamparameterModel.MinMaxReinforcement = new Tuple<float, float>(1, (float)(2 * _materialThickness));
                    this.Reinforcement = _reinforcement;
                }
                else if (_seamtype == Enum_Nahtform.Fillet)
                {              
                    //Setting max for a
                    var  max_a = (_materialThickness + _gap) * Math.Sqrt(2) / 2;
                    // max_a is (t + gap)·√2/2, and width may reach three times that. With t = 10
                    // and gap 0, max_a is about 7.07 and the width limit is about 21.21, which
                    // checkForRange rounds to 21.2 when clamping.
                    _seamparameterModel.MinMaxWidth = new Tuple<float, float>(1, (float)(3 * max_a));
                    this.Width = _width;
                } 
                else if((_seamtype == Enum_Nahtform.VBevelled) || (_seamtype == Enum_Nahtform.UBevelled))
                {
                    // Root face may range from 0 to t − 1; for example, t = 8 allows 0 to 7.
                    _seamparameterModel.MinMaxRootFace = new Tuple<float, float>(0, (float)_materialThickness - 1);
                    this.RootFace = _rootFace;
                }
                else if(_seamtype == Enum_Nahtform.Square)
                {
                    // Throat thickness may range from 1 to t + 1; for example, t = 5 allows 1 to
                    // 6.
                    _seamparameterModel.MinMaxThroatThickness = new Tuple<float, float>(1, (float)_materialThickness + 1);
                    this.ThroatThickness = _throatThickness;
                }

                // A QrMaterial with defaultThickness 0 counts as having no default, so the flag
                // stays false.
                if(QrMaterial != null && QrMaterial.defaultThickness != 0 && QrMaterial.defaultThickness != _materialThickness)
                {
                    this.isThicknessChangedAfterScan = true;
                }
                else
                {
                    this.isThicknessChangedAfterScan = false;
                }

                OnPropertyChanged("MaterialThickness");
            }
        }

        public double ThroatThickness
        {
            get
            {
                return _throatThickness;
            }
            set
            {
                // Rounded to one decimal. For Square this value also supplies the subtitle
                // parameter, in the same mm or inch form that MaterialThickness uses.
                _throatThickness = checkForRange(_seamparameterModel.MinMaxThroatThickness, value, 1);

                if (_seamtype == Enum_Nahtform.Square)
                {
                    if ((Xamarin.Forms.Application.Current.Properties["SettingIsMetric"] as string) == "true")
                    {
                        //Subtitle                
                        this.SubTitle.SubTitleSeamParameter = " a = " + _throatThickness.ToString()+ " " + AppResources.MM;
                    }
                    else
                    {
                        //Subtitle                
                        this.SubTitle.SubTitleSeamParameter = " a = " + (_throatThickness / 25.4).ToString("#.000", CultureInfo.InvariantCulture) + " " + AppResources.Inch;
                    }
                }

                  
                OnPropertyChanged();
            }
        }

        public double Gap
        {
            get
            {
                return _gap;
            }
            set
            {
                _gap = checkForRange(_seamparameterModel.MinMaxGap, value, 1);

                // For Fillet the width limit depends on the gap. A gap change therefore recomputes
                // MinMaxWidth with the same formula as MaterialThickness and re-clamps the stored
                // width.
                if (_seamtype == Enum_Nahtform.Fillet)
                {
                    //Setting max for a
                    var max_a = (_materialThickness + _gap) * Math.Sqrt(2) / 2;
                    _seamparameterModel.MinMaxWidth = new Tuple<float, float>(1, (float)(3 * max_a));
                    this.Width = _width;
                }

                OnPropertyChanged();
            }
        }

        public double Angle
        {
            get
            {
                return _angle;
            }
            set
            {              
                // Rounded to whole numbers (0 places), unlike the other dimensions, which keep one
                // decimal.
                _angle = checkForRange(_seamparameterModel.MinMaxAngle, value, 0);
                OnPropertyChanged();
            }
        }

        public double Reinforcement
        {
            get
            {
                return _reinforcement;
            }
            set
            {
                _reinforcement = checkForRange(_seamparameterModel.MinMaxReinforcement, value, 1);
                OnPropertyChanged();
            }
        }

        public double RootFace
        {
            get
            {
                return _rootFace;
            }
            set
            {
                _rootFace = checkForRange(_seamparameterModel.MinMaxRootFace, value, 1);
                OnPropertyChanged();
            }
        }

        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                // For Plug and Fillet this clamps against the range last derived from thickness
                // (and gap), not against the type's initial range.
                _width = checkForRange(_seamparameterModel.MinMaxWidth, value, 1);

                OnPropertyChanged();
            }
        }

        public double Seamdistance
        {
            get
            {
                return _seamdistance;
            }
            set
            {
                // Like every dimension, this becomes 0 when the current seam type supplies a null
                // MinMaxSeamDistance.
                _seamdistance = checkForRange(_seamparameterModel.MinMaxSeamDistance, value, 1);
                OnPropertyChanged("Seamdistance");
            }
        }

        public string Filler_en
        {
            get
            {
                return _filler_en;
            }
            set
            {
                _filler_en = value;

                // While a product name is set, it owns the filler subtitle, so this only stores
                // the value. Otherwise the EN designation is shown only under the EN norm, but it
                // is logged in both cases.
                if (String.IsNullOrEmpty(_filler_ProductName))
                {
                    if (IsNormEN)
                        this.SubTitle.SubTitleFiller = _filler_en;

                    FirebaseAnalytics.LogSelectedZusatzwerkstoff(_filler_en);
                }

            }
        }

        public string Filler_aws
        {
            get
            {
                return _filler_aws;
            }
            set
            {
                _filler_aws = value;
                // Shown only when no product name is set and the AWS norm is selected. Nothing is
                // logged here.
                if (String.IsNullOrEmpty(_filler_ProductName))
                    if (!IsNormEN)
                        this.SubTitle.SubTitleFiller = _filler_aws;
            }
        }

        public string Filler_ProductName
        {
            get => _filler_ProductName;
            set 
            { 
                _filler_ProductName = value;
                // Overrides the filler subtitle unconditionally, even with an empty value. Later
                // Filler_en and Filler_aws assignments then stay out of the subtitle until it is
                // cleared.
                this.SubTitle.SubTitleFiller = _filler_ProductName;
                FirebaseAnalytics.LogSelectedZusatzwerkstoff(_filler_ProductName);
            }
        }

        public string FillerFileName
        {
            get => _fillerFileName;
            set => _fillerFileName = value;
        }

        public string FillerTypeId
        {
            get => _fillerTypeId;
            set => _fillerTypeId = value;
        }

        public double DiameterMetrisch
        {
            get => _diameterMetrisch;
            set
            {
                _diameterMetrisch = value;
                // Only the metric setting updates the subtitle here. The else below pairs with the
                // IsNullOrEmpty test, not with the metric test, so a product name replaces the
                // norm designation before the symbol, diameter and mm unit. Under imperial units
                // the value is stored and notified only.
                if((Application.Current.Properties["SettingIsMetric"] as string) == "true")
                    if (String.IsNullOrEmpty(_filler_ProductName))
                    {
                        if (IsNormEN)
                            this.SubTitle.SubTitleFiller = 
                                _filler_en + 
                                " " + 
                                AppResources.QuerschnittSymbol + 
                                 _diameterMetrisch.ToString() +
                                " " + 
                                AppResources.MM;
                        else
                            this.SubTitle.SubTitleFiller = _filler_aws
                                                           + " " + AppResources.QuerschnittSymbol
                                                           + _diameterMetrisch.ToString()
                                                           + " " + AppResources.MM;
                }
                    else
                         this.SubTitle.SubTitleFiller = _filler_ProductName + " " + AppResources.QuerschnittSymbol + _diameterMetrisch.ToString() +
                                " " + AppResources.MM;

                OnPropertyChanged("DiameterMetrisch");
            }
        }

        public double DiameterImperial
        {
            get => _diameterImperial;
            set
            {
                _diameterImperial = value;
                // Mirrors DiameterMetrisch for imperial units, without the section symbol and
                // formatted with "#.000", so 0.035 shows as ".035". Under the metric setting the
                // value is only stored and notified.
                if(!((Application.Current.Properties["SettingIsMetric"] as string) == "true"))
                    if (String.IsNullOrEmpty(_filler_ProductName))
                    {
                        if (IsNormEN)
                            this.SubTitle.SubTitleFiller = 
                                _filler_en +
                                " " +
                                _diameterImperial.ToString("#.000", CultureInfo.InvariantCulture) + 
                                " " + 
                                AppResources.Inch;
                        else
                            this.SubTitle.SubTitleFiller = _filler_aws
                                                           + " " + _diameterImperial.ToString("#.000", CultureInfo.InvariantCulture)
                                                           + " " + AppResources.Inch;
                }
                    else
                        this.SubTitle.SubTitleFiller = _filler_ProductName + " " + _diameterImperial.ToString("#.000", CultureInfo.InvariantCulture) +
                            " " + AppResources.Inch;

                OnPropertyChanged("DiameterImperial");
            }
        }

        public string Gas
        {
            get
            {
                return _gas;
            }
            set
            {
                _gas = value;
              
                // A gas product name, when set, keeps its subtitle and suppresses logging of the
                // plain gas. The notification is raised either way.
                if (String.IsNullOrEmpty(_gasProductName))
                {
                    this.SubTitle.SubTitleGas = _gas;
                    FirebaseAnalytics.LogSelectedGas(_gas);
                }

                OnPropertyChanged("Gas");
            }
        }

        public string GasProductName
        {
            get => _gasProductName;
            set 
            { 
                _gasProductName = value;
                // A null or empty product name changes nothing visible, so clearing it does not
                // put the plain gas name back into the subtitle.
                if(!String.IsNullOrEmpty(_gasProductName))
                {
                    this.SubTitle.SubTitleGas = _gasProductName;
                    FirebaseAnalytics.LogSelectedGas(_gasProductName);
                }  
            }
        }

        public string Process
        {
            get
            {
                return _process;
            }
            set
            {
                _process = value;               
                // This plain text is later replaced by the fuller text that the Parameters setter
                // builds.
                this.SubTitle.SubTitleProcess = _process;
                FirebaseAnalytics.LogSelectedProzess(_process);
            }
        }

        public string Property
        {
            get => _property;
            set 
            {
                _property = value;
                FirebaseAnalytics.LogSelectedProperty(_property);
            }
        }

        public int SynergicID
        {
            get => _synergicID;
            set 
            {
                _synergicID = value;
                FirebaseAnalytics.LogSelectedKennlinie(_synergicID.ToString() ?? "");
            }
        }

        public List<Synergicline.parTable> Parameters
        {
            get => _parameters;
            set
            {
                _parameters = value;
                // Builds the process subtitle from _process, _property and _synergicID as they
                // currently stand. The entry numbered 1028 supplies the range: its first and last
                // values are shown as the lower and upper bounds.
                var range = _parameters.Find(x => x.number == 1028);

                if ((Application.Current.Properties["SettingIsMetric"] as string) == "true")
                {
                    this.SubTitle.SubTitleProcess = _process + " "
                                                    + _property
                                                    + " (ID " + _synergicID + ")" 
                                                    + "\nvd "
                                                    + range.values[0].ToString()
                                                    + " " + AppResources.Bis + " "
                                                    + range.values[range.values.Count - 1].ToString()
                                                    + " " + AppResources.MperMin;
                }
                else
                {
                    // Imperial bounds are multiplied by 39.37 (inches per metre) and rounded to
                    // the nearest multiple of 5: add 2.5, divide by 5, truncate, then multiply
                    // back. For example, 2.0 gives 78.74 + 2.5 = 81.24, then 16.25, truncated to
                    // 16, so 80.
                    this.SubTitle.SubTitleProcess = _process + " "
                                                    + _property
                                                    + " (ID " + _synergicID + ")\nvd "
                                                    + ( (int) ((range.values[0] * 39.37 + 2.5) / 5) * 5 ).ToString()
                                                    + " " + AppResources.Bis + " "
                                                    + ((int)((range.values[range.values.Count - 1] * 39.37 + 2.5) / 5) * 5).ToString()
                                                    + " " + AppResources.IperMin;
                }
            }
        }

        public string Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
                // This writes the position part alone. A later Layer assignment rewrites the same
                // subtitle with both the position and the bead count.
                this.SubTitle.SubTitlePosAndSeamstructure =
                     AppResources.Position + " "
                        + Position;
                FirebaseAnalytics.LogSelectedPosition(_position);
            }
        }

        public BeadModel[] Beads    
        {
            get=>_beads;
            set=>_beads = value;
        }

        public int Layer
        {
            get
            {
                return _layer;
            }
            set
            {
                // Clamped to 1 through 5 to match the five Beads entries, so 0 becomes 1 and 7
                // becomes 5. The image link is recomputed for the new count, but no notification
                // is raised for Layer or the link.
                if (value < 1)
                    _layer = 1;
                else if (value > 5)
                    _layer = 5;
                else
                    _layer = value;

                //SeamImageLink
                _seamtypeImageLink = _seamtype.ImageSourceStringohneBemassung(_layer);

                //Sub
                this.SubTitle.SubTitlePosAndSeamstructure = AppResources.Position + " " + Position
                                                    + " & " + AppResources.Raupen + " " + _layer;
            }
        }

        public bool IsSolidWire
        {
            get
            {
                List<Fillers> drähte;
                Fillers filler;
                string[] fileNames = new string[]{"Fillers.al",
                                    "Fillers.crni",
                                    "Fillers.cu",
                                    "Fillers.ni",
                                    "Fillers.steel",
                                    "Fillers.verschleissschutz"};



                // Computed on every read. The six filler files are searched in order, and the
                // first group that lists Filler_en as a norm_en decides. The result is true only
                // if that group's id is "Massivdraht"; no match in any file gives false.
                foreach (var s in fileNames) 
                {
                    drähte = Components.GetFillerTypes(s);
                    filler = searFiller(drähte);
                    if (filler != null)
                    {
                        if (filler.id == "Massivdraht")
                            return true;
                        else
                            return false;
                    }                       
                }
                return false; 
            }
        }

        private Fillers searFiller(List<Fillers> drähte)
        {
            // Returns the whole group d, not the matching entry, for the first entry whose norm_en
            // equals Filler_en. Returns null when nothing matches.
            foreach (var d in drähte)
            {
                foreach (var f in d.list)
                {
                    if (f.norm_en == Filler_en) 
                        return d;
                }
            }

            return null;
        }

        // INotificationcode
        public event PropertyChangedEventHandler PropertyChanged;

        // Notify Method
        public void OnPropertyChanged([CallerMemberName] string name = "")
        {
            // When called with no argument, CallerMemberName fills in the calling property's name,
            // so setters that call OnPropertyChanged() raise their own name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Returns value clamped to [Item1, Item2] and rounded to the given number of decimal
        /// places. A null range yields 0, not the input.
        /// </summary>
        private double checkForRange(Tuple<double, double> minMax, double value, int places)
        {
            if (minMax != null)
            {
                if (value < minMax.Item1)
                    return Math.Round(minMax.Item1, places);
                else if (value > minMax.Item2)
                    return Math.Round(minMax.Item2, places);
                else
                    return Math.Round(value, places);
            }
            else
                return 0;
        }

        /// <summary>
        /// The overload every dimension setter reaches with SeamparameterModel ranges. For a range
        /// of (1, 12.5), it turns 0.4 into 1, 20 into 12.5 and 3.14 into 3.1.
        /// </summary>
        private double checkForRange(Tuple<float, float> minMax, double value, int places)
        {
            if (minMax != null)
            {
                if (value < minMax.Item1)
                    return Math.Round(minMax.Item1, places);
                else if (value > minMax.Item2)
                    return Math.Round(minMax.Item2, places);
                else
                    return Math.Round(value, places);
            }
            else
                return 0;
        }
    }
}
