using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    /// <summary>
    /// Descriptor BLE packet parameter.
    /// </summary>
    public class CyBlePacketParamDescriptor : ICyBlePacketParam
    {
        /// <summary>
        /// The declaration handle.
        /// </summary>
        public readonly ushort DeclarationHandle;

        /// <summary>
        /// The descriptor UUID.
        /// </summary>
        public readonly CyBlePacketParamUuid DescriptorUuid;
        
        /// <summary>
        /// Construct an instance.
        /// </summary>
        /// <param name="declarationHandle">The declaration handle.</param>
        /// <param name="descriptorUuid">The descriptor UUID.</param>
        public CyBlePacketParamDescriptor(ushort declarationHandle, CyBlePacketParamUuid descriptorUuid)
        {
            DeclarationHandle = declarationHandle;
            DescriptorUuid = descriptorUuid;
        }

        /// <summary>
        /// Returns the number of bytes the BLE packet parameter is actually comprised of.
        /// </summary>
        public int Size
        {
            get
            {
                // With a 16-bit UUID this is 2 + 3 = 5 bytes.
                return 2 + CyBlePacketParamUuid.SIZE(DescriptorUuid.UuidType);
            }
        }

        /// <summary>
        /// Provides the BLE packet parameter's contents as a byte array.
        /// </summary>
        /// <returns>The BLE packet parameter as a byte array, which is in little-endian order.</returns>
        public byte[] GetBytes()
        {
            byte[] uuid = DescriptorUuid.GetBytes();
            // A 2-byte handle followed by the UUID with its type prefix.
            byte[] data = new byte[2 + uuid.Length];
            data[0] = (byte)(DeclarationHandle);
            data[1] = (byte)(DeclarationHandle >> 8);
            Array.Copy(uuid, 0, data, 2, uuid.Length);
            return data;
        }

        /// <summary>
        /// Create an instance from a byte stream.
        /// </summary>
        /// <param name="bytes">The byte stream.</param>
        /// <returns>The BLE packet parameter.</returns>
        public static CyBlePacketParamDescriptor Parse(CyByteStream bytes)
        {
            ushort declarationhandle = bytes.ExtractUInt16();
            // Reads the descriptor UUID, whose length is set by its type byte.
            CyBlePacketParamUuid serviceuuid = CyBlePacketParamUuid.Parse(bytes);
            return new CyBlePacketParamDescriptor(declarationhandle, serviceuuid);
        }
    }
}
