using System.Collections.Generic;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// What a design-wide component's API customizer is given: the design lookups of the rule
    /// checks, the fitter's API values, and the API files made so far.
    /// </summary>
    public class CyDWComponentAPIArgs_v1 : CyDWComponentDRCArgs_v1, ICyDWComponentAPIArgs_v1
    {
        private readonly ICyAPIFitterQuery_v2 m_apiFitterQuery;
        private readonly IEnumerable<CyAPICustomizer> m_apis;

        public CyDWComponentAPIArgs_v1(CyFullDesign fullDesign, CyPrjMgmtProjectPrivoNoExe proj, ICyAPIFitterQuery_v2 apiFitterQuery,
            IEnumerable<CyAPICustomizer> apis)
            : base(fullDesign, proj)
        {
            m_apiFitterQuery = apiFitterQuery;
            m_apis = apis;
        }

        public ICyAPIFitterQuery_v2 ApiFitterQueryV2
        {
            get { return m_apiFitterQuery; }
        }

        public IEnumerable<CyAPICustomizer> Apis
        {
            get { return m_apis; }
        }
    }
}
