/*
 * Holds a single string constant, DefaultMachineConnectionPropertiesKey, shared across callers.
 */
using System;

namespace TorroVik.Utils.Constants
{
    public static class MachineConnectionConst
    {
        public const String DefaultMachineConnectionPropertiesKey = "TorroVik.DefaultMachineConnection";
    }
}
