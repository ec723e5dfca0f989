/*
 * Supplies sequential uint values, starting at 1, from one static counter.
 */
namespace NorleNo.Gde.Common
{
    public static class SerialNumber
    {
        private static uint _value;
        public static uint NewValue()
        {
            return ++_value;
        }
    }

}
