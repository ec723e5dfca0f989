/*
 * Plugin that creates the notice window during Init and makes it available to the rest of the
 * program. After all plugins load, it registers an automation wrapper around that window.
 * GetAppPlugin finds the loaded instance by looking up this plugin's GUID string in the
 * application's data repository.
 */
using System;

using NorleNo.Common.Base;
using System.Reflection;

namespace NorleNo.Framework.NoticeWindow
{
  /// <summary>
  /// Plugin entry point
  /// </summary>
  public class CyNoticeWindowPlugin : ICyPlugin
  {
    private static readonly Guid m_guid = new Guid("44D3D453-9474-4f2b-B928-4356F496BEF0");

    private CyPluginInfo m_info;
    private WellaTo m_framework;
    private CyNoticeWindow m_wnd;

    public CyNoticeWindowPlugin()
		{
      // The version comes from the assembly that contains this class.
      m_info = new CyPluginInfo(typeof(CyNoticeWindowPlugin), m_guid, CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())), "Notice Window", "Galdenia Semiconductor", "The Notice Window displays notices (status messages / errors with managed lifetimes).");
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

    public void Init(WellaTo framework)
    {
      m_framework = framework;
      
      CyUniqueID wndId = new CyUniqueID("CyNoticeWindow", m_guid, "Notice Window");
      // The window id reuses the plugin GUID, so the window is tied to this plugin.
      m_wnd = new CyNoticeWindow(m_framework, wndId, resources.ErrWinText);

      m_framework.RequestVisible(m_wnd);
    }

    public void PostPluginsLoadedInit()
    {
      // Skipped if Init never ran, because there is then no framework or window to register.
      if (m_framework != null)
      {
        m_framework.AutomationApp.RegisterNoticeWindow(new CyAutoFwkNoticeWindow(m_framework, m_wnd));
      }
    }

    public CyClosingResult Closing()
    {
      // Closing is never blocked by this plugin.
      return CyClosingResult.Ok;
    }

    public void Closed()
    {
    }

    public static CyNoticeWindowPlugin GetAppPlugin()
    {
      object plugin;
      CyApp app = CyApp.GetCurrentApp();

      // Returns null when there is no current app, the key is missing, or the stored object is not
      // this type.
      if (app != null && app.DataRepository.TryGetValue(m_guid.ToString(), out plugin))
      {
        return (plugin as CyNoticeWindowPlugin);
      }

      return null;
    }

    #endregion



  }
}
