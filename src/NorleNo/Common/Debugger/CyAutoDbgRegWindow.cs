/*
 * Serves the target's register list to automation clients by wrapping each backend CyRegister in a
 * new CyAutoDbgReg on every request, and finds a single register by name the same way.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger
{
    public class CyAutoDbgRegWindow : CyAutoFwkBase, ICyAutoDbgRegWindow
    {
        public CyAutoDbgRegWindow(WellaTo fwk)
            : base(fwk)
        {            
        }
        /// <summary>
        /// Fetched from the application plugin on each access rather than cached.
        /// </summary>
        private CyBackendWrapper BackEndWrapper
        {
            get { return GarneZaPlugin.GetAppPlugin().BackendWrapper; }
        }
        /// <summary>
        /// Returns the list of registers available to the current target
        /// </summary>
        public IEnumerable<ICyAutoDbgReg> Registers
        {
            get
            {
                return SafeCallCustom(delegate()
                {
                    List<ICyAutoDbgReg> regList = new List<ICyAutoDbgReg>();
                    // Each call builds fresh wrappers, so two reads of Registers return distinct
                    // objects for the same register.
                    foreach (CyRegister reg in BackEndWrapper.Registers)
                    {
                        CyAutoDbgReg corReg = new CyAutoDbgReg(GetFramework(), reg);                        
                        regList.Add(corReg);
                    }
                    return regList;
                });
            }
        }

        public CyAutoErr GetRegisterByName(string name, out ICyAutoDbgReg reg)
        {
            ICyAutoDbgReg _reg = null;
            CyAutoErr err = SafeCall(delegate()
            {
                foreach (CyRegister register in BackEndWrapper.Registers)
                {
                    // _reg is assigned only on a match, so on failure reg is null.
                    CyAutoDbgReg candidate = new CyAutoDbgReg(GetFramework(), register);
                    // Names are compared with C# string equality, which is case-sensitive. The
                    // first register whose wrapper name matches is returned, and the search stops
                    // there.
                    if (candidate.Name == name)
                    {
                        _reg = candidate;
                        return CyAutoErr.Ok;
                    }
                }
                return new CyAutoErr("Could not find the provided register name.");
            });
            reg = _reg;
            return err;
        }
    }
}
