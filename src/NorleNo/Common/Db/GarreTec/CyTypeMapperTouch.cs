/*
 * Declares a static Touch method whose empty body does nothing.
 */
namespace NorleNo.Common.Db.GarreTec
{
    public static class CyTypeMapperTouch
    {
        public static void Touch()
        {
        }
    }
}
