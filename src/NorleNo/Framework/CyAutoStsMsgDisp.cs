/*
 * Status-message display used for automation. Instead of showing UI, DisplayMsg passes each
 * message to a client-supplied handler. It checks that the answer is allowed for the message's
 * response type and returns it as a dialog result. The notice, write and display-list members do
 * no real work because nothing is shown.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Extensions.Common;
using NorleNo.JalneMex;
using LanmeFen;
using System.Diagnostics;

namespace NorleNo.Framework
{
    public class CyAutoStsMsgDisp : CyStsMsgDisp, ICyStsMsgDispAutomation
    {
        /// <summary>
        /// This handler is called by this display to answer an attended message from 
        /// a client who registered for automation use of this infrastructure.
        /// </summary>
        private CyAutoStsMsgHandler m_handler;

        public CyAutoStsMsgDisp(CyAutoStsMsgHandler handler)
        {
            m_handler = handler;
        }

        /// <summary>
        /// Respond to user client's response to the message by
        /// validating their answer and placing them in the response
        /// field of the CyStsMsg object.
        /// </summary>
        public override CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc)
        {
            // Given the message results, test that the user callback is a valid answer.
            CyAutoStsMsgResponseType responseType = (CyAutoStsMsgResponseType)msg.MsgResult;      
            // Module, id and summary come from msg, but the description comes from the msgDesc
            // argument.
            CyAutoStsMsgInfo info = new CyAutoStsMsgInfo(msg.MsgModule,msg.MsgId, msg.MsgSummary, msgDesc, responseType);
            // The handler's answer is used as given; no second request is made if it is not
            // allowed.
            CyAutoStsMsgResponse response = m_handler(info);

            //test the response
            bool error = false;
            // Each case lists the answers valid for its type; for example, a YesNo message
            // answered with Ok sets error and leads to the exception below.
            switch (responseType)
            {
                case CyAutoStsMsgResponseType.Ok:
                    if (response != CyAutoStsMsgResponse.Ok) 
                        error = true;
                    break;

                case CyAutoStsMsgResponseType.OkCancel:
                    if(response != CyAutoStsMsgResponse.Ok && response != CyAutoStsMsgResponse.Cancel)
                        error = true;
                    break;

                case CyAutoStsMsgResponseType.YesNo:
                    if (response != CyAutoStsMsgResponse.Yes && response != CyAutoStsMsgResponse.No)
                        error = true;
                    break;

                case CyAutoStsMsgResponseType.YesNoCancel:
                    if (response != CyAutoStsMsgResponse.Yes && response != CyAutoStsMsgResponse.No
                        && response != CyAutoStsMsgResponse.Cancel)
                        error = true;
                    break;

                case CyAutoStsMsgResponseType.AbortRetryIgnore:
                    if (response != CyAutoStsMsgResponse.Abort && response != CyAutoStsMsgResponse.Retry
                        )
                        error = true;
                    break;

                default:
                    // An unlisted response type is rejected here, after the handler has already
                    // been called.
                    throw new ArgumentOutOfRangeException("msg", "Unhandled MsgResult on msg.");
            }


            if (error)
            {
                throw new Exception(String.Format(
                    "Unexpected response '{0}' for response type '{1}'",
                    response,
                    responseType));
            }

            // The cast keeps the numeric value, so each CyAutoStsMsgResponse member has to share
            // its number with the matching CyDialogResult member.
            return (CyDialogResult)response;
        }

        #region Empty implementation, This display does not have a UI
        public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove){}
        public override void Write(string msg, NorleNo.Common.Base.CyStsMsgLevel level, IEnumerable<CyDocLoc> locs)
        {
            // Raises a trace failure, since this display only answers attended messages.
            Trace.Fail("Write should not be called on an Attended display.");
        }
        public override IEnumerable<ICyStsMsgDisp> Displays
        {
            get
            {
                // A new empty list on every read, so this display reports no child displays.
                return new List<ICyStsMsgDisp>();
            }
        }
        #endregion
    }
}
