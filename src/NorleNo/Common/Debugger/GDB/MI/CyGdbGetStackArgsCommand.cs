/*
 * Builds a call stack with each frame's arguments by joining two GDB/MI replies: the frame list
 * already held by the chained StackCommand, and the argument list this command requests with
 * -stack-list-arguments. ParseResult parses its own reply and checks that both replies hold their
 * expected lists with equal lengths. It then pairs frames with argument sets by index through
 * BuildStackResult and CreateOneFrame. StackCommand must be assigned, with its Result filled,
 * before this reply is parsed; otherwise the callback gets an error and no stack. On failure,
 * ReportError still returns the frames from StackCommand, built without this command's argument
 * data.
 */
using NorleNo.Common.Debugger.GDB.Stub.PipeInterface;
using NorleNo.Common.Base;
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Debugger.GDB.MI
{
    class CyGdbGetStackArgsCommand <Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedCallStack, Tclient>, Tclient>
    {
        /// <summary>
        /// Chained command whose parsed Result supplies the "stack" frame list. The caller sets it
        /// before this command's reply arrives, and both ParseResult and ReportError read it.
        /// </summary>
        public CyGdbGetCallStackCommand<Tclient> StackCommand;
        
        /// <summary>
        /// Example: thread 1 and frame 0 give "-stack-list-arguments --thread 1 --frame 0 2". The
        /// trailing 2 asks GDB for simple values, so each argument comes with its name and type,
        /// and simple types also come with their value.
        /// </summary>
        public CyGdbGetStackArgsCommand
                (int thread, 
                int frame,
                ReturnedDataReply<CyReturnedCallStack, Tclient> cb,
                Tclient client) :
            base(String.Format("-stack-list-arguments --thread {0} --frame {1} 2",
                thread, frame),
            cb, client)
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
            // Stays null on every failure path, so the client receives a stack only when both
            // lists are present and have the same length.
            CyReturnedCallStack reply = null;
            CyErr err;
            if (StackCommand != null)
            {
                CyGdbResult sfResult = StackCommand.Result;
                CyGdbResult saResult = new CyGdbResult();
                err = saResult.Parse(result);

                if (err.IsOk)
                {
                    // Both replies must carry their lists under the expected keys. A missing key
                    // in either one is reported as an unknown result record.
                    if (sfResult.IsResultList("stack") &&
                        saResult.IsResultList("stack-args"))
                    {
                        // Get list of stack frames
                        IList<CyGdbResult> stackFrames = sfResult["stack"].ResultList;
    
                        // Get list of stack frame agruments
                        IList<CyGdbResult> stackFrameArgs = saResult["stack-args"].ResultList;
    
                        // Frames and argument sets are paired by position. A length mismatch, such
                        // as 5 frames against 4 argument sets, leaves no pairing and is treated as
                        // an error.
                        if (stackFrames.Count == stackFrameArgs.Count)
                        {
                            reply = BuildStackResult(stackFrames, stackFrameArgs);
                        }
                        else
                        {
                            err = new CyErr(resource.MiResponseUnknownResultRecordType);
                        }
                    }
                    else
                    {
                        err = new CyErr(resource.MiResponseUnknownResultRecordType);
                    }
                }
            }
            else
            {
                err = new CyErr(resource.MiResponseUnknownResultRecordType);
            }
            // The callback runs on every path, including errors; reply is null unless the stack
            // was built.
            Callback(err, Client, reply);
            return err.IsOk;
        }

        /// <summary>
        /// Builds a stack for the error path from StackCommand's frame list alone, without argument
        /// data. It returns null when StackCommand is unset or its result has no "stack" list.
        /// </summary>
        private CyReturnedCallStack ParseStackData()
        {
            CyReturnedCallStack reply = null;
            if (StackCommand != null)
            {
                CyGdbResult sfResult = StackCommand.Result;
                if (sfResult.IsResultList("stack"))
                {
                    // Get list of stack frames
                    IList<CyGdbResult> stackFrames = sfResult["stack"].ResultList;
                    // A fresh, unparsed CyGdbResult is passed as each frame's argument set, so no
                    // argument data from GDB reaches these frames.
                    CyGdbResult noArgs = new CyGdbResult();
                    CyCallStack[] frames = new CyCallStack[stackFrames.Count];

                    for (int i = 0; i < stackFrames.Count; i++)
                    {
                        CyGdbResult stkFrame = stackFrames[i];
                        if (stkFrame.IsResult("frame"))
                        {
                            frames[i] = CreateOneFrame(stkFrame["frame"].Result, noArgs);
                        }
                        else
                        {
                            // An entry without a "frame" tuple still fills its slot: the index
                            // becomes its level, "?" its method and UInt64.MaxValue its address.
                            // The array therefore keeps one entry per reported frame.
                            frames[i] = new CyCallStack(i, "?", UInt64.MaxValue, null);
                        }
                    }
                    reply = new CyReturnedCallStack(frames); ;
                }
                else
                {
                    new CyErr(resource.MiResponseUnknownResultRecordType);
                }
            }
            return reply;
        }

        public override void ReportError(CyErr error)
        {
            // The error passed in is forwarded unchanged, but the client still gets whatever
            // frames StackCommand produced, or null.
            Callback(error, Client, ParseStackData());
        }

        /// <summary>
        /// Called only after ParseResult has checked that frames.Count equals args.Count, so
        /// args[i] is always in range.
        /// </summary>
        private CyReturnedCallStack BuildStackResult(
            IList<CyGdbResult> frames,
            IList<CyGdbResult> args)
        {
            CyCallStack[] cst = new CyCallStack [frames.Count];
            for (int i = 0; i < frames.Count; i++)
            {
                CyGdbResult frame = frames[i];
                CyGdbResult arg = args[i];

                // Both sides need a "frame" tuple. If either one lacks it, that index gets the
                // placeholder frame.
                if (frame.IsResult("frame") && 
                    arg.IsResult("frame"))
                {
                    cst[i] = CreateOneFrame(frame["frame"].Result, arg["frame"].Result);
                }
                else
                {
                    cst[i] = new CyCallStack(i, "?", UInt64.MaxValue, null);
                }
            }
            return new CyReturnedCallStack(cst);
        }

        /// <summary>
        /// Reads each field only when it is present with the expected type. Absent fields keep the
        /// defaults below: level -1, line -1, address UInt64.MaxValue and empty strings.
        /// </summary>
        private CyCallStack CreateOneFrame(CyGdbResult frame,
            CyGdbResult args)
        {
            // Extract the frame number, address and method name from the
            // GDB result.
            int       level    = -1;
            String    filename = String.Empty;
            String    fullname = String.Empty;
            int       line     = -1;
            String    method   = String.Empty;
            UInt64    addr     = UInt64.MaxValue;

            if (frame.Contains("level") && frame["level"].IsInteger)
            {
                level = frame["level"].Integer;
            }
            if (frame.Contains("addr") && frame["addr"].IsHexUlong)
            {
                // GDB uses "0x" prefix
                addr = frame["addr"].HexUlong;
            }
            if (frame.Contains("func") && frame["func"].IsString)
            {
                method = frame["func"].String;
            }
            if (frame.Contains("file") && frame["file"].IsString)
            {
                filename = frame["file"].String;
            }
            if (frame.Contains("fullname") && frame["fullname"].IsString)
            {
                fullname = frame["fullname"].String;
            }
            if (frame.Contains("line") && frame["line"].IsInteger)
            {
                line = frame["line"].Integer;
            }

            CyReturnedValueType[] argarray;

            // Extract function arguments here
            if (args.Contains("args") && args["args"].IsValueList)
            {
                int argCount = args["args"].ValueList.Count;
                argarray = new CyReturnedValueType[argCount];
                // These are reset for each argument, so an argument missing a field gets an
                // empty string for it.
                for (int i = 0; i < argCount; i++)
                {
                    String name = String.Empty;
                    String value = String.Empty;
                    String type = String.Empty;
                    // Each list entry is read through its Result tuple, and its fields are read as
                    // strings without a type check.
                    CyGdbValue arginfo = args["args"].ValueList[i];
                    if (arginfo.Result.Contains("name"))
                    {
                        name = arginfo.Result["name"].String;
                    }
                    if (arginfo.Result.Contains("value"))
                    {
                        value = arginfo.Result["value"].String;
                    }
                    if (arginfo.Result.Contains("type"))
                    {
                        type = arginfo.Result["type"].String;
                    }
                    argarray[i] = new CyReturnedValueType(name, value, type, true);
                }

            }
            else
            {
                // An argument set without an "args" value list yields an empty array, never null.
                argarray = new CyReturnedValueType[0];
            }

            // When no line is reported, -1 cast to uint becomes 4294967295 in C#'s default
            // unchecked context.
            return new CyCallStack(level, method, addr, filename, fullname, (uint)line, argarray);
        }
    }
}
