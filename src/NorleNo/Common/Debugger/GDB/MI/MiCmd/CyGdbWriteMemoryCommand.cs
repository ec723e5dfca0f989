/*
 * Builds a GDB/MI "-data-write-memory" command that writes one value of the given size at an
 * address. It reports back through the callback with whatever the caller stored in the public
 * Address and Data fields.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.MiCmd
{
    internal class CyGdbWriteMemoryCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedMemory, Tclient>, Tclient>
    {
        public UInt64 Address;
        public byte[] Data;

        /// <summary>
        /// Address and data are written in hex and size in decimal. For example, address 0x2000,
        /// data 255 and size 4 give "-data-write-memory 0x2000 x 4 0xff".
        /// </summary>
        public CyGdbWriteMemoryCommand( UInt64 address, uint data, uint size, ReturnedDataReply<CyReturnedMemory, Tclient> cb, Tclient client ) 
        :
            base(
                string.Format("-data-write-memory 0x{0} x {1} 0x{2}", address.ToString("x"), size.ToString(), data.ToString("x")),
                cb,
                client
                ) 
        {
            
        }

        public override CyGdbCommandType CommandType
        {
            get 
            {
                return CyGdbCommandType.DATA_READ;
            }
        }

        public override bool ParseResult(string result, IList<string> cliOutput)
        {
            CyErr err = CyErr.Ok;
            // The reply is parsed and the callback fired only when EndOfChain is set. Otherwise
            // the method returns true and does not call the callback.
            if ( EndOfChain )
            {
                CyGdbResult resultList = new CyGdbResult();
                err = resultList.Parse(result);
                Callback(err, Client, new CyReturnedMemory(null, Address, Data));
            }
            return err.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            // On error the callback still gets Address, but with an empty byte array.
            Callback(error, Client, new CyReturnedMemory(null, Address, new byte[0]));
        }
    }
}
