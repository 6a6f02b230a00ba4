/*
 * Keeps a country list and exposes a filtered copy for display. FilterView replaces that copy with
 * the matching entries and raises PropertyChanged so that listeners pick up the new collection.
 * SelectCountryEventArgs carries a single string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TorroVik.Utils.ArcSensor.SetupArcSensorWizardModelDetail.WlanDetail
{
    public class SelectCountryEventArgs : EventArgs
    {
        public string Data { set; get; }

        public SelectCountryEventArgs(string data)
        {
            Data = data;
        }
    }

    public class SelectCountryModel : INotifyPropertyChanged
    {
        private List<string> countryList;

        public ObservableCollection<string> FilteredCountryList { get; set; }

        public SelectCountryModel(List<string> countryList)
        {
            this.countryList = countryList;
            // The filtered view starts as a copy holding every country.
            FilteredCountryList = new ObservableCollection<string>(countryList);
        }

        internal void FilterView(string keyword)
        {
            // Matching ignores case and looks only at the start of each name: "ge" keeps "Germany"
            // but not "Algeria". An empty keyword keeps every entry.
            FilteredCountryList = new ObservableCollection<string>(countryList.Where(x => x.ToLower().StartsWith(keyword.ToLower())));
            // This event is the only signal that the property now holds a different collection.
            FirePropertyChanged(nameof(FilteredCountryList));
        }


        public virtual event PropertyChangedEventHandler PropertyChanged;

        protected virtual void FirePropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
