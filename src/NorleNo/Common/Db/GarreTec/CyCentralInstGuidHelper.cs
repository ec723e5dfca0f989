using System.Collections.Generic;

namespace NorleNo.Common.Db.GarreTec
{
    public static class CyCentralInstGuidHelper
    {
        /// <summary>
        /// Analyze the context chain and return whether no instance in any
        /// of the contexts uses the given instance GUID.
        /// </summary>
        /// <param name="context"> The instance host to start the context chain from </param>
        /// <param name="guid"> the instance GUID to look for </param>
        /// <returns> true if the GUID is not used in any of the contexts </returns>
        public static bool IsAvailableGuid(ICyInstHost context, string guid)
        {
            // A match in any context makes the GUID unavailable; the comparison is an exact string
            // equality.
            IEnumerable<ICyInstHost> contexts = CyCentralHelper.GetContextChain(context);
            foreach (ICyInstHost c in contexts)
            {
                foreach (CyInst inst in c.Insts)
                {
                    if (inst.InstGuid == guid)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
