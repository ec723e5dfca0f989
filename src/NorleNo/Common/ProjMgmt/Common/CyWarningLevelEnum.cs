/*
 * Three ordered warning levels, from None (0) through Low to High (2).
 */
namespace NorleNo.Common.ProjMgmt.Common
{
    public enum CyWarningLevelEnum
    {
        None = 0,
        Low = 1,
        High = 2
    }
}
