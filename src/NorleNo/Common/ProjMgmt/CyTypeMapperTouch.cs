/*
 * Holds a single static method, Touch, whose body is empty.
 */
namespace NorleNo.Common.ProjMgmt
{
    public static class CyTypeMapperTouch
    {
        public static void Touch()
        {

        }
    }
}
