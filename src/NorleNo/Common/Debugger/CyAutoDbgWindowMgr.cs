/*
 * Hands out automation wrappers for the debugger's windows. Each member reaches the plugin's debug
 * interface manager on demand and, inside SafeCall or SafeCallCustom, fetches a view from it. The
 * view is then wrapped either through its own CreateAutomationProxy or by constructing a CyAutoDbg
 * wrapper with the framework. Out parameters cannot be assigned inside an anonymous method, so
 * each getter fills a captured local and copies it out afterwards. The out value therefore stays
 * null whenever the delegate returns before reaching its assignment. Locals and register wrappers
 * are built from the framework alone, and component tool windows are found by instance name.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Common.Debugger.Extensions.Components;

namespace NorleNo.Common.Debugger
{
    public class CyAutoDbgWindowMgr : CyAutoFwkBase,ICyAutoDbgWindowMgr
    {
        public CyAutoDbgWindowMgr(WellaTo fwk) :
            base(fwk) { }

        GarneZaPlugin DebugerPlugin
        {
            get { return GarneZaPlugin.GetAppPlugin(); }
        }

        /// <summary>
        /// Resolved through the plugin on every access, so no manager reference is held between
        /// calls.
        /// </summary>
        CyInterfaceMgr DebugManager
        {
            get { return DebugerPlugin.DebugInterfaceMgr; }
        }

        #region ICyAutoDbgWindowMgr Members
        /// <summary>
        /// Read through SafeCallCustom rather than directly from the manager.
        /// </summary>
        public int WatchWindowCount
        {
            get
            {
                return SafeCallCustom(delegate()
                    {
                        return DebugManager.WatchWindowCount;
                    });
            }
        }

        /// <summary>
        /// windowNum is passed unchanged to the manager, and the view creates its own proxy, so
        /// this class does not check the index range itself.
        /// </summary>
        public CyAutoErr GetWatchWindow(int windowNum, out ICyAutoDbgWatchWindow watchWindow)
        {
            ICyAutoDbgWatchWindow autoWatchWindow = null;
            CyAutoErr result = SafeCall(delegate()
                {
                    CyWatchView watchView = DebugManager.GetWatchWindow(windowNum);
                    autoWatchWindow = watchView.CreateAutomationProxy();

                    return CyAutoErr.Ok;
                });
            watchWindow = autoWatchWindow;
            return result;
        }

        /// <summary>
        /// A new wrapper is built on each call and no view is looked up, so success depends only on
        /// the constructor.
        /// </summary>
        public CyAutoErr GetLocalsWindow(out ICyAutoDbgLocalsWindow localsWindow)
        {
            ICyAutoDbgLocalsWindow autoLocalsWindow = null;
            CyAutoErr result = SafeCall(delegate()
                {
                    autoLocalsWindow = new CyAutoDbgLocalsWindow(GetFramework());
                    return CyAutoErr.Ok;
                });
            localsWindow = autoLocalsWindow;
            return result;
        }

        /// <summary>
        /// The local is typed as the concrete class and assigned to the interface-typed out
        /// parameter after SafeCall.
        /// </summary>
        public CyAutoErr GetRegWindow(out ICyAutoDbgRegWindow regWindow)
        {
            CyAutoDbgRegWindow autoRegWindow = null;
            CyAutoErr result = SafeCall(delegate()
                {
                    autoRegWindow = new CyAutoDbgRegWindow(GetFramework());
                    return CyAutoErr.Ok;
                });
            regWindow = autoRegWindow;
            return result;
        }

        /// <summary>
        /// Names come back in the order ComponentInstances yields them, with any duplicates kept;
        /// they are the keys GetComponentToolWindow matches against.
        /// </summary>
        public IEnumerable<string> ComponentToolWindowNames
        {
            get 
            {
                IEnumerable<CyComponentInst> _compInstances = null;
                return SafeCallCustom(delegate()
                {
                    List<string> windowNames = new List<string>();
                    CyComponentDebugMgr CompDbgMgr = DebugManager.GetCompDbgMgr;
                    
                    _compInstances = CompDbgMgr.ComponentInstances;
                    foreach (CyComponentInst i in _compInstances)
                    {
                        windowNames.Add(i.Name);

                    }
                    return windowNames;
                });
            }
        }

        /// <summary>
        /// Searches the component instances linearly and wraps only the first one whose Name equals
        /// windowName; the comparison is an exact, case-sensitive string equality.
        /// </summary>
        public CyAutoErr GetComponentToolWindow(string windowName, out ICyAutoDbgCompToolWindow compWindow)
        {
            CyAutoErr err;
            ICyAutoDbgCompToolWindow _compWindow = null;
            IEnumerable<CyComponentInst> _compInstances = null;
            
            err = SafeCall(delegate()
            {
                CyComponentDebugMgr CompDbgMgr = DebugManager.GetCompDbgMgr;
                _compInstances = CompDbgMgr.ComponentInstances;
                
                foreach (CyComponentInst i in _compInstances)
                {
                    if (i.Name == windowName)
                    {
                        _compWindow = new CyAutoDbgCompToolWindow(this.GetFramework(),i);
                        return CyAutoErr.Ok;                        
                    }
                }

                // Reached only when no instance matched, so compWindow stays null alongside this
                // error.
                err = new CyAutoErr("Provide a valid component tool window name");
                return err;
            });
            compWindow = _compWindow; 
            return err;
        }

        /// <summary>
        /// Wraps whatever DisassemblyWindow returns from the manager; nothing here shows or focuses
        /// a window itself.
        /// </summary>
        public CyAutoErr ActivateDisassemblyWindow(out ICyAutoDbgDisasmWindow disasmWindow)
        {
            ICyAutoDbgDisasmWindow _disasmWindow = null;
            CyAutoErr err = SafeCall(delegate()
            {
                CyDisassemblyView disasmView = DebugManager.DisassemblyWindow;
                _disasmWindow = new CyAutoDbgDisasmWindow(GetFramework(),disasmView);

                return CyAutoErr.Ok;
            });
            disasmWindow = _disasmWindow;
            return err;
        }

        /// <summary>
        /// WindowCount is passed as-is to GetMemoryWindow, and the memory view builds the proxy
        /// returned as mgr.
        /// </summary>
        public CyAutoErr GetMemoryMgr(int WindowCount, out ICyAutoDbgMemoryMgr mgr)
        {
            ICyAutoDbgMemoryMgr _mgr = null;
            CyAutoErr err = SafeCall(delegate()
            {
                CyMemoryView memView = DebugManager.GetMemoryWindow(WindowCount);
                _mgr = memView.CreateAutomationProxy();
                return CyAutoErr.Ok;
            });

            mgr = _mgr;
            return err;
        }

        /// <summary>
        /// A new call stack wrapper is built around the manager's current view on each call.
        /// </summary>
        public CyAutoErr GetCallStackWindow(out ICyAutoDbgCallStackWindow stackWindow)
        {
            ICyAutoDbgCallStackWindow _stackWindow = null;
            CyAutoErr err = SafeCall(delegate()
            {
                CyCallStackView callStackView = DebugManager.CallStackWindow;
                _stackWindow = new CyAutoDbgCallStackWindow(GetFramework(), callStackView);
                return CyAutoErr.Ok;
            });

            stackWindow = _stackWindow;
            return err;
        }

        #endregion
       
    }
}
