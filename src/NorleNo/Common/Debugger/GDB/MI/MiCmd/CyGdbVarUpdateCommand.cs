/*
 * Sends the GDB/MI "-var-update 1 *" command and turns the changelist in its reply into an array
 * of names of changed variables for the callback. If a registers command was attached through
 * RegistersCommand, its ChangedRegisters come first in that array and are followed by the variable
 * names. ParseResult calls the callback exactly once whether parsing succeeds or fails, and
 * ReportError passes null data.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.MiCmd
{
    internal class CyGdbVarUpdateCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedVariableList, Tclient>, Tclient>
    {
        private CyGdbGetChangedRegistersCmd<Tclient> m_registersCommand;

        public CyGdbVarUpdateCommand( ReturnedDataReply<CyReturnedVariableList, Tclient> cb, Tclient client )
        :
            base
            (
                "-var-update 1 *",
                cb,
                client
            )
        {
        }

        /// <summary>
        /// Write-only. Set it before ParseResult runs, or the reply carries variable names only.
        /// </summary>
        public CyGdbGetChangedRegistersCmd<Tclient> RegistersCommand { set { m_registersCommand = value; } }

        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.DATA_READ;
            }
        }

        public override bool ParseResult(string result, IList<string> cliOutput)
        {
            CyGdbResult resultList = new CyGdbResult();
            CyReturnedVariableList value = null;
            CyErr err = resultList.Parse(result);

            if (err.IsOk)
            {
                CyGdbValue changelist = resultList["changelist"];
                if (changelist.IsValueList)
                {
                    IList<CyGdbValue> valueList = changelist.ValueList;

                    // The vector is seeded with the registers first so their order is kept.
                    // Entries whose in_scope is anything other than the exact string "true" are
                    // skipped.
                    CyVector<string> vector = ( null != m_registersCommand ) ? new CyVector<string>(m_registersCommand.ChangedRegisters) : new CyVector<string>();
                    for (int i = 0; i < valueList.Count; ++i)
                    {
                        if (valueList[i].Result["in_scope"].String == "true")
                        {
                            vector.Add(valueList[i].Result["name"].String);
                        }
                    }

                    value = new CyReturnedVariableList(vector.ToArray());

                }
                else if ( changelist.IsResultList && changelist.ResultList.Count == 0 )
                {
                    // An empty changelist that parses as a result list rather than a value list
                    // still succeeds, with only the registers or an empty array.
                    value = ( null != m_registersCommand ) ? new CyReturnedVariableList(m_registersCommand.ChangedRegisters) : new CyReturnedVariableList(new string[]{} );
                }
                else
                {
                    // Any other shape of changelist is an error, and the callback then gets a null
                    // value.
                    string str = string.Format(resource.MiResponseExpectedValue, "changelist");
                    err = new CyErr( str );
                }
            }

            Callback( err, Client, value );
            return err.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            Callback(error, Client, null);
        }
    }
}
