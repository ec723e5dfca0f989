/*
 * Represents an L2CAP transmit-credit event that holds a local channel ID, a result code and a
 * credit count as three 16-bit words. The constructor writes the words in that order, and Parse
 * extracts them in the same order before calling the constructor. A change to the field layout
 * therefore has to be made in both places.
 */
using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtCbfcTxCreditIndication : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0506;

        #region Constructors, Destructors, and Factory Methods
        public CyBleEvtCbfcTxCreditIndication(UInt16 localCID, CyBleL2capResponseCode result, UInt16 credit)
            : base(CyBleCommandCategory.L2CAP, OPCODE, new CyBlePacketParamWord(localCID), new CyBlePacketParamWord((UInt16)result), new CyBlePacketParamWord(credit))
        {
            LocalCID = localCID;
            Result = result;
            Credit = credit;
        }

        public static CyBleEvtCbfcTxCreditIndication Parse(CyByteStream bytes)
        {
            return Parse<CyBleEvtCbfcTxCreditIndication>(bytes, 12, OPCODE, (stream, paramBytes) =>
            {
                UInt16 localCID = bytes.ExtractUInt16();
                // The enum cast is unchecked, so an unknown result code is kept as its number.
                CyBleL2capResponseCode result = (CyBleL2capResponseCode)bytes.ExtractUInt16();
                UInt16 credit = bytes.ExtractUInt16();
                return new CyBleEvtCbfcTxCreditIndication(localCID, result, credit);
            });
        }
        #endregion

        #region Public Members
        public readonly UInt16 LocalCID;
        public readonly CyBleL2capResponseCode Result;
        public readonly UInt16 Credit;
        #endregion
    }
}
