using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Platforms {
    /// <summary>
    /// The real view assembler settings for the MDK
    /// </summary>
    // Associates a type mapping guid with this type
    [CyTypeMapperAttribute]
    [Guid("9E09DA11-BF64-4b34-A05A-98EF02D5BB5E")]
    public class CyRVMDKAsmSettings : CyRVARMAsmSettings {

        /// <summary>
        /// Passes the processor-specific command-line arguments through to the RealView assembler
        /// settings.
        /// </summary>
        public CyRVMDKAsmSettings(IEnumerable<string> processorArgs) : base(processorArgs) {
        }

        /// <summary>
        /// Copy constructor, relied on when settings are cloned.
        /// </summary>
        public CyRVMDKAsmSettings(CyRVMDKAsmSettings orig) : base(orig) {
        }
    }
}
