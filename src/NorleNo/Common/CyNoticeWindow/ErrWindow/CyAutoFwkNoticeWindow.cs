/*
 * Exposes a notice window's display settings and notices to automation callers through a wrapper
 * that holds the window only by weak reference. Every member first resolves the window through
 * GetNoticeWindow and does its work inside SafeCallCustom or SafeCall from the base class. The
 * three display flags pass straight through to the window. DisplayedNotices wraps each displayed
 * status message in a CyAutoFwkNotice. GotoNotice hides the displayed notices before moving to the
 * requested one.
 */
using System;
using System.Collections.Generic;
using NorleNo.Framework;
using NorleNo.JalneMex;
using NorleNo.Common.Base;

namespace NorleNo.Common.CyNoticeWindow
{
    public class CyAutoFwkNoticeWindow : CyAutoBase, ICyAutoFwkNoticeWindow
    {
        /// <summary>
        /// A WeakReference lets the window be collected even while this wrapper is still alive, so
        /// the window must be re-resolved on every call rather than cached.
        /// </summary>
        private WeakReference m_noticeWindow;        

        public CyAutoFwkNoticeWindow(WellaTo fwk, CyNoticeWindow noticeWindow) : base(fwk)
        {           
            m_noticeWindow = new WeakReference(noticeWindow);
        }

        /// <summary>
        /// Strong is given the weak reference plus a message describing access after application
        /// tear down, for when the window no longer exists.
        /// </summary>
        private CyNoticeWindow GetNoticeWindow()
        {
            return Strong<CyNoticeWindow>(m_noticeWindow, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        public bool DisplayErrors
        {
            get
            {
                return SafeCallCustom<bool>(
                    delegate()
                    {
                        CyNoticeWindow noticeWindow = GetNoticeWindow();
                        return noticeWindow.DisplayErrors;
                    });
            }
            set
            {
                // The setter discards SafeCallCustom's result; the delegate returns value only to
                // fit the bool-returning signature.
                SafeCallCustom<bool>(
                    delegate()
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
                return SafeCallCustom<bool>(
                    delegate()
                    {
                        CyNoticeWindow noticeWindow = GetNoticeWindow();
                        return noticeWindow.DisplayWarnings;
                    });
            }
            set
            {
                SafeCallCustom<bool>(
                    delegate()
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
                return SafeCallCustom<bool>(
                    delegate()
                    {
                        CyNoticeWindow noticeWindow = GetNoticeWindow();
                        return noticeWindow.DisplayNotes;
                    });
            }
            set
            {
                SafeCallCustom<bool>(
                    delegate()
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
                // A new list is built on every read, so callers get a snapshot. For example, three
                // displayed messages yield three fresh CyAutoFwkNotice wrappers each time, not
                // shared objects.
                List<ICyAutoFwkNotice> displayedNotices = new List<ICyAutoFwkNotice>();

                return SafeCallCustom<List<ICyAutoFwkNotice>>(
                    delegate()
                    {
                        CyNoticeWindow noticeWindow = GetNoticeWindow();

                        foreach (CyStsMsg notice in noticeWindow.DisplayedNotices)
                        {
                            displayedNotices.Add(new CyAutoFwkNotice(GetFramework(), notice));
                        }
                        return displayedNotices;
                    });
            }
        }

        public CyAutoErr GotoNotice(ICyAutoFwkNotice notice)
        {
            return SafeCall(
                delegate()
                {
                    CyNoticeWindow noticeWindow = GetNoticeWindow();                    
                    List<CyStsMsg> displayedNotices = noticeWindow.DisplayedNotices;
                    // Every notice currently shown is hidden first, so GotoNotice starts from a
                    // window with nothing displayed.
                    foreach ( CyStsMsg displayNotice in displayedNotices )
                    {
                        noticeWindow.HideNotice(displayNotice);
                    }

                    // notice must be a CyAutoFwkNotice, like those returned by DisplayedNotices,
                    // because any other ICyAutoFwkNotice makes the as cast yield null before
                    // GetNoticeMsg is called.
                    noticeWindow.GotoNotice((notice as CyAutoFwkNotice).GetNoticeMsg());
                    return CyAutoErr.OK;
                });
        }
    }
}
