/*
 * Represents the GAP response that lists the white-list addresses after an echoed opcode. Parse
 * reads 7-byte addresses until paramBytes is used up, and the constructor hands the opcode word
 * and the address array to CyBlePacket.GetParams to form the parameter list.
 */
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base.Containers;

namespace NorleNo.Common.Transport
{
    public class CyBleEvtGetWhiteListRsp : CyBleEventPacket
    {
        #region Constants

        public const ushort OPCODE = 0x0689;

        #endregion

        #region Properties

      	public readonly ushort CommandOpCode;
		public readonly CyBlePacketParamAddr[] WhiteList;

        #endregion

        #region Construction

        public CyBleEvtGetWhiteListRsp(ushort commandOpCode, CyBlePacketParamAddr[] whiteList) 
            : base(CyBleCommandCategory.GAP, OPCODE, CyBlePacket.GetParams(new CyBlePacketParamWord(commandOpCode),whiteList))
        {
            CommandOpCode = commandOpCode;
            WhiteList = whiteList;
        }

        public static CyBleEvtGetWhiteListRsp Parse(CyByteStream bytes) 
        {
           // 8 is the smallest length accepted. The list itself may be empty.
           return Parse(bytes, 8, OPCODE, (stream, paramBytes) => 
           {
                var commandOpCode = bytes.ExtractUInt16();
				var whiteList = new List<CyBlePacketParamAddr>();
				// i only counts position and is never used to read. For example, if paramBytes is
				// 16, i takes the values 4 and 11, so two addresses are parsed; if paramBytes is
				// 2, the body never runs and the list stays empty.
				for (uint i = 4; i < paramBytes; i += 7) 
				{
				    whiteList.Add(CyBlePacketParamAddr.Parse(bytes));
				}
				return new CyBleEvtGetWhiteListRsp(commandOpCode,whiteList.ToArray());
            });
        }

        #endregion
    }
}
