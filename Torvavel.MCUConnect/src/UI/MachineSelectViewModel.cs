/*
 * Keeps a name-sorted list of rows in step with a shared collection of machine connections, and
 * runs searches over the saved IP addresses. Changes to the connection collection arrive through
 * MachineCollectionChanged, which adds, removes or clears rows; a Name change on a connection
 * moves its row to its new place. The manual and automatic commands both go through Update, which
 * passes the collection, the inherited NetworkSearchAddresses and a cancellation token to
 * MachineConnection.UpdateMachinesListAsync. A counter backs IsUpdateing, and the token source
 * kept in a field lets several properties and CancelCurrentUpdate cancel the running search.
 * Dispose detaches the view model from the collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using Xamarin.Forms;

namespace Torvavel.MCUConnect.UI
{
    public class MachineSelectViewModel : NetworkSearchOptionsModel, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Maps rows back to their connections in display order; rows of any other IListViewItem
        /// type are left out.
        /// </summary>
        public MachineConnection[] Machines
        {
            get
            {
                return ListViewItems.Where(x => x is MachineConnectionListViewItem)
                                    .Select(x => ((MachineConnectionListViewItem)x).Connection)
                                    .ToArray();
            }
        }

        public ObservableCollection<IListViewItem> ListViewItems
        {
            get;
            private set;
        }

        public Command ManualUpdateCommand
        {
            get;
            private set;
        }

        public Command AutoUpdateCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads true while the counter is positive. Assigning false only asks the running search
        /// to cancel, and assigning true does nothing; the value itself drops to false when Update
        /// finishes.
        /// </summary>
        public bool IsUpdateing
        {
            get
            {
                return isUpdateing > 0;
            }
            set
            {
                if (!value)
                {
                    cancelUpdating?.Cancel();
                }
            }
        }

        private int _isUpdateing = 0;

        /// <summary>
        /// Raises a change of IsUpdateing only when the count crosses zero: 0 to 1 and 2 to 0 both
        /// notify, but 1 to 2 does not.
        /// </summary>
        private int isUpdateing
        {
            get
            {
                return _isUpdateing;
            }
            set
            {
                if (_isUpdateing > 0 != value > 0)
                {
                    if (PropertyChanged != null)
                    {
                        _isUpdateing = value;
                        PropertyChanged(this, new PropertyChangedEventArgs("IsUpdateing"));
                        return;
                    }
                }
                _isUpdateing = value;
            }
        }

        private bool enableAutoUpdate = false;

        /// <summary>
        /// Turning this off cancels the running search. A change from false to true starts a timer
        /// that ticks every second. Each tick starts an automatic update when MachineConnection
        /// reports no search running and more than 60 seconds have passed since the last start. The
        /// timer stops on the first tick after the flag is false.
        /// </summary>
        public bool EnableAutoUpdate
        {
            get
            {
                return enableAutoUpdate;
            }
            set
            {
                var oldValue = enableAutoUpdate;
                enableAutoUpdate = value;
                if (!enableAutoUpdate)
                {
                    cancelUpdating?.Cancel();
                }
                else if (!oldValue)
                {
                    Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                    {
                        if ((enableAutoUpdate) && (!MachineConnection.IsUpdateing))
                        {
                            if ((DateTime.Now - lastUpdateStarted).TotalSeconds > 60)
                            {
                                AutoUpdateCommand.Execute(null);
                            }
                        }
                        return enableAutoUpdate;
                    });
                }
            }
        }

        private readonly ObservableCollection<MachineConnection> machines = new ObservableCollection<MachineConnection>();
        private readonly MachineServices servicesFilter;
        private CancellationTokenSource cancelUpdating;

        /// <summary>
        /// MinValue makes the first timer tick after enabling start an update at once.
        /// </summary>
        private DateTime lastUpdateStarted = DateTime.MinValue;

        /// <summary>
        /// Rows are built only for connections added to the given collection after this point,
        /// through the CollectionChanged subscription.
        /// </summary>
        public MachineSelectViewModel(ObservableCollection<MachineConnection> machines)
        {
            this.machines = machines;
            this.machines.CollectionChanged += MachineCollectionChanged;
            ListViewItems = new ObservableCollection<IListViewItem>();
            ManualUpdateCommand = new Command(async () =>
            {
                await ExecuteManualUpdate();
            });
            AutoUpdateCommand = new Command(async () =>
            {
                await ExecuteAutoUpdate();
            });
        }

        /// <summary>
        /// Starts from a new, empty collection and keeps the filter that AddMachine matches against
        /// each connection's Services flags.
        /// </summary>
        public MachineSelectViewModel(MachineServices servicesFilter)
            : this(new ObservableCollection<MachineConnection>())
        {
            this.servicesFilter = servicesFilter;
        }

        ~MachineSelectViewModel()
        {
            Dispose(false);
        }

        public void CancelCurrentUpdate()
        {
            cancelUpdating?.Cancel();
        }

        /// <summary>
        /// Always raises the busy count; a new search starts only when MachineConnection reports
        /// none running.
        /// </summary>
        private async System.Threading.Tasks.Task ExecuteManualUpdate()
        {
            isUpdateing++;
            if (!MachineConnection.IsUpdateing)
            {
                await Update();
            }
        }

        private async System.Threading.Tasks.Task ExecuteAutoUpdate()
        {
            if (!MachineConnection.IsUpdateing)
            {
                // The busy state rises only for an empty list, so periodic refreshes of a filled
                // list run without showing it.
                if (machines.Count == 0)
                {
                    isUpdateing++;
                }
                await Update();
            }
        }

        private async System.Threading.Tasks.Task Update()
        {
            // The source is kept in the field so that CancelCurrentUpdate, IsUpdateing = false and
            // EnableAutoUpdate = false can cancel this search; a cancellation ends the wait
            // without an error.
            using (cancelUpdating = new System.Threading.CancellationTokenSource())
            {
                try
                {
                    lastUpdateStarted = DateTime.Now;
                    await MachineConnection.UpdateMachinesListAsync(machines, NetworkSearchAddresses, cancelUpdating.Token);
                }
                catch (OperationCanceledException)
                {
                    // ignore
                }
            }
            // Clearing the field after disposal makes later cancel requests do nothing through the
            // null-conditional calls. Resetting the count to zero raises the IsUpdateing change if
            // the count was positive.
            cancelUpdating = null;
            isUpdateing = 0;
        }

        /// <summary>
        /// Replace is handled as a remove followed by an add, so the new item is sorted by name
        /// instead of taking the old position. Move is ignored because row order depends on names,
        /// not on the collection's order. Reset drops every row.
        /// </summary>
        private void MachineCollectionChanged(object s, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var newMachine in e.NewItems)
                    {
                        AddMachine(newMachine as MachineConnection);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var removedMachine in e.OldItems)
                    {
                        RemoveMachine(removedMachine as MachineConnection);
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (var removedMachine in e.OldItems)
                    {
                        RemoveMachine(removedMachine as MachineConnection);
                    }
                    foreach (var newMachine in e.NewItems)
                    {
                        AddMachine(newMachine as MachineConnection);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    foreach (var listViewItem in ListViewItems.OfType<MachineConnectionListViewItem>())
                    {
                        listViewItem.Connection.PropertyChanged -= MachineConnectionPropertyCanged;
                    }
                    ListViewItems.Clear();
                    break;
                case NotifyCollectionChangedAction.Move:
                default:
                    break;
            }
        }

        private void AddMachine(MachineConnection machineConnection)
        {
            // With a filter set, a connection that shares no service flag with it gets no row.
            if ((servicesFilter != 0) && ((machineConnection.Services & servicesFilter) == 0))
            {
                return;
            }
            int? insertIndex = null;
            // Finds the first row that is not name-sorted, or whose displayed name sorts at or
            // after this name by ordinal comparison; if there is none, the row goes last. Example:
            // with rows alpha and delta, a new beta gets index 1.
            for (int j = 0; j < ListViewItems.Count; j++)
            {
                if ((!ListViewItems[j].SortOnTop) || (String.Compare(machineConnection.Name, ListViewItems[j].Name, StringComparison.Ordinal) <= 0))
                {
                    insertIndex = j;
                    break;
                }
            }
            // This subscription lets MachineConnectionPropertyCanged move the row when the name
            // changes.
            machineConnection.PropertyChanged += MachineConnectionPropertyCanged;
            if (insertIndex.HasValue)
            {
                ListViewItems.Insert(insertIndex.Value, new MachineConnectionListViewItem(machineConnection));
            }
            else
            {
                ListViewItems.Add(new MachineConnectionListViewItem(machineConnection));
            }
        }

        private void RemoveMachine(MachineConnection machineConnection)
        {
            machineConnection.PropertyChanged -= MachineConnectionPropertyCanged;
            // Matches are collected first and removed afterwards, so removals do not shift the
            // indices the scan is using; every row for this connection is removed.
            var deleteAnchors = new List<MachineConnectionListViewItem>();
            for (int j = 0; j < ListViewItems.Count; j++)
            {
                if (ListViewItems[j] is MachineConnectionListViewItem anchor)
                {
                    if (anchor.Connection == machineConnection)
                    {
                        deleteAnchors.Add(anchor);
                    }
                }
            }
            foreach (var anchor in deleteAnchors)
            {
                ListViewItems.Remove(anchor);
            }
        }

        /// <summary>
        /// Finds the row of the renamed connection, then the first other row it should come before,
        /// using the same rule as AddMachine. ObservableCollection.Move removes the item before
        /// inserting it, so a target after the old position is reduced by one. Example: rows a, b,
        /// d with a renamed to c give target 2, which is above old index 0, so Move(0, 1) yields b,
        /// c, d. With no target, the row moves to the end.
        /// </summary>
        private void MachineConnectionPropertyCanged(object s, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                MachineConnection machineConnection = s as MachineConnection;
                int? oldIndex = null;
                for (int j = 0; j < ListViewItems.Count; j++)
                {
                    if (((ListViewItems[j] as MachineConnectionListViewItem)?.Connection) == machineConnection)
                    {
                        oldIndex = j;
                        break;
                    }
                }
                if (oldIndex.HasValue)
                {
                    int? insertIndex = null;
                    for (int j = 0; j < ListViewItems.Count; j++)
                    {
                        if (j == oldIndex.Value)
                        {
                            continue;
                        }
                        if ((!ListViewItems[j].SortOnTop) || (String.Compare(machineConnection.Name, ListViewItems[j].Name, StringComparison.Ordinal) <= 0))
                        {
                            insertIndex = j;
                            break;
                        }
                    }
                    if (insertIndex.HasValue)
                    {
                        if (insertIndex.Value < oldIndex.Value)
                        {
                            ListViewItems.Move(oldIndex.Value, insertIndex.Value);
                        }
                        else if (insertIndex.Value > oldIndex.Value)
                        {
                            ListViewItems.Move(oldIndex.Value, insertIndex.Value - 1);
                        }
                    }
                    else
                    {
                        ListViewItems.Move(oldIndex.Value, ListViewItems.Count - 1);
                    }
                }
            }
        }

        #region Internal classs MachineConnectionListViewItem

        public class MachineConnectionListViewItem : IListViewItem
        {
            /// <summary>
            /// The connection name, followed by a slash and the readable service list when any
            /// service flag is set.
            /// </summary>
            public string Name
            {
                get
                {
                    return Connection.Services == 0
                            ? Connection.Name
                            : Connection.Name + "/" + MachineServicesExtension.ToReadable(Connection.Services);
                }
            }

            public MachineConnection Connection
            {
                get;
                private set;
            }

            /// <summary>
            /// Always true, so these rows take part in the name ordering.
            /// </summary>
            public bool SortOnTop { get { return true; } }

            public MachineConnectionListViewItem(MachineConnection connection)
            {
                Connection = connection;
                // Re-raises both Services and Name changes as a Name change, since either one
                // alters the displayed text.
                connection.PropertyChanged += (s, e) =>
                {
                    if ((e.PropertyName == "Services") || (e.PropertyName == "Name"))
                    {
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
                    }
                };
            }

            #region INotifyPropertyChanged

            public event PropertyChangedEventHandler PropertyChanged;

            #endregion INotifyPropertyChanged
        }

        #endregion Internal classs MachineConnectionListViewItem

        #region IListViewModel

        /// <summary>
        /// Rows whose SortOnTop is false stay below every sorted row, because insertion stops at
        /// the first such row.
        /// </summary>
        public interface IListViewItem : INotifyPropertyChanged
        {
            string Name
            {
                get;
            }

            bool SortOnTop
            {
                get;
            }
        }

        #endregion IListViewModel

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaches from the machine collection only when called through Dispose; on the finalizer
        /// path this does nothing.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                machines.CollectionChanged -= MachineCollectionChanged;
            }
        }

        #endregion IDisposable
    }
}
