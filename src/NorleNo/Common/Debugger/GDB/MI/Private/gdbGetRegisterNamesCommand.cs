/*
 * Reads the target's registers in two steps. The names command fetches and keeps the register name
 * list. The values command then pairs its own reply with those names by position to build
 * CyReturnedRegisters. The values command must be given a completed NamesCommand, because it reads
 * Names rather than asking GDB for them.
 */
using System;
using System.Diagnostics;
using NorleNo.Common.Base;
using System.Collections.Generic;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
	/// <summary>
	/// A command to retrieve just a list of register names
    /// </summary>
    /// <remarks>This is unusual since there is no direct command for this</remarks>
    public class CyGdbGetRegisterNamesCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedRegisters, Tclient>, Tclient>
    {
        /// <summary>
        /// Get register names
        /// </summary>
        public CyGdbGetRegisterNamesCommand(ReturnedDataReply<CyReturnedRegisters, Tclient> cb, Tclient client) :
            base("-data-list-register-names", cb, client)
        { 
        }

        /// <summary>
        /// Names of register
        /// </summary>
        public string[] Names
        {
            get
            {
                return m_names;
            }
        }


		public override CyGdbCommandType CommandType
		{
			get
			{
				return CyGdbCommandType.DATA_READ;
			}
		}

        /// <summary>
        /// On success the names are only stored for Names, and no callback is raised; a failed
        /// parse goes through ReportError instead. If the reply has no register-names value list,
        /// any earlier names stay in place.
        /// </summary>
        public override bool ParseResult(string result)
        {
            CyGdbResult parser = new CyGdbResult();
            CyErr       error  = parser.Parse(result);

			if (error.IsOk) {
                if (parser["register-names"].IsValueList) {
                    IList<CyGdbValue> entries = parser["register-names"].ValueList;

                    m_names   = new string[entries.Count];
                    int ndx   = 0;

                    foreach (CyGdbValue register in entries) {
                        // Empty names are dropped and the rest are packed to the front. A list of
                        // 5 entries with 2 empty ones becomes a 3-element array after the resize.
                        if (register.IsString && register.String != string.Empty) {
                            m_names[ndx++] = register.String;
                        }
                    }
                    // OnCore reports lots of empty values :-(
                    Array.Resize<string>(ref m_names, ndx);
                }
			}
			else {
                ReportError(error);
			}

            return error.IsOk;
        }

		public override void ReportError(CyErr error)
		{
			Callback.Invoke(error, Client, null);
		}

		private string[] m_names;
    }

    /// <summary>
    /// Command to get current register values
    /// </summary>
    ///<remarks>Requires that GetRegisterNamesCommand has been completed</remarks>
    /// <example>
    /// <code>
    /// CyGdbGetRegistersCommand<CyClient> regsCmd = new CyGdbGetRegistersCommand<CyClient>(myCb, myClient);
    /// regsCmd.NamesCommand = new CyGdbGetRegisterNamesCommand<CyClient>(myCb2, myClient2);
    /// </code>
    /// The <see cref="CyGdbGetRegisterNamesCommand<CyClient>"/> command must be completed before
    /// the register name command can be issued.
    /// </example>
	public class CyGdbGetRegistersCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedRegisters, Tclient>, Tclient>
	{
		public CyGdbGetRegistersCommand(ReturnedDataReply<CyReturnedRegisters, Tclient> cb, Tclient client) :
			base("-data-list-register-values r", cb, client)
		{

		}

        /// <summary>
        /// Must be set and completed before this reply is parsed. Its Names supply the name for
        /// each value by index.
        /// </summary>
        public CyGdbGetRegisterNamesCommand<Tclient> NamesCommand;

		public override CyGdbCommandType CommandType
		{
			get
			{
				return CyGdbCommandType.DATA_READ;
			}
		}

		/// <summary>
		/// The r format asks GDB for raw register values. Any failure, including an unset
		/// NamesCommand or missing names, gives a null result.
		/// </summary>
		public override bool ParseResult(string result)
		{
			CyReturnedRegisters retRegs = null;
            CyErr error                 = CyErr.Ok;
			CyGdbResult parser          = new CyGdbResult();

            if (NamesCommand != null)
            {
                string[] regNames = NamesCommand.Names;
                if (regNames == null)
                {
                    error = new CyErr(resource.MiNoRegisterNamesDefined);
                }
                else
                {
                    error = parser.Parse(result);
                    if (error.IsOk)
                    {
                        if (parser.IsValueList("register-values"))
                        {
                            IList<CyGdbValue> regValues = parser["register-values"].ValueList;

                            //
                            // gdb reports the same number of registers we ask for,
                            // but the count is still checked defensively.
                            //
                            if (regValues.Count != regNames.GetLength(0))
                            {
                                error = new CyErr("Can not find register for value");
                            }
                            else
                            {
                                CyPair<CyRegister, uint>[] regs = new CyPair<CyRegister, uint>[regValues.Count];
                                for (int ii = 0; ii < regValues.Count; ++ii)
                                {
                                    CyGdbResult regEntry = regValues[ii].Result;
                                    if (regEntry.IsString("value"))
                                    {
                                        // The width comes from the text length: "0x1234" has 6
                                        // characters, so (6 - 2) * 4 gives 16 bits. The value is
                                        // cast to uint, keeping only its low 32 bits. An entry
                                        // without a string value leaves its slot null.
                                        uint size = (uint)((regEntry["value"].String.Length - 2) * 4);
                                        regs[ii] = new CyPair<CyRegister, uint>(new CyRegister("", regNames[ii], 0, size,
                                            null, string.Empty),
                                            (uint)regEntry["value"].HexUlong);
                                    }
                                }
                                retRegs = new CyReturnedRegisters(regs);
                            }
                        }
                        else
                        {
                            string msg = string.Format(resource.MiResponseExpectedValue, "register-names");
                            error      = new CyErr(msg);
                        }
                    }
                }
            }
            else
            {
                error = new CyErr("Can not find register for value");
            }

			// The callback runs exactly once, with retRegs null on any error.
			Callback.Invoke(error, Client, retRegs);

			return error.IsOk;
		}

		public override void ReportError(CyErr error)
		{
			Callback.Invoke(error, Client, null);
		}
	}
}
