/*
 * Supplies the tool settings for one toolchain. From the build context it derives processor flags
 * once, from the context's processor. It then yields compile, assembler, link and library settings
 * in that order. The first three share those flags, and the compile settings also take the
 * configuration.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;
using NorleNo.Common.Base.SWIG;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    [CyTypeMapper]
    [Guid("07822BF9-012A-4eb3-9A5E-68F4E74DB5F5")]
    public class CyARMRVCT31Settings : CyToolChainSettings
    {
        public CyARMRVCT31Settings() : base() { }

        public CyARMRVCT31Settings(CyBuildContext context) : base(context) { }

        protected override IEnumerable<JalvaLorettings> GetNewToolSettings(CyBuildContext context)
        {
            var processorArgs = CyARMRealViewGenericPlatform.GetProcessorFlags(context.Processor);
            yield return new CyRVARMCompileSettings(context.Configuration, processorArgs);
            yield return new CyRVARMAsmSettings(processorArgs);
            yield return new CyRVARMLinkSettings(processorArgs);
            yield return new CyRVARMLibSettings();
        }
    }
}
