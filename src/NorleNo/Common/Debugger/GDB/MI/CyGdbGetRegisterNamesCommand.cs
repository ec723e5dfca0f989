using System;
using System.Collections;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI
{
	/// <summary>
	/// Class which performs a get register names command. This command requests a list of names of
	/// registers valid for the target, in order of which they are returned.
	/// Upon completion this command provides a string array of
	/// register names to the callback function with which it was given.
	/// </summary>
	/// <typeparam name="Tclient">
	/// Client type which can optionally be given to be handed off to the callback function
	/// specified when the command was created.
	/// <typeparam />
    internal class CyGdbGetRegisterNamesCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedRegisters, Tclient>, Tclient>
	{
		/// <summary>
		/// Create a command to retrieve register names.
		/// </summary>
		/// <param name="cb">
		/// Callback function to be called with the result of this command.
		/// </param>
		/// <param name="client">
		/// Client object which is handed to the callback function if it requires it.
		/// </param>
		public CyGdbGetRegisterNamesCommand(ReturnedDataReply<CyReturnedRegisters, Tclient> cb, Tclient client) :
			base("-data-list-register-names", cb, client)
		{
		}

        /// <summary>
        /// Stays null until a successful parse that has a register-names list. The registers
        /// command treats null as a missing prerequisite.
        /// </summary>
        private string[] m_names;

        /// <summary>
        /// List of register names.
        /// </summary>
        public string[] Names
        {
            get
            {
                return m_names;
            }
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
		/// a list of register names.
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
            // On success no callback is made. The names are only cached for later register-value
            // requests.
            if (err.IsOk)
            {
                if (res["register-names"].IsValueList)
                {
                    IList<CyGdbValue> vlist = res["register-names"].ValueList;
                    m_names = new string[vlist.Count];
                    int j = 0;
                    foreach (CyGdbValue v in vlist)
                    {
                        // Empty or non-string entries are dropped, and the array is packed so that
                        // only real names remain.
                        if (v.IsString && v.String != String.Empty)
                        {
                            m_names[j++] = v.String;
                        }
                    }
                    // The array is shrunk to the count actually kept. For example, 20 entries with
                    // 4 empty ones give 16 names.
                    Array.Resize(ref m_names, j);
                }
            }
            else
            {
                ReportError(err);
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
