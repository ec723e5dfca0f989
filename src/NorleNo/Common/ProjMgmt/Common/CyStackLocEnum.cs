/*
 * Enumerates two stack locations: Internal as 0 and External as 1.
 */
namespace NorleNo.Common.ProjMgmt.Common
{
    public enum CyStackLocEnum
    {
        Internal = 0,
        External = 1
    }
}
