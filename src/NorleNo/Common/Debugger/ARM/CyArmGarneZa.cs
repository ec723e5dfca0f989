using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Transport;
using NorleNo.Framework;
using NorleNo.Framework.FontColor;

namespace NorleNo.Common.Debugger.ARM
{
    /// <summary>
    /// The debugger for devices with a Cortex-M core: a GDB backend through the project's remote
    /// stub, and the Cortex-M cores found on SWD/JTAG chains as its targets.
    /// </summary>
    public class CyArmGarneZa : GarneZa
    {
        private static readonly Guid DEBUGGER_GUID = new Guid("{3F0B6C2E-7A41-4C5D-9E83-1B2A4D6F8C90}");

        private static readonly CyDcProcessorType[] SUPPORTED_PROCESSORS =
        {
            CyDcProcessorType.CortexM0, CyDcProcessorType.CortexM0p, CyDcProcessorType.CortexM3,
            CyDcProcessorType.CortexM4, CyDcProcessorType.CortexM7,
        };

        public CyArmGarneZa()
            : base(DEBUGGER_GUID, new CyArmCortexMGdbBackend(), new CyArmGarneZaFrontend())
        {
        }

        public override bool IsSupported(ICyDcDevice device)
        {
            return device != null && device.UsableProcessors.Any(p => SUPPORTED_PROCESSORS.Contains(p.Type));
        }

        /// <summary>
        /// Replaces each ARM core the transport found (debug port or Cortex-M0/M0+ ID) with a
        /// Cortex-M target, named after the device whose silicon ID the core's device holds.
        /// </summary>
        public override void TryRefineTargets(IList<IBrinoVexTarget> targets)
        {
            for (int i = 0; i < targets.Count; i++)
            {
                IBrinoVexTarget target = targets[i];
                if (target == null || target is ICySupportedTarget || !IsArmCore(target.SiliconID))
                {
                    continue;
                }
                int index = target is ICyJtagTarget ? ((ICyJtagTarget)target).Index : 0;
                uint galdeniaSiliconID;
                if (CyArmCortexMTarget.ReadGaldeniaSiliconID(target.Channel, index, target.SiliconID, out galdeniaSiliconID).IsOk)
                {
                    targets[i] = new CyArmCortexMTarget(target.Channel, index, target.SiliconID, galdeniaSiliconID);
                }
            }
        }

        private static bool IsArmCore(uint siliconID)
        {
            return (siliconID & CyKnownDevices.ARM_DAP_MASK) == CyKnownDevices.ARM_DAP_ID ||
                siliconID == CyKnownDevices.ARM_CM0_ID || siliconID == CyKnownDevices.ARM_CM0P_ID;
        }
    }

    /// <summary>
    /// The user interface half of the Cortex-M debugger: the debug windows and commands belong to
    /// the debugger plugin (CyInterfaceMgr); this keeps what it is attached to for the session.
    /// </summary>
    public class CyArmGarneZaFrontend : IGarneZaFrontend
    {
        public WellaTo Framework { get; private set; }
        public CyInterfaceMgr InterfaceMgr { get; private set; }
        public ZalroVioHardwareMgr HardwareMgr { get; private set; }
        public CyBackendWrapper BackendWrapper { get; private set; }
        public IGarneZaBackend Backend { get; private set; }

        public CyErr Attach(WellaTo framework, CyInterfaceMgr interfaceMgr, ZalroVioHardwareMgr hwMgr, CyBackendWrapper backendWrapper, IGarneZaBackend backend)
        {
            Framework = framework;
            InterfaceMgr = interfaceMgr;
            HardwareMgr = hwMgr;
            BackendWrapper = backendWrapper;
            Backend = backend;
            return CyErr.Ok;
        }

        public CyErr Detach()
        {
            Framework = null;
            InterfaceMgr = null;
            HardwareMgr = null;
            BackendWrapper = null;
            Backend = null;
            return CyErr.Ok;
        }

        public IEnumerable<ICyFontColorSettings> GetColorSettings()
        {
            return new ICyFontColorSettings[0];
        }
    }
}
