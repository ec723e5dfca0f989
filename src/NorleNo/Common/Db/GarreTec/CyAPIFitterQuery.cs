using NorleNo.Common.Base;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Lets customizers read the values the fitter produced for API generation; a key the fitter
    /// did not produce (or no fitter run at all) reads as null.
    /// </summary>
    public class CyAPIFitterQuery : ICyAPIFitterQuery_v2
    {
        private readonly ICyTryGet<string, string> m_fitDict;

        public CyAPIFitterQuery(ICyTryGet<string, string> fitDict)
        {
            m_fitDict = fitDict;
        }

        public string GetFitterAPIEntry(string key)
        {
            string value;
            return m_fitDict != null && m_fitDict.TryGetValue(key, out value) ? value : null;
        }
    }
}
