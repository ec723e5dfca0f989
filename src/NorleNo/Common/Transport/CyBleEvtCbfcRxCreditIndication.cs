/*
 * Represents an L2CAP receive-credit event that holds a local channel ID and a credit count as two
 * 16-bit words. The constructor writes the channel first and the credit second. Parse must read
 * them in that same order for a parsed object to match one built directly.
 */
using System;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtCbfcRxCreditIndication : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0505;

        #region Constructors, Destructors, and Factory Methods
        public CyBleEvtCbfcRxCreditIndication(UInt16 localCID, UInt16 credit) : base(CyBleCommandCategory.L2CAP, OPCODE, new CyBlePacketParamWord(localCID), new CyBlePacketParamWord(credit))
        {
            LocalCID = localCID;
            Credit = credit;
        }

        public static CyBleEvtCbfcRxCreditIndication Parse(CyByteStream bytes)
        {
            return Parse<CyBleEvtCbfcRxCreditIndication>(bytes, 10, OPCODE, (stream, paramBytes) =>
            {
                UInt16 localCID = bytes.ExtractUInt16();
                // Credit is a raw unsigned word from 0 to 65535, and no check is made on it.
                UInt16 credit = bytes.ExtractUInt16();
                return new CyBleEvtCbfcRxCreditIndication(localCID, credit);
            });
        }
        #endregion

        #region Public Members
        public readonly UInt16 LocalCID;
        public readonly UInt16 Credit;
        #endregion
    }
}
