/*
 * Base for factories that rebuild a Bluetooth connection parameter set from its JSON form;
 * subclasses implement the parsing.
 */
using Newtonsoft.Json.Linq;
namespace Torvavel.MCUConnect.Bluetooth
{
    public abstract class BTMachineConnectionParametersetFactory : IMachineConnectionParametersetFactory
    {
        public BTMachineConnectionParametersetFactory()
        {
        }
        public abstract MachineConnectionParameterset ConnectionParametersetFromJSON(JToken jToken, string machineName, string machineID);
    }
}
