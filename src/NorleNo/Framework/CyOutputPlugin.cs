/*
 * Builds the Output tool window in Init, adds the pane that collects the program's messages, and
 * wraps that pane in a display registered with the application's message manager. It then asks the
 * framework to show the window. Registration with automation is delayed until
 * PostPluginsLoadedInit, and only happens when Init has stored the framework. GetAppPlugin finds
 * the instance in the application's data repository, keyed by the GUID string.
 */
using System;
using System.Reflection;

using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    /// <summary>
    /// Creates the Output tool window, gives it the pane that shows the program's messages, and
    /// registers it with automation. Other parts find it through GetAppPlugin().OutputWindow and
    /// add their own panes (build, debug).
    /// </summary>
    public class CyOutputPlugin : ICyPlugin
    {
        /// <summary>
        /// Serves as the plugin's identity, the window's unique ID and the repository key that
        /// GetAppPlugin looks up.
        /// </summary>
        private static readonly Guid m_guid = new Guid("E2A4F0B8-6C3D-4B1E-9F27-3A5D8C1E7B40");
        private readonly CyPluginInfo m_info;
        private WellaTo m_framework;
        private CyOutputToolWindow m_window;
        private CyStsMsgDispOutputLog m_display;

        public CyOutputPlugin()
        {
            m_info = new CyPluginInfo(typeof(CyOutputPlugin), m_guid,
                CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                "Output Window", "Galdenia Semiconductor", "The Output Window shows the messages of the program, the build and the debugger.");
        }

        public CyPluginInfo PluginInfo
        {
            get { return m_info; }
        }

        /// <summary>The output window, created by Init.</summary>
        public CyOutputToolWindow OutputWindow
        {
            get { return m_window; }
        }

        public void Init(WellaTo framework)
        {
            m_framework = framework;
            m_window = new CyOutputToolWindow(framework, new CyUniqueID("CyOutputToolWindow", m_guid, "Output"));

            // The pane is named after the enum member, which gives "All".
            CyOutputWindowPane pane = new CyOutputWindowPane(nameof(CyAutoFwkOutputDisplay.All));
            m_window.AddOutputLog(CyAutoFwkOutputDisplay.All, pane, true);
            m_display = new CyStsMsgDispOutputLog(pane);
            CyApp.GetCurrentApp().MessageManager.AddUnattenedDisplay(m_display);

            framework.RequestVisible(m_window);
        }

        public void PostPluginsLoadedInit()
        {
            if (m_framework != null)
            {
                // Skipped when Init never ran, because no window exists to register.
                m_framework.AutomationApp.RegisterOutputWindow(new CyAutoFwkOutputWindow(m_framework, m_window));
            }
        }

        public CyClosingResult Closing()
        {
            // Closing is never vetoed by this plugin.
            return CyClosingResult.Allow;
        }

        public void Closed()
        {
        }

        public static CyOutputPlugin GetAppPlugin()
        {
            CyApp app = CyApp.GetCurrentApp();
            object plugin;
            if (app != null && app.DataRepository.TryGetValue(m_guid.ToString(), out plugin))
            {
                return plugin as CyOutputPlugin;
            }
            // Returns null when there is no application, no entry under the key, or an entry of
            // another type.
            return null;
        }
    }
}
