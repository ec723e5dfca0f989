/*
 * A debugger frontend attaches to the framework, the interface and hardware managers, a backend
 * and its wrapper, detaches again, and supplies its font and color settings.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Framework.FontColor;

namespace NorleNo.Common.Debugger.Extensions.Debugger {
    public interface IGarneZaFrontend {
        CyErr Attach(WellaTo framework, CyInterfaceMgr interfaceMgr, ZalroVioHardwareMgr hwMgr, CyBackendWrapper backendWrapper, IGarneZaBackend backend);
        CyErr Detach();
        IEnumerable<ICyFontColorSettings> GetColorSettings();
    }
}
