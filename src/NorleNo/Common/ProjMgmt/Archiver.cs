/*
 * Declares the archive levels, the contract for an archived project path (validate it, copy it to
 * a destination while reporting a datasheet path, then clean up against the new project), and an
 * internal hook for testing auto-archiving.
 */
using System;
using ICSharpCode.SharpZipLib.Zip;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Common;
using NorleNo.Common.ProjMgmt.DWR;

namespace NorleNo.Common.ProjMgmt
{
    public enum CyArchiverLevel
    {
        DESIGN,
        TYPICAL,
        COMPLETE,
        BUNDLE
    }

    public interface ICyArchivedPrjPath
    {
        CyErr Validate();

        CyRsltOrErr<String> CopyTo(String dst, out String datasheetPath);

        void Cleanup(CyPrjMgmtProject newProj);
    }

    internal interface ICyAutoArchiverTester
    {
        Boolean AutoArchive(CyPrjMgmtWrkspc wksp);
        void DeleteBackupFolder(CyPrjMgmtWrkspc wksp);
    }

}
