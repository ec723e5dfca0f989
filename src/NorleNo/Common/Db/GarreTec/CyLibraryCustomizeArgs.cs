/*
 * Two argument holders for customization calls. The library variant exposes an instance query. The
 * API variant also exposes a terminal query, a fitter query built from a fit dictionary, and a
 * process-start helper. All values are set in the constructors, and the private setters keep them
 * fixed afterwards.
 */
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    public class CyLibraryCustomizeArgs : ICyLibraryCustomizeArgs_v1
    {
        public CyLibraryCustomizeArgs(ICyInstQuery_v1 instQuery)
        {
            InstQuery = instQuery;
        }

        #region ICyLibraryCustomizeArgs_v1 Members

        public ICyInstQuery_v1 InstQuery { get; private set; }

        #endregion
    }

    public class CyAPICustomizeArgs : ICyAPICustomizeArgs_v2
    {
        public CyAPICustomizeArgs(ICyInstQuery_v1 instQuery, ICyTerminalQuery_v1 termQuery, Common.Base.ICyTryGet<string, string> fitDict, ICyProcessStart_v1 processStart)
        {
            InstQuery = instQuery;
            TermQuery = termQuery;
            // Wraps the dictionary in a new fitter query at construction; the raw dictionary is
            // not exposed.
            APIFitterQuery = new CyAPIFitterQuery(fitDict);
            Run = processStart;
        }

        #region ICyAPICustomizeArgs_v2 Members

        public ICyInstQuery_v1 InstQuery { get; private set; }

        public ICyTerminalQuery_v1 TermQuery { get; private set; }

        public ICyAPIFitterQuery_v2 APIFitterQuery { get; private set; }

        public ICyProcessStart_v1 Run { get; private set; }

        #endregion
    }
}
