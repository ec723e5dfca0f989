/*
 * Asks GDB with -data-list-changed-registers which registers changed and exposes their names
 * through ChangedRegisters. The reply is copied into a string array. That array goes to the
 * callback as a CyReturnedVariableList when the command is not in a chain or ends one; earlier
 * steps in a chain leave it to be read through ChangedRegisters.
 */
using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public class CyGdbGetChangedRegistersCmd<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedVariableList, Tclient>, Tclient>
    {
        public string[] m_changedRegisters;

        #region Constructors
        public CyGdbGetChangedRegistersCmd(ReturnedDataReply<CyReturnedVariableList, Tclient> cb, Tclient client)
            : base("-data-list-changed-registers", cb, client)
        {
            // Starts empty, so a failed parse reports an empty array rather than null.
            m_changedRegisters = new string[0];
        }
        #endregion

        #region CyGdbCommand implementation
        public string[] ChangedRegisters
        {
            get { return m_changedRegisters; }
        }

        public override CyGdbCommandType CommandType
        {
            get { return CyGdbCommandType.DATA_READ; }
        }

        public override bool ParseResult(string result)
        {
            CyGdbResult resultVals = new CyGdbResult();
            CyErr error = resultVals.Parse(result);

            if (error.IsOk)
            {
                CyGdbValue changedRegisters = resultVals["changed-registers"];

                if (resultVals["changed-registers"].IsValueList)
                {
                    var changedRegItems = resultVals["changed-registers"].ValueList;
                    // Sized to the list length; items that are not non-empty strings leave null at
                    // their index.
                    m_changedRegisters = new string[changedRegItems.Count];
                    for (int j = 0; j < changedRegItems.Count; ++j)
                    {
                        if (changedRegItems[j].IsString && changedRegItems[j].String != string.Empty)
                        {
                            m_changedRegisters[j] = changedRegItems[j].String;
                        }
                    }
                }
                else if (changedRegisters.IsResultList && changedRegisters.ResultList.Count == 0)
                {
                    m_changedRegisters = new string[0];
                }
                else
                {
                    // Any other shape is an error naming changed-registers, and the array keeps
                    // its earlier value.
                    string errStr = string.Format(resource.MiResponseExpectedValue, "changed-registers");
                    error = new CyErr(errStr);
                }
            }

            if (!PartOfChain || EndOfChain)
            {
                Callback(error, Client, new CyReturnedVariableList(m_changedRegisters));
            }

            return error.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            // A command error passes null, not the array.
            Callback(error, Client, null);
        }
        #endregion
    }
}
