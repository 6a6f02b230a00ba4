/*
 * Base type for one way of reaching a machine: it carries the machine ID and display name, and two
 * instances are identified with each other by ID plus service.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Torvavel.MCUConnect
{
    public abstract class MachineConnectionParameterset
    {
        public abstract MachineServices Service { get; }

        private readonly string machineID;

        public string MachineID => machineID;

        private readonly string machineName;

        public string MachineName => machineName;

        public MachineConnectionParameterset(string machineName, string machineID)
        {
            if(machineName == null)
                throw new ArgumentNullException(nameof(machineName));
            if (machineID == null)
                throw new ArgumentNullException(nameof(machineID));
            if (machineID.Length == 0)
                throw new ArgumentException("machineID is Empty");
            // Empty names become "NONAME (id)", so ID "42" gives "NONAME (42)"; a null name or a
            // null or empty ID throws.
            this.machineName = machineName.Length > 0 ? machineName : "NONAME (" + machineID + ")";
            this.machineID = machineID;
        }
        /// <summary>
        /// Sets with the same ID and service are equal whatever their addresses, which is how
        /// AddConnectionParameterset rejects a second set of one service.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is MachineConnectionParameterset btcp)
            {
                return MachineID.Equals(btcp.MachineID) && Service == btcp.Service;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return MachineID.GetHashCode() ^ (int)this.Service;
        }

        public abstract JToken ToJSON();
    }
}
