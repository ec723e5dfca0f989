
/*
 * Declares CyPad, which has an empty constructor and a nested two-member DieType enum.
 */
namespace NorleNo.Common.Db.DeviceDb
{
    public class CyPad
    {
        public CyPad()
        {
        }

        public enum DieType
        {
            DT_ILLEGAL,
            DT_ZZZ
        }
    }
}
