/*
 * Wraps a platform Bluetooth connection obtained from the Xamarin.Forms DependencyService and
 * turns its raw byte stream into packets. Incoming byte arrays pass through ProcessReceivedBytes
 * into two ordered buffers: one for good packets and one for defect packets. Callers tap these
 * buffers by linking filtered targets. Outgoing data is split by the shared BTPacketConverter and
 * posted to the native sender. After the native link comes up, a handshake sets the packet length,
 * checks it with a mirror echo and sets the confirmed length again, setting one of four reset
 * events per stage; callers start with StartConnectingToMachine and then block in
 * WaitForConnection.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Xamarin.Forms;

namespace Torvavel.MCUConnect.Bluetooth
{
    internal class BTConnection : IDisposable
    {
        /// <summary>
        /// Negotiated data lengths keyed by Bluetooth ID and shared by all instances, so a
        /// reconnect within 300 seconds can start the handshake from the last confirmed length
        /// instead of InitialMaxDataLength.
        /// </summary>
        private static ConcurrentDictionary<object, LastMaxDataLengthValue> lastMaxDataLengthValues = new ConcurrentDictionary<object, LastMaxDataLengthValue>();
        /// <summary>
        /// Milliseconds to wait for the device to echo a SetMaxPacketLength request before
        /// SendMaxPacketLengthAsync returns false.
        /// </summary>
        private static int sendMaxDataLengthTimeout = 1000;
        /// <summary>
        /// Immutable record of one negotiated length and the local time it was stored, used to age
        /// out cache entries.
        /// </summary>
        private class LastMaxDataLengthValue
        {
            public int Value { get; }
            private readonly DateTime lastSet;
            public double AgeInSeconds { get { return (DateTime.Now - lastSet).TotalSeconds; } }

            public LastMaxDataLengthValue(int value)
            {
                Value = value;
                lastSet = DateTime.Now;
            }
        }
        public volatile int ReferenceCount = 0;
        private IBTNativeConnection nativeConnection;
        private readonly IDisposable btReceiverLink;
        /// <summary>
        /// Ordered buffer of well-formed incoming packets; its link to NullTarget discards any
        /// packet that no filtered listener accepts, so unclaimed packets do not pile up.
        /// </summary>
        private readonly BufferBlock<BTPacketData> packetReceiver;
        private readonly IDisposable packetReceiverLink;
        private readonly BufferBlock<BTDefectPacketData> defectPacketsReceiver;
        private readonly IDisposable defectPacketsReceiverLink;
        /// <summary>
        /// Indexes into isConnecedToMachineEvents: stage 0 is set when the native link reports
        /// connected, and stages 1 to 3 after each step of DetermineMaxDataLengthAsync.
        /// </summary>
        private const int nativeConnectionEsteblishedEventIndex = 0;
        private const int determineMaxDataLengthPhase1EventIndex = 1;
        private const int determineMaxDataLengthPhase2EventIndex = 2;
        private const int determineMaxDataLengthPhase3EventIndex = 3;
        /// <summary>
        /// One manual-reset event per connection stage; WaitForConnection waits on them in order,
        /// and every reset path clears all four together.
        /// </summary>
        private readonly ManualResetEvent[] isConnecedToMachineEvents = new[]{
            new ManualResetEvent(false),
            new ManualResetEvent(false),
            new ManualResetEvent(false),
            new ManualResetEvent(false)
        };
        /// <summary>
        /// Holds the current MaxDataLength and the packet format state; the receive path and the
        /// send path both use this one instance.
        /// </summary>
        private readonly BTPacketConverter packetConverter = new BTPacketConverter();
        /// <summary>
        /// Bluetooth ID from StartConnectingToMachine; it keys lastMaxDataLengthValues, and a null
        /// value makes the handshake return false.
        /// </summary>
        private object actualBlueToothID;
        public int MaxDataLength { get { return packetConverter.MaxDataLength; } }
        /// <summary>
        /// Milliseconds to wait for the echoed mirror packet before giving up.
        /// </summary>
        const int defaultMirrorPacketTimeout = 4000;

        /// <summary>
        /// Reads Value of a nullable byte, so it throws InvalidOperationException while the native
        /// connection has no unique ID.
        /// </summary>
        byte uniqueID { get { return nativeConnection.UniqueID.Value; } }

        /// <summary>
        /// Each instance gets its own native connection (NewInstance), subscribes to its connect
        /// and disconnect events and builds the chain from native receiver to ProcessReceivedBytes
        /// to the two packet buffers.
        /// </summary>
        public BTConnection()
        {
            nativeConnection = DependencyService.Get<IBTNativeConnection>(DependencyFetchTarget.NewInstance);
            nativeConnection.ConnectedToMachine += NativeConnection_ConnectedToMachine;
            nativeConnection.DisconnectedFromMachine += NativeConnection_DisconnectedFromMachine;
            // With default options the ActionBlock handles one array at a time, so bytes reach the
            // converter in arrival order.
            ActionBlock<byte[]> receiverAction = new ActionBlock<byte[]>((byte[] obj) => ProcessReceivedBytes(obj));
            btReceiverLink = nativeConnection.BTReceiver.LinkTo(receiverAction);
            packetReceiver = new BufferBlock<BTPacketData>(new DataflowBlockOptions() { EnsureOrdered = true });
            // Catch-all sink; listeners linked later with Append false are offered each packet
            // before it.
            packetReceiverLink = packetReceiver.LinkTo(DataflowBlock.NullTarget<BTPacketData>());
            defectPacketsReceiver = new BufferBlock<BTDefectPacketData>(new DataflowBlockOptions() { EnsureOrdered = true });
            defectPacketsReceiverLink = defectPacketsReceiver.LinkTo(DataflowBlock.NullTarget<BTDefectPacketData>());
        }

        /// <summary>
        /// All cleanup happens under disposing true, so the finalizer path releases nothing.
        /// </summary>
        ~BTConnection()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Cleared so that a handshake started by a later connected event fails at its null
                // check instead of caching a length.
                actualBlueToothID = null;
                btReceiverLink.Dispose();
                packetReceiverLink.Dispose();
                defectPacketsReceiverLink.Dispose();
                // nativeConnection is set to null after disposal; the public methods test it to
                // detect a disposed object.
                if (nativeConnection != null)
                {
                    nativeConnection.DisconnectedFromMachine -= NativeConnection_DisconnectedFromMachine;
                    nativeConnection.ConnectedToMachine -= NativeConnection_ConnectedToMachine;
                    nativeConnection.Dispose();
                    nativeConnection = null;
                }
                foreach (var ev in isConnecedToMachineEvents)
                    ev.Dispose();
            }
        }

        /// <summary>
        /// Blocks the calling thread through the four stages in order, each with its own timeout:
        /// stage 0 gets 5000 ms on iOS and 3500 ms elsewhere, then 2500, 4500 and 2500 ms. It
        /// returns false at the first stage not set in time, so the worst case is 14.5 seconds on
        /// iOS and 13 seconds elsewhere.
        /// </summary>
        public bool WaitForConnection()
        {
            if (nativeConnection == null)
                throw new ObjectDisposedException(nameof(BTConnection));
            if (!isConnecedToMachineEvents[0].WaitOne(Device.RuntimePlatform == Device.iOS ? 5000 : 3500 ))
                return false;

            if (!isConnecedToMachineEvents[1].WaitOne(2500))
                return false;

            if (!isConnecedToMachineEvents[2].WaitOne(4500))
                return false;

            if (!isConnecedToMachineEvents[3].WaitOne(2500))
                return false;

            return true;
        }

        /// <summary>
        /// Stores the ID even when already connected, but resets the stage events and starts a
        /// native connect only when not connected. When already connected the events keep their
        /// state, so WaitForConnection returns at once if the earlier handshake finished.
        /// </summary>
        public void StartConnectingToMachine(object blueToothID)
        {
            if (nativeConnection == null)
                throw new ObjectDisposedException(nameof(BTConnection));
            actualBlueToothID = blueToothID;
            if (!nativeConnection.IsConnected)
            {
                foreach (var ev in isConnecedToMachineEvents)
                    ev.Reset();
                nativeConnection.StartConnectingToMachine(blueToothID);
            }
        }

        /// <summary>
        /// Splits data into packets sized by the current MaxDataLength, stamped with the native
        /// unique ID, and posts them as one byte array; the result is that of Post, false when the
        /// sender declines.
        /// </summary>
        public bool SendPackets(byte[] data, BTPacketType packetType, ushort serverPort, byte connectionID)
        {
            if (nativeConnection == null)
                throw new ObjectDisposedException(nameof(BTConnection));
            BTPacketData[] packets = packetConverter.BuildPacktes(data, packetType, serverPort, uniqueID, connectionID);
            var bytes = packetConverter.ConvertPacketsToBytes(packets);
            return nativeConnection.BTSender.Post(bytes);
        }

        /// <summary>
        /// Append false puts the new link ahead of the existing ones, so the caller's predicate
        /// sees each packet before the NullTarget sink; disposing the returned object removes the
        /// link.
        /// </summary>
        public IDisposable LinkToPacketReceiver(ITargetBlock<BTPacketData > targetBlock, Predicate<BTPacketData> isAnswer)
        {
            return packetReceiver.LinkTo(targetBlock, new DataflowLinkOptions() { Append = false }, isAnswer);
        }

        /// <summary>
        /// Same as LinkToPacketReceiver for the defect buffer; the target takes BTPacketData, which
        /// BTDefectPacketData derives from.
        /// </summary>
        private IDisposable LinkToDefectPacketsReceiver(ITargetBlock<BTPacketData> targetBlock, Predicate<BTPacketData> isAnswer)
        {
            return defectPacketsReceiver.LinkTo(targetBlock, new DataflowLinkOptions(){ Append = false}, isAnswer);
        }

        /// <summary>
        /// Runs on the native connected event: marks stage 0, clears converter state left from any
        /// earlier link and runs the handshake. On failure it resets every stage, so a waiting
        /// WaitForConnection times out, and then calls the close delegate from the event args to
        /// drop the native link.
        /// </summary>
        private async void NativeConnection_ConnectedToMachine(object sender, BTConnectionEventArgs eventArgs)
        {
            isConnecedToMachineEvents[nativeConnectionEsteblishedEventIndex].Set();
            packetConverter.ResetState();
            if (await DetermineMaxDataLengthAsync())
                return;
            foreach (var ev in isConnecedToMachineEvents)
                ev.Reset();
            eventArgs.closeConnection?.DynamicInvoke();
        }

        public event EventHandler DisconnectedFromMachine;
        /// <summary>
        /// Clears every stage so that a later WaitForConnection blocks until a new handshake
        /// completes, then raises this class's own event with this object as sender; an exception
        /// from one handler skips the remaining ones.
        /// </summary>
        private void NativeConnection_DisconnectedFromMachine(object sender, EventArgs eventArgs)
        {
            foreach (var ev in isConnecedToMachineEvents)
                ev.Reset();
            var localEvent = DisconnectedFromMachine;
            if (localEvent != null)
                foreach (var del in localEvent.GetInvocationList())
                    del.DynamicInvoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Converts one received array into zero or more packets. When the converter reports
        /// corrupt data, its defect packet, if any, goes to the defect buffer, and nothing from
        /// this array reaches packetReceiver.
        /// </summary>
        private void ProcessReceivedBytes(byte[] receivedBytes)
        {
            BTPacketData[] packets = null;
            try
            {
                packets = packetConverter.ConvertBytesToData(receivedBytes);
            }
            catch (BTPacketConverterGotCorruptData corrupt)
            {
                if (corrupt.DefectPacket != null)
                    defectPacketsReceiver.Post(corrupt.DefectPacket);
                return;
            }
            foreach (var packet in packets)
                packetReceiver.Post(packet);
        }

        /// <summary>
        /// Starts from InitialMaxDataLength, or from a cached length no older than 300 seconds, and
        /// announces it to the device. A mirror packet of that size then measures how many bytes
        /// survive, and the measured length is announced again. Each step that succeeds sets the
        /// next stage event. For example, a length cached 120 seconds ago is reused, while one
        /// cached 400 seconds ago is ignored.
        /// </summary>
        private async Task<bool> DetermineMaxDataLengthAsync()
        {
            // Copied to a local so the cache write below uses the ID this handshake started with,
            // even if the field changes meanwhile.
            var blueToothID = actualBlueToothID;
            if (blueToothID == null)
                return false;

            packetConverter.MaxDataLength = BTPacketConverter.InitialMaxDataLength;
            if (lastMaxDataLengthValues.ContainsKey(blueToothID))
            {
                var maxDataLengthValue = lastMaxDataLengthValues[blueToothID];
                if (maxDataLengthValue.AgeInSeconds <= 300.0)
                    packetConverter.MaxDataLength = maxDataLengthValue.Value;
            }

            if (!await SendMaxPacketLengthAsync(packetConverter.MaxDataLength))
                return false;
            isConnecedToMachineEvents[determineMaxDataLengthPhase1EventIndex].Set();
            if (!await SendMirrorPacketAndSetDataLengthAsync())
                return false;
            isConnecedToMachineEvents[determineMaxDataLengthPhase2EventIndex].Set();
            if (!await SendMaxPacketLengthAsync(packetConverter.MaxDataLength))
                return false;
            // Cached only after the final confirmation; a failed handshake leaves any earlier
            // entry as it was.
            lastMaxDataLengthValues[blueToothID] = new LastMaxDataLengthValue(packetConverter.MaxDataLength);
            isConnecedToMachineEvents[determineMaxDataLengthPhase3EventIndex].Set();
            return true;
        }

        /// <summary>
        /// Fills a buffer of MaxDataLength bytes with a two-byte little-endian counter, sends it as
        /// a mirror packet and waits for the device's echo on either buffer; the echo's intact
        /// prefix becomes the new MaxDataLength. Example: a length of 8 gives 00 00 01 00 02 00 03
        /// 00, and with an odd length the last byte stays 0.
        /// </summary>
        private async Task<bool> SendMirrorPacketAndSetDataLengthAsync()
        {
            var mirror = new byte[packetConverter.MaxDataLength];
            ushort fillValue = 0;
            for(int i = 1; i< mirror.Length; i += 2)
            {
                var bytes = BTPacketConverter.getBytesLittleEndian(fillValue++);
                mirror[i - 1] = bytes[0];
                mirror[i] = bytes[1];
            }
            // Completed with true by a usable echo or with false by the timeout timer;
            // TrySetResult turns whichever comes second into a no-op.
            var receivedMirrorPacket = new TaskCompletionSource<bool>();
            Action<BTPacketData> onMirrorPacketReceived = (pd) =>
                {
                    if (SetMaxDataLengthForMirrorPackage(pd))
                        receivedMirrorPacket.TrySetResult(true);
                };
            // Accepts only mirror packets carrying this device's unique ID on connection 255 and
            // port 0, the same address the send below uses.
            Predicate<BTPacketData> condition = (pd) =>
                pd.Type == BTPacketType.PacketTypeMirror &&
                pd.UniqueID == uniqueID &&
                pd.ConnectionID == 255 &&
                pd.ServerPort == 0;
            var packetReceiverBlock = new ActionBlock<BTPacketData>(onMirrorPacketReceived);
            // Each buffer gets its own block, so a truncated echo that arrives as a defect packet
            // can still set the length.
            var defectPacketReceiverBlock = new ActionBlock<BTPacketData>(onMirrorPacketReceived);
            using (LinkToPacketReceiver(packetReceiverBlock, condition))
            using (LinkToDefectPacketsReceiver(defectPacketReceiverBlock, condition))
            {
                if (!SendPackets(mirror, BTPacketType.PacketTypeMirror, 0, 255))
                    return false;
                // After 2000 ms, any partial packet the converter holds is pushed out as a defect
                // packet, so a truncated echo can still be measured before the 4000 ms timeout
                // ends the wait.
                Timer packetPeekTimer = new Timer((o) => PeekIncompletetPacketData(), null, 2000, System.Threading.Timeout.Infinite);
                Timer timeOutTimer = new Timer((o) => receivedMirrorPacket.TrySetResult(false), null, defaultMirrorPacketTimeout, System.Threading.Timeout.Infinite);
                using (packetPeekTimer)
                using (timeOutTimer)
                {
                    var result = await receivedMirrorPacket.Task;
                    // Discards any partial echo data held by the converter before the next
                    // handshake step sends.
                    packetConverter.ResetState();
                    return result;
                }
            }
        }

        private void PeekIncompletetPacketData()
        {
            var defectPacket = packetConverter.PeekIncompletePacketData();
            if (defectPacket != null)
                defectPacketsReceiver.Post(defectPacket);
        }

        private bool SetMaxDataLengthForMirrorPackage(BTPacketData pd)
        {
            var maxLength = CheckMirrorPackageForMaxDataLength(pd);
            if (maxLength != null)
            {
                packetConverter.MaxDataLength = maxLength.Value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts the leading words that match the sent counter and turns the count into a byte
        /// length, accepted only between MaxDataLengthMinimum and InitialMaxDataLength. A trailing
        /// odd byte is never checked. Example: a defect echo whose first 100 words match gives (100
        /// - 1) * 2 = 198 bytes, while an intact echo gives 200.
        /// </summary>
        private int? CheckMirrorPackageForMaxDataLength(BTPacketData pd)
        {
            ushort nextValue = 0;
            for (int i = 1; i < pd.Data.Length; i += 2)
            {
                if (BTPacketConverter.GetWord(pd.Data[i - 1], pd.Data[i]) != nextValue)
                    break;
                ++nextValue;
            }
            // if the packet could defect, because of transmition error, then the result can be too short. In this case assume, that only the last word could be defect.
            var foundLength = (nextValue - (pd is BTDefectPacketData ? 1 : 0)) * 2;
            if (foundLength >= BTPacketConverter.MaxDataLengthMinimum && foundLength <= BTPacketConverter.InitialMaxDataLength)
                return foundLength;
            return null;
        }

        /// <summary>
        /// Turns the data length into a full packet length and sends it as a two-byte
        /// SetMaxPacketLength request. It then waits up to sendMaxDataLengthTimeout ms for the
        /// device to echo that exact value; any other value is ignored, and a timeout returns
        /// false.
        /// </summary>
        private async Task<bool> SendMaxPacketLengthAsync(int maxDataLength)
        {
            var maxPacketLength = (ushort)BTPacketConverter.PacketLengthForDataLength(maxDataLength);
            var receivedMaxDataLengthResult = new TaskCompletionSource<bool>();
            Action<BTPacketData> onReceiveCallback = (pd) => receivedMaxDataLengthResult.TrySetResult(true);
            Predicate<BTPacketData> result = (pd) =>
                pd.Type == BTPacketType.SetMaxPacketLength &&
                pd.ServerPort == 0 &&
                pd.UniqueID == uniqueID &&
                pd.ConnectionID == 255 &&
                pd.Data.Length == 2 &&
                BTPacketConverter.GetWord(pd.Data[0], pd.Data[1]) == maxPacketLength;
            var packetReceiverBlock =
                new ActionBlock<BTPacketData>(onReceiveCallback, new ExecutionDataflowBlockOptions() { MaxDegreeOfParallelism = 1 });
            using (LinkToPacketReceiver(packetReceiverBlock, result))
            {
                if (!SendPackets(BTPacketConverter.getBytesLittleEndian(maxPacketLength), BTPacketType.SetMaxPacketLength, 0, 255))
                    return false;
                var timer = new Timer((o) => receivedMaxDataLengthResult.TrySetResult(false), null, BTConnection.sendMaxDataLengthTimeout, System.Threading.Timeout.Infinite);
                using (timer)
                    return await receivedMaxDataLengthResult.Task;
            }
        }
    }
}
