using System.Collections.Generic;

using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.Common.ProjMgmt.Toolchains.GlobalSettings;

namespace NorleNo.Device.FitLib.Tools
{
    /// <summary>
    /// The fitter of the M0S8 architecture: its build settings page and its design-wide
    /// resources; the build runs the common front end.
    /// </summary>
    public class CyM0S8Fitter : EvreRenFrontEnd
    {
        public CyM0S8Fitter(ICyResourceFactory factory)
            : base(factory)
        {
        }

        public override EvreRenSettings CreateSettings()
        {
            return new EvreRenSettings(new List<CyToolChainSetting> { EvreRenSettings.CreateSkipCodeGenSetting() });
        }
    }
}
