/*
 * Holds four numeric inputs and a selected transition as strings for data binding, and recomputes
 * Solution whenever one of them changes. Each input setter stores the new value, runs Calculate
 * unless the value is empty, and then raises PropertyChanged through FirePropertyChanged.
 * Calculate parses every input and writes a rounded, clamped result into Solution. If an input
 * does not parse, Calculate instead resets the first such input to its default, and that input's
 * setter runs Calculate again. Because the constructor selects "6", Solution already holds a
 * result built from the defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace TorroVik.Utils.ArcSensor.SetupArcSensorWizardModelDetail.RCompensationDetail
{
    public class RCompensationCalculationModel : INotifyPropertyChanged
    {
        private String solution;
        private String length = "4.5";
        private String lengthMasse = "5";
        private String crossSection = "32";
        private String crossSectionMasse = "70";
        /// <summary>
        /// Starts empty so that the constructor's assignment of "6" counts as a change and triggers
        /// the first Calculate.
        /// </summary>
        private String selectedTransition = "";

        private List<string> transitionsList = new List<string>()
        {
            "4", "5", "6", "7", "8", "9", "10"
        };

        public RCompensationCalculationModel()
        {
            SelectedTransition = "6";
        }

        public String Length
        {
            get
            {
                return length;
            }
            set
            {
                if (length != value)
                {
                    length = value;
                    // An empty string is stored without recalculating, so the field can be cleared
                    // while editing; the next calculation started from another field finds it
                    // unparsable and resets it to its default.
                    if (length != "")
                        Calculate();
                    FirePropertyChanged();
                }
            }
        }

        public String LengthMasse
        {
            get
            {
                return lengthMasse;
            }
            set
            {
                if (lengthMasse != value)
                {
                    lengthMasse = value;
                    if (lengthMasse != "")
                        Calculate();
                    FirePropertyChanged();
                }
            }
        }
        public String CrossSection
        {
            get
            {
                return crossSection;
            }
            set
            {
                if (crossSection != value)
                {
                    crossSection = value;
                    if (crossSection != "")
                        Calculate();
                    FirePropertyChanged();
                }
            }
        }
        public String CrossSectionMasse
        {
            get
            {
                return crossSectionMasse;
            }
            set
            {
                if (crossSectionMasse != value)
                {
                    crossSectionMasse = value;
                    if (crossSectionMasse != "")
                        Calculate();
                    FirePropertyChanged();
                }
            }
        }
        public String SelectedTransition
        {
            get
            {
                return selectedTransition;
            }
            set
            {
                if (selectedTransition != value)
                {
                    selectedTransition = value;
                    // Unlike the other inputs, this one always recalculates; Calculate reads it
                    // with double.Parse under the current culture, so it has to hold a number, as
                    // the list entries do.
                    Calculate();
                    FirePropertyChanged();
                }
            }
        }
        public String Solution
        {
            get
            {
                return solution;
            }
            set
            {
                if (solution != value)
                {
                    solution = value;
                    FirePropertyChanged();
                }
            }
        }

        public List<String> TransitionsList
        {
            get { return transitionsList; }
            set
            {
                if (transitionsList != value)
                {
                    transitionsList = value;
                    FirePropertyChanged();
                }
            }
        }

        private void Calculate()
        {
            double weldingTechnology = double.Parse(SelectedTransition);

            double _length;
            // Commas are turned into dots and parsed with the invariant culture, so "4,5" and
            // "4.5" both give 4.5; the inputs are checked in the order Length, CrossSection,
            // CrossSectionMasse, LengthMasse.
            if (double.TryParse(Length.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out _length))
            {
                double _crossSection;
                if (double.TryParse(CrossSection.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out _crossSection))
                {

                    double _crossSectionMasse;
                    if (double.TryParse(CrossSectionMasse.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out _crossSectionMasse))
                    {

                        double _lengthMasse;
                        if (double.TryParse(LengthMasse.Replace(",", "."), NumberStyles.Number, CultureInfo.InvariantCulture, out _lengthMasse))
                        {
                            // With the defaults, 4.5*1000/32 = 140.625 plus 5*1000/70 ≈ 71.4286
                            // gives 212.0536; times 0.01786 and 1.0786 that is ≈ 4.0850, plus
                            // 6*0.5 and 1 gives 8.085, which rounds to 8.1.
                            double solutionCalculated = Math.Round((((_length * 1000 / _crossSection) + (_lengthMasse * 1000 / _crossSectionMasse)) * 0.01786 * 1.0786 + (weldingTechnology * 0.5) + 1), 1);
                            // Results are clamped to the range 0.1 to 400; a zero cross-section
                            // yields infinity or NaN, and both fall through to the last branch and
                            // give "400".
                            if (solutionCalculated >= 0.1 && solutionCalculated <= 400)
                                Solution = solutionCalculated + "";
                            else if (solutionCalculated < 0.1)
                                Solution = "0.1";
                            else
                                Solution = "400";
                        }
                        else
                        {
                            // Each reset in these else branches goes through its setter, which
                            // runs Calculate again with the default, so a result is still
                            // produced; when the bad value came through that same setter, its
                            // PropertyChanged is raised twice.
                            LengthMasse = "5";
                        }
                    }
                    else
                    {
                        CrossSectionMasse = "70";
                    }
                }
                else
                {
                    CrossSection = "32";
                }
            }
            else
            {
                Length = "4.5";
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name, so each setter
        /// raises the event for itself without passing a string.
        /// </summary>
        protected virtual void FirePropertyChanged([CallerMemberName] String propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
