/*
 * Defines the L2CAP-category packets: commands that register or unregister a PSM, establish a
 * connection, send a connection response, send flow-control credit, send data and disconnect, plus
 * an event reporting a connection indication. Each command only stores its arguments in readonly
 * fields and hands the base class a parameter list in the same order. The indication event also
 * has a Parse that reads its six words back in constructor order.
 */
using System;

namespace NorleNo.Common.Transport
{
    public class CyBleCmdRegisterPsm : CyBleCommandPacket
    {
        public const UInt16 OPCODE = 0xFD00;

        public readonly UInt16 PSM;
        public readonly UInt16 CreditLowWatermark;

        /// <summary>
        /// The two PSM commands pass TIMEOUT_LONG, while every Cbfc command in this file passes 0
        /// as the timeout argument.
        /// </summary>
        public CyBleCmdRegisterPsm(UInt16 pSM, UInt16 creditLowWatermark) : base(CyBleCommandCategory.L2CAP, TIMEOUT_LONG, OPCODE, new ICyBlePacketParam[2] { new CyBlePacketParamWord(pSM), new CyBlePacketParamWord(creditLowWatermark) } )
        {
            PSM = pSM;
            CreditLowWatermark = creditLowWatermark;
        }
    }

    public class CyBleCmdUnregisterPsm : CyBleCommandPacket
    {
        public const UInt16 OPCODE = 0xFD01;

        public readonly UInt16 PSM;

        public CyBleCmdUnregisterPsm(UInt16 pSM) : base(CyBleCommandCategory.L2CAP, TIMEOUT_LONG, OPCODE, new ICyBlePacketParam[1] { new CyBlePacketParamWord(pSM) } )
        {
            PSM = pSM;
        }
    }

    public class CyBleCmdCbfcEstablishConnection : CyBleCommandPacket
    {
        public const UInt16 OPCODE = 0xFD02;

        public readonly UInt16 ConnectionHandle;
        public readonly UInt16 RemotePSM;
        public readonly UInt16 LocalPSM;
        public readonly UInt16 MTU;
        public readonly UInt16 MPS;
        public readonly UInt16 Credit;

        /// <summary>
        /// Six words go out in a fixed order: handle, remote PSM, local PSM, MTU, MPS, credit.
        /// Because every parameter is a UInt16, swapping two arguments still compiles but changes
        /// what is sent.
        /// </summary>
        public CyBleCmdCbfcEstablishConnection(UInt16 connectionHandle, UInt16 remotePSM, UInt16 localPSM, UInt16 mTU, UInt16 mPS, UInt16 credit) : base(CyBleCommandCategory.L2CAP, 0, OPCODE, new ICyBlePacketParam[6] { new CyBlePacketParamWord(connectionHandle), new CyBlePacketParamWord(remotePSM), new CyBlePacketParamWord(localPSM), new CyBlePacketParamWord(mTU), new CyBlePacketParamWord(mPS), new CyBlePacketParamWord(credit) } )
        {
            ConnectionHandle = connectionHandle;
            RemotePSM = remotePSM;
            LocalPSM = localPSM;
            MTU = mTU;
            MPS = mPS;
            Credit = credit;
        }
    }

    public class CyBleCmdCbfcSendConnectionResponse : CyBleCommandPacket
    {
        public const UInt16 OPCODE = 0xFD03;

        public readonly UInt16 LocalCID;
        public readonly CyBleL2capResponseCode ResponseCode;
        public readonly UInt16 MTU;
        public readonly UInt16 MPS;
        public readonly UInt16 Credit;

        /// <summary>
        /// The response code is narrowed to UInt16 for its word; it is the only enum-typed field
        /// among these commands.
        /// </summary>
        public CyBleCmdCbfcSendConnectionResponse(UInt16 localCID, CyBleL2capResponseCode responseCode, UInt16 mTU, UInt16 mPS, UInt16 credit) : base(CyBleCommandCategory.L2CAP, 0, OPCODE, new ICyBlePacketParam[5] { new CyBlePacketParamWord(localCID), new CyBlePacketParamWord((UInt16)responseCode), new CyBlePacketParamWord(mTU), new CyBlePacketParamWord(mPS), new CyBlePacketParamWord(credit) } )
        {
            LocalCID = localCID;
            ResponseCode = responseCode;
            MTU = mTU;
            MPS = mPS;
            Credit = credit;
        }
    }

    public class CyBleCmdCbfcSendFlowControlCredit : CyBleCommandPacket
    {
        public const UInt16 OPCODE = 0xFD04;

        public readonly UInt16 LocalCID;
        public readonly UInt16 Credit;

        /// <summary>
        /// Carries just the local CID and a credit count, with no connection handle, unlike
        /// CyBleCmdCbfcSendData.
        /// </summary>
        public CyBleCmdCbfcSendFlowControlCredit(UInt16 localCID, UInt16 credit) : base(CyBleCommandCategory.L2CAP, 0, OPCODE, new ICyBlePacketParam[2] { new CyBlePacketParamWord(localCID), new CyBlePacketParamWord(credit) } )
        {
            LocalCID = localCID;
            Credit = credit;
        }
    }

    public class CyBleCmdCbfcSendData : CyBleCommandPacket
    {
        public const UInt16 OPCODE = 0xFD05;

        public readonly UInt16 ConnectionHandle;
        public readonly UInt16 LocalCID;
        public readonly byte[] Data;

        /// <summary>
        /// The data length goes out as a word before the bytes, so a 3-byte array is sent as
        /// handle, CID, length 3, then the three bytes. A null array throws at data.Length before
        /// the base constructor runs.
        /// </summary>
        public CyBleCmdCbfcSendData(UInt16 connectionHandle, UInt16 localCID, byte[] data) : base(CyBleCommandCategory.L2CAP, 0, OPCODE, CyBlePacket.GetParams(new CyBlePacketParamWord(connectionHandle), new CyBlePacketParamWord(localCID), new CyBlePacketParamWord((UInt16)data.Length), CyBlePacket.ConvertArray(data)))
        {
            ConnectionHandle = connectionHandle;
            LocalCID = localCID;
            Data = data;
        }
    }

    public class CyBleCmdCbfcSendDisconnect : CyBleCommandPacket
    {
        public const UInt16 OPCODE = 0xFD06;

        public readonly UInt16 LocalCID;

        public CyBleCmdCbfcSendDisconnect(UInt16 localCID) : base(CyBleCommandCategory.L2CAP, 0, OPCODE, new ICyBlePacketParam[1] { new CyBlePacketParamWord(localCID) } )
        {
            LocalCID = localCID;
        }
    }

    public class CyBleEvtCbfcConnectionIndication : CyBleEventPacket
    {
        public const UInt16 OPCODE = 0x0500;

        public readonly UInt16 ConnectionHandle;
        public readonly UInt16 LocalCID;
        public readonly UInt16 LocalPSM;
        public readonly UInt16 MTU;
        public readonly UInt16 MPS;
        public readonly UInt16 Credit;

        /// <summary>
        /// Field order here matches the read order in Parse. Compared with the establish command,
        /// this event carries a local CID where that command has a remote PSM.
        /// </summary>
        public CyBleEvtCbfcConnectionIndication(UInt16 connectionHandle, UInt16 localCID, UInt16 localPSM, UInt16 mTU, UInt16 mPS, UInt16 credit) : base(CyBleCommandCategory.L2CAP, OPCODE, new ICyBlePacketParam[6] { new CyBlePacketParamWord(connectionHandle), new CyBlePacketParamWord(localCID), new CyBlePacketParamWord(localPSM), new CyBlePacketParamWord(mTU), new CyBlePacketParamWord(mPS), new CyBlePacketParamWord(credit) } )
        {
            ConnectionHandle = connectionHandle;
            LocalCID = localCID;
            LocalPSM = localPSM;
            MTU = mTU;
            MPS = mPS;
            Credit = credit;
        }

        public static CyBleEvtCbfcConnectionIndication Parse(NorleNo.Common.Base.Containers.CyByteStream bytes)
        {
            // 18 = 6 + 12: six 2-byte words, each read with ExtractUInt16 in constructor order.
            return Parse<CyBleEvtCbfcConnectionIndication>(bytes, 18, OPCODE, (stream, paramBytes) =>
            {
                UInt16 connectionHandle = bytes.ExtractUInt16();
                UInt16 localCid = bytes.ExtractUInt16();
                UInt16 localPsm = bytes.ExtractUInt16();
                UInt16 maximumTransmissionUnit = bytes.ExtractUInt16();
                UInt16 maximumPayloadSize = bytes.ExtractUInt16();
                UInt16 credit = bytes.ExtractUInt16();

                return new CyBleEvtCbfcConnectionIndication(connectionHandle, localCid, localPsm, maximumTransmissionUnit, maximumPayloadSize, credit);
            });
        }
    }
}
