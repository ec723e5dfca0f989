/*
 * Outcomes of up-to-date checks, with TimeStampFromFuture kept separate from OutOfDate.
 */
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    public enum CyPrjMgmtBuildStatus
    {
        UpToDate,
        OutOfDate,
        TimeStampFromFuture
    };
}
