/*
 * Describes a direct TCP connection to one machine by its address and search mask, and converts it
 * to and from a versioned JSON object. The factory builds instances from JSON through the JSON
 * constructor, which accepts only version 0.
 */
using System;
using System.Net;

namespace Torvavel.MCUConnect.TCP
{
    internal class TCPMachineConnectionParameterset : MachineConnectionParameterset
    {
        public readonly IPAddress Address;
        public readonly IPAddress SearchMask;

        public TCPMachineConnectionParameterset(IPAddress address, string machineName, string machineID, IPAddress searchMask)
            : base(machineName, machineID)
        {
            Address = address;
            // A null mask becomes 255.255.255.255.
            SearchMask = searchMask ?? IPAddress.Broadcast;
        }

        public TCPMachineConnectionParameterset(Newtonsoft.Json.Linq.JToken jToken, string machineName, string machineID)
            : base(machineName, machineID)
        {
            var jObject = jToken as Newtonsoft.Json.Linq.JObject;
            // Any version other than 0 throws FormatException.
            if (jObject.Value<int>(versionJsonKey) == 0)
            {
                Address = IPAddress.Parse(jObject.Value<string>(addressJsonKey));
                SearchMask = IPAddress.Parse(jObject.Value<string>(searchMaskJsonKey));
            }
            else
            {
                throw new FormatException();
            }
        }

        private static readonly string versionJsonKey = "Version";
        private static readonly string addressJsonKey = "Address";
        private static readonly string searchMaskJsonKey = "SearchMask";

        public override MachineServices Service
        {
            get
            {
                return MachineServices.TCPdirect;
            }
        }

        /// <summary>
        /// Against another instance of this type, the addresses must also match; for any other
        /// object that passes the base check, the base result stands.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (base.Equals(obj))
            {
                if (obj is TCPMachineConnectionParameterset s)
                {
                    return s.Address.Equals(Address);
                }
                else
                {
                    return true;
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Mixes in the address that Equals also compares.
            return base.GetHashCode() ^ Address.GetHashCode();
        }

        public override Newtonsoft.Json.Linq.JToken ToJSON()
        {
            // Writes the three keys that the JSON constructor reads back.
            return new Newtonsoft.Json.Linq.JObject()
            {
                [versionJsonKey] = 0,
                [addressJsonKey] = Address.ToString(),
                [searchMaskJsonKey] = SearchMask.ToString()
            };
        }
    }

    public class TCPMachineConnectionParametersetFactory : IMachineConnectionParametersetFactory
    {
        public MachineConnectionParameterset ConnectionParametersetFromJSON(Newtonsoft.Json.Linq.JToken jToken, string machineName, string machineID)
        {
            return new TCPMachineConnectionParameterset(jToken, machineName, machineID);
        }
    }
}
