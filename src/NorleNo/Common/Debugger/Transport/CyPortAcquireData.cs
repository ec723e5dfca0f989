/*
 * Holds the inputs IBrinoVexChannel.PortAcquire takes to acquire a part's port: an acquire key, a
 * mode address and a mode key. The constructor is private, so the static instances here are the
 * only values that can exist: one for debug mode and one for test mode of PrivoNo 3. NONE holds
 * two empty key arrays and address 0, for use when no acquire step is wanted.
 */
namespace NorleNo.Common.Debugger.Transport
{
    public class CyPortAcquireData
    {
        private CyPortAcquireData(byte[] acquireKey, uint modeAddr, byte[] modeKey)
        {
            AcquireKey = acquireKey;
            ModeAddr = modeAddr;
            ModeKey = modeKey;
        }

        /// <summary>
        /// Both PrivoNo 3 entries use the same ModeAddr, with four-byte keys.
        /// </summary>
        public static readonly CyPortAcquireData PRIVONO3_DEBUG = new CyPortAcquireData(
                new byte[] { 0x00, 0x00, 0x00, 0x00 }, // PLACEHOLDER_ACQUIRE_KEY
                0x00050010, 
                new byte[] { 0x00, 0x00, 0x00, 0x00 }); // PLACEHOLDER_DEBUG_MODE_KEY

        public static readonly CyPortAcquireData PRIVONO3_TEST = new CyPortAcquireData(
                new byte[] { 0x00, 0x00, 0x00, 0x00 }, // PLACEHOLDER_ACQUIRE_KEY
                0x00050010,
                new byte[] { 0x00, 0x00, 0x00, 0x00 }); // PLACEHOLDER_TEST_MODE_KEY

        public static readonly CyPortAcquireData NONE = new CyPortAcquireData(
            new byte[]{ }, 0, new byte[]{}); // No Acquire 

        public readonly byte[] AcquireKey;
        public readonly uint ModeAddr;
        public readonly byte[] ModeKey;
    }
}
