/*
 * Three struct-return choices: SysDefault (0), Register (1) and Memory (2).
 */
namespace NorleNo.Common.ProjMgmt.Common
{
    public enum CyStructReturnEnum
    {
        SysDefault = 0,
        Register = 1,
        Memory = 2
    }
}
