/*
 * Lets automation clients list the debugger's variables and change one by name, using the variable
 * dictionary returned by the application plugin's backend wrapper.
 */
using NorleNo.JalneMex;
using System.Collections.Generic;
using NorleNo.Framework;
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger
{
    public class CyAutoDbgVarWindow : CyAutoFwkBase, ICyAutoDbgVarWindow
    {
        public CyAutoDbgVarWindow(WellaTo fwk)
            : base(fwk)
        {            
        }
        private GarneZaPlugin DebugerPlugin
        {
            get { return GarneZaPlugin.GetAppPlugin(); }
        }
        /// <summary>
        /// Returns the list of variables available to the current target
        /// </summary>
        public IEnumerable<ICyAutoDbgVar> Variables
        {            
            get
            {
                List<ICyAutoDbgVar> _varList = new List<ICyAutoDbgVar>();
                return SafeCallCustom(delegate()
                {
                    // Each variable in the backend dictionary becomes a new automation proxy, in
                    // the order the dictionary's Values enumerate.
                    CyDictionary<string, CyReturnedVariable> varList = DebugerPlugin.BackendWrapper.GetVariables;
                    foreach(CyReturnedVariable variable in varList.Values)
                    {
                        _varList.Add(variable.CreateAutomationProxy());
                    }
                    return _varList;
                });
            }
        }
        /// <summary>
        /// Sets the value of the provided variable found in the variable list
        /// </summary>
        /// <param name="varToChange">variable to change</param>
        /// <param name="valueExpr">expression to set</param>
        /// <returns>Success or failure</returns>
        public CyAutoErr SetValue(ICyAutoDbgVar varToChange, string valueExpr)
        {
            return SafeCall(delegate()
            {
                CyAutoErr errRetVal = CyAutoErr.Ok;
                CyDictionary<string, CyReturnedVariable> varList = DebugerPlugin.BackendWrapper.GetVariables;
                // The variable is looked up by its NameExpression as the dictionary key. A proxy
                // from an earlier Variables read therefore still works if a variable with that
                // name exists now, while a missing name yields an error and nothing is set.
                if (varList.ContainsKey(varToChange.NameExpression))
                {
                    // The expression text is assigned to the backend variable's Value as given,
                    // with no parsing here.
                    varList[varToChange.NameExpression].Value = valueExpr;
                }
                else
                    errRetVal = new CyAutoErr("Provide a valid variable name");
                return errRetVal;
            });
        }
    }
}
