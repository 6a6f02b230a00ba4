/*
 * Keeps a list of timezone strings and exposes a filtered copy that FilterView rebuilds by
 * case-insensitive substring match, then raises PropertyChanged so bound views reload it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Linq;

namespace TorroVik.Utils.ArcSensor.SetupArcSensorWizardModelDetail.TimeDetail
{
    public class SelectTimezoneEventArgs : EventArgs
    {
        public string Data { get; set; }

        public SelectTimezoneEventArgs(string data)
        {
            Data = data;
        }
    }

    public class SelectTimezoneModel : INotifyPropertyChanged
    {
        private List<string> timezoneList;

        public ObservableCollection<string> FilteredTimezoneList { get; set; }

        public SelectTimezoneModel(List<string> timezoneList)
        {
            this.timezoneList = timezoneList;
            // Starts unfiltered, showing every entry in the given order.
            FilteredTimezoneList = new ObservableCollection<string>(timezoneList); 
        }

        internal void FilterView(string keyword)
        {
            // Replaces the collection rather than editing it, so the next line's notice is what
            // refreshes bindings; an empty keyword keeps every entry, and "ber" keeps
            // "Europe/Berlin".
            FilteredTimezoneList = new ObservableCollection<string>(timezoneList.Where(x => x.ToLower().Contains(keyword.ToLower())));
            FirePropertyChanged(nameof(FilteredTimezoneList));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void FirePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Does nothing when no handler is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
