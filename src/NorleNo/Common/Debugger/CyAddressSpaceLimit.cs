namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// A range of device memory and the access restrictions that apply to it.
    /// </summary>
    public class CyAddressSpaceLimit
    {

        #region Types
        /// <summary>
        /// Values are single bits and may be combined, e.g. NO_READ | NO_WRITE is 0x03.
        /// </summary>
        [System.Flags]
        public enum CyLimitTypes
        {
            NO_READ = 0x01,
            NO_WRITE = 0x02,
            CLEAR_ON_READ = 0x04,
            CLEAR_ON_WRITE = 0x08,

            // Names the ARM hardware uses: flash is not written through memory writes, and
            // registers that must not be read (write only, or cleared by reading) are not read.
            FLASH = NO_WRITE,
            WriteOnly = NO_READ,
            NoRead = NO_READ
        }
        #endregion

        #region Member Variables
        public readonly NorleNo.Common.Base.CyAddrRange Range;
        public CyLimitTypes Limitation;
        #endregion

        #region Constructors

        public CyAddressSpaceLimit(ulong start, ulong size, CyLimitTypes limit)
        {
            Range = new NorleNo.Common.Base.CyAddrRange(start, size);
            Limitation = limit;
        }
        #endregion
    }
}
