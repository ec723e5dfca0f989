/*
 * A library settings type that adds no members to CyRVARMLibSettings, only its own Guid and
 * CyTypeMapper attributes. The copy constructor passes the original straight to the base copy
 * constructor.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt;
using System.Runtime.InteropServices;


namespace NorleNo.Common.ProjMgmt.Platforms
{
    [CyTypeMapper]
    [Guid("23A5686A-4361-4215-A0F1-E521BA6AE2E4")]
    public class CyRVMDKLibSettings : CyRVARMLibSettings
    {
        public CyRVMDKLibSettings()
        {

        }

        public CyRVMDKLibSettings(CyRVMDKLibSettings orig) : base(orig) { }        
    }
}
