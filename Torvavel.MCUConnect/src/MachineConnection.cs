/*
 * Models one machine known to the app by its ID, holding one or more Bluetooth or TCP connection
 * parameter sets whose service flags are OR-ed into Services. A static scan coordinator runs
 * scanners in parallel and feeds each found set through a one-at-a-time ActionBlock into a shared
 * machine list. It removes sets that a pruning scanner no longer sees and caches the finished list
 * for five minutes. Machines round-trip through a versioned JSON record. Device HTTPS queries
 * reserve an endpoint through GetTCPEndPoint, which reference-counts one endpoint per port: a
 * direct TCP address, or else a Bluetooth local host relay that is disposed on the last release.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.IO;
using System.Threading;
using System.Threading.Tasks.Dataflow;
using System.Threading.Tasks;
using System.Xml;
using Torvavel.MCUConnect.TCP;
using Torvavel.MCUConnect.Bluetooth;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Torvavel.MCUConnect
{
    /// <summary>
    /// Raises PropertyChanged for Name when a scan renames the machine, and for Services after each
    /// add or remove of a parameter set.
    /// </summary>
    public partial class MachineConnection : INotifyPropertyChanged
    {
        public static readonly int DefaultHTTPPort = 80;

        public static readonly int DefaultHTTPSPort = 443;

        public static readonly int DefaultSpeedNetPort = 4711;

        private static readonly string versionJsonKey = "Version";

        private static readonly string nameJsonKey = "Name";

        private static readonly string idJsonKey = "ID";

        private static readonly string servicesJsonKey = "Services";

        private static readonly string serviceJsonKey = "Service";

        private static readonly string parameterJsonKey = "Parameter";

        /// <summary>
        /// Held only in memory and shared by every credential context; StoreMachineCredentials
        /// overwrites it and it is never written to the application properties.
        /// </summary>
        private static string sessionPass = null;

        /// <summary>
        /// Guards currentMachineListToUpdate, foundConnectionParameterset and the scan cache across
        /// the scan tasks and the dataflow callbacks.
        /// </summary>
        private static object updateMachinesListAsyncIsRunningLock = new object();

        /// <summary>
        /// Non-null only while a scan runs, so it doubles as the running flag: IsUpdateing reads
        /// it, and UpdateMachinesListAsync returns at once while it is set.
        /// </summary>
        private static IList<MachineConnection> currentMachineListToUpdate = null;

        /// <summary>
        /// Snapshot of the list taken when the last scan ended; it prefills an empty list if it is
        /// younger than five minutes.
        /// </summary>
        private static MachineConnection[] lastScannedMachineCache = new MachineConnection[] { };

        private static DateTime lastScannedMachineCacheAge = DateTime.MinValue;

        private string _name;

        private readonly string _ID;

        /// <summary>
        /// Guarded by locking the list itself; outside callers only ever get copies through
        /// ConnectionParametersets.
        /// </summary>
        private readonly List<MachineConnectionParameterset> connectionParametersets = new List<MachineConnectionParameterset>();


        /// <summary>
        /// Created anew for each scan with MaxDegreeOfParallelism 1, so live scanner events are
        /// applied to the machine list one at a time; it is nulled when the scan ends, and later
        /// posts are then dropped.
        /// </summary>
        private static ActionBlock<(IMachineScanner scanner, MachineConnectionParameterset foundCP)> foundConnectionParameterset = null;

        public MachineConnection(string name, string _ID)
        {
            this._name = name;
            this._ID = _ID;
        }

        /// <summary>
        /// Accepts only a JObject whose Version is 0, with a Services array of Service/Parameter
        /// entries. Any other shape, an unknown service code or an empty Services array throws
        /// FormatException. Each factory is created lazily, at most once per record, and the
        /// Bluetooth factory is resolved through DependencyService.
        /// </summary>
        public MachineConnection(JToken jToken)
        {
            if (jToken is JObject jObject && jObject.Value<int>(versionJsonKey) == 0)
            {
                _name = jObject.Value<string>(nameJsonKey);
                _ID = jObject.Value<string>(idJsonKey);
                var services = jObject.Value<JArray>(servicesJsonKey);
                IMachineConnectionParametersetFactory tcpFactory = null;
                IMachineConnectionParametersetFactory btFactory = null;
                foreach (JObject service in services.Children<JObject>())
                {
                    switch (service.Value<uint>(serviceJsonKey))
                    {
                        case (uint)MachineServices.Bluetooth:
                            btFactory = btFactory ?? DependencyService.Get<BTMachineConnectionParametersetFactory>();
                            AddConnectionParameterset(btFactory.ConnectionParametersetFromJSON(jToken, _name, _ID));
                            break;

                        case (uint)MachineServices.TCP:
                            tcpFactory = tcpFactory ?? new TCPMachineConnectionParametersetFactory();
                            AddConnectionParameterset(tcpFactory.ConnectionParametersetFromJSON(service.Value<JToken>(parameterJsonKey), _name, _ID));
                            break;

                        default:
                            throw new FormatException();
                    }
                }
                // Guarantees that every machine loaded from JSON has at least one way to connect.
                if (ConnectionParametersets.Count == 0)
                    throw new FormatException();
            }
            else
            {
                throw new FormatException();
            }
        }

        public virtual string Name => name;

        /// <summary>
        /// Used by AddNewConnection when a scan reports a new name; PropertyChanged is raised only
        /// when the value actually differs.
        /// </summary>
        private string name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    // The delegate is copied to a local so that a concurrent unsubscribe cannot
                    // null it between the check and the call.
                    var handlers = PropertyChanged;
                    this._name = value;
                    handlers?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
                }
            }
        }

        public virtual string ID => _ID;

        /// <summary>
        /// Bitwise OR of each set's Service: one Bluetooth set and one TCP set yield Bluetooth |
        /// TCP, and no sets yield None.
        /// </summary>
        public virtual MachineServices Services
        {
            get
            {
                MachineServices result = MachineServices.None;
                var cpServices = ConnectionParametersets.Select((cp) => cp.Service);
                // Aggregate without a seed throws on an empty sequence, hence the Count guard.
                if (cpServices.Count() > 0)
                    result = cpServices.Aggregate((current, item) => current | item);
                return result;
            }
        }

        /// <summary>
        /// Writes the Version 0 layout that the JToken constructor reads. The returned token is a
        /// JSON string value holding the serialized object text, not the JObject itself.
        /// </summary>
        public JToken ToJson()
        {
            JObject jMachineConnection = new JObject();
            jMachineConnection[versionJsonKey] = 0;
            jMachineConnection[nameJsonKey] = Name;
            jMachineConnection[idJsonKey] = ID;
            JArray jMachineServices = new JArray();
            foreach (var cp in ConnectionParametersets)
            {
                JObject jMachineService = new JObject();
                jMachineService[serviceJsonKey] = (uint)cp.Service;
                jMachineService[parameterJsonKey] = cp.ToJSON();
                jMachineServices.Add(jMachineService);
            }
            jMachineConnection[servicesJsonKey] = jMachineServices;
            return jMachineConnection.ToString();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A null username removes the stored name for that context. The password goes only to the
        /// static sessionPass, so it does not survive a restart and is the same for every context.
        /// </summary>
        public static void StoreMachineCredentials(string username, string password, string context)
        {
            string userPropertiesKey = UserPropertiesKey(context);
            if (username != null)
            {
                Application.Current.Properties[userPropertiesKey] = username;
            }
            else if (Application.Current.Properties.ContainsKey(userPropertiesKey))
            {
                Application.Current.Properties.Remove(userPropertiesKey);
            }
            sessionPass = password;
        }

        /// <summary>
        /// Returns the username stored for the context, or null, paired with the current session
        /// password.
        /// </summary>
        public static (string username, string password) MachineCredentials(string context)
        {
            string username = null;
            string userPropertiesKey = UserPropertiesKey(context);
            if (Application.Current.Properties.ContainsKey(userPropertiesKey))
            {
                username = Application.Current.Properties[userPropertiesKey] as string;
            }
            string password = MachineConnection.sessionPass;
            return (username, password);
        }

        /// <summary>
        /// A null or empty context maps to "User"; otherwise, for example, context "A1" maps to
        /// "User_A1".
        /// </summary>
        private static string UserPropertiesKey(string context)
        {
            if (context != null && context.Length > 0)
                return $"User_{context}";
            return $"User";
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can iterate while scans add or remove
        /// sets.
        /// </summary>
        public ReadOnlyCollection<MachineConnectionParameterset> ConnectionParametersets
        {
            get
            {
                lock (connectionParametersets)
                {
                    return new ReadOnlyCollection<MachineConnectionParameterset>(connectionParametersets.ToArray());
                }
            }
        }

        /// <summary>
        /// Rejects a set that belongs to another machine ID. A duplicate by Equals (same ID and
        /// same service) returns silently with no event. The Services event is raised outside the
        /// lock.
        /// </summary>
        internal void AddConnectionParameterset(MachineConnectionParameterset connectionParameterset)
        {
            if (connectionParameterset.MachineID != this.ID)
                throw new ArgumentOutOfRangeException(nameof(connectionParameterset));
            lock (connectionParametersets)
            {
                foreach (var cp in connectionParametersets)
                {
                    if (connectionParameterset.Equals(cp))
                        return;
                }
                connectionParametersets.Add(connectionParameterset);
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Services)));
        }

        /// <summary>
        /// Removes every set equal to the argument, which by Equals means every set of the same
        /// service. Services changed is raised even if nothing matched.
        /// </summary>
        internal void RemoveConnectionParameterset(MachineConnectionParameterset connectionParameterset)
        {
            foreach (var cp in connectionParametersets.Where((cp) => cp.Equals(connectionParameterset)).ToArray())
                lock (connectionParametersets)
                    connectionParametersets.Remove(cp);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Services)));
        }

        /// <summary>
        /// Holds the endpoint reservation for the whole request, so a Bluetooth relay stays open
        /// until the response is read. It then fetches /dyn/version.xml over HTTPS and parses it as
        /// UTF-8.
        /// </summary>
        public async Task<XmlDocument> LoadDeviceVersionAsync(CancellationToken cancellationToken)
        {
            using (GetTCPEndPoint(DefaultHTTPSPort, out IPEndPoint ep))
            {
                string url = $"https://{ep.Address}:{ep.Port}/dyn/version.xml";

                HttpClient httpClient = new HttpClient();

                using (Stream stream = await (await httpClient.GetAsync(url, cancellationToken)).Content.ReadAsStreamAsync())
                {
                    using (StreamReader rd = new StreamReader(stream, System.Text.Encoding.UTF8))
                    {
                        XmlDocument xmlDocument = new XmlDocument();
                        // A null XmlResolver keeps the loader from fetching external DTDs or
                        // entities referenced in the response.
                        xmlDocument.XmlResolver = null;
                        xmlDocument.Load(rd);
                        return xmlDocument;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when any lic element under the PS device's licences has an id attribute
        /// exactly equal to licenceId, using a case-sensitive ordinal comparison; with no such node
        /// it returns false.
        /// </summary>
        public static bool HasLicence(XmlDocument deviceVersion, string licenceId)
        {
            var licNodes = deviceVersion.SelectNodes("device/device[type = \"PS\"]/device[licenses]/licenses/lic");
            foreach (XmlNode licNode in licNodes)
            {
                var idNode = licNode.Attributes.GetNamedItem("id");
                if (idNode != null && idNode.Value.Equals(licenceId))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Compares the version of the software entry named Image against the minimum; throws
        /// ApplicationException when the document lacks that path.
        /// </summary>
        public static bool CheckImageVersion(XmlDocument deviceVersion, int minMajor, int minMinor, int minBuild)
        {
            var swNode = deviceVersion.SelectSingleNode("device/device[type = \"PS\"]/device[licenses]/pcb/sw[name = \"Image\"]/version");
            if (swNode != null)
                return CheckVersionString(swNode.InnerText, minMajor, minMinor, minBuild);
            throw new ApplicationException("Unknown XML-Format");
        }

        /// <summary>
        /// Same as CheckImageVersion, but reads the platformversion element of the software entry
        /// that has one.
        /// </summary>
        public static bool CheckPlatfomVersion(XmlDocument deviceVersion, int minMajor, int minMinor, int minBuild)
        {
            var swNode = deviceVersion.SelectSingleNode("device/device[type = \"PS\"]/device[licenses]/pcb/sw[platformversion]/platformversion");
            if (swNode != null)
                return CheckVersionString(swNode.InnerText, minMajor, minMinor, minBuild);
            throw new ApplicationException("Unknown XML-Format");
        }

        /// <summary>
        /// Splits on dots and dashes and compares the first three parts in order. For example,
        /// "2.5.10-rc" gives 2, 5, 10, which passes a minimum of 2.5.9 because 10 &gt;= 9, while
        /// 2.4.99 fails against 2.5.0. Fewer than three parts returns false, and a non-numeric part
        /// among the first three throws from int.Parse.
        /// </summary>
        private static bool CheckVersionString(String version, int minMajor, int minMinor, int minBuild)
        {
            string[] versionSplit = version.Split('.', '-');
            if (versionSplit.Length >= 3)
            {
                int major = int.Parse(versionSplit[0]);
                int minor = int.Parse(versionSplit[1]);
                int build = int.Parse(versionSplit[2]);
                if (major > minMajor || (major == minMajor && minor > minMinor) || (major == minMajor && minor == minMinor && build >= minBuild))
                    return true;
            }
            return false;
        }

        public static bool IsUpdateing => currentMachineListToUpdate != null;

        /// <summary>
        /// Only one scan runs at a time: a call made during another scan returns immediately
        /// without scanning. With an empty list and a cache under five minutes old, the old results
        /// are copied in first. It then runs the Bluetooth scanner (if available) and a general TCP
        /// scanner, both allowed to prune, plus one non-pruning TCP scanner per given address.
        /// </summary>
        public static async Task UpdateMachinesListAsync(IList<MachineConnection> machineList, IPAddress[] networkSearchAddresses, CancellationToken cancellation)
        {
            lock (updateMachinesListAsyncIsRunningLock)
            {
                if (currentMachineListToUpdate != null)
                    return;

                currentMachineListToUpdate = machineList;

                if (currentMachineListToUpdate.Count == 0 && (DateTime.Now - lastScannedMachineCacheAge).TotalSeconds <= 5 * 60)
                {
                    foreach (MachineConnection machine in lastScannedMachineCache)
                        currentMachineListToUpdate.Add(machine);
                }

                // When called on the main thread, each found set is posted back to it with
                // BeginInvokeOnMainThread, so list changes happen there; otherwise they are
                // applied on the dataflow thread.
                if (IsMainThread())
                {
                    var broadcastScanResultAction = new Action<(IMachineScanner scanner, MachineConnectionParameterset foundCP)>((arg) =>
                        Device.BeginInvokeOnMainThread(() => AddNewConnection(arg.scanner, arg.foundCP))
                    );
                    foundConnectionParameterset = new ActionBlock<(IMachineScanner scanner, MachineConnectionParameterset foundCP)>(broadcastScanResultAction, new ExecutionDataflowBlockOptions() { MaxDegreeOfParallelism = 1 });
                }
                else
                {
                    var addNewConnectionAction = new Action<(IMachineScanner scanner, MachineConnectionParameterset foundCP)>((arg) =>
                        AddNewConnection(arg.scanner, arg.foundCP)
                    );
                    foundConnectionParameterset = new ActionBlock<(IMachineScanner scanner, MachineConnectionParameterset foundCP)>(addNewConnectionAction, new ExecutionDataflowBlockOptions() { MaxDegreeOfParallelism = 1 });
                }
            }
            List<Task> scanTasks = new List<Task>();
            var btScanner = DependencyService.Get<BTMachineScanner>();
            // Fails when no platform Bluetooth scanner has been registered with DependencyService.
            if (btScanner == null)
                throw new NullReferenceException("Maybe the device-specific libraray is not loaded. Did you call \"MCUConnect.Initialize();\" in the main app?");

            if (btScanner.IsBluetoothAvailable)
                scanTasks.Add(UpdateMachinesListAsync(btScanner, true, cancellation));
            var tcpScanner = new TCPMachineScanner();
            scanTasks.Add(UpdateMachinesListAsync(tcpScanner, true, cancellation));

            if (networkSearchAddresses != null)
            {
                // Address-specific scanners start after two seconds and 100 ms apart. They pass
                // false, so a targeted scan that finds nothing removes no machines.
                await Task.Delay(2000);
                foreach (var networkSearchAddress in networkSearchAddresses)
                {
                    var specificTCPMachineScanner = new TCPMachineScanner(networkSearchAddress);
                    await Task.Delay(100);
                    scanTasks.Add(UpdateMachinesListAsync(specificTCPMachineScanner, false, cancellation));
                }
            }

            try
            {
                await Task.WhenAll(scanTasks);
            }
            finally
            {
                lock (updateMachinesListAsyncIsRunningLock)
                {
                    foundConnectionParameterset = null;
                    lastScannedMachineCache = currentMachineListToUpdate.ToArray();
                    lastScannedMachineCacheAge = DateTime.Now;
                    currentMachineListToUpdate = null;
                }
            }
        }

        /// <summary>
        /// When no helper is registered, the caller is treated as being on the main thread.
        /// </summary>
        private static bool IsMainThread()
        {
            var helper = DependencyService.Get<IMachineConnectionHelper>();
            return helper == null || helper.IsMainThread();
        }

        /// <summary>
        /// Subscribes to live discovery events, then awaits ScanAsync, treating null results as
        /// none found. If not cancelled and pruning is allowed, it removes each machine's sets of
        /// this scanner's type that are absent from the results, and drops machines left with no
        /// sets. Finally it merges every result through AddNewConnection.
        /// </summary>
        private static async Task UpdateMachinesListAsync(IMachineScanner scanner, bool removeNotFoundMachineConnections, CancellationToken cancellation)
        {
            scanner.FoundConnectionParameterset += Scanner_FoundConnectionParameterset;
            var scanResults = await scanner.ScanAsync(cancellation);
            if (scanResults == null)
                scanResults = new MachineConnectionParameterset[0];
            if (!cancellation.IsCancellationRequested)
            {
                if (removeNotFoundMachineConnections)
                {
                    foreach (MachineConnection machine in currentMachineListToUpdate.ToArray())
                    {
                        foreach (var cp in machine.ConnectionParametersets)
                        {
                            if (scanner.IsCorrectConnectionParametersetType(cp))
                            {
                                bool found = false;
                                foreach (var foundCP in scanResults)
                                {
                                    // The == operator is not overloaded on the base class, so this
                                    // compares references rather than using the ID-and-service
                                    // Equals.
                                    if (foundCP == cp)
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                                if (!found)
                                    machine.RemoveConnectionParameterset(cp);
                            }
                        }
                        if (machine.ConnectionParametersets.Count == 0)
                            currentMachineListToUpdate.Remove(machine);
                    }
                }
            }
            // Results are merged even after cancellation; only the pruning is skipped.
            foreach (var foundCP in scanResults)
            {
                AddNewConnection(scanner, foundCP);
            }
        }

        /// <summary>
        /// Merges one found set. For the first listed machine with the same ID, it replaces all
        /// sets of this scanner's type with the new one and updates the name; otherwise it appends
        /// a new machine. Once the scan has ended and the list is null, it changes nothing.
        /// </summary>
        private static void AddNewConnection(IMachineScanner scanner, MachineConnectionParameterset foundCP)
        {
            MachineConnection[] foundMachineConnections;
            lock (updateMachinesListAsyncIsRunningLock)
            {
                if (currentMachineListToUpdate == null)
                    return;
                foundMachineConnections = currentMachineListToUpdate.Where((machine) => machine.ID == foundCP.MachineID).ToArray();
            }
            if (foundMachineConnections.Length > 0)
            {
                // Clearing the old sets of this type first lets a changed address replace the
                // stale one, since AddConnectionParameterset would otherwise ignore it as equal.
                foreach (var toRemove in foundMachineConnections[0].ConnectionParametersets.Where((toRemove) => scanner.IsCorrectConnectionParametersetType(toRemove)))
                    foundMachineConnections[0].RemoveConnectionParameterset(toRemove);
                foundMachineConnections[0].name = foundCP.MachineName;
                foundMachineConnections[0].AddConnectionParameterset(foundCP);
            }
            else
            {
                var result = new MachineConnection(foundCP.MachineName, foundCP.MachineID);
                result.AddConnectionParameterset(foundCP);
                lock (updateMachinesListAsyncIsRunningLock)
                {
                    if (currentMachineListToUpdate != null)
                        currentMachineListToUpdate.Add(result);
                }
            }
        }

        /// <summary>
        /// Forwards live scanner events to the current ActionBlock; events from a sender that is
        /// not an IMachineScanner, or arriving after the block is cleared, are dropped.
        /// </summary>
        private static void Scanner_FoundConnectionParameterset(object sender, MachineScannerEventArgs eventArgs)
        {
            var cp = eventArgs.ConnectionParameterset;
            if (sender is IMachineScanner scanner)
                foundConnectionParameterset?.Post((scanner, cp));
        }

        /// <summary>
        /// One shared endpoint per machine port. Operator is what gets disposed when the count
        /// reaches zero: the Bluetooth relay, or null for a direct TCP address.
        /// </summary>
        private class IPReference
        {
            public readonly IPEndPoint ep;
            public int ReferenceCount = 0;
            public readonly object Operator;

            public IPReference(IPEndPoint endPoint, object theOperator)
            {
                ep = endPoint;
                ReferenceCount = 0;
                Operator = theOperator;
            }
        }

        /// <summary>
        /// Reuses an existing entry for the port and increments its count. Otherwise it prefers a
        /// TCP set and falls back to a Bluetooth relay, registering the new entry with count 1.
        /// Returns null when the machine has neither kind.
        /// </summary>
        private IPEndPoint RetainTCP(int port)
        {
            lock (tcpReferences)
            {
                if (tcpReferences.ContainsKey(port))
                {
                    tcpReferences[port].ReferenceCount++;
                    return tcpReferences[port].ep;
                }
                IPReference remoteTCPReference = NewTCPReference(port);
                if (remoteTCPReference == null)
                    remoteTCPReference = NewBTReference(port);
                if (remoteTCPReference != null)
                {
                    tcpReferences.Add(port, remoteTCPReference);
                    remoteTCPReference.ReferenceCount++;
                    return remoteTCPReference.ep;
                }
                return null;
            }
        }

        private IPReference NewBTReference(int port)
        {
            // Uses the first Bluetooth set; callers then connect to the relay's EndPoint instead
            // of the machine address.
            foreach (var parameterSet in connectionParametersets)
            {
                if (parameterSet is BTMachineConnectionParameterset btParameterSet)
                {
                    var localHost = new BTLocalHostServer(btParameterSet, (ushort)port);
                    return new IPReference(localHost.EndPoint, localHost);
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the first TCP set's address with the requested port; having no Operator, release
        /// only drops the entry.
        /// </summary>
        private IPReference NewTCPReference(int port)
        {
            foreach (var parameterSet in connectionParametersets)
            {
                if (parameterSet is TCPMachineConnectionParameterset tcpParameterSet)
                {
                    return new IPReference(new IPEndPoint(tcpParameterSet.Address, port), null);
                }
            }
            return null;
        }

        /// <summary>
        /// Returned by GetTCPEndPoint. The first Dispose releases the port reference and later
        /// calls do nothing. The finalizer passes false, so only an explicit Dispose releases the
        /// reference.
        /// </summary>
        private class EndPointReservation : IDisposable
        {
            private MachineConnection machineConnection;
            private int machinePort;

            public EndPointReservation(MachineConnection machineConnection, int machinePort)
            {
                this.machineConnection = machineConnection;
                this.machinePort = machinePort;
            }
            ~EndPointReservation()
            {
                this.Dispose(false);
            }

            public void Dispose()
            {
                this.Dispose(true);
                System.GC.SuppressFinalize((object)this);
            }

            protected void Dispose(bool disposing)
            {
                if (disposing && machineConnection != null)
                {
                    machineConnection.ReleaseTCP(machinePort);
                    machineConnection = null;
                }
            }
        }

        /// <summary>
        /// Decrements the count; at zero it disposes the operator and forgets the port, so the next
        /// RetainTCP builds a fresh endpoint. Unknown ports are ignored.
        /// </summary>
        private void ReleaseTCP(int port)
        {
            lock (tcpReferences)
            {
                if (tcpReferences.ContainsKey(port) && tcpReferences[port] != null)
                {
                    tcpReferences[port].ReferenceCount--;
                    if (tcpReferences[port].ReferenceCount <= 0)
                    {
                        if (tcpReferences[port].Operator is IDisposable disposable)
                        {
                            disposable.Dispose();
                        }
                        tcpReferences.Remove(port);
                    }
                }
            }
        }

        private readonly Dictionary<int, IPReference> tcpReferences = new Dictionary<int, IPReference>();

        /// <summary>
        /// Always returns a reservation to dispose, even when endPoint is null. For example, two
        /// overlapping calls for port 443 share one endpoint, which is released only after both are
        /// disposed.
        /// </summary>
        public IDisposable GetTCPEndPoint(int port, out IPEndPoint endPoint)
        {
            endPoint = RetainTCP(port);
            return new EndPointReservation(this, port);
        }
    }
}
