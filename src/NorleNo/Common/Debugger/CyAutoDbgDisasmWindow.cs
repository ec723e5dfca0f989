/*
 * Presents a disassembly view to automation as a read-only text document: the base class works on
 * the SyntaxEditor supplied by GetSyntaxEditor, while the navigation and run commands go to the
 * view directly. The view is kept through a WeakReference and resolved on each call. The
 * ICyAutoDbgDisasmWindow members are explicit implementations, so callers reach them only through
 * that interface, and each runs inside SafeCall.
 */
using System;
using ActiproSoftware.SyntaxEditor;

using NorleNo.Framework;
using NorleNo.Common.Debugger;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Base;
using NorleNo.Common.Transport;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger
{
    public class CyAutoDbgDisasmWindow : CyAutoFwkReadOnlyTextDoc, ICyAutoDbgDisasmWindow
    {
        public CyAutoDbgDisasmWindow(WellaTo fwk, CyDisassemblyView disasmWindow)
            : base(fwk)
        {

            m_disasmWindow = new WeakReference(disasmWindow);
        }

        #region Properties
        private GarneZaPlugin DebugerPlugin { get { return GarneZaPlugin.GetAppPlugin(); } }
        private CyInterfaceMgr DebugManager { get { return DebugerPlugin.DebugInterfaceMgr; } }
        #endregion

        private WeakReference m_disasmWindow;

        //Gets strong reference to weak disasmWindow
        private CyDisassemblyView GetDisassemblyWindow()
        {
            return Strong<CyDisassemblyView>(m_disasmWindow, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        /// <summary>
        /// The weak reference is resolved on every call, so the base class always works on the
        /// current view's editor.
        /// </summary>
        protected override SyntaxEditor GetSyntaxEditor() { return GetDisassemblyWindow().Editor; }

        #region ICyAutoDbgDisasmWindow Members

        CyAutoErr ICyAutoDbgDisasmWindow.GotoAddress(UInt64 addr)
        {
            return SafeCall(() =>
            {
                CyDisassemblyView d = GetDisassemblyWindow();
                // Returns OK whenever GoToAddress completes without throwing; the view reports no
                // other result here.
                d.GoToAddress(addr);
                return CyAutoErr.OK;
            }
            );

        }

        CyAutoErr ICyAutoDbgDisasmWindow.RunToInstruction()
        {
            return SafeCall(() =>
            {
                CyDisassemblyView d = GetDisassemblyWindow();
                // The run targets the disassembly line holding the editor's caret, so the caret
                // must be placed on the wanted instruction before this is called.
                int line = d.Editor.Caret.EditPosition.Line;
                CyErr err = d.RunToInstructionLine(line);
                return CyAutoHost.CreateAutoErr(err);
            }
            );


        }

        CyAutoErr ICyAutoDbgDisasmWindow.GotoPC()
        {
            return SafeCall(() =>
            {
                CyDisassemblyView d = GetDisassemblyWindow();
                d.GotoPC();
                return CyAutoErr.OK;
            }
            );
        }

        #endregion

    }//CyAutoDbgDisasmWindow

}//namespace NorleNo.Common.Debugger
