using NorleNo.Common.Debugger;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.Cache
{
    public class CyDisassemblyCacheAdapter :
        ICyCacheDataReader<CyCachedDisassembly, CyAddressLocation>
    {
        /// <summary>
        /// The underlying disassembly provider
        /// </summary>
        ICyDisassemblyProvider m_disassemblyProvider;

        /// <summary>
        /// Create the disassembly reader based on the provided disassembler
        /// </summary>
        /// <param name="disassemblyProvider">Disassembler to use</param>
        public CyDisassemblyCacheAdapter(ICyDisassemblyProvider disassemblyProvider)
        {
            m_disassemblyProvider = disassemblyProvider;
        }

        public CyErr Read<T>(CyAddressLocation loc, CyCommandComplete<CyCachedDisassembly, T> cb, T tag)
        {
            // Create assoc
            CyCallbackAssoc<CyCachedDisassembly, T> assoc = new CyCallbackAssoc<CyCachedDisassembly, T>(cb, tag);
            CyDisassemblyInfo<T> info = new CyDisassemblyInfo<T>(loc, assoc);

            // Read direct
            return m_disassemblyProvider.ReadDisassemblyDirect<CyDisassemblyInfo<T>>(loc.Start, loc.End + 1, RequestComplete<T>, info);
        }

        /// <summary>
        /// Callback for when disassembly completes
        /// </summary>
        /// <param name="status">status of read back from the server</param>
        private void RequestComplete<T>(CyCompletedCommandStatus<CyReturnedDisassembly, CyDisassemblyInfo<T>> status)
        {
            // This adapter does not look at the error. It builds the cache entry from the returned
            // data and passes both to the client callback.
            status.Tag.Assoc.Callback(new 
                CyCompletedCommandStatus<CyCachedDisassembly, T>(
                    status.Tag.Assoc.ClientData, 
                    status.Error, 
                    new CyCachedDisassembly(status.Data)
                )
            );
        }

        /// <summary>
        /// Internal state info
        /// </summary>
        private class CyDisassemblyInfo<T>
        {
            /// <summary>
            /// Location we are disassembling
            /// </summary>
            public readonly CyAddressLocation Loc;
            /// <summary>
            /// Client callback data
            /// </summary>
            public readonly CyCallbackAssoc<CyCachedDisassembly, T> Assoc;
            /// <summary>
            /// Read returned disassembly
            /// </summary>
            private CyCachedDisassembly m_data;

            /// <summary>
            /// Create info
            /// </summary>
            /// <param name="loc">The location to disassemble</param>
            /// <param name="assoc">Client callback info</param>
            public CyDisassemblyInfo(CyAddressLocation loc, CyCallbackAssoc<CyCachedDisassembly, T> assoc)
            {
                Loc = loc;
                Assoc = assoc;
            }

            /// <summary>
            /// Member access for future use
            /// </summary>
            public CyCachedDisassembly Data
            {
                get { return m_data; }
                set { m_data = value; }
            }
        }
    }
}
