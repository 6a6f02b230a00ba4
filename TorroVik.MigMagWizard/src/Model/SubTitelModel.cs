/*
 * Holds the summary strings that MigMagModel writes as the user makes choices, one per aspect of
 * the setup, and raises PropertyChanged so bindings refresh. SubTitleSeamtype is a composite:
 * SubTitleSeamname and SubTitleSeamParameter raise no notification of their own, but each
 * assignment to either rebuilds it.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace TorroVik.MigMagWizard.Model
{
   public class SubTitelModel : INotifyPropertyChanged
    {
        private string _subTitleBaseMaterial;

        /// <summary>
        /// Normally rebuilt by the SubTitleSeamname and SubTitleSeamParameter setters, so a direct
        /// assignment is overwritten by the next change to either part.
        /// </summary>
        private string _subTitleSeamtype;

        private string _subTitleSeamname;

        private string _subTitleSeamParameter;

        private string _subTitleFiller;

        private string _subTitleGas;

        private string _subTitleProcess;

        private string _subTitlePosAndSeamstructure;

        private string _subTitleSolution;

        // Properties
        public string SubTitleBaseMaterial
        {
            get
            {
                return _subTitleBaseMaterial;
            }
            set
            {
                _subTitleBaseMaterial = value;
                OnPropertyChanged("SubTitleBaseMaterial");
            }
        }

        public string SubTitleSeamtype
        {
            get
            {
                return _subTitleSeamtype;
            }
            set
            {
                _subTitleSeamtype = value;
                OnPropertyChanged("SubTitleSeamtype");
            }
        }

        public string SubTitleSeamname
        {
            get
            {
                return _subTitleSeamname;
            }
            set
            {
                _subTitleSeamname = value;
                // Concatenation treats a null part as empty. A seam name N with the parameter " t
                // = 10 mm" gives N followed by " t = 10 mm", and before any parameter is set it
                // gives just N.
                SubTitleSeamtype = _subTitleSeamname + _subTitleSeamParameter;
            }
        }

        public string SubTitleSeamParameter
        {
            get
            {
                return _subTitleSeamParameter;
            }
            set
            {
                _subTitleSeamParameter = value;
                // MigMagModel writes here from MaterialThickness or, for Square, from
                // ThroatThickness. The composite is rebuilt with each write.
                SubTitleSeamtype = _subTitleSeamname + _subTitleSeamParameter;
            }
        }

        public string SubTitleFiller
        {
            get
            {
                return _subTitleFiller;
            }
            set
            {
                _subTitleFiller = value;
                OnPropertyChanged("SubTitleFiller");
            }
        }

        public string SubTitleGas
        {
            get
            {
                return _subTitleGas;
            }
            set
            {
                _subTitleGas = value;
                OnPropertyChanged("SubTitleGas");
            }
        }

        public string SubTitleProcess
        {
            get
            {
                return _subTitleProcess;
            }
            set
            {
                _subTitleProcess = value;
                OnPropertyChanged("SubTitleProcess");
            }
        }

        public string SubTitlePosAndSeamstructure
        {
            get
            {
                return _subTitlePosAndSeamstructure;
            }
            set
            {
                _subTitlePosAndSeamstructure = value;
                OnPropertyChanged("SubTitlePosAndSeamstructure");
            }
        }

        public string SubTitleSolution
        {
            get
            {
                return _subTitleSolution;
            }
            set
            {
                _subTitleSolution = value;
                OnPropertyChanged("SubTitleSolution");
            }
        }

        // INotificationcode
        public event PropertyChangedEventHandler PropertyChanged;

        // Notify Method
        public void OnPropertyChanged([CallerMemberName] string name = "")
        {
            // Every setter here passes its name explicitly, so the CallerMemberName default is not
            // relied upon.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
