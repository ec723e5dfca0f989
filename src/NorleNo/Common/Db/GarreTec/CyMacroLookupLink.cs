/*
 * Chain link whose only contribution is one function object built over the given macro dictionary.
 * It keeps the base defaults for name lookups and enum searches, so it answers neither.
 */
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt;

namespace NorleNo.Common.Db.GarreTec
{
    public class CyMacroLookupLink : CyContextChainLink
    {
        private readonly ICyTryGet<string, string> m_macroDict;

        public CyMacroLookupLink(ICyTryGet<string, string> macroDict) {
            m_macroDict = macroDict;
        }

        protected override void CreateFunctions(List<ICyFunction> functions)
        {
 	        base.CreateFunctions(functions);
            functions.Add(new CyLookupFitterDefine(m_macroDict));
        }
    }
}
