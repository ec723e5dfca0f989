using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Service with UUID BLE packet parameter.
    /// </summary>
    public class CyBlePacketParamServiceWithUuid : ICyBlePacketParam
    {
        /// <summary>
        /// The start handle.
        /// </summary>
        public readonly ushort StartHandle;

        /// <summary>
        /// The end handle.
        /// </summary>
        public readonly ushort EndHandle;

        /// <summary>
        /// The service UUID.
        /// </summary>
        public readonly CyBlePacketParamUuid ServiceUUID;
        
        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="startHandle">The start handle.</param>
        /// <param name="endHandle">The end handle.</param>
        /// <param name="serviceUuid">The service UUID.</param>
        public CyBlePacketParamServiceWithUuid(ushort startHandle, ushort endHandle, CyBlePacketParamUuid serviceUuid)
        {
            StartHandle = startHandle;
            EndHandle = endHandle;
            ServiceUUID = serviceUuid;
        }

        /// <summary>
        /// Returns the number of bytes the BLE packet parameter is actually comprised of.
        /// </summary>
        public int Size
        {
            get
            {
                // With a 128-bit UUID this is 4 + 17 = 21 bytes.
                return 2 + 2 + CyBlePacketParamUuid.SIZE(ServiceUUID.UuidType);
            }
        }

        /// <summary>
        /// Provides the BLE packet parameter's contents as a byte array.
        /// </summary>
        /// <returns>The BLE packet parameter as a byte array, which is in little-endian order.</returns>
        public byte[] GetBytes()
        {
            byte[] uuid = ServiceUUID.GetBytes();
            // Start and end handles take the first four bytes, followed by the UUID with its type
            // byte.
            byte[] data = new byte[2 + 2 + uuid.Length];
            data[0] = (byte)(StartHandle);
            data[1] = (byte)(StartHandle >> 8);
            data[2] = (byte)(EndHandle);
            data[3] = (byte)(EndHandle >> 8);
            Array.Copy(uuid, 0, data, 2 + 2, uuid.Length);
            return data;
        }

        /// <summary>
        /// Create an instance from a byte stream.
        /// </summary>
        /// <param name="bytes">The byte stream.</param>
        /// <returns>The BLE packet parameter.</returns>
        public static CyBlePacketParamServiceWithUuid Parse(CyByteStream bytes)
        {
            // Both handles must be read before the variable-length UUID.
            ushort starthandle = bytes.ExtractUInt16();
            ushort endhandle = bytes.ExtractUInt16();
            CyBlePacketParamUuid serviceUUID = CyBlePacketParamUuid.Parse(bytes);
            return new CyBlePacketParamServiceWithUuid(starthandle, endhandle, serviceUUID);
        }
    }
}
