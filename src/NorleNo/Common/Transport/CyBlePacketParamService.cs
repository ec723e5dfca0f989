using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Service BLE packet parameter.
    /// </summary>
    public class CyBlePacketParamService : ICyBlePacketParam
    {
        /// <summary>
        /// The number of bytes the BLE packet parameter is comprised of.
        /// </summary>
        public const int SIZE = 2 + 2;

        /// <summary>
        /// The start handle.
        /// </summary>
        public readonly ushort StartHandle;

        /// <summary>
        /// The end handle.
        /// </summary>
        public readonly ushort EndHandle;

        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="startHandle">The start handle.</param>
        /// <param name="endHandle">The end handle.</param>
        public CyBlePacketParamService(ushort startHandle, ushort endHandle)
        {
            StartHandle = startHandle;
            EndHandle = endHandle;
        }

        /// <summary>
        /// Provides the BLE packet parameter's contents as a byte array.
        /// </summary>
        /// <returns>The BLE packet parameter as a byte array, which is in little-endian order.</returns>
        public byte[] GetBytes()
        {
            // Start 0x0001 and end 0xFFFF give 01 00 FF FF.
            return new[] { (byte)(StartHandle), (byte)(StartHandle >> 8), (byte)(EndHandle), (byte)(EndHandle >> 8) };
        }

        /// <summary>
        /// Create an instance from a byte stream.
        /// </summary>
        /// <param name="bytes">The byte stream.</param>
        /// <returns>The BLE packet parameter.</returns>
        public static CyBlePacketParamService Parse(CyByteStream bytes)
        {
            // Reads exactly SIZE = 4 bytes; the order must match GetBytes.
            ushort starthandle = bytes.ExtractUInt16();
            ushort endhandle = bytes.ExtractUInt16();
            return new CyBlePacketParamService(starthandle, endhandle);
        }
    }
}
