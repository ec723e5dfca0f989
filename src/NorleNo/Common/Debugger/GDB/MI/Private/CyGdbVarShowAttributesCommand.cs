/*
 * Sends "-var-show-attributes" for a variable object and records in ResultEditable whether its
 * attr is exactly "editable". A successful parse does not call the callback; the flag is read
 * later by CyGdbVarListChildrenCommand through AttrCommand. On failure the callback gets null
 * data, and only if a callback was supplied.
 */
using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.MI.Private
{
    public class CyGdbVarShowAttributesCommand<Tclient> : CyGdbCommand<ReturnedDataReply<CyReturnedValueType, Tclient>, Tclient>
    {
        private bool m_editable;

        public CyGdbVarShowAttributesCommand( string name, ReturnedDataReply<CyReturnedValueType, Tclient> cb, Tclient client )
        :
            base
            (
                string.Format( "-var-show-attributes {0}", name ),
                cb,
                client
            )
        {
            // Defaults to not editable, so a failed or missing reply reads as read-only.
            m_editable = false;
        }

        public bool ResultEditable { get { return m_editable; } }

        public override CyGdbCommandType CommandType
        {
            get
            {
                return CyGdbCommandType.DATA_READ;
            }
        }

        public override bool ParseResult(string result)
        {
            CyGdbResult resultList = new CyGdbResult();
            CyErr err = resultList.Parse(result);

            if (err.IsOk)
            {
                // Any other attr value, such as "noneditable" or a missing field, gives false.
                m_editable = "editable" == resultList["attr"].String;
            }
            else
            {
                ReportError(err);
            }
            return err.IsOk;
        }

        public override void ReportError(CyErr error)
        {
            if (null != Callback)
            {
                Callback(error, Client, null);
            }
        }
    }
}
