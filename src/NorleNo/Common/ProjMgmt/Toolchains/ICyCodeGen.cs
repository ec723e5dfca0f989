/*
 * CyPropertyPagesEnum gives every member, None included, a distinct single bit, so pages can be
 * combined. ICyCodeGen.GenerateCode returns a build status and hands back generated files,
 * references and dependencies through out parameters. ICyM0S8SRQuery returns chip protection
 * alongside a CyErr.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using System.Diagnostics;

namespace NorleNo.Common.ProjMgmt.Toolchains
{
    [Flags]
    public enum CyPropertyPagesEnum
    {
        None = 0x1,
        Customizer = 0x02,
        CodeGen = 0x04,
        Asm = 0x08,
        Compile = 0x10,
        LibGen = 0x20,
        Link = 0x40,
        Debug = 0x80
    };

    public interface ICyCodeGen
    {
        CyBuildStatus GenerateCode(CyPrjMgmtProject proj, CyBuildContext context, bool force, string codeGenDir, string depAnchor, ICyDcDevice device, ICyBuildProgressMonitor monitor, out CyPathDictionary<CyBuildItem> generatedFiles, out CyReferencePathDict referencedFiles, out CyFileDeps warpDeps, out IEnumerable<string> elabDeps);
    }

    public interface ICyM0S8SRQuery
    {
        CyErr GetChipProtection(out byte protection);
    }
}
