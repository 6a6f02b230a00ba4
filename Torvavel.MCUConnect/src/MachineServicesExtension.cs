/*
 * Builds a short bracketed label naming the connection types that are set in a MachineServices
 * flags value.
 */
using System.Text;

namespace Torvavel.MCUConnect
{
    public static class MachineServicesExtension
    {
        public static string ToReadable(this MachineServices services)
        {
            var builder = new StringBuilder();
            if ((services & MachineServices.TCPdirect) == MachineServices.TCPdirect)
            {
                builder.Append("Network");
            }
            if ((services & MachineServices.TCPoverBT) == MachineServices.TCPoverBT)
            {
                if (builder.Length > 0) builder.Append("/");
                builder.Append("BT");
            }
            // Brackets are added only when something was appended. Both flags give "[Network/BT]",
            // only TCPoverBT gives "[BT]", and neither flag gives no text at all.
            if (builder.Length > 0)
            {
                builder.Insert(0, "[");
                builder.Append("]");
            }
            return builder.ToString();
        }
    }
}
