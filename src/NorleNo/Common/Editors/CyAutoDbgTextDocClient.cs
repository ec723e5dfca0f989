using NorleNo.JalneMex;
using NorleNo.Framework;
using System;
using NorleNo.Common.Base;

namespace NorleNo.Common.Editors
{
    /// <summary>
    /// Provides automation debugger services for a text document editor
    /// </summary>
    public class CyAutoDbgTextDocClient : CyAutoFwkBase, ICyAutoDbgClient
    {
        /// <summary>
        /// create a new object of this type
        /// </summary>
        public CyAutoDbgTextDocClient(WellaTo fwk, CyFileEditor textDocEditor) :
            base(fwk)
        {
            // The editor is held weakly, so this automation client does not keep a closed editor
            // alive.
            m_client = new WeakReference(textDocEditor);
        }
        /// <summary>
        /// stores a weak reference to the owner of this client
        /// </summary>
        private WeakReference m_client;
        /// <summary>
        /// retrieve the strong reference from our weak reference
        /// </summary>
        private CyFileEditor GetFileEditor()
        {
            // The message given here is used when the editor has already been collected.
            return Strong<CyFileEditor>(m_client, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        #region ICyAutoDbgClient Members
        /// <summary>
        /// run to the debugger's current cursor location
        /// </summary>
        public CyAutoErr RunToCursor()
        {
            // Both calls run the editor action inside SafeCall and turn the editor's CyErr into an
            // automation error code for the scripting side.
            return SafeCall(() =>
            {
                CyFileEditor editor = GetFileEditor();
                CyErr err = editor.RunToCursor();
                return CyAutoHost.CreateAutoErr(err);
            });
        }
        /// <summary>
        /// change the next debugger instruction to the debugger's current cursor location
        /// </summary>
        public CyAutoErr SetNextInstruction()
        {
            return SafeCall(() =>
            {
                CyFileEditor editor = GetFileEditor();
                CyErr err = editor.SetNextInstruction();
                return CyAutoHost.CreateAutoErr(err);
            });
        }
        #endregion
    }
}
