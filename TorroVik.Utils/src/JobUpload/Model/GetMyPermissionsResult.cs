/*
 * The answer of the machine's getMyPermissions: a status byte (0 done, 1 busy, try again, other
 * values errors), then one entry of three bytes per permission: its number, high byte first, and
 * its value.
 */
using System.Collections.Generic;

namespace TorroVik.Utils.JobUpload.Model
{
    public class GetMyPermissionsResult
    {
        public enum PermissionValue : byte
        {
            NONE = 0,
            READ = 1,
            READ_WRITE = 2
        }

        private readonly Dictionary<int, PermissionValue> permissions = new Dictionary<int, PermissionValue>();

        public GetMyPermissionsResult(byte[] data)
        {
            if (data == null || data.Length == 0)
                return;
            Status = data[0];
            for (int i = 1; i + 2 < data.Length; i += 3)
                permissions[(data[i] << 8) | data[i + 1]] = (PermissionValue)data[i + 2];
        }

        public byte? Status { get; }

        /// <summary>NONE for a permission that the machine did not list.</summary>
        public PermissionValue GetPermissionValue(int permission)
            => permissions.TryGetValue(permission, out PermissionValue value) ? value : PermissionValue.NONE;
    }
}
