/*
 * Base for platform Bluetooth links. The two protected buffers carry raw byte arrays: subclasses
 * reach them directly, while consumers see them as BTReceiver and BTSender. Subclasses call
 * CallConnectedToMachineWhenDone once connected and CallDisconnecteFromMachine on loss of the
 * link.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks.Dataflow;
namespace Torvavel.MCUConnect.Bluetooth
{
    public abstract class BTNativeConnection : IBTNativeConnection
    {
        protected readonly BufferBlock<byte[]> btReceiver = new BufferBlock<byte[]>(new DataflowBlockOptions() { EnsureOrdered = true });
        protected readonly BufferBlock<byte[]> btSender = new BufferBlock<byte[]>(new DataflowBlockOptions() { EnsureOrdered = true });
        public abstract bool IsConnected { get; }
        public abstract byte? UniqueID { get; }

        public ISourceBlock<byte[]> BTReceiver { get { return btReceiver; } }
        public ITargetBlock<byte[]> BTSender { get { return btSender; } }

        protected BTNativeConnection()
        {
        }
        ~BTNativeConnection()
        {
            Dispose(false);
        }
        public abstract void StartConnectingToMachine(object blueToothID);
        public event BTConnectionEventHandler ConnectedToMachine;
        public event BTEventHandler DisconnectedFromMachine;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Handlers are cleared before cleanup, so any disconnected event raised by
                // CleanupPeripheralConnection reaches no former subscriber.
                ConnectedToMachine = null;
                DisconnectedFromMachine = null;
                btSender.Complete();
                btReceiver.Complete();
                CleanupPeripheralConnection();
            }
        }

        protected abstract void CleanupPeripheralConnection(bool shouldCallDisconnectedEvent = true);

        /// <summary>
        /// Does nothing until IsConnected is true. Each handler gets its own event args, whose
        /// close delegate runs CleanupPeripheralConnection with false, so it does not raise the
        /// disconnected event.
        /// </summary>
        protected void CallConnectedToMachineWhenDone()
        {
            if (!IsConnected)
                return;
            var eventHandler = ConnectedToMachine;
            if (eventHandler != null)
            {
                foreach (BTConnectionEventHandler d in eventHandler.GetInvocationList())
                {
                    var eventArgs = new BTConnectionEventArgs(() => CleanupPeripheralConnection(false));
                    d(this, eventArgs);
                }
            }
        }

        protected void CallDisconnecteFromMachine()
        {
            var eventHandler = DisconnectedFromMachine;
            if (eventHandler != null)
            {
                foreach (BTEventHandler d in eventHandler.GetInvocationList())
                    d(this, EventArgs.Empty);
            }
        }

        protected void SendedDataDebugOutput(byte[] bytesToShow)
        {
        }
    }
}
