/*
 * Relays one local TCP client over the Bluetooth link: bytes from the client go out as data
 * packets to the machine's TCP port, and data packets for that port and this router's connection
 * ID go back to the client. A lost link ends the client's connection.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks.Dataflow;

namespace Torvavel.MCUConnect.Bluetooth
{
    internal class BTRouter : Router
    {
        private static int lastConnectionID;

        private readonly BTConnection btConnection = new BTConnection();
        private readonly IDisposable packetLink;
        private readonly IDisposable clientLink;

        public BTRouter(TcpClient client, RouterFinishedCallback finishedCallback, object blueToothID, ushort machineTCPPort)
            : base(client, finishedCallback)
        {
            byte connectionID = (byte)(Interlocked.Increment(ref lastConnectionID) % 255);
            btConnection.DisconnectedFromMachine += (sender, e) => StopReceivingFromClient();
            packetLink = btConnection.LinkToPacketReceiver(
                new ActionBlock<BTPacketData>((packet) => TCPWriter.Post(packet.Data)),
                (packet) => packet.Type == BTPacketType.Data && packet.ServerPort == machineTCPPort && packet.ConnectionID == connectionID);
            btConnection.StartConnectingToMachine(blueToothID);
            if (!btConnection.WaitForConnection())
            {
                StopReceivingFromClient();
                return;
            }
            clientLink = TCPReceiver.LinkTo(new ActionBlock<byte[]>((bytes) => btConnection.SendPackets(bytes, BTPacketType.Data, machineTCPPort, connectionID)));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                clientLink?.Dispose();
                packetLink.Dispose();
                btConnection.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
