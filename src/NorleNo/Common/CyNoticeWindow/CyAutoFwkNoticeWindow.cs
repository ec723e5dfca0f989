/*
 * Exposes a notice window to automation callers through a weakly held reference, so this wrapper
 * never keeps the window alive. Every member first resolves the window through GetNoticeWindow and
 * does its work inside a lambda passed to SafeCallCustom or SafeCall from the base class. The
 * three display flags pass straight through to the window. DisplayedNotices wraps each shown
 * message in a new CyAutoFwkNotice, and GotoNotice takes such a wrapper back to its underlying
 * message.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.JalneMex;

namespace NorleNo.Common.CyNoticeWindow
{
    public class CyAutoFwkNoticeWindow : CyAutoFwkBase, ICyAutoFwkNoticeWindow
    {
        // Reference to control instance
        private WeakReference m_noticeWindow;

        public CyAutoFwkNoticeWindow(WellaTo fwk, CyNoticeWindow noticeWindow)
            : base (fwk)
        {
            m_noticeWindow = new WeakReference(noticeWindow);
        }

        private CyNoticeWindow GetNoticeWindow()
        {
            return Strong(m_noticeWindow, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        /// <summary>
        /// Should errors be displayed?
        /// </summary>
        public bool DisplayErrors
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyNoticeWindow noticeWindow = GetNoticeWindow();
                    return noticeWindow.DisplayErrors;
                });
            }
            set
            {
                // SafeCallCustom takes a value-returning lambda, so the setter returns the
                // assigned value and throws the result away; the other two setters follow the same
                // pattern.
                SafeCallCustom(() =>
                {
                    CyNoticeWindow noticeWindow = GetNoticeWindow();
                    noticeWindow.DisplayErrors = value;
                    return value;
                });
            }
        }
        /// <summary>
        /// Should warnings be displayed?
        /// </summary>
        public bool DisplayWarnings
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyNoticeWindow noticeWindow = GetNoticeWindow();
                    return noticeWindow.DisplayWarnings;
                });
            }
            set
            {
                SafeCallCustom(() =>
                {
                    CyNoticeWindow noticeWindow = GetNoticeWindow();
                    noticeWindow.DisplayWarnings = value;
                    return value;
                });
            }
        }
        /// <summary>
        /// Should notes be displayed?
        /// </summary>
        public bool DisplayNotes
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyNoticeWindow noticeWindow = GetNoticeWindow();
                    return noticeWindow.DisplayNotes;
                });
            }
            set
            {
                SafeCallCustom(() =>
                {
                    CyNoticeWindow noticeWindow = GetNoticeWindow();
                    noticeWindow.DisplayNotes = value;
                    return value;
                });
            }
        }

        /// <summary>
        /// What notices (build items) are in the notice window?
        /// </summary>
        public List<ICyAutoFwkNotice> DisplayedNotices 
        {
            get
            {
                // A fresh list and fresh wrappers are built on every read, so callers get a
                // snapshot. Later changes to the window do not show up in an earlier list, and
                // edits to the list do not reach the window.
                List<ICyAutoFwkNotice> _displayedNotices = new List<ICyAutoFwkNotice>();
                return SafeCallCustom(() =>
                {
                    CyNoticeWindow noticeWindow = GetNoticeWindow();
                    foreach (CyStsMsg nm in noticeWindow.DisplayedNotices)
                        _displayedNotices.Add(new CyAutoFwkNotice(GetFramework(), nm));
                    return _displayedNotices;
                });
            }
        }

        /// <summary>
        /// Shows a source location corresponding to a Status message.
        /// </summary>
        public CyAutoErr GotoNotice(ICyAutoFwkNotice notice)
        {
            return SafeCall(() =>
            {
                CyNoticeWindow noticeWindow = GetNoticeWindow();
                // Every currently displayed notice is hidden before the jump is made.
                foreach (CyStsMsg nm in noticeWindow.DisplayedNotices)
                    noticeWindow.HideNotice(nm);
                // The notice must be a CyAutoFwkNotice, because only that class exposes its
                // underlying message through GetNoticeMsg; any other ICyAutoFwkNotice becomes null
                // at the cast.
                noticeWindow.GotoNotice(((notice as CyAutoFwkNotice)).GetNoticeMsg());
                return CyAutoErr.OK;
            });
        }
    }
}
