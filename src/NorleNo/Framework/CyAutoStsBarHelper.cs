/*
 * Status-bar info that carries a handler and an opaque client object. UpdateMessage stores the new
 * text in Message and then calls the handler with the client object and itself. It does nothing
 * when no handler is set, as with the parameterless constructor.
 */
using NorleNo.Common.Base;
using NorleNo.Extensions.Common;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    /// <summary>
    /// Helper that derivers from the CyAutoStsBarInfo class
    /// </summary>
    class CyAutoStsBarHelper : CyAutoStsBarInfo
    {
        internal CyAutoStsBarHandler Handler
        {
            get;
            set;
        }
        
        internal object ClientObject
        {
            get;
            set;
        }
        
        public CyAutoStsBarHelper(CyAutoStsBarHandler handler, object clientObj)
            : base(null)
        {
            Handler = handler;
            ClientObject = clientObj;
        }
        public CyAutoStsBarHelper() : this(null, null){}
 
        public void UpdateMessage(string msg)
        {
            if (Handler != null)
            {
                Message = msg;
                Handler(ClientObject, this);
            }
        }
    }
}
