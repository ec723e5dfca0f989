/*
 * Gives the host a notice-window plugin with a fixed Guid identity and descriptive info built in
 * the constructor. The host calls Init first. Init stores the framework, creates the notice window
 * under an id built from the same Guid, and asks the framework to show it. PostPluginsLoadedInit
 * then registers an automation wrapper around that window. Closing always allows shutdown.
 * GetAppPlugin finds a stored instance in the current app's data repository.
 */
using System;
using System.Reflection;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Framework.NoticeWindow;

namespace NorleNo.Common.CyNoticeWindow
{
    public class CyNoticeWindowPlugin : ICyPlugin
    {
        #region Private Vars
        /// <summary>
        /// One Guid serves as the plugin info identity, the window's unique id and the repository
        /// lookup key, so changing it changes all three.
        /// </summary>
        private static readonly Guid m_guid = new Guid("44D3D453-9474-4f2b-B928-4356F496BEF0");
        private CyPluginInfo m_info = null;

        private WellaTo m_framework = null;

        private CyNoticeWindow m_wnd = null;
        #endregion

        #region Constructor
        public CyNoticeWindowPlugin()
        {
            m_info = new CyPluginInfo(typeof(CyNoticeWindowPlugin),
                                        m_guid,
                                        CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                                        "Notice Window",
                                        "Contoso Devices",
                                        "The Notice Window displays notices (status messages / errors with managed lifetimes).");
        }
        #endregion

        #region Properties
        public CyPluginInfo PluginInfo
        {
            get
            {
                return m_info;
            }
        }
        public CyNoticeWindow NoticeWindow
        {
            get
            {
                // Null until Init has run.
                return m_wnd;
            }
        }
        #endregion

        #region ICyPlugin members
        public void Init(WellaTo framework)
        {
            m_framework = framework;

            CyUniqueID id = new CyUniqueID("CyNoticeWindow", m_guid, "Notice Window");

            m_wnd = new CyNoticeWindow(m_framework, id, resources.ErrWinText);

            m_framework.RequestVisible(m_wnd);
        }
        public void PostPluginsLoadedInit()
        {
            // Skips registration if Init was never called, since the framework and window would
            // still be null.
            if (m_framework != null)
            {
                m_framework.AutomationApp.RegisterNoticeWindow(new CyAutoFwkNoticeWindow(m_framework, NoticeWindow));
            }
        }
        public CyClosingResult Closing()
        {
            return CyClosingResult.Ok;
        }
        public void Closed()
        {
        }
        #endregion

        /// <summary>
        /// Returns the plugin instance stored in the current app's data repository
        /// </summary>
        public static CyNoticeWindowPlugin GetAppPlugin()
        {
            CyApp app = CyApp.GetCurrentApp();
            if (app != null)
            {
                object obj;

                // The key is the Guid's default string form: lowercase hex with hyphens.
                if (app.DataRepository.TryGetValue(m_guid.ToString(), out obj))
                {
                    // Yields null if the stored object is not this plugin type.
                    return obj as CyNoticeWindowPlugin;
                }
            }

            return null;
        }
    }
}
