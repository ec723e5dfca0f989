/*
 * Extends the instance-local chain with a macro lookup link placed after every link the base chain
 * supplies. Those links are therefore asked first, and the macro link is consulted only for
 * function names they do not resolve.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    public class CyInstanceApiGenChain: CyInstanceLocalChain
    {
        private readonly CyMacroLookupLink m_macroLink;

        public CyInstanceApiGenChain(CyInst instance, CyInstBindContext bindInfo, ICyTryGet<string, string> macroDict)
            : base(instance, bindInfo) 
        {
            m_macroLink = new CyMacroLookupLink(macroDict);
        }

        protected override CyVector<CyContextChainLink> BuildChain()
        {
            var result = base.BuildChain();
            result.Add(m_macroLink);
            return result;
        }
    }
}
