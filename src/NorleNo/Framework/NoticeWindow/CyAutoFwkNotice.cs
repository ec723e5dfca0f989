/*
 * Exposes one status message to automation clients as a read-only notice. The message is held only
 * through a weak reference, and each accessor resolves it with GetNoticeMsg inside its own
 * SafeCallCustom delegate. Message types are translated to the automation enum, locations are
 * copied into a new list, and the project name is looked up through the current message manager by
 * the message's project id. ToString joins these properties into one summary line.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using System.IO;
using NorleNo.JalneMex;

namespace NorleNo.Framework.NoticeWindow
{
    public class CyAutoFwkNotice : CyAutoFwkBase, ICyAutoFwkNotice
    {
        // Internal only members
        private WeakReference m_notice;
        /// <summary>
        /// Resolves the weak reference through Strong, passing the text to report if the message is
        /// gone; internal so the notice window wrapper can unwrap a notice back to its message.
        /// </summary>
        internal CyStsMsg GetNoticeMsg()
        {
            return Strong<CyStsMsg>(m_notice, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        // Constructor
        public CyAutoFwkNotice(WellaTo fwk, CyStsMsg notice)
            : base(fwk)
        {
            m_notice = new WeakReference(notice);
        }

        public string NoticeID
        {
            get
            {
                return SafeCallCustom<string>(delegate
                {
                    var notice = GetNoticeMsg();
                    return notice.MsgId;
                });
            }
        }

        public CyAutoFwkNoticeType NoticeType
        {
            get
            {
                return SafeCallCustom<CyAutoFwkNoticeType>(delegate
                {
                    var notice = GetNoticeMsg();
                    return MapNoticeType(notice.MsgType);
                });
            }
        }

        /// <summary>
        /// Only error and warning messages get their own automation values; every other
        /// CyStsMsgType value falls back to Info.
        /// </summary>
        private static CyAutoFwkNoticeType MapNoticeType(CyStsMsgType type)
        {
            switch (type)
            {
                case CyStsMsgType.CY_STS_ERR_MSG:
                    return CyAutoFwkNoticeType.Error;
                case CyStsMsgType.CY_STS_SOME_WARNING_MSG:
                    return CyAutoFwkNoticeType.Warning;
                default:
                    return CyAutoFwkNoticeType.Info;
            }
        }

        public string Description
        {
            get
            {
                return SafeCallCustom<string>(delegate
                {
                    var notice = GetNoticeMsg();
                    return notice.MsgSummary;
                });
            }
        }

        public string FileName
        {
            get
            {
                return SafeCallCustom<string>(delegate
                {
                    var notice = GetNoticeMsg();
                    return notice.FileNames;
                });
            }
        }

        /// <summary>
        /// Returns a fresh list with each location's FileLoc in the order of notice.Locs, so a
        /// notice with no locations yields an empty list and edits to the result never reach the
        /// message.
        /// </summary>
        public IEnumerable<string> Locations
        {
            get
            {
                return SafeCallCustom<IEnumerable<string>>(delegate
                {
                    // For some reason it is not sufficient to cast the return type as
                    // IEnumerable<string> (even though it is actually implemented that way internally)
                    // and so we gotta make a copy of the locs to return.
                    var notice = GetNoticeMsg();
                    List<string> _locations = new List<string>();
                    foreach (var loc in notice.Locs)
                    {
                        _locations.Add(loc.FileLoc);
                    }
                    return _locations;
                });             
            }
        }

        public int LocationsCount
        {
            get
            {
                return SafeCallCustom<int>(delegate
                {
                    var notice = GetNoticeMsg();
                    return notice.Locs.Count;
                });
            }
        }

        public string Details
        {
            get
            {
                return SafeCallCustom<string>(delegate
                {
                    var notice = GetNoticeMsg();
                    return notice.MsgDesc;
                });
            }
        }

        /// <summary>
        /// A null canonical name yields an empty string; otherwise only the file name without
        /// extension is kept, e.g. a name ending in "Design.prj" gives "Design".
        /// </summary>
        public string Project
        {
            get
            {
                return SafeCallCustom<string>(delegate
                {
                    var notice = GetNoticeMsg();
                    var project = CyApp.CurrentMsgMgr.GetProjectCanonicalNameForId(notice.ProjectId);
                    var projectName = project == null ? string.Empty : Path.GetFileNameWithoutExtension(project);
                    return projectName;
                });
            }
        }

        public bool IsInActiveOrDepPrj
        {
            get
            {
                return SafeCallCustom<bool>(delegate
                {
                    var notice = GetNoticeMsg();
                    bool isActive = CyApp.CurrentMsgMgr.GetIsActive(notice.ProjectId);
                    return isActive;
                });
            }
        }

        /// <summary>
        /// Builds "Type: Id: Description", appends the file name and each location joined by " :: "
        /// in parentheses, then the project in brackets when it is non-empty. For example an Error
        /// E12 "Bad pin" in top.v at location 4 of project Design gives "Error: E12: Bad pin (top.v
        /// :: 4)[Design]". Each property read resolves the message again.
        /// </summary>
        public override string ToString()
        {
            return SafeCallCustom<string>(delegate
            {
                string summary = string.Format("{0}: {1}: {2}", this.NoticeType, this.NoticeID, this.Description);
                // Locations appear only inside the file-name part, so a notice without a file name
                // prints none of its locations.
                if (!string.IsNullOrEmpty(this.FileName))
                {
                    summary += " (" + this.FileName;
                    foreach (var loc in Locations)
                    {
                        summary += " :: ";
                        summary += loc;
                    }
                    summary += ")";
                }
                if (!string.IsNullOrEmpty(this.Project))
                {
                    summary += "[" + this.Project + "]";
                }
                return summary;
            });
        }
    }
}
