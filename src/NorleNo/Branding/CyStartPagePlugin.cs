using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

using ActiproSoftware.UIStudio.Dock;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt;
using NorleNo.Framework;
using NorleNo.Framework.Properties;

namespace NorleNo.Branding
{
    /// <summary>
    /// Shows the start page (CyStartPageControl) as a tabbed document when the program starts,
    /// if Tools > Options asks for it, keeps its list of recent projects up to date, and handles
    /// the commands its kit nodes raise (open a kit project, copy a kit and open the copy).
    /// </summary>
    public class CyStartPagePlugin : ICyPlugin, ICyCommandTarget
    {
        private static readonly Guid m_guid = new Guid("0C7E5B2A-9D41-4F8E-A6B3-2E1D7C94F5A8");

        /// <summary>Opens the project given in the command's Tag.</summary>
        public static readonly CyCommandID OpenPrjId = CyCommandID.ObtainID("Start Page", "Open Project");

        /// <summary>Copies the kit project given in the command's Tag and opens the copy.</summary>
        public static readonly CyCommandID CloneAndOpenPrjId = CyCommandID.ObtainID("Start Page", "Copy And Open Project");

        private readonly CyPluginInfo m_info;
        private WellaTo m_framework;
        private CyStartPageControl m_control;
        private CyToolWindow m_window;

        public CyStartPagePlugin()
        {
            m_info = new CyPluginInfo(typeof(CyStartPagePlugin), m_guid,
                CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                "Start Page", "Galdenia Semiconductor", "The Start Page lists recent projects, kits and links.");
        }

        public CyPluginInfo PluginInfo
        {
            get { return m_info; }
        }

        /// <summary>The start page, once shown.</summary>
        public CyStartPageControl StartPage
        {
            get { return m_control; }
        }

        public void Init(WellaTo framework)
        {
            m_framework = framework;
            CyButtonCommand.Obtain(framework, OpenPrjId, "Open Project");
            CyButtonCommand.Obtain(framework, CloneAndOpenPrjId, "Copy And Open Project");
            framework.RegisterCommandHandler(OpenPrjId, this, (s, e) => m_control.OpenPrjClicked(e));
            framework.RegisterCommandHandler(CloneAndOpenPrjId, this, (s, e) => m_control.CloneAndOpenPrjClicked(e));
        }

        public void PostPluginsLoadedInit()
        {
            if (m_framework != null && CyApp.GetCurrentApp().IsGraphical
                && CyApp.AquireSettings<CyDocumentManagerSettings>().ShowStartPageAtStartup)
            {
                // Once the start is done: the saved window layout, applied after the plugins load,
                // closes a start page it lists as closed.
                CyApp.GetCurrentApp().BeginInvoke(new MethodInvoker(Show));
            }
        }

        /// <summary>Shows the start page, creating it the first time.</summary>
        public void Show()
        {
            if (m_window == null)
            {
                m_control = new CyStartPageControl(m_framework);
                m_control.Dock = DockStyle.Fill;
                m_window = new CyToolWindow(m_framework, new CyUniqueID("CyStartPage", m_guid, "Start Page"), "Start Page", m_control);
                m_window.GlobalDefaultDockInfo = new CyDefaultDockInfo(ToolWindowState.TabbedDocument);
                m_window.InitializeDefaultGlobalDock();
                CyApp.AquireSettings<CyPrjMgmtSettings>().PropertyChanged += PrjMgmtSettingsChanged;
                UpdateRecentProjects();
            }
            m_framework.RequestVisible(m_window);
            m_window.UserActivate();
        }

        private void PrjMgmtSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "RecentPrjs")
            {
                UpdateRecentProjects();
            }
        }

        private void UpdateRecentProjects()
        {
            m_control.UpdateRecentPrjsList(CyApp.AquireSettings<CyDocumentManagerSettings>().NumRecentFiles,
                CyApp.AquireSettings<CyPrjMgmtSettings>().RecentPrjs);
        }

        public CyClosingResult Closing()
        {
            return CyClosingResult.Allow;
        }

        public void Closed()
        {
            if (m_control != null)
            {
                CyApp.AquireSettings<CyPrjMgmtSettings>().PropertyChanged -= PrjMgmtSettingsChanged;
            }
        }

        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            handler(sender, e);
        }

        /// <summary>The kit commands work once the start page exists.</summary>
        public bool IsValid(CyCommandID commandId)
        {
            return m_control != null;
        }

        public static CyStartPagePlugin GetAppPlugin()
        {
            CyApp app = CyApp.GetCurrentApp();
            object plugin;
            if (app != null && app.DataRepository.TryGetValue(m_guid.ToString(), out plugin))
            {
                return plugin as CyStartPagePlugin;
            }
            return null;
        }
    }
}
