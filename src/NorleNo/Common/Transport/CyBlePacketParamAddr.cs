using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Address BLE packet parameter.
    /// </summary>
    public class CyBlePacketParamAddr : ICyBlePacketParam
    {
        /// <summary>
        /// The number of bytes the BLE packet parameter is comprised of.
        /// </summary>
        public const int SIZE = 6 + sizeof(CyBleAutoBdAddrType);

        /// <summary>
        /// The mask to use to extract the BLE address from the underlying 64-bit value.
        /// </summary>
        private const ulong ADDRESS_MASK = 0xFFFFFFFFFFFF;

        /// <summary>
        /// The different types of BLE addresses the parameter can be set to.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
        public enum CyBleAutoBdAddrType : byte
        {
            /// <summary>
            /// A public BLE address.
            /// </summary>
            PUBLIC_ADDRESS = 0,
            /// <summary>
            /// A random BLE address.
            /// </summary>
            RANDOM_ADDRESS = 1
        }

        /// <summary>
        /// The type of BLE address.
        /// </summary>
        public readonly CyBleAutoBdAddrType AddressType;

        /// <summary>
        /// The BLE address.
        /// </summary>
        public readonly ulong Address;

        /// <summary>
        /// The bytes underlying this BLE packet parameter.
        /// </summary>
        private readonly byte[] Bytes;

        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="type">THe type of BLE address.</param>
        /// <param name="address">The BLE address.</param>
        public CyBlePacketParamAddr(CyBleAutoBdAddrType type, ulong address)
        {
            AddressType = type;
            // Only the low 48 bits are kept, so any bits above them are dropped silently;
            // 0xAB112233445566 becomes 0x112233445566.
            Address = address & ADDRESS_MASK;
            // Six address bytes, least significant first, then the type byte, giving SIZE = 7
            // bytes.
            Bytes = new[] { 
                (byte)(Address), 
                (byte)(Address >> 8), 
                (byte)(Address >> 16), 
                (byte)(Address >> 24),
                (byte)(Address >> 32),
                (byte)(Address >> 40),
                (byte)(AddressType) };
        }

        /// <summary>
        /// Provides the BLE packet parameter's contents as a byte array.
        /// </summary>
        /// <returns>The BLE packet parameter as a byte array, which is in little-endian order.</returns>
        public byte[] GetBytes()
        {
            // The same cached array is returned on every call, so modifying it changes this
            // instance.
            return Bytes;
        }

        /// <summary>
        /// Create an instance from a byte stream.
        /// </summary>
        /// <param name="bytes">The byte stream.</param>
        /// <returns>The BLE address parameter.</returns>
        public static CyBlePacketParamAddr Parse(CyByteStream bytes)
        {
            // The 48-bit address arrives as a 32-bit low part followed by a 16-bit high part; this
            // order must match the layout built by the constructor.
            uint loaddress = bytes.ExtractUInt32();
            uint highaddress = bytes.ExtractUInt16();
            // For example, low 0x33445566 and high 0x1122 combine to 0x112233445566.
            ulong address = (((ulong)highaddress) << 32) | loaddress;
            // The type byte is cast without checking, so values other than 0 or 1 pass through
            // unchanged.
            CyBleAutoBdAddrType type = (CyBleAutoBdAddrType)bytes.ExtractUInt8();
            return new CyBlePacketParamAddr(type, address);
        }
    }
}
