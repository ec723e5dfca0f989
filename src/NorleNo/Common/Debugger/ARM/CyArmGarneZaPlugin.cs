/*
 * Registers a CyArmGarneZa debugger with the application's GarneZaPlugin when Init runs, and
 * unregisters it by its Guid when Closed runs, so Init must come before Closed. The constructor
 * builds the plugin's identity once, from a fixed Guid, the assembly version, and the resource
 * name, company and description. PostPluginsLoadedInit does nothing, and Closing never blocks
 * shutdown.
 */
using System;
using System.Reflection;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// Registers the Cortex-M debugger with the debugger plugin. It must be listed after
    /// GarneZaPlugin, whose Init creates the list of debuggers.
    /// </summary>
    public class CyArmGarneZaPlugin : ICyPlugin
    {
        private static readonly Guid m_guid = new Guid("{8D2E5A17-4B6C-4E0F-A391-7C5D2B8E6F14}");

        private CyArmGarneZa m_debugger;

        public CyArmGarneZaPlugin()
        {
            PluginInfo = new CyPluginInfo(typeof(CyArmGarneZaPlugin), m_guid,
                CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                resource.PluginName, resource.PluginCompany, resource.PluginDesc);
        }

        public CyPluginInfo PluginInfo { get; private set; }

        public void Init(WellaTo framework)
        {
            m_debugger = new CyArmGarneZa();
            GarneZaPlugin.GetAppPlugin().RegisterDebugger(m_debugger);
        }

        public void PostPluginsLoadedInit()
        {
        }

        public CyClosingResult Closing()
        {
            return CyClosingResult.Allow;
        }

        public void Closed()
        {
            GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
            // The debugger is unregistered only while the application plugin and its debugger list
            // still exist.
            if (plugin != null && plugin.Debuggers != null)
            {
                plugin.UnRegisterDebugger(m_debugger.Guid);
            }
        }
    }
}
