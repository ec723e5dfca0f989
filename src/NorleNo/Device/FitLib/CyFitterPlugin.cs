using System;
using System.Reflection;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt;
using NorleNo.Device.FitLib.DesignWideResources;
using NorleNo.Device.FitLib.DesignWideResources.Resources;
using NorleNo.Device.FitLib.Tools;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib
{
    /// <summary>
    /// Joins the fitter library to the program: opens design-wide resources files (.cydwr) in
    /// their editor, registers the M0S8 fitter (and with it the design-wide resources of M0S8
    /// projects) with the project manager once the device catalog is loaded, and adds the
    /// resource meter and memory usage windows to the View menu.
    /// It comes after the device catalog and project manager plugins in the plugin list.
    /// </summary>
    [Guid("3C0B6E52-91D4-4A7F-8E25-6F1D2B7A4C90")]
    public class CyFitterPlugin : ICyPlugin
    {
        private const string ARCHITECTURE_M0S8 = "M0S8";

        private WellaTo m_framework;
        private CyResourceWindowHardware m_resourceMeter;
        private CyResourceWindowMemory m_memoryUsage;

        public CyFitterPlugin()
        {
            PluginInfo = new CyPluginInfo(typeof(CyFitterPlugin), typeof(CyFitterPlugin).GUID,
                                          CyPluginInfo.GetAssemblyVersion(Assembly.GetAssembly(GetType())),
                                          "Fitter", "Galdenia Semiconductor", "Fitter and design-wide resources");
        }

        public CyPluginInfo PluginInfo { get; private set; }

        public void Init(WellaTo framework)
        {
            // The .cydwr editor factory is registered by the design editor's plugin (ValleRixPlugin).
            m_framework = framework;
        }

        public void PostPluginsLoadedInit()
        {
            CyDcPlugin catalogPlugin = CyDcPlugin.GetAppPlugin();
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
            if (catalogPlugin != null && catalogPlugin.DeviceCatalog != null && prjMgr != null)
            {
                ICyDcHardwareArchitecture arch = catalogPlugin.DeviceCatalog.GetHardwareArchitecture(ARCHITECTURE_M0S8);
                if (arch != null)
                {
                    prjMgr.RegisterFitter(arch, new CyM0S8Fitter(new CyM0S8ResourceFactory(m_framework)));
                }
            }
            if (prjMgr != null)
            {
                prjMgr.RegisterPinImageProvider(new CyPinImageProvider());
            }

            if (m_framework != null && prjMgr != null)
            {
                m_resourceMeter = new CyResourceWindowHardware(m_framework);
                m_memoryUsage = new CyResourceWindowMemory(m_framework);
                RegisterShowCommand(CyResourceWindowHardware.ResourceMeterId, m_resourceMeter);
                RegisterShowCommand(CyResourceWindowMemory.MemoryUsageId, m_memoryUsage);
            }
        }

        private void RegisterShowCommand(CyCommandID id, CyToolWindow window)
        {
            m_framework.RegisterCommandHandler(id, window, (sender, e) =>
            {
                m_framework.RequestVisible(window);
                window.UserActivate();
            });
        }

        public CyClosingResult Closing()
        {
            return CyClosingResult.Allow;
        }

        public void Closed()
        {
        }

        /// <summary>The datasheet's pin layout: the pin editor's diagram of the project's package.</summary>
        private class CyPinImageProvider : NorleNo.Common.ProjMgmt.DatasheetGen.ICyPinImageProvider
        {
            public NorleNo.Common.GdeGfxlib.CyCanvas GetImage(NorleNo.Common.ProjMgmt.DWR.CyDWRMgr dwrMgr)
            {
                return NorleNo.Device.FitLib.DesignWideResources.Pins.CyPinEditor.PopulatePinCanvas(dwrMgr);
            }
        }
    }
}
