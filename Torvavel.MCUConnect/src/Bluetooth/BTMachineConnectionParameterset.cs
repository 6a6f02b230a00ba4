/*
 * Base for connection settings that reach a machine over Bluetooth; subclasses supply the platform
 * device ID as an object.
 */
using Newtonsoft.Json.Linq;
namespace Torvavel.MCUConnect.Bluetooth
{
    public abstract class BTMachineConnectionParameterset : MachineConnectionParameterset
    {
        public BTMachineConnectionParameterset(string machineName, string machineID) : base(machineName, machineID) {}
        public abstract object BlueToothID { get; }
    }
}
