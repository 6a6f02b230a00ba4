/*
 * Wraps one machine connection parameter set as event data, held in a read-only field that only
 * the constructor sets.
 */
using System;

namespace Torvavel.MCUConnect
{
    public class MachineScannerEventArgs : EventArgs
    {
        public readonly MachineConnectionParameterset ConnectionParameterset;

        public MachineScannerEventArgs(MachineConnectionParameterset connectionParameterset)
        {
            ConnectionParameterset = connectionParameterset;
        }
    }
}
