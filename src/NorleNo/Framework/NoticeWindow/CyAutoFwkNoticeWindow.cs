/*
 * Exposes the notice window to automation clients through three display filters, the list of shown
 * notices and navigation to one notice. The window is held by a weak reference and resolved with
 * GetNoticeWindow inside each SafeCallCustom or SafeCall delegate. Shown notices come back as new
 * CyAutoFwkNotice wrappers, which GotoNotice unwraps back to their messages.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Framework.NoticeWindow
{
    /// <summary>
    /// Implements COM interface for CyNoticeWindow for automation
    /// </summary>
    public class CyAutoFwkNoticeWindow : CyAutoFwkBase, ICyAutoFwkNoticeWindow
    {
        // Instance members
        private WeakReference m_noticeWindow;
        private CyNoticeWindow GetNoticeWindow()
        {
            // Strong resolves the weak reference, passing the text to report if the window is
            // gone.
            return Strong<CyNoticeWindow>(m_noticeWindow, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        // Constructors
        public CyAutoFwkNoticeWindow(WellaTo fwk, CyNoticeWindow noticeWindow)
            : base(fwk)
        {
            m_noticeWindow = new WeakReference(noticeWindow);
        }

        public bool DisplayErrors
        {
            get
            {
                return SafeCallCustom<bool>(delegate
                {
                    CyNoticeWindow noticeWindow = GetNoticeWindow();
                    return noticeWindow.DisplayErrors;
                });
            }

            set
            {
                // The delegate returns value only because SafeCallCustom<bool> needs a bool
                // result; the result is discarded.
                SafeCallCustom<bool>(delegate
                {
                    CyNoticeWindow noticeWindow = GetNoticeWindow();
                    noticeWindow.DisplayErrors = value;
                    return value;
                });
            }
        }

        public bool DisplayWarnings
        {
            get
            {
                return SafeCallCustom<bool>(delegate
                {
                    CyNoticeWindow noticeWindow = GetNoticeWindow();
                    return noticeWindow.DisplayWarnings;
                });
            }

            set
            {
                SafeCallCustom<bool>(delegate
                {
                    CyNoticeWindow noticeWindow = GetNoticeWindow();
                    noticeWindow.DisplayWarnings = value;
                    return value;
                });
            }
        }

        public bool DisplayNotes
        {
            get
            {
                return SafeCallCustom<bool>(delegate
                {
                    CyNoticeWindow noticeWindow = GetNoticeWindow();
                    return noticeWindow.DisplayNotes;
                });
            }

            set
            {
                SafeCallCustom<bool>(delegate
                {
                    CyNoticeWindow noticeWindow = GetNoticeWindow();
                    noticeWindow.DisplayNotes = value;
                    return value;
                });
            }
        }

        public List<ICyAutoFwkNotice> DisplayedNotices
        {
            get
            {

                List<ICyAutoFwkNotice> _displayedNotices = new List<ICyAutoFwkNotice>();

                return SafeCallCustom<List<ICyAutoFwkNotice>>(delegate
                {
                    CyNoticeWindow noticeWindow = GetNoticeWindow();
                    foreach (CyStsMsg sm in noticeWindow.DisplayedNotices)
                    {
                        // Each read wraps every shown message in a new CyAutoFwkNotice on this
                        // object's framework, so two reads give distinct wrappers over the same
                        // messages, in display order.
                        _displayedNotices.Add(new CyAutoFwkNotice(GetFramework(), sm));
                    }
                    return _displayedNotices;
                });                
            }
        }

        public CyAutoErr GotoNotice(ICyAutoFwkNotice notice)
        {
            return SafeCall(delegate
            {
                CyNoticeWindow noticeWindow = GetNoticeWindow();

                // All currently shown notices are hidden first; only then does the window go to
                // the requested message.
                foreach (CyStsMsg sm in noticeWindow.DisplayedNotices)
                {
                    noticeWindow.HideNotice(sm);
                }
                // The cast reaches the internal GetNoticeMsg, so the argument must be a
                // CyAutoFwkNotice whose message is still alive.
                noticeWindow.GotoNotice((notice as CyAutoFwkNotice).GetNoticeMsg());
                return CyAutoErr.OK;
            });
        }
    }
}
