/*
 * Fetches the location of one stack frame in one thread with -stack-info-frame and hands it to the
 * client as a CyReturnedBreakPoint holding path, line, address and function name. Each field is
 * taken only when it is present with the right type. The others keep defaults of an empty string,
 * line -1 and address UInt64.MaxValue.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;

namespace NorleNo.Common.Debugger.GDB.MI
{
    class CyGdbStackInfoFrameCommand<Tclient> : 
        CyGdbCommand<ReturnedDataReply<CyReturnedBreakPoint, Tclient>, Tclient>
    {
        public CyGdbStackInfoFrameCommand(int thread,
                    int frame,
                    ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, 
                    Tclient client) :
            base(String.Format("-stack-info-frame --thread {0} --frame {1}",
                thread, frame), cb, client)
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
            CyGdbResult gdbResult = new CyGdbResult();
            CyErr err = gdbResult.Parse (result);
            
            // These defaults reach the client when the reply has no "frame" tuple or lacks a
            // field.
            UInt64 addr = UInt64.MaxValue;
            string path = String.Empty;
            string method = String.Empty;
            int line = -1;

            if (gdbResult.IsResult("frame"))
            {
                CyGdbResult frame = gdbResult["frame"].Result;
                if (frame.IsString("func"))
                {
                   method = frame["func"].String;
                }
                if (frame.IsInteger("line"))
                {
                    line = frame["line"].Integer;
                }
                if (frame.IsHexUlong("addr"))
                {
                    addr = frame["addr"].HexUlong;
                }
                // The full path is preferred over file when both are present.
                if (frame.IsString("fullname"))
                {
                    path = frame["fullname"].String;
                }
                else if (frame.IsString("file"))
                {
                    // Fall back to file, which might have both path and filename in it
                    path = frame["file"].String;
                }
            }

            CyReturnedBreakPoint frameInfo =
                new CyReturnedBreakPoint(path, line, addr, method, null);
            // Built and sent even when parsing failed; err tells the client whether to trust it.
            Callback(err, Client, frameInfo);

            return err.IsOk;
        }
        
        public override void ReportError (CyErr error)
        {
            // The error path sends null instead of a frame filled with defaults.
            Callback(error, Client, null);
        }
    }
}
