/*
 * Pairs a completion callback with the caller's tag so both can be stored and later handed back
 * together. The two classes differ only in whether the callback also carries a data type. Both
 * fields are set once in the constructor.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger
{
    public class CyCallbackAssoc<Ttag>
    {
        public readonly CyCommandComplete<Ttag> Callback;
        public readonly Ttag ClientData;

        public CyCallbackAssoc(CyCommandComplete<Ttag> cb, Ttag client)
        {
            Callback = cb;
            ClientData = client;
        }
    }
    public class CyCallbackAssoc<Tdata, Ttag>
    {
        public readonly CyCommandComplete<Tdata, Ttag> Callback;
        public readonly Ttag ClientData;

        public CyCallbackAssoc(CyCommandComplete<Tdata, Ttag> cb, Ttag client)
        {
            Callback = cb;
            ClientData = client;
        }
    }
}
