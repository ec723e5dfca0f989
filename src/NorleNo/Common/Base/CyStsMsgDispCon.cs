using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security;
using NorleNo.Common.Base.Controls;
using NorleNo.JalneMex;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Console version of the status message display handler.
    /// </summary>
    public class CyStsMsgDispCon : CyStsMsgDisp
    {
        /// <summary>
        /// Constructor. Sets Response Mode automatically to 'Unattended'.
        /// Use ResponseMode property to switch use to 'Attended'.
        /// </summary>
        public CyStsMsgDispCon() : this(false,false)
        {       
        }
        /// <summary>
        /// Constructor. Used to call unit tests to display trace message when needed to confirm error or warning path was taken during testing.
        /// Sets Response Mode automatically to 'Unattended'.
        /// </summary>
        public CyStsMsgDispCon(bool displayErrorTrace) : this(displayErrorTrace, false) 
        {
        }

        /// <summary>
        /// Constructor. Used to call unit tests to display trace message when needed to confirm error or warning path was taken during testing.
        /// Sets Response Mode automatically to 'Unattended'.
        /// Use ResponseMode property to switch use to 'Attended'.
        /// </summary>
        public CyStsMsgDispCon(bool displayErrorTrace, bool useStdErr)
        {
            m_displayErrorTrace = displayErrorTrace;

            ResponseMode = CyUserResponseModes.UNATTENDED;

            if (useStdErr)
            {
                m_out = Console.Error;
            }
            else
            {
                m_out = Console.Out;
            }
        }

        /// <summary>
        /// A null reply (ReadLine gives null at end of input) or an empty one (just Enter) counts
        /// as OK. Both sides are upper-cased, so "yes" or "Yes" both give YES. Input is not
        /// trimmed, so " ok" gives NOT_VALID, as does any other text.
        /// </summary>
        private static CyDialogResult MapDiaglogResult(string dialogResult)
        {
            if (dialogResult == null)
            {
                return CyDialogResult.OK;
            }

            string result = dialogResult.ToUpper();

            if (string.IsNullOrEmpty(result))
            {
                return CyDialogResult.OK;
            }

            if (result == cystsmessages.OK.ToUpper())
            {
                return CyDialogResult.OK;
            }

            if (result == cystsmessages.CANCEL.ToUpper())
            {
                return CyDialogResult.CANCEL;
            }

            if (result == cystsmessages.YES.ToUpper())
            {
                return CyDialogResult.YES;
            }

            if (result == cystsmessages.NO.ToUpper())
            {
                return CyDialogResult.NO;
            }

            if (result == cystsmessages.RETRY.ToUpper())
            {
                return CyDialogResult.RETRY;
            }

            return CyDialogResult.NOT_VALID;
        }

        /// <summary>
        /// Only ERROR, WARNING and INFORMATION get a colour; every other type resets to the console
        /// default. Console colour setters can throw SecurityException or IOException, which the
        /// caller catches.
        /// </summary>
        private static void SetConsoleColor(CyStsMsgType msgType)
        {
            switch (msgType)
            {
                case CyStsMsgType.ERROR:
                    Console.ForegroundColor = ConsoleColor.Red;
                    break;

                case CyStsMsgType.WARNING:
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    break;

                case CyStsMsgType.INFORMATION:
                    Console.ForegroundColor = ConsoleColor.Blue;
                    break;

                case CyStsMsgType.NOT_VALID:
                    Console.ResetColor();
                    break;
                case CyStsMsgType.NONE:
                    Console.ResetColor();
                    break;
                case CyStsMsgType.DEBUG:
                    Console.ResetColor();
                    break; 
                case CyStsMsgType.LOG:
                    Console.ResetColor();
                    break;
                case CyStsMsgType.ALL:
                    Console.ResetColor();
                    break;
                default:
                    Console.ResetColor();
                    break;
            }
        }
       
        public override CyDialogResult DisplayMsg(CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc)
        {
            // m_canSetColor is static, so one failed attempt turns colour off for every instance
            // for the rest of the process.
            if (m_canSetColor)
            {
                try
                {
                    SetConsoleColor(msg.MsgType);
                }
                catch (SecurityException)
                {
                    m_canSetColor = false;
                }
                catch (IOException)
                {
                    m_canSetColor = false;
                }
            }

            // The finally block resets the colour even when writing or reading throws, so later
            // console output is not left tinted.
            try
            {
                string msgTypeDesc = CyStsMsg.GetLocalizedType(msg.MsgType) + ": ";
                m_out.Write(msgTypeDesc);

                if (msgSummary != null)
                {
                    m_out.Write(msgSummary);
                }

                // The assertion fires for every error or warning, so tests can see that path was
                // taken.
                if (m_displayErrorTrace)
                {
                    if (msg.MsgType == CyStsMsgType.ERROR || msg.MsgType == CyStsMsgType.WARNING)
                    {
                        Trace.Assert(false, msgSummary);
                    }
                }

                // Only attended mode reads a reply; unattended mode never blocks on input and
                // returns the message's default result.
                if (ResponseMode == CyUserResponseModes.ATTENDED)
                {
                    // No prompt is provided - Attended is only for tests so do not complicate by providing prompt.
                    // The response a test provides is what the processing will do as if it occurred.
                    CyAutoStsMsgResponseType resultType = msg.MsgResult;

                    var options = string.Empty;
                    // NO_DISPLAY, NOT_VALID and any other value leave options empty, so only two
                    // spaces are printed before the reply.
                    switch (resultType)
                    {
                        case CyAutoStsMsgResponseType.OK:
                            options = cystsmessages.OK;
                            break;
                        case CyAutoStsMsgResponseType.OK_CANCEL:
                            options = cystsmessages.OK_CANCEL;
                            break;
                        case CyAutoStsMsgResponseType.YES_NO:
                            options = cystsmessages.YES_NO;
                            break;
                        case CyAutoStsMsgResponseType.YES_NO_CANCEL:
                            options = cystsmessages.YES_NO_CANCEL;
                            break;
                        case CyAutoStsMsgResponseType.RETRY_CANCEL:
                            options = cystsmessages.RETRY_CANCEL;
                            break;
                    }

                    // No newline is written, so the reply is typed on the same line as the
                    // summary.
                    m_out.Write(" " + options + " ");

                    string strDisplayResult;
                    try
                    {
                        strDisplayResult = Console.ReadLine();
                    }
                    // ReSharper disable once CatchAllClause
                    // Any failure to read must be handled, otherwise processing ends up blocked.
                    catch (Exception e)
                    {
                        Console.WriteLine("Attempt to get message response failed. {0} {1} {2}", msgTypeDesc, msgSummary, e.ToString());
                        // A null reply maps to OK, so a failed read carries on as if OK had been
                        // chosen.
                        strDisplayResult = null;
                    }

                    // The reply is not checked against the offered buttons; typing "no" to an OK
                    // prompt still yields NO.
                    CyDialogResult dlgResult = MapDiaglogResult(strDisplayResult);
                    
                    return dlgResult;
                }

                // Ends the line that the type and summary were written on.
                m_out.WriteLine("");
                return msg.DefaultResult;
            }
            finally
            {
                // If setting the colour failed earlier in this call, the flag is already false and
                // no reset is tried.
                if (m_canSetColor)
                {
                    Console.ResetColor();
                }
            }
        }

        public override void UpdateNotices(IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove)
        {
        }

        public override void Write(string msg, CyStsMsgLevel level, IEnumerable<CyDocLoc> locs)
        {
            // In attended mode this asserts, but the text is still written.
            Trace.Assert(ResponseMode != CyUserResponseModes.ATTENDED, "Write cannot be called on an attended display.");
            m_out.Write(msg);
        }


        public override IEnumerable<ICyStsMsgDisp> Displays
        {
            // A new empty list is returned on every call.
            get
            {
                // Does not handle adding other displays to it.
                return new List<ICyStsMsgDisp>();
            }
        }
        
        /// <summary>
        /// Indicates whether console colors should be used.
        /// Set to false once setting the color fails with a SecurityException (no permission)
        /// or an IOException (error reading from or writing to the console).
        /// </summary>
        private static bool m_canSetColor = true;

        private readonly bool m_displayErrorTrace;
        private readonly TextWriter m_out;
    }
}
