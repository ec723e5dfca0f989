/*
 * Wraps a debugger address for automation clients, exposing its offset and its address space
 * through ICyAutoDbgAddr. The address is held only through a weak reference. Each property getter
 * resolves it through GetAddress inside SafeCallCustom, so every read works on the current
 * underlying object.
 */
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// A debug address from the debugger
    /// </summary>
    public class CyAutoDbgAddress : CyAutoBase, ICyAutoDbgAddr
    {
        #region Constructors and Initilizers

        public CyAutoDbgAddress(WellaTo fwk, ZalroVioAddress address)
            : base(fwk)
        {
            // The weak reference does not keep the address alive, so once it is collected,
            // GetAddress can no longer return it.
            m_address = new System.WeakReference(address);
        }

        private ZalroVioAddress GetAddress()
        {
            return base.Strong<ZalroVioAddress>(m_address, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        private System.WeakReference m_address;

        #endregion

        #region ICyAutoDbgAddr Members

        public ICyAutoDbgAddrSpace AddressSpace
        {
            get
            {
                return base.SafeCallCustom<ICyAutoDbgAddrSpace>(delegate()
                {
                    WellaTo fwk = base.GetFramework();
                    ZalroVioAddress addr = GetAddress();
                    // Each read builds a new address-space wrapper, so repeated reads return
                    // distinct objects.
                    return new CyAutoDbgAddressSpace(fwk, addr.AddressSpace);
                });
            }
        }

        public uint Offset
        {
            get
            {
                return base.SafeCallCustom<uint>(delegate()
                {
                    ZalroVioAddress addr = GetAddress();
                    return addr.Offset;
                });
            }
        }

        #endregion
    }
}
