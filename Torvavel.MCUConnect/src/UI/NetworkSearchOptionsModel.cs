/*
 * Holds the user's list of search addresses and keeps it in the application properties store as
 * newline-separated text. The constructor loads the stored text before subscribing to list
 * changes, so loading does not write back; after that, every change rewrites the whole stored
 * value. Additions are kept in ascending byte order and duplicates are dropped.
 * NetworkSearchAddresses hands the list to searches as an array.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;
using System.Net;
using Xamarin.Forms;

namespace Torvavel.MCUConnect.UI
{
    public class NetworkSearchOptionsModel
    {
        public NetworkSearchOptionsModel()
        {
            IPListItems = new ObservableCollection<ReadableIPAddress>();
            InitIPList();
            IPListItems.CollectionChanged += IPListItems_CollectionChanged;
        }

        #region IP list

        private void InitIPList()
        {
            string ipAsString;
            try
            {
                // A missing key or a stored value that is not a string throws, which leaves the
                // list empty.
                ipAsString = (string)Application.Current.Properties[networkSearchMaskPropertiesKey];
            }
            catch
            {
                return;
            }
            // Lines that do not parse as an address are skipped.
            string[] ips = ipAsString.Split('\n');
            IPListItems.Clear();
            foreach (var ip in ips)
            {
                IPAddress iPAddress;
                try
                {
                    iPAddress = IPAddress.Parse(ip);
                }
                catch (FormatException)
                {
                    continue;
                }
                IPListItems.Add(new ReadableIPAddress(iPAddress));
            }
        }

        public ObservableCollection<ReadableIPAddress> IPListItems
        {
            get;
            private set;
        }

        private static readonly string networkSearchMaskPropertiesKey = "Torvavel.MCUConnect.UI.MachineSelectViewModel.NetworkSearchMask";

        private void IPListItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var item in IPListItems)
            {
                if(stringBuilder.Length > 0)
                {
                    stringBuilder.Append("\n");
                }
                stringBuilder.Append(item.ToString());
            }
            Application.Current.Properties[networkSearchMaskPropertiesKey] = stringBuilder.ToString();
        }

        public IPAddress[] NetworkSearchAddresses
        {
            get
            {
                var ips = new List<IPAddress>();
                foreach (var item in IPListItems)
                {
                    ips.Add(item.Address);
                }
                return ips.ToArray();
            }
        }

        public void AddIPAddressToNetworkSearchMask(IPAddress ipAddress)
        {
            int? insertIndex = null;
            byte[] ipBytes = ipAddress.GetAddressBytes();
            for (int j = 0; j < IPListItems.Count; j++)
            {
                if (IPListItems[j].Address.Equals(ipAddress))
                {
                    return;
                }
                byte[] existingIP = IPListItems[j].Address.GetAddressBytes();
                // Only the length both addresses share is compared, so an IPv4 address and an IPv6
                // address are ordered by their first four bytes.
                for (int k = 0; (k < existingIP.Length) && (k < ipBytes.Length); k++)
                {
                    if(existingIP[k] != ipBytes[k])
                    {
                        if(existingIP[k] > ipBytes[k])
                        {
                            insertIndex = j;
                        }
                        break;
                    }
                }
                if(insertIndex.HasValue)
                {
                    break;
                }
            }
            if(insertIndex.HasValue)
            {
                IPListItems.Insert(insertIndex.Value, new ReadableIPAddress(ipAddress));
            }
            else
            {
                IPListItems.Add(new ReadableIPAddress(ipAddress));
            }
        }

        public void RemoveIPAddress(IPAddress ipAddress)
        {
            // Matches are gathered first because removing items inside the foreach would
            // invalidate the enumerator.
            var deleteItems = new List<ReadableIPAddress>();
            foreach (var ep in IPListItems)
            {
                if (ep.Address.Equals(ipAddress))
                {
                    deleteItems.Add(ep);
                }
            }
            foreach (var ep in deleteItems)
            {
                IPListItems.Remove(ep);
            }
        }

        public class ReadableIPAddress : INotifyPropertyChanged
        {
            public IPAddress Address
            {
                get;
            }

            public ReadableIPAddress(IPAddress address)
            {
                Address = address;
            }

            private bool deleteable = false;
            /// <summary>
            /// Raises a change only when the value differs; the page binds it to the visibility of
            /// the row's delete button.
            /// </summary>
            public bool Deleteable
            {
                get
                {
                    return deleteable;
                }
                set
                {
                    if (deleteable != value)
                    {
                        deleteable = value;
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Deleteable"));
                    }
                }
            }

            public string Readable
            {
                get
                {
                    return Address.ToString();
                }
            }

            public override string ToString()
            {
                return Address.ToString();
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        #endregion IP list
    }
}
