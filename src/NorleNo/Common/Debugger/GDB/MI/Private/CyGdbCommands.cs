/*
 * Wraps individual GDB machine-interface requests as command objects. Each constructor formats the
 * MI command text and hands it, with a reply callback and a client, to CyGdbCommand. CommandType
 * reports the category of the request, and ParseResult turns the raw reply into a CyErr plus
 * optional data before invoking the callback with the client. ReportError delivers a failure
 * through the same callback without parsing. The stack argument command depends on another
 * command: it reads the frames held by StackCommand, which must be set and already parsed before
 * this command's reply arrives.
 */
using System;
using System.Diagnostics;
using NorleNo.Common.Base;
using System.Collections.Generic;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    /// <summary>
    /// Command which takes the argument list of a frame within the call stack.
    /// </summary>
	public class CyGdbGetStackArgsCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedCallStack, Tclient>, Tclient>
	{
        /// <summary>
        /// Must be assigned, with its own reply already parsed, before this command's reply is
        /// handled. Its "stack" list supplies the frames that the argument lists are matched
        /// against by index.
        /// </summary>
        public CyGdbGetCallStackCommand<Tclient> StackCommand;

        /// <summary>
        /// Create a stack args command for the given thread and frame.
        /// </summary>
        /// <param name="thread">Thread command applies to.</param>
        /// <param name="frame">Frame command applies to.</param>
        /// <param name="cb">Callback to report completion.</param>
        /// <param name="client">Client to invoked callback.</param>
		public CyGdbGetStackArgsCommand(int            thread, int frame, 
                                        ReturnedDataReply<CyReturnedCallStack, Tclient> cb,
			                            Tclient client) :
			base(string.Format("-stack-list-arguments --thread {0} --frame {1} 2", thread, frame),
			     cb, client)
		{}

		public override CyGdbCommandType CommandType
		{
			get
			{
				return CyGdbCommandType.DATA_READ;
			}
		}

		/// <summary>
		/// The trailing 2 in the command asks GDB for simple values, so an argument entry can carry
		/// a name, a type and a value. Frames from StackCommand are paired with the "stack-args"
		/// entries of this reply by position, so 3 frames need exactly 3 argument entries. Any
		/// other count, a missing list or an unset StackCommand yields an error and a null call
		/// stack. The callback runs exactly once either way.
		/// </summary>
		public override bool ParseResult(string result)
		{
			CyReturnedCallStack callStack = null;
            CyErr error;


			if (StackCommand != null) {
				CyGdbResult frameResult = StackCommand.Result;
				CyGdbResult argsResult  = new CyGdbResult();

				error = argsResult.Parse(result);
				if (error.IsOk) {
					if (frameResult.IsResultList("stack") &&
					    argsResult.IsResultList("stack-args")) {
						IList<CyGdbResult> frames = frameResult["stack"].ResultList;
						IList<CyGdbResult> args   = argsResult["stack-args"].ResultList;

						// Frames and argument lists are matched only by position, so lists of
						// differing lengths cannot be paired.
						if (frames.Count == args.Count) {
							callStack = BuildStackResult(frames, args);
						}
						else {
							error = new CyErr(resource.MiResponseUnknownResultRecordType);
						}
					}
					else {
						error = new CyErr(resource.MiResponseUnknownResultRecordType);
					}
				}
			}
			else {
				error = new CyErr(resource.MiResponseUnknownResultRecordType);
			}

			Callback.Invoke(error, Client, callStack);

			return error.IsOk;
		}

		/// <summary>
		/// Rebuilds the frames from StackCommand alone and gives every frame an empty argument set,
		/// because an empty CyGdbResult has no "args". Returns null when StackCommand is unset or
		/// its reply lacks a "stack" list.
		/// </summary>
		private CyReturnedCallStack ParseStackData()
		{
			CyReturnedCallStack callStack = null;

			if (StackCommand != null) {
				CyGdbResult frameResult = StackCommand.Result;

				if (frameResult.IsResultList("stack")) {
					IList<CyGdbResult> frames     = frameResult["stack"].ResultList;
					CyGdbResult        argsEmpty  = new CyGdbResult();
					CyCallStack[]      frameStack = new CyCallStack[frames.Count];

					for (int ii = 0; ii < frames.Count; ++ii) {
						CyGdbResult frame = frames[ii];

						if (frame.IsResult("frame")) {
							frameStack[ii] = CreateOneFrame(frame["frame"].Result, argsEmpty);
						}
						else {
						    // An entry that is not a "frame" tuple becomes a placeholder named "?"
						    // with address UInt64.MaxValue. This keeps each array index equal to
						    // its position in the list.
						    frameStack[ii] = new CyCallStack(ii, "?", System.UInt64.MaxValue, null);
						}
					}
					callStack = new CyReturnedCallStack(frameStack);
				}
				else {
                    new CyErr(resource.MiResponseUnknownResultRecordType);
				}
			}

			return callStack;
		}

		public override void ReportError(CyErr error)
		{
			//
			//  On a GDB problem we still try to ascertain what the stack looked like
			//  We can recreate the stack and add it to the output with the flag that
			//  args are unknown.
			//
            Callback.Invoke(error, Client, ParseStackData());
		}

		/// <summary>
		/// Builds one CyCallStack per position. A position where either the frame or the argument
		/// entry is not a "frame" tuple becomes the "?" placeholder rather than failing the whole
		/// stack.
		/// </summary>
		private CyReturnedCallStack BuildStackResult(IList<CyGdbResult> frames, IList<CyGdbResult> args)
		{
			CyCallStack[] stack = new CyCallStack[frames.Count];

			for (int ii = 0; ii < frames.Count; ++ii) {
				CyGdbResult frame = frames[ii];
				CyGdbResult arg   = args[ii];

				if (frame.IsResult("frame") &&
				    arg.IsResult("frame")) {
					stack[ii] = CreateOneFrame(frame["frame"].Result, arg["frame"].Result);
				}
				else {
				    stack[ii] = new CyCallStack(ii, "?", System.UInt64.MaxValue, null);
				}
			}
			return new CyReturnedCallStack(stack);
		}

		/// <summary>
		/// Each frame field is read only when it is present and of the expected kind; otherwise the
		/// default stays: level -1, address ulong.MaxValue, empty strings and line -1. Arguments
		/// come from the "args" value list of the matching entry. When that list is absent, as with
		/// the empty result passed by ParseStackData, the argument array has zero length.
		/// </summary>
		private CyCallStack CreateOneFrame(CyGdbResult frame, CyGdbResult args)
		{
			int         ndx      = -1;
			string      file     = string.Empty;
			string      fullname = string.Empty;
			int         line     = -1;
			string      func     = string.Empty;
			ulong       address  = ulong.MaxValue;

			if (frame.Contains("level") &&
			    frame["level"].IsInteger) {
				ndx = frame["level"].Integer;
			}

			if (frame.Contains("addr") &&
			    frame["addr"].IsHexUlong) {
				address = frame["addr"].HexUlong;
			}

			if (frame.Contains("func") &&
			    frame["func"].IsString) {
				func = frame["func"].String;
			}

			if (frame.Contains("file") &&
			    frame["file"].IsString) {
				file = frame["file"].String;
			}

			if (frame.Contains("fullname") &&
			    frame["fullname"].IsString) {
				fullname = frame["fullname"].String;
			}

			if (frame.Contains("line") &&
			    frame["line"].IsInteger) {
				line = frame["line"].Integer;
			}

			CyReturnedValueType[] arguments;

			if (args.Contains("args") &&
			    args["args"].IsValueList) {
				int count = args["args"].ValueList.Count;

				arguments = new CyReturnedValueType[count];
				// These are reset for each argument, so an argument lacking a field reports it empty.
				int argIndex = 0;
				foreach (CyGdbValue entry in args["args"].ValueList) {
					string name = string.Empty;
					string value = string.Empty;
					string type = string.Empty;
					if (entry.Result.Contains("name")) {
						name  = entry.Result["name"].String;
					}
					if (entry.Result.Contains("value")) {
						value = entry.Result["value"].String;
					}
					if (entry.Result.Contains("type")) {
						type  = entry.Result["type"].String;
					}
					// argIndex advances with the foreach, so arguments keep GDB's order. The array
					// was sized from the same list, so it fills exactly.
					arguments[argIndex++] = new CyReturnedValueType(name, value, type, true);
				}
			}
			else {
				arguments = new CyReturnedValueType[0];
			}

            return new CyCallStack(ndx, func, address, file, fullname, (uint)line, arguments);
		}
	}

    /// <summary>
    /// Implements Command to set the PC to an arbitrary address.
    /// </summary>
	public class CyGdbJumpCommand<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
	{
		/// <summary>
		/// The file is passed through EscapeSlashes and wrapped in escaped quotes inside the
		/// console command, giving jump "file":line.
		/// </summary>
		public CyGdbJumpCommand(string file, int line, int thread, 
                                NoReturnReply<Tclient> cb, Tclient client,
                                CyGdbInterface.BreakpointHit bptHit) :
			base(string.Format("-interpreter-exec console \"jump \\\"{0}\\\":{1}\"", EscapeSlashes(file), line),
			     cb, client)
		{
			m_bptHit = bptHit;
			m_file   = file;
			m_line   = line;
		}

		public override CyGdbCommandType CommandType
		{
			get
			{
				return CyGdbCommandType.RUN;
			}
		}

		/// <summary>
		/// Only checks that the reply parses. No data is extracted, so the callback receives just
		/// the error and the client.
		/// </summary>
		public override bool ParseResult(string result)
		{
			CyGdbResult parser = new CyGdbResult();
			CyErr       error  = parser.Parse(result);

			Callback.Invoke(error, Client);

			return error.IsOk;
		}

		public override void ReportError(CyErr error)
		{
			Callback.Invoke(error, Client);
		}

		private CyGdbInterface.BreakpointHit m_bptHit;
		private string                       m_file;
		private int                          m_line;
	}

    /// <summary>
    /// Loads images into target.
    /// </summary>
	public class CyGdbLoadCommand<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
	{
		public CyGdbLoadCommand(NoReturnReply<Tclient> cb, Tclient client) :
			base("-target-download", cb, client)
		{}

		public override CyGdbCommandType CommandType
		{
			get
			{
				return CyGdbCommandType.DATA_WRITE;
			}
		}

		public override bool ParseResult(string result)
		{
			CyGdbResult parser = new CyGdbResult();
            CyErr       error  = parser.Parse(result);

			Callback.Invoke(error, Client);

			return error.IsOk;
		}

		public override void ReportError(CyErr error)
		{
			Callback.Invoke(error, Client);
		}
	}

    /// <summary>
    /// Run to next line command.
    /// </summary>
	public class CyGdbNextCommand<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
	{
		/// <summary>
		/// Supplying a thread adds --thread to the MI command. The overload without a thread sends
		/// plain -exec-next, which leaves the thread choice to GDB.
		/// </summary>
		public CyGdbNextCommand(int thread, NoReturnReply<Tclient> cb, Tclient client) :
			base(string.Format("-exec-next --thread {0}", thread), cb, client)
		{}

		public CyGdbNextCommand(NoReturnReply<Tclient> cb, Tclient client) :
			base("-exec-next", cb, client)
		{}


		public override CyGdbCommandType CommandType
		{
			get
			{
				return CyGdbCommandType.RUN;
			}
		}

		public override bool ParseResult(string result)
		{
			CyGdbResult parser = new CyGdbResult();
			CyErr error = parser.Parse(result);

			Callback.Invoke(error, Client);

			return error.IsOk;
		}

		public override void ReportError(CyErr error)
		{
			Callback.Invoke(error, Client);
		}
	}

    /// <summary>
    /// Run to next instruction command.
    /// </summary>
	public class CyGdbNextInstrCommand<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
	{
		/// <summary>
		/// Same thread handling as the line-step command, but it advances by one machine
		/// instruction.
		/// </summary>
		public CyGdbNextInstrCommand(int thread, NoReturnReply<Tclient> cb, Tclient client) :
			base(string.Format("-exec-next-instruction --thread {0}", thread), cb, client)
		{}

		public CyGdbNextInstrCommand(NoReturnReply<Tclient> cb, Tclient client) :
			base("-exec-next-instruction", cb, client)
		{}


		public override CyGdbCommandType CommandType
		{
			get
			{
				return CyGdbCommandType.RUN;
			}
		}

		public override bool ParseResult(string result)
		{
			CyGdbResult parser = new CyGdbResult();
			CyErr error        = parser.Parse(result);

			Callback.Invoke(error, Client);

			return error.IsOk;
		}

		public override void ReportError(CyErr error)
		{
			Callback.Invoke(error, Client);
		}
	}
    
    /// <summary>
    /// Command to read memory at specified address.
    /// </summary>
    /// The memory location <paramref name="data"/> is changed on success.
	public class CyGdbReadMemoryCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedMemory, Tclient>, Tclient>
	{
        /// <summary>
        /// Create a memory read command.
        /// </summary>
        /// <param name="address">Address to read.</param>
        /// <param name="data">Buffer to read into (length determines amount to read).</param>
        /// <param name="cb">Callback to invokde with completion.</param>
        /// <param name="client">Client to invoke callback.</param>
		public CyGdbReadMemoryCommand(ulong address, byte[] data, 
			                          ReturnedDataReply<CyReturnedMemory, Tclient> cb, Tclient client) :
			base(string.Format("-data-read-memory 0x{0} x 1 1 {1}", address.ToString("x"), data.GetLength(0).ToString()),
			     cb, client)
		{
			// With address 0x2000 and a 16-byte buffer, the command sent is -data-read-memory
			// 0x2000 x 1 1 16. That means hex format, one-byte words and one row of 16 columns, so
			// the data list of each row should hold 16 bytes.
			m_address = address;
			// The buffer reference is kept and ExtractData writes into it, so the caller's array
			// receives the bytes.
			m_data    = data;
		}

		public override CyGdbCommandType CommandType
		{
			get
			{
				return CyGdbCommandType.DATA_READ;
			}
		}

		/// <summary>
		/// Each row in the "memory" list goes through ExtractData, and parsing stops at the first
		/// bad row. The callback always gets a CyReturnedMemory that wraps the buffer, even on
		/// error. On failure the buffer may therefore hold a mix of new and previous bytes.
		/// </summary>
		public override bool ParseResult(string result)
		{
			CyGdbResult parser = new CyGdbResult();
			CyErr       error  = parser.Parse(result);

			if (error.IsOk) {
				//
				// Memory
				//
				if (!parser.IsValueList("memory")) {
					error = new CyErr(string.Format(resource.MiResponseExpectedValue, "memory"));
				}
				else {
					CyGdbValue memory = parser["memory"];
					foreach (CyGdbValue entry in memory.ValueList) {
						error = ExtractData(entry.Result);
						if (error.IsNotOK) {
							break;
						}
					}
				}
			}

            Callback.Invoke(error, Client, new CyReturnedMemory(null, m_address, m_data));

			return error.IsOk;
		}

		public override void ReportError(CyErr error)
		{
			Callback.Invoke(error, Client, new CyReturnedMemory(null, m_address, m_data));
		}

		/// <summary>
		/// A row is accepted only if its "data" list has exactly as many entries as the buffer and
		/// every entry is a hex byte. Bytes are written from index 0 onward, so a bad entry at
		/// position 5 leaves bytes 0 to 4 already overwritten.
		/// </summary>
		private CyErr ExtractData(CyGdbResult entry)
		{
			CyErr error = CyErr.Ok;

			if (!entry.IsValueList("data")) {
				error = new CyErr(string.Format(resource.MiResponseBadType, "data"));
			}
			else {
				CyGdbValue memory = entry["data"];
				if (memory.ValueList.Count != m_data.GetLength(0)) {
                    error = new CyErr(resource.MiResponseMemorySizeMismatch);
				}
				else {
					int index = 0;
					foreach (CyGdbValue data_byte in memory.ValueList) {
						if (!data_byte.IsHexByte) {
							error = new CyErr(resource.MiResponseBadValue);
							break;
						}
						else {
							m_data[index] = data_byte.HexByte;
							++index;
						}
					}
                }
				
			}

			return error;
		}

		private ulong  m_address;

		private byte[] m_data;
	}
    /// <summary>
    /// Command to begin program execution.
    /// </summary>
	public class CyGdbRunCommand<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
    {
        internal const string CMD_STRING = "-exec-run";

		public CyGdbRunCommand(NoReturnReply<Tclient> cb, Tclient client) :
            base(CMD_STRING, cb, client)
		{}

		public override CyGdbCommandType CommandType
		{
			get
			{
				return CyGdbCommandType.RUN;
			}
		}

		public override bool ParseResult(string result)
		{
			CyGdbResult parser = new CyGdbResult();
			CyErr       error  = parser.Parse(result);

			Callback.Invoke(error, Client);

			return error.IsOk;
		}

		public override void ReportError(CyErr error)
		{
			Callback.Invoke(error, Client);
		}
	}

    /// <summary>
    /// Command to set the output port.
    /// </summary>
    public class CyGdbSetTargetCommand<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
    {
        public const string CMD_STRING = "-target-select";

        /// <summary>
        /// target is appended unchanged after -target-select, so it must already be in the form GDB
        /// expects for that command.
        /// </summary>
        public CyGdbSetTargetCommand(string target,
                                     NoReturnReply<Tclient> cb, Tclient client) :
            base(string.Format("{0} {1}", CMD_STRING, target), cb, client)
        { }

        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.DATA_WRITE;
            }
        }

        public override bool ParseResult(string result)
        {
            CyGdbResult parser = new CyGdbResult();
            CyErr       error  = parser.Parse(result);

            Callback.Invoke(error, Client);

            return error.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback.Invoke(error, Client);
        }
    }

    /// <summary>
    /// Implements Stack info command - what is the source code for current
    /// execution point?
    /// </summary>
    public class CyGdbStackInfoFrameCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedBreakPoint, Tclient>, Tclient>
	{
		public CyGdbStackInfoFrameCommand(int thread, int frame, ReturnedDataReply<CyReturnedBreakPoint, Tclient> cb, Tclient client) :
			base(string.Format("-stack-info-frame --thread {0} --frame {1}", thread, frame),
			     cb, client)
		{}

		public override CyGdbCommandType CommandType
		{
			get
			{
				return CyGdbCommandType.DATA_READ;
			}
		}

		/// <summary>
		/// The callback runs even when parsing failed. In that case it carries whatever defaults
		/// remain: an empty path and function, line -1 and address ulong.MaxValue.
		/// </summary>
		public override bool ParseResult(string result)
		{
			CyGdbResult parser = new CyGdbResult();
			CyErr       error  = parser.Parse(result);

			//
			// Values returned
			//
			ulong  address  = ulong.MaxValue;
			string fullPath = string.Empty;
			string func     = string.Empty;
			int    line     = -1;

			if (parser.IsResult("frame")) {
				CyGdbResult frame = parser["frame"].Result;

				if (frame.IsString("func")) {
					func = frame["func"].String;
				}
				if (frame.IsInteger("line")) {
					line = frame["line"].Integer;
				}
				if (frame.IsHexUlong("addr")) {
					address = frame["addr"].HexUlong;
				}
				// fullname is preferred. The plain file name is used only when fullname is missing
				// or is not a string.
				if (frame.IsString("fullname")) {
                    fullPath = frame["fullname"].String;
				}
                else if (frame.IsString("file"))
                {
                    fullPath = frame["file"].String;
                }
			}

            CyReturnedBreakPoint retStackInfo = new CyReturnedBreakPoint(fullPath, line, address, func, null);
			Callback.Invoke(error, Client, retStackInfo);

			return error.IsOk;
		}

		/// <summary>
		/// Unlike ParseResult, no breakpoint object is passed here.
		/// </summary>
		public override void ReportError(CyErr error)
		{
			Callback.Invoke(error, Client, null);
		}
	}

    /// <summary>
    /// Step into current line.
    /// </summary>
	public class CyGdbStepCommand<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
	{
		/// <summary>
		/// Step into calls on the current line, for the given thread or, without one, for GDB's
		/// current thread.
		/// </summary>
		public CyGdbStepCommand(int thread, NoReturnReply<Tclient> cb, Tclient client) :
			base(string.Format("-exec-step --thread {0}", thread), cb, client)
		{}


		public CyGdbStepCommand(NoReturnReply<Tclient> cb, Tclient client) :
			base("-exec-step", cb, client)
		{}

        public override CyGdbCommandType CommandType
		{
			get
			{
				return CyGdbCommandType.RUN;
			}
		}

		public override bool ParseResult(string result)
		{
			CyGdbResult parser = new CyGdbResult();
			CyErr       error  = parser.Parse(result);

			Callback.Invoke(error, Client);

			return error.IsOk;
		}

		public override void ReportError(CyErr error)
		{
			Callback.Invoke(error, Client);
		}
	}

    /// <summary>
    /// Step into current instruction (step-into).
    /// </summary>
	public class CyGdbStepInstrCommand<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
	{
		public CyGdbStepInstrCommand(int thread, NoReturnReply<Tclient> cb, Tclient client) :
			base(string.Format("-exec-step-instruction --thread {0}", thread), cb, client)
		{}

		public CyGdbStepInstrCommand(NoReturnReply<Tclient> cb, Tclient client) :
			base("-exec-step-instruction", cb, client)
		{}

		public override CyGdbCommandType CommandType
		{
			get
			{
				return CyGdbCommandType.RUN;
			}
		}

		public override bool ParseResult(string result)
		{
			CyGdbResult parser = new CyGdbResult();
			CyErr       error  = parser.Parse(result);

			Callback.Invoke(error, Client);

			return error.IsOk;
		}

		public override void ReportError(CyErr error)
		{
			Callback.Invoke(error, Client);
		}
	}

    /// <summary>
    /// Complete current frame and return to caller.
    /// </summary>
	public class CyGdbStepOutCommand<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
	{
		/// <summary>
		/// -exec-finish runs until the current frame returns to its caller.
		/// </summary>
		public CyGdbStepOutCommand(int thread, NoReturnReply<Tclient> cb, Tclient client) :
			base(string.Format("-exec-finish --thread {0}", thread), cb, client)
		{}

		public CyGdbStepOutCommand(NoReturnReply<Tclient> cb, Tclient client):
			base("-exec-finish", cb, client)
		{}

		public override CyGdbCommandType CommandType
		{
			get
			{
				return CyGdbCommandType.RUN;
			}
		}

		public override bool ParseResult(string result)
		{
			CyGdbResult parser = new CyGdbResult();
			CyErr       error  = parser.Parse(result);

			Callback.Invoke(error, Client);

			return error.IsOk;
		}

		public override void ReportError(CyErr error)
		{
			Callback.Invoke(error, Client);
		}
	}

    /// <summary>
    /// Stop execution now.
    /// </summary>
	public class CyGdbStopProgramCommand<Tclient> : CyGdbCommand<NoReturnReply<Tclient>, Tclient>
	{
		/// <summary>
		/// -exec-abort ends the running program. Unlike the stepping commands, this command is
		/// classed as BREAK.
		/// </summary>
		public CyGdbStopProgramCommand(NoReturnReply<Tclient> cb, Tclient client) :
			base("-exec-abort", cb, client)
		{}

		public override CyGdbCommandType CommandType
		{
			get
			{
				return CyGdbCommandType.BREAK;
			}
		}

		public override bool ParseResult(string result)
		{
			CyGdbResult parser = new CyGdbResult();
			CyErr       error  = parser.Parse(result);

			Callback.Invoke(error, Client);

			return error.IsOk;
		}

		public override void ReportError(CyErr error)
		{
			Callback.Invoke(error, Client);
		}
	}

    /// <summary>
    /// Command to change a variable value.
    /// </summary>
    public class CyGdbVarAssignCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedVariableList, Tclient>, Tclient>
	{
		public CyGdbVarAssignCommand(string name, string expression,
                                     ReturnedDataReply<CyReturnedVariableList, Tclient> cb, Tclient client) :
			base(string.Format("-var-assign {0} {1}", name, expression),
			     cb, client)
		{}

		public override CyGdbCommandType CommandType
		{
			get
			{
				return CyGdbCommandType.DATA_WRITE;
			}
		}

		/// <summary>
		/// The callback runs here only when parsing fails. A successful assign returns true without
		/// invoking it.
		/// </summary>
		public override bool ParseResult(string result)
		{
			CyGdbResult parser = new CyGdbResult();
			CyErr error = parser.Parse(result);

			if (error.IsNotOk) {
				Callback.Invoke(error, Client, null);
			}

			return error.IsOk;
		}

		public override void ReportError(CyErr error)
		{
			Callback.Invoke(error, Client, null);
		}
	}
}
