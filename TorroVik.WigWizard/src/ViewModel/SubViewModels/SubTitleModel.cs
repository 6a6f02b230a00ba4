/*
 * Holds the short summary texts shown under the wizard steps and raises PropertyChanged for them
 * so bound labels refresh. The seam name and the seam parameter are not published on their own;
 * each of their setters rebuilds SubTitleSeamtype from both parts, and only that combined property
 * notifies.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TorroVik.WigWizard.ViewModel.SubViewModels
{
    public class SubTitleModel : INotifyPropertyChanged
    {
        #region event
        public event PropertyChangedEventHandler PropertyChanged;


        public void OnPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        #region Properties

        private string _subTitleBaseMaterial;

        public string SubTitleBaseMaterial
        {
            get { return _subTitleBaseMaterial; }
            set { _subTitleBaseMaterial = value; OnPropertyChanged("SubTitleBaseMaterial"); }
        }

        private string _subTitleSeamtype;

        public string SubTitleSeamtype
        {
            get { return _subTitleSeamtype; }
            set { _subTitleSeamtype = value; OnPropertyChanged("SubTitleSeamtype"); }
        }

        private string _subTitleSeamname;

        /// <summary>
        /// No event is raised for this property itself; the assignment to SubTitleSeamtype raises
        /// the change. A null part concatenates as empty, so setting only the name gives just the
        /// name.
        /// </summary>
        public string SubTitleSeamname
        {
            get { return _subTitleSeamname; }
            set { 
                    _subTitleSeamname = value; 
                    SubTitleSeamtype = _subTitleSeamname + _subTitleSeamParameter;
                }
        }

        private string _subTitleSeamParameter;

        /// <summary>
        /// WigModel writes values with a leading space such as " a = 3 mm", so a name "X" becomes
        /// "X a = 3 mm" in SubTitleSeamtype.
        /// </summary>
        public string SubTitleSeamParameter
        {
            get { return _subTitleSeamParameter; }
            set { 
                    _subTitleSeamParameter = value; 
                    SubTitleSeamtype = _subTitleSeamname +_subTitleSeamParameter; 
                }
        }

        private string _subTitleFiller;

        public string SubTitleFiller
        {
            get { return _subTitleFiller; }
            set { _subTitleFiller = value; OnPropertyChanged("SubTitleFiller"); }
        }

        private string _subTitleGas;

        public string SubTitleGas
        {
            get { return _subTitleGas; }
            set { _subTitleGas = value; OnPropertyChanged("SubTitleGas"); }
        }

        private string _subTitleElectrodeDiameter;

        public string SubTitleElectrodeDiameter
        {
            get { return _subTitleElectrodeDiameter; }
            set { _subTitleElectrodeDiameter = value; OnPropertyChanged("SubTitleElectrodeDiameter"); }
        }

        private string _subTitleSolution;

        /// <summary>
        /// Set by WigModel.SqName to the solution resource text, a space and the machine name.
        /// </summary>
        public string SubTitleSolution
        {
            get { return _subTitleSolution; }
            set { _subTitleSolution = value;OnPropertyChanged("SubTitleSolution"); }
        }




        #endregion
    }
}
