/*
 * The ways a machine can be reached, as flags: a machine's Services is the OR of its connection
 * parameter sets' services, and a MachineSelect filter shows a machine when any flag matches.
 */
using System;

namespace Torvavel.MCUConnect
{
    [Flags]
    public enum MachineServices : uint
    {
        None = 0,
        TCPdirect = 1,
        TCPoverBT = 2,
        LAN = 4,
        WLAN = 8,
        TCP = TCPdirect,
        Bluetooth = TCPoverBT,
        WEBInterface = TCPdirect | TCPoverBT,
        All = TCPdirect | TCPoverBT | LAN | WLAN,
        ALL = All
    }
}
