using System;
using System.Collections;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Debugger;

namespace NorleNo.Common.Debugger.GDB.MI
{
    /// <summary>
    /// Class which performs get registers command. This command requests a list of registers
    /// available for the target system, and their values. Upon completion this command
    /// provides a CyReturnedRegisters as reply
    /// to the callback function with which it was given.
    /// </summary>
    /// <typeparam name="Tclient">
    /// Client type which can optionally be given to be handed off to the callback function
    /// specified when the command was created.
    /// <typeparam />
    internal class CyGdbGetRegistersCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedRegisters, Tclient>, Tclient>
    {
        /// <summary>
        /// Create a command to list registers with their values.
        /// </summary>
        /// <param name="cb">
        /// Callback function to be called with the result of this command.
        /// </param>
        /// <param name="client">
        /// Client object which is handed to the callback function if it requires it.
        /// </param>
        public CyGdbGetRegistersCommand(ReturnedDataReply<CyReturnedRegisters, Tclient> cb, Tclient client)
            : base("-data-list-register-values r", cb, client)
        {
        }

        /// <summary>
        /// Object which holds register names. GDB request that they be known in devance and cached.
        /// </summary>
        public CyGdbGetRegisterNamesCommand<Tclient> NamesCommand;

        /// <summary>
        /// The command's type.
        /// </summary>
        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.DATA_READ;
            }
        }

        /// <summary>
        /// Check command output for correctness and parse it to generate 
        /// a list of register values.
        /// If an error occurs, return false, otherwise return true.
        /// </summary>
        /// <param name="result">
        /// Command's output as reported by libgdb.
        /// </param>
        /// <param name="cliOutput">
        /// List of strings which shows all output libgdb has output to CLI.
        /// Used for backup parsing in case libgdb does not understand MI2
        /// commands and it provides output in the console.
        /// </param>
        /// <returns>
        /// true if command was executed successfully, false otherwise.
        /// </returns>
        public override bool ParseResult(string result, IList<string> cliOutput)
        {
            CyReturnedRegisters registers = null;
            CyErr err = CyErr.Ok;
            CyGdbResult res = new CyGdbResult();
            if (NamesCommand != null)
            {
                string[] names = NamesCommand.Names;
                if (names == null)
                {
                    err = new CyErr(resource.MiNoRegisterNamesDefined);
                }
                else
                {
                    err = res.Parse(result);
                    if (err.IsOk)
                    {
                        if (res.IsValueList("register-values"))
                        {
                            IList<CyGdbValue> vlist = res["register-values"].ValueList;
                            // Values are matched to names by position, so the counts must match
                            // exactly. A names list with empty entries removed can cause a
                            // mismatch here.
                            if (vlist.Count != names.GetLength(0))
                            {
                                err = new CyErr("Can not find register for value");
                            }
                            else
                            {
                                CyPair<CyRegister, uint>[] reg = new CyPair<CyRegister, uint>[vlist.Count];
                                for (int i = 0; i < vlist.Count; i++)
                                {
                                    CyGdbResult r = vlist[i].Result;
                                    if (r.IsString("value"))
                                    {
                                        // The width is taken from the hex text minus its "0x"
                                        // prefix, at four bits per digit. For example,
                                        // "0x0000ffff" gives (10 - 2) * 4 = 32 bits.
                                        uint bitLen = (uint)((r["value"].String.Length - 2) * 4);
                                        // The value is cut to 32 bits by the uint cast. An entry
                                        // whose value is not a string leaves a null slot in the
                                        // array.
                                        reg[i] = new CyPair<CyRegister, uint>(
												  new CyRegister("", names[i], 0, bitLen, null, string.Empty, false ), (uint)r["value"].HexUlong);
                                    }
                                }
                                registers = new CyReturnedRegisters(reg);
                            }
                        }
                        else
                        {
                            // for formatting
                            var strRegister = string.Format(resource.MiResponseExpectedValue, "register-names");
                            err = new CyErr(strRegister);
                        }
                    }
                }
            }
            else
            {
                err = new CyErr("Can not find register for value");
            }

            Callback(err, Client, registers);

            return err.IsOk;
        }

        /// <summary>
        /// Used to report errors to the client.
        /// </summary>
        /// <param name="error">Error to be reported.</param>
        public override void ReportError(CyErr error)
        {
            Callback(error, Client, null);
        }
    }
}
