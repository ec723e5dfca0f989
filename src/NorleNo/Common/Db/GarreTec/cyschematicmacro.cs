/*
 * Declares the event arguments and handler delegate for a symbol type change on an instance, an
 * interface that groups binding services, and a delegate for editing instance parameters.
 */
using System;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt.Library;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db;

namespace NorleNo.Common.Db.GarreTec
{
    public class CySymbolTypeChangedEvtArgs : EventArgs
    {
        public string OldValue { get; private set; }
        public string NewValue { get; private set; }
        public CyInst Sender { get; private set; }

        /// <summary>
        /// The constructor takes the new value first and the old value second, the reverse of the
        /// property order above.
        /// </summary>
        public CySymbolTypeChangedEvtArgs(string newVal, string oldVal, CyInst sender)
        {
            OldValue = oldVal;
            NewValue = newVal;
            Sender = sender;
        }

    };

    /// <summary>
    /// Exposes, as read-only properties, the library, block selector, type manager and block
    /// manager used for binding an instance.
    /// </summary>
    public interface ICyInstBindInfo
    {
        CyLibrary Library { get; }
        CyBlockSelector BlockSelector { get; }
        CyExprTypeMgr AggTypeMgr { get; }
        ICyBlockManager BlockManager { get; }
    };

    public delegate void CySymbolTypeChangedEvtHandler(object sender, CySymbolTypeChangedEvtArgs e);

    public delegate void EditInstParams(CyInst inst, bool handleUndoSeesion);
}
