using NorleNo.Common.Base;
using System;
using System.Collections;
using System.Collections.Generic;

namespace NorleNo.Common.Debugger.GDB.MI
{
    /// <summary>
    /// Class which performs a data list changed registers command. This command gets list of changed register numbers.
    /// Upon completion this command provides a list of register numbers to the callback function with which it was 
    /// generated.
    /// </summary>
    /// <typeparam name="Tclient">
    /// Client type which can optionally be given to be handed off to the callback function
    /// specified when the command was created.
    /// <typeparam />
    internal class CyGdbGetChangedRegistersCmd<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedVariableList, Tclient>, Tclient>
    {
        /// <summary>
        /// Starts as an empty array, so ChangedRegisters is never null, even if no reply arrives.
        /// </summary>
        public string[] m_changedRegisters;

        /// <summary>
        /// Create a command to retrieve a list of changed register numbers.
        /// </summary>
        /// <param name="cb">
        /// Callback function to be called with the result of this command.
        /// </param>
        /// <param name="client">
        /// Client object which is handed to the callback function if it requires it.
        /// </param>
        public CyGdbGetChangedRegistersCmd(ReturnedDataReply<CyReturnedVariableList, Tclient> cb, Tclient client)
            : base("-data-list-changed-registers", cb, client)
		{
            m_changedRegisters = new string[] { };
        }

        /// <summary>
        /// List of register ids that were changed
        /// </summary>
        public string[] ChangedRegisters
        {
            get { return m_changedRegisters; }
        }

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
        /// a list of changed register numbers.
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
            CyGdbResult res = new CyGdbResult();
            CyErr err = res.Parse(result);

            if (err.IsOk)
            {
                CyGdbValue changedRegistersList = res["changed-registers"];
                // Elements that are not strings, or are empty, stay null in the array, which keeps
                // each slot at its reply position.
                if (res["changed-registers"].IsValueList)
                {
                    IList<CyGdbValue> registerList = res["changed-registers"].ValueList;
                    m_changedRegisters = new string[registerList.Count];
                    for (int i=0; i<registerList.Count; ++i)
                    {
                        if (registerList[i].IsString && registerList[i].String != String.Empty)
                        {
                            m_changedRegisters[i] = registerList[i].String;
                        }
                    }
                }
                else if (changedRegistersList.IsResultList && changedRegistersList.ResultList.Count == 0)
                {
                    //empty changed-registers list is legitimate, so don't assume error
                    m_changedRegisters = new string[] {};
                }
                else
                {
                    // Any other shape of reply is treated as a protocol error, even though parsing
                    // itself succeeded.
                    string str = String.Format(resource.MiResponseExpectedValue, "changed-registers");
                    err = new CyErr(str);
                }
            }

            // Inside a chain, only the last command reports, and the earlier ones leave their data
            // in ChangedRegisters.
            if (!PartOfChain || EndOfChain)
            {
                Callback(err, Client, new CyReturnedVariableList(m_changedRegisters));
            }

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
