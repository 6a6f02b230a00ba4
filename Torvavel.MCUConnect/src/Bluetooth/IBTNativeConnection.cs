/*
 * Platform Bluetooth link as BTConnection uses it, with its events and packet types.
 */
using System;
using System.Threading.Tasks.Dataflow;

namespace Torvavel.MCUConnect.Bluetooth
{
    public delegate void BTEventHandler(object sender, EventArgs eventArgs);

    /// <summary>
    /// Handlers get a closeConnection action with the event args.
    /// </summary>
    public delegate void BTConnectionEventHandler(object sender, BTConnectionEventArgs eventArgs);

    public class BTConnectionEventArgs : EventArgs
    {
        /// <summary>
        /// This is stored as Delegate although the constructor takes an Action, so a handler casts
        /// it back to Action to call it.
        /// </summary>
        public readonly Delegate closeConnection;

        public BTConnectionEventArgs(Action closeConnection)
        {
            this.closeConnection = closeConnection;
        }
    }

    /// <summary>
    /// The value is the first byte of a packet on the wire. BTPacketConverter rejects received
    /// bytes whose first byte is none of these three.
    /// </summary>
    public enum BTPacketType : byte
    {
        Data = 0,
        PacketTypeMirror = 1,
        SetMaxPacketLength = 2
    }

    public interface IBTNativeConnection : IDisposable
    {
        bool IsConnected { get; }

        byte? UniqueID { get; }

        ISourceBlock<byte[]> BTReceiver { get; }

        ITargetBlock<byte[]> BTSender { get; }

        void StartConnectingToMachine(object blueToothID);

        event BTConnectionEventHandler ConnectedToMachine;

        event BTEventHandler DisconnectedFromMachine;
    }
}
