/*
 * Represents an L2CAP data-received event made of a channel ID, a result code and a byte payload
 * of variable length. The constructor writes the payload length as a word ahead of the bytes.
 * Parse reads that length word and then exactly that many single bytes, so the two formats stay in
 * step.
 */
using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtCbfcDataReceivedNotification : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0504;

        #region Constructors, Destructors, and Factory Methods
        /// <summary>
        /// data must not be null, because data.Length is read while the base parameters are built.
        /// The array itself is stored in Data by reference.
        /// </summary>
        public CyBleEvtCbfcDataReceivedNotification(UInt16 localCID, CyBleL2capResponseCode result, byte[] data)
            : base(CyBleCommandCategory.L2CAP, OPCODE, CyBlePacket.GetParams(new CyBlePacketParamWord(localCID), new CyBlePacketParamWord((UInt16)result), new CyBlePacketParamWord((UInt16)data.Length),
                CyBlePacket.ConvertArray(data)))
        {
            LocalCID = localCID;
            Result = result;
            Data = data;
        }

        public static CyBleEvtCbfcDataReceivedNotification Parse(CyByteStream bytes)
        {
            return Parse<CyBleEvtCbfcDataReceivedNotification>(bytes, 12, OPCODE, (stream, paramBytes) =>
            {
                UInt16 localCID = bytes.ExtractUInt16();
                CyBleL2capResponseCode result = (CyBleL2capResponseCode)bytes.ExtractUInt16();
                // This length drives the loop below: a length of 3 reads three more bytes, and 0
                // yields an empty array.
                UInt16 dataLength = bytes.ExtractUInt16();

                byte[] data = new byte[dataLength];
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = bytes.ExtractUInt8();
                }

                return new CyBleEvtCbfcDataReceivedNotification(localCID, result, data);
            });
        }
        #endregion

        #region Public Members
        public readonly UInt16 LocalCID;
        public readonly CyBleL2capResponseCode Result;
        public readonly byte[] Data;
        #endregion
    }
}
