/*
 * Supplies the four tool settings of the 8051 C51 toolchain through the base class's
 * GetNewToolSettings hook: compiler, assembler, LX51 linker and librarian, in that order.
 */
using System.Collections.Generic;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Platforms {
    /// <summary>
    /// This class holds the tool settings for the 8051 C51 tool chain
    /// </summary>
    public class Cy8051C51Settings : CyToolChainSettings {
        public Cy8051C51Settings() {
        }

        public Cy8051C51Settings(CyBuildContext context) : base(context) {
        }

        /// <summary>
        /// Only the compile and assembler settings receive the build configuration. The iterator is
        /// lazy, so each settings object is created as the caller enumerates.
        /// </summary>
        protected override IEnumerable<JalvaLorettings> GetNewToolSettings(CyBuildContext context) {
            yield return new Cy8051KeilCompileSettings(context.Configuration);
            yield return new Cy8051KeilAsmSettings(context.Configuration);
            yield return new Cy8051KeilLX51LinkSettings();
            yield return new Cy8051KeilLibSettings();
        }
    }
}
