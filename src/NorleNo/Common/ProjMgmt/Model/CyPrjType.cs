/*
 * Project kinds, design or library, with ZZZ as the last member.
 */
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.Model
{
    public enum CyPrjType
    {
        DESIGN,
        LIBRARY,
        ZZZ
    }
}
