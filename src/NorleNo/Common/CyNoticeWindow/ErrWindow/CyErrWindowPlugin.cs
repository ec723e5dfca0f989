/*
 * Adds a notice window to the host framework and lets automation clients read single status
 * messages. Init stores the framework, builds the window and asks for it to be shown.
 * PostPluginsLoadedInit runs once all plugins are loaded and registers an automation wrapper for
 * that window, so it needs Init to have run first. GetAppPlugin finds the plugin in the current
 * app's data repository, keyed by its Guid string. CyAutoFwkNotice holds its message only weakly,
 * and every property reads it through GetNoticeMsg inside SafeCallCustom.
 */
namespace NorleNo.Common.CyNoticeWindow
{
    using NorleNo.JalneMex;
    using NorleNo.Common.Base;
    using NorleNo.Framework;
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    public class CyNoticeWindowPlugin : ICyPlugin
    {
        /// <summary>
        /// The same Guid is used in the window's unique ID and, as a string, as the repository key
        /// that GetAppPlugin reads, so both uses change together if it changes.
        /// </summary>
        private static readonly Guid m_guid = new Guid("44D3D453-9474-4f2b-B928-4356F496BEF0");
        private CyPluginInfo m_info;
        private WellaTo m_framework;
        private CyNoticeWindow m_wnd;

        public CyNoticeWindowPlugin()
        {
            m_info = new CyPluginInfo(typeof(CyNoticeWindowPlugin),
                                      m_guid,
                                      CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                                      "Notice Window",
                                      "Galdenia Semiconductor",
                                      "The Notice Window displays notices (status messages / errors with managed lifetimes).");
        }

        #region ICyPlugin Members

        public CyPluginInfo PluginInfo
        {
            get { return m_info; }
        }

        public CyNoticeWindow NoticeWindow
        {
            get { return m_wnd; }
        }

        /// <summary>
        /// The framework is stored before the window is built because the window constructor takes
        /// it; until this runs, m_wnd is null, so NoticeWindow returns null.
        /// </summary>
        public void Init(WellaTo framework)
        {
            m_framework = framework;
            
            // notice window

            CyUniqueID ID = new CyUniqueID("CyNoticeWindow", m_guid, "Notice Window");
            m_wnd = new CyNoticeWindow(m_framework, ID, resources.ErrWinText);
            m_framework.RequestVisible(m_wnd);
        }

        public void PostPluginsLoadedInit()
        {
            // If Init never ran, m_framework is null and registration is skipped.
            if (m_framework != null)
                m_framework.AutomationApp.RegisterNoticeWindow(new CyAutoFwkNoticeWindow(m_framework, m_wnd));
        }

        public CyClosingResult Closing()
        {
            // This plugin never blocks the application from closing.
            return CyClosingResult.AllowClose;
        }

        public void Closed()
        {
        }

        public static CyNoticeWindowPlugin GetAppPlugin()
        {
            object obj;
            CyApp app = CyApp.GetCurrentApp();
            if (app != null)
            {
                // Returns null when there is no current app, no entry under the key, or an entry
                // of another type, since the "as" cast gives null.
                if (app.DataRepository.TryGetValue(m_guid.ToString(), out obj))
                    return obj as CyNoticeWindowPlugin;
            }
            return null;
        }
        #endregion
    }

    public class CyAutoFwkNotice : CyAutoBase, ICyAutoFwkNotice
    {
        /// <summary>
        /// A weak reference keeps this wrapper from holding the message alive after the application
        /// drops it.
        /// </summary>
        private WeakReference m_notice = null;

        public CyAutoFwkNotice(WellaTo fwk, CyStsMsg notice) : base(fwk)
        {
            m_notice = new WeakReference(notice);
        }

        internal CyStsMsg GetNoticeMsg()
        {
            return Strong<CyStsMsg>(m_notice, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        #region ICyAutoFwkNotice Members

        public string NoticeID
        {
            get
            {
                return SafeCallCustom<string>(() =>
                {
                    CyStsMsg notice = GetNoticeMsg();
                    return notice.MsgId;
                });
            }
        }

        public CyAutoFwkNoticeType NoticeType
        {
            get
            {
                return SafeCallCustom<CyAutoFwkNoticeType>(() =>
                {
                    CyStsMsg notice = GetNoticeMsg();
                    return MapNoticeType(notice.MsgType);
                });
            }
        }

        /// <summary>
        /// Only two types map to softer kinds: CY_STS_INFO becomes Note and CY_STS_INTERNAL_WARN
        /// becomes Warning. Every other value falls through to Error, including any member added to
        /// CyStsMsgType later.
        /// </summary>
        private static CyAutoFwkNoticeType MapNoticeType(CyStsMsgType type)
        {
            switch (type)
            {
                case CyStsMsgType.CY_STS_INFO:
                    return CyAutoFwkNoticeType.Note;
                case CyStsMsgType.CY_STS_INTERNAL_WARN:
                    return CyAutoFwkNoticeType.Warning;
            }
            return CyAutoFwkNoticeType.Error;
        }

        public string Description
        {
            get
            {
                return SafeCallCustom<string>(() =>
                {
                    CyStsMsg notice = GetNoticeMsg();
                    return notice.MsgSummary;
                });
            }
        }

        public string FileName
        {
            get
            {
                return SafeCallCustom<string>(() =>
                {
                    CyStsMsg notice = GetNoticeMsg();
                    return notice.FileNames;
                });
            }
        }

        public IEnumerable<string> Locations
        {
            get
            {
                return SafeCallCustom<IEnumerable<string>>(() =>
                {
                    CyStsMsg notice = GetNoticeMsg();
                    // Builds a new list with each location's FileLoc, so callers get a copy that
                    // later changes to Locs do not affect. An empty Locs gives an empty list.
                    List<string> locs = new List<string>();

                    foreach (CyDocLoc loc in notice.Locs)
                    {
                        locs.Add(loc.FileLoc);
                    }

                    return locs;
                });
            }
        }

        public int LocationsCount
        {
            get
            {
                return SafeCallCustom<int>(() =>
                {
                    CyStsMsg notice = GetNoticeMsg();
                    // This count comes straight from Locs, so it matches the number of items
                    // Locations returns.
                    return notice.Locs.Count;
                });
            }
        }

        public string Details
        {
            get
            {
                return SafeCallCustom<string>(() =>
                {
                    CyStsMsg notice = GetNoticeMsg();
                    return notice.MsgDesc;
                });
            }
        }

        #endregion
    }
}
