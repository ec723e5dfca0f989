using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Helpers of the connection design rule checks.
    /// </summary>
    public static class CyConnDRC
    {
        /// <summary>
        /// Adds the places of a signal segment (its terminals and wires) to the locations of a
        /// notice.
        /// </summary>
        public static void AddSigSegSources(List<CyDocLoc> srcs, CySigSeg sigSeg)
        {
            CySchematic sch = sigSeg.Signal == null ? null : sigSeg.Signal.Model as CySchematic;
            if (sch == null)
            {
                return;
            }
            foreach (CyTerminal term in sigSeg.Terminals)
            {
                CySchematicTerminal schTerm = term as CySchematicTerminal;
                CyInstTerminal instTerm = term as CyInstTerminal;
                if (schTerm != null)
                {
                    srcs.Add(sch.CreateDocLoc(schTerm));
                }
                else if (instTerm != null)
                {
                    srcs.Add(sch.CreateDocLoc(instTerm));
                }
            }
            foreach (ICyConnectable c in sigSeg.Connectables)
            {
                CyWireShape ws = c as CyWireShape;
                if (ws != null && ws.Wire != null)
                {
                    srcs.Add(sch.CreateDocLoc(ws.Wire));
                }
            }
        }
    }
}
