/*
 * Specializes the local TCP server so that each accepted client is handled by a BTRouter bound to
 * this parameter set's Bluetooth ID and to the machine TCP port given at construction.
 */
using System.Net.Sockets;
namespace Torvavel.MCUConnect.Bluetooth
{
    internal class BTLocalHostServer : LocalHostServer
    {
        private readonly ushort machineTCPPort;
        public object BlueToothID { get { return (connectionParameterset as BTMachineConnectionParameterset).BlueToothID; } }
        internal BTLocalHostServer(BTMachineConnectionParameterset machineConnectionParameterset, ushort machineTCPPort)
            : base(machineConnectionParameterset, machineTCPPort)
        {
            this.machineTCPPort = machineTCPPort;
        }

        protected override Router GetNewRouter(TcpClient client, RouterFinishedCallback finishedCalback)
        {
            return new BTRouter(client, finishedCalback, BlueToothID, machineTCPPort);
        }
    }
}
