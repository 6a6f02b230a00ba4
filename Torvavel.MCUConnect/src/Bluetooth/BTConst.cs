/*
 * Fixed identifiers for the device's Bluetooth profile: a network service with TCP receive, TCP
 * transmit and unique-ID characteristics, and a device-info service with name, address and serial
 * characteristics. They are held as Guid values, so the lower-case spelling of one entry still
 * compares equal to an upper-case form.
 */
using System;
namespace Torvavel.MCUConnect.Bluetooth
{
    public sealed class BTConst
    {
        public BTConst()
        {
        }
        public static readonly Guid TorvavelProfile = new Guid("00000F49-9000-4A18-BE29-0D27FB00B1E5");
        public static readonly Guid NetworkService = new Guid("00000F49-9100-4A18-BE29-0D27FB00B1E5");
        public static readonly Guid NetworkTcpReceiveCharacteristic = new Guid("00000F49-9101-4A18-BE29-0D27FB00B1E5");
        public static readonly Guid NetworkTcpTransmitCharacteristic = new Guid("00000F49-9102-4A18-BE29-0D27FB00B1E5");
        public static readonly Guid NetworkUniqueidCharacteristic = new Guid("00000f49-91ff-4a18-be29-0d27fb00b1e5");
        public static readonly Guid DeviceInfoService = new Guid("00000F49-9200-4A18-BE29-0D27FB00B1E5");
        public static readonly Guid DeviceInfoNameCharacteristic = new Guid("00000F49-9201-4A18-BE29-0D27FB00B1E5");
        public static readonly Guid DeviceInfoAddressCharacteristic = new Guid("00000F49-9202-4A18-BE29-0D27FB00B1E5");
        public static readonly Guid DeviceInfoSerialCharacteristic = new Guid("00000F49-9203-4A18-BE29-0D27FB00B1E5");
    }
}
