/*
 * Design-rule check levels; NONE is the zero default.
 */
namespace NorleNo.Common.ProjMgmt.PDL
{
    public enum CyPdlDRCErroLevel
    {
        NONE,
        INCOMPATIBLE,
        MAYBEINCOMPATIBLE,
        NOTFOUND
    }
}
