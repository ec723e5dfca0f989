/*
 * Exposes one watch view to automation, holding the view only through a weak reference. Each
 * member runs its work inside SafeCall or SafeCallCustom and reads the debugger backend's variable
 * dictionary through the application plugin. Adding and removing a watch go through the view,
 * which GetWatchWindow resolves first. Listing variables and setting a value act on the backend
 * dictionary alone and never touch the view. Failures come back as CyAutoErr values.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger 
{
    public class CyAutoDbgWatchWindow : CyAutoFwkBase, ICyAutoDbgWatchWindow, ICyAutoDbgVarWindow
    {
        /// <summary>
        /// Weak so this proxy does not keep the view alive; GetWatchWindow hands it to Strong with
        /// the internal-error message meant for a view that has already been torn down.
        /// </summary>
        WeakReference m_watchWindow;

        public CyAutoDbgWatchWindow(WellaTo fwk, CyWatchView watchView) :
            base(fwk) 
        {
            m_watchWindow = new WeakReference(watchView);
        }
        
        CyWatchView GetWatchWindow() 
        {
            return Strong<CyWatchView>(m_watchWindow, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        //
        // Helpers
        //
        GarneZaPlugin DebugerPlugin {
            // Looked up on every access rather than cached, so each call sees the plugin current
            // at that moment.
            get { return GarneZaPlugin.GetAppPlugin(); }
        }

        #region ICyAutoDbgWatchWindow Members

        public CyAutoErr AddVar(string nameExpr, out ICyAutoDbgVar var)
        {
            // The anonymous method cannot assign the out parameter directly, so it fills this
            // captured local and the out value is copied after SafeCall.
            ICyAutoDbgVar localvar = null;
            CyAutoErr result = SafeCall(delegate()
                {
                    CyWatchView watchWindow = GetWatchWindow();
                    watchWindow.AddWatch(nameExpr);
                    CyDictionary<string, CyReturnedVariable> dict = DebugerPlugin.BackendWrapper.GetVariables;
                    // A proxy is created for each backend variable until one's NameExpression
                    // equals nameExpr. If none matches, var receives the last proxy created, or
                    // null for an empty dictionary, together with the error.
                    foreach (CyReturnedVariable variable in dict.Values)
                    {
                        localvar = variable.CreateAutomationProxy();
                        if (localvar.NameExpression == nameExpr)
                        {
                            return CyAutoErr.Ok;
                        }
                    }
                    return new CyAutoErr("Failed to get the variable.");
                });
            var = localvar;
            return result;
        }

        public CyAutoErr RemoveVar(ICyAutoDbgVar localsInfo)
        {
            CyAutoErr result = SafeCall(delegate()
                {
                    CyWatchView watchWindow = GetWatchWindow();
                    CyDictionary<string, CyReturnedVariable> localsDict = DebugerPlugin.BackendWrapper.GetVariables;
                    foreach (CyReturnedVariable variable in localsDict.Values)
                    {
                        // The first variable whose Name equals the proxy's NameExpression is
                        // deleted through the view, and that call's result is returned.
                        if (variable.Name == localsInfo.NameExpression)
                        {
                            return watchWindow.DoDeleteWatch(variable);
                        }
                    }
                    return new CyAutoErr("Provided variable could not be found");
                });
            return result;
        }

        public CyAutoErr RemoveAllVars()
        {
            CyAutoErr result = SafeCall(delegate()
                {
                    CyWatchView watchWindow = GetWatchWindow();
                    CyErr err = watchWindow.DoClearAll();
                    // Copies the id, stack trace, wrapped exception and message of the view's
                    // CyErr into the automation error type.
                    return CyAutoErr.CreateFromCyErr(err.ErrorId, err.StackTrace, err.WrappedException, err.Message);
                });
            return result;
        }

        public IEnumerable<ICyAutoDbgVar> Variables {
            get
            {
                return SafeCallCustom(delegate()
                {
                    List<ICyAutoDbgVar> vars = new List<ICyAutoDbgVar>();
                    CyDictionary<string, CyReturnedVariable> localsDict = DebugerPlugin.BackendWrapper.GetVariables;
                    // A new list is built on each read, so callers get a snapshot of proxies
                    // rather than a live view.
                    foreach (CyReturnedVariable variable in localsDict.Values)
                    {
                        vars.Add(variable.CreateAutomationProxy());
                    }
                    return vars;
                });
            }
        }

        public CyAutoErr SetValue(ICyAutoDbgVar varToChange, string valueExpr)
        {
            CyAutoErr result = SafeCall(delegate()
                {
                    CyAutoErr retExpr = CyAutoErr.Ok;
                    CyDictionary<string, CyReturnedVariable> varsDict = DebugerPlugin.BackendWrapper.GetVariables;
                    // The lookup is by dictionary key, so the proxy's NameExpression must match
                    // the key exactly; the new value goes through the variable's Value setter.
                    if (varsDict.ContainsKey(varToChange.NameExpression))
                    {
                        varsDict[varToChange.NameExpression].Value = valueExpr;
                    }
                    else
                    {
                        retExpr = new CyAutoErr("Provide a valid variable name");
                    }
                    return retExpr;
                });
            return result;
        }

        #endregion
    }
}
