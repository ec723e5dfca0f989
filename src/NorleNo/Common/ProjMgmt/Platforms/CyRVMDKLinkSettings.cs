/*
 * Uses the ARM linker settings unchanged under a separate type with its own GUID; both
 * constructors forward to the base, and the copy constructor lets the inherited Clone find a
 * match.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Platforms
{
    [CyTypeMapper]
	[System.Runtime.InteropServices.Guid("02FA6E5B-2A9C-4dde-B413-CD2FF53230BB")]
    public class CyRVMDKLinkSettings : CyRVARMLinkSettings
    {
        public CyRVMDKLinkSettings(IEnumerable<string> processorArgs) : base(processorArgs){}
        public CyRVMDKLinkSettings(CyRVMDKLinkSettings orig) : base(orig){ }
    }
}
