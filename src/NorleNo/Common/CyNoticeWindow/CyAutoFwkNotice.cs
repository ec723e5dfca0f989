using System;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.JalneMex;
using NorleNo.Framework;
using System.Windows.Forms;
using System.IO;

namespace NorleNo.Common.CyNoticeWindow
{
    /// <summary>
    /// Automation wrapper over a build notice; it holds the notice weakly so it does not keep it
    /// alive after the application tears down.
    /// </summary>
    public class CyAutoFwkNotice : CyAutoFwkBase, ICyAutoFwkNotice
    {
        // Weak reference to notice
        private WeakReference m_notice;

        //Local constructor
        public CyAutoFwkNotice(WellaTo fwk, CyStsMsg notice)
            : base(fwk)
        {
            m_notice = new WeakReference(notice);
        }

        internal CyStsMsg GetNoticeMsg()
        {
            // Fails with this message if the notice has already been collected.
            return Strong(m_notice, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        /// <summary>
        /// The id of the notice.
        /// </summary>
        public string NoticeID
        {
            get
            {
                // Every property goes through SafeCallCustom so errors from a collected notice
                // reach the automation caller in one form.
                return SafeCallCustom(() =>
                {
                    CyStsMsg noticeMsg = GetNoticeMsg();
                    return noticeMsg.MsgId;
                });
            }
        }

        /// <summary>
        /// The notice type: error, warning, or note
        /// </summary>
        public CyAutoFwkNoticeType NoticeType
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyStsMsg noticeMsg = GetNoticeMsg();
                    return MapNoticeType(noticeMsg.MsgType);
                });
            }
        }

        /// <summary>
        /// Map the output window enum type to CyAutoFwkNoticeType
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static CyAutoFwkNoticeType MapNoticeType(CyStsMsgType type)
        {
            // Notes, forced notes and build summaries report as NOTE, warnings and forced warnings
            // as WARNING; errors, failed summaries and unknown types all report as ERROR.
            switch (type)
            {
                case CyStsMsgType.NOTE:
                case CyStsMsgType.FORCE_NOTE:
                case CyStsMsgType.REGULAR_BUILD_SUMMARY:
                    return CyAutoFwkNoticeType.NOTE;
                case CyStsMsgType.WARNING:
                case CyStsMsgType.FORCE_WARNING:
                    return CyAutoFwkNoticeType.WARNING;
                case CyStsMsgType.ERROR:
                case CyStsMsgType.FORCE_ERROR:
                case CyStsMsgType.REGULAR_FAILED_SUMMARY:
                default:
                    return CyAutoFwkNoticeType.ERROR;
            }
        }

        /// <summary>
        /// Short message describing the issue.
        /// </summary>
        public string Description
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyStsMsg noticeMsg = GetNoticeMsg();
                    return noticeMsg.MsgSummary;
                });
            }
        }

        /// <summary>
        /// The primary file name where the err/warn/note occured.
        /// </summary>
        public string FileName
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyStsMsg noticeMsg = GetNoticeMsg();
                    return noticeMsg.FileNames;
                });
            }
        }

        /// <summary>
        /// Location within the active file.  String is of the form: "(row,col)" i.e. "(13,5)"
        /// </summary>
        public IEnumerable<string> Locations
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyStsMsg noticeMsg = GetNoticeMsg();
                    // A new list is returned each call, so callers cannot change the notice's
                    // locations.
                    List<string> locations = new List<string>();
                    foreach (CyDocLoc loc in noticeMsg.Locs)
                        locations.Add(loc.FileLoc);
                    return locations;
                });
            }
        }

        /// <summary>
        /// Number of locations in file
        /// </summary>
        public int LocationsCount
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyStsMsg noticeMsg = GetNoticeMsg();
                    return noticeMsg.Locs.Count;
                });
            }
        }

        /// <summary>
        /// Full description of the issue.
        /// </summary>
        public string Details
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyStsMsg noticeMsg = GetNoticeMsg();
                    return noticeMsg.MsgDesc;
                });
            }
        }

        /// <summary>
        /// Name of the project where the error occured.  Not the name of the main project for the dmaker run (since we don't know if it failed or succeeded, or where the abort was caused).
        /// </summary>
        public string Project
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyStsMsg noticeMsg = GetNoticeMsg();
                    string projectName = CyApp.CurrentMsgMgr.GetProjectCanonicalNameForId(noticeMsg.ProjectId);
                    // A null project name becomes an empty string, which ToString then leaves out.
                    string projectNameWithNoExten = projectName != null ? Path.GetFileNameWithoutExtension(projectName) : string.Empty;
                    return projectNameWithNoExten;
                });
            }
        }

        /// <summary>
        /// Is this part of the currently build configuration?
        /// </summary>
        public bool IsInActiveOrDepPrj
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CyStsMsg noticeMsg = GetNoticeMsg();
                    bool isActive = CyApp.CurrentMsgMgr.GetIsActive(noticeMsg.ProjectId);
                    return isActive;
                });
            }
        }

        public override string ToString()
        {
            return SafeCallCustom(() =>
            {
                // Example result: "WARNING: id: text (file :: (13,5))[proj]"; the file part
                // appears only when FileName is non-empty, and each property read goes back to the
                // notice.
                string result = string.Format("{0}: {1}: {2}", NoticeType, NoticeID, Description);
                if (!string.IsNullOrEmpty(FileName))
                {
                    result += " (" + FileName;
                    foreach (string locstring in this.Locations)
                    {
                        result += " :: ";
                        result += locstring;
                    }
                    result += ")";
                }
                if (!string.IsNullOrEmpty(Project))
                {
                    result += "[" + Project + "]";
                }
                return result;
            });
        }

    }
}
