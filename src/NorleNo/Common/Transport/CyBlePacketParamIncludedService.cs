using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Included service BLE packet parameter.
    /// </summary>
    public class CyBlePacketParamIncludedService : ICyBlePacketParam
    {
        /// <summary>
        /// The base number of bytes the BLE packet parameter is comprised of.
        /// </summary>
        private const int BASE_SIZE = 2 + 2 + 2;

        /// <summary>
        /// The include handle.
        /// </summary>
        public readonly ushort IncludeHandle;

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
        /// <param name="includeHandle">The include handle.</param>
        /// <param name="startHandle">The start handle.</param>
        /// <param name="endHandle">The end handle.</param>
        /// <param name="serviceUuid">The service UUID.</param>
        public CyBlePacketParamIncludedService(ushort includeHandle, ushort startHandle, ushort endHandle, CyBlePacketParamUuid serviceUuid)
        {
            IncludeHandle = includeHandle;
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
                // Three handles plus the typed UUID; with a 32-bit UUID that is 6 + 5 = 11.
                return 2 + 2 + 2 + CyBlePacketParamUuid.SIZE(ServiceUUID.UuidType);
            }
        }

        /// <summary>
        /// Provides the BLE packet parameter's contents as a byte array.
        /// </summary>
        /// <returns>The BLE packet parameter as a byte array, which is in little-endian order.</returns>
        public byte[] GetBytes()
        {
            byte[] uuid = ServiceUUID.GetBytes();
            // The UUID starts at offset 6, after the include, start and end handles.
            byte[] data = new byte[2 + 2 + 2 + uuid.Length];
            data[0] = (byte)(IncludeHandle);
            data[1] = (byte)(IncludeHandle >> 8);
            data[2] = (byte)(StartHandle);
            data[3] = (byte)(StartHandle >> 8);
            data[4] = (byte)(EndHandle);
            data[5] = (byte)(EndHandle >> 8);
            Array.Copy(uuid, 0, data, 2 + 2 + 2, uuid.Length);
            return data;
        }

        /// <summary>
        /// Create an instance from a byte stream.
        /// </summary>
        /// <param name="bytes">The byte stream.</param>
        /// <returns>The BLE packet parameter.</returns>
        public static CyBlePacketParamIncludedService Parse(CyByteStream bytes)
        {
            // The include, start and end handles are read in that order before the UUID; changing
            // the order breaks round-tripping.
            ushort includehandle = bytes.ExtractUInt16();
            ushort starthandle = bytes.ExtractUInt16();
            ushort endhandle = bytes.ExtractUInt16();
            CyBlePacketParamUuid serviceuuid = CyBlePacketParamUuid.Parse(bytes);
            return new CyBlePacketParamIncludedService(includehandle, starthandle, endhandle, serviceuuid);
        }
    }
}
