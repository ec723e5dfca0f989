/*
 * Reads a block of target memory into a caller-supplied byte array with -data-read-memory, asking
 * for one row of one-byte hex words whose count is the array length. ParseResult checks the
 * reply's "memory" list, and ExtractData copies each hex byte into the array in place. The
 * callback always receives that same array with the start address, whether or not the read
 * succeeded, so the caller must check the error before trusting the contents.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;
using NorleNo.Common.Debugger.GDB.MI;

namespace NorleNo.Common.Debugger.GDB.MI
{
    class CyGdbReadMemoryCommand<Tclient> : 
        CyGdbCommand<ReturnedDataReply<CyReturnedMemory, Tclient>, Tclient> 
    {
        /// <summary>
        /// Both fields are kept for the reply. m_data is filled in place, so its length sets how
        /// many bytes are requested and expected.
        /// </summary>
        UInt64 m_address;
        byte[] m_data;

        /// <summary>
        /// Example: address 0x2000 with a 4-byte array gives "-data-read-memory 0x2000 x 1 1 4".
        /// </summary>
        public CyGdbReadMemoryCommand(UInt64 address, 
            byte[] data,
            ReturnedDataReply<CyReturnedMemory, Tclient> cb, Tclient client) :
            base(String.Format("-data-read-memory 0x{0} x 1 1 {1}",
                address.ToString("x"),
                data.GetLength(0).ToString()),
                cb, client)
        {
            m_address = address;
            m_data = data;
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
            CyGdbResult gdbResult = new CyGdbResult();
            CyErr err = gdbResult.Parse(result);

            if (err.IsOk)
            {
                if (!gdbResult.IsValueList("memory"))
                {
                    string msg = String.Format(resource.MiResponseExpectedValue, "memory");
                    err = new CyErr(msg);
                }
                else
                {
                    CyGdbValue memory = gdbResult["memory"];
                    // At this point, we have a list of contents. We don't need the begin
                    // and end address / offset for this version.
                    foreach (CyGdbValue entry in memory.ValueList)
                    {
                        err = ExtractData(entry.Result);
                        if (err.IsNotOk)
                        {
                            break;
                        }
                    }
                }
            }

            // Sent even on error, so the array may be unchanged or partly filled.
            Callback(err, Client, new CyReturnedMemory(null, m_address, m_data));

            return err.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback(error, Client, new CyReturnedMemory(null, m_address, m_data));
        }

        /// <summary>
        /// Checks one row of the reply and copies it into m_data, returning the first error it
        /// finds.
        /// </summary>
        private CyErr ExtractData(CyGdbResult entry)
        {
            CyErr err = CyErr.Ok;

            if (!entry.IsValueList("data"))
            {
                err = new CyErr(String.Format(resource.MiResponseBadType, "data"));
            }
            else
            {
                CyGdbValue data = entry["data"];

                // The row must hold exactly as many values as the buffer has bytes. A 4-byte
                // buffer with 3 values is rejected before anything is written.
                if (data.ValueList.Count != m_data.GetLength(0))
                {
                    err = new CyErr(resource.MiResponseMemorySizeMismatch);
                }
                else
                {
                    int i = 0;

                    // Each row is written starting at index 0. A value that is not a hex byte
                    // stops the copy, leaving the earlier bytes already stored.
                    foreach (CyGdbValue page in data.ValueList)
                    {
                        if (!page.IsHexByte)
                        {
                            err = new CyErr(resource.MiResponseBadValue);
                            break;
                        }
                        m_data[i++] = page.HexByte;
                    }
                }
            }
            return err;
        }
    }
}
