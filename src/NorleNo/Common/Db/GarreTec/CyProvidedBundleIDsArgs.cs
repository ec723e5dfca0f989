/*
 * Two argument holders for bundle providers. Each keeps the instance query and terminal query
 * passed to its constructor and exposes them through read-only properties. The second class also
 * carries the identifier of the bundle being requested. Nothing is validated, and null inputs are
 * returned as given.
 */
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    public class CyProvidedBundleIDsArgs_v1 : ICyProvidedBundleIDsArgs_v1
    {
        private readonly ICyInstQuery_v1 m_instQuery;
        private readonly ICyTerminalQuery_v1 m_termQuery;

        public CyProvidedBundleIDsArgs_v1(ICyInstQuery_v1 instQuery, ICyTerminalQuery_v1 termQuery)
        {
            m_instQuery = instQuery;
            m_termQuery = termQuery;
        }
        #region ICyProvidedBundleIDsArgs_v1 Members

        public ICyInstQuery_v1 InstQuery_v1
        {
            get { return m_instQuery; }
        }

        public ICyTerminalQuery_v1 TermQuery_v1
        {
            get { return m_termQuery; }
        }
        #endregion
    }

    public class CyProvidedBundleArgs_v1 : ICyProvidedBundleArgs_v1
    {
        private readonly ICyInstQuery_v1 m_instQuery;
        private readonly ICyTerminalQuery_v1 m_termQuery;
        private readonly string m_bundleID;
        /// <summary>
        /// bundleID is stored unchanged and is not checked for null or emptiness.
        /// </summary>
        public CyProvidedBundleArgs_v1(ICyInstQuery_v1 instQuery, ICyTerminalQuery_v1 termQuery, string bundleID)
        {
            m_instQuery = instQuery;
            m_termQuery = termQuery;
            m_bundleID = bundleID;
        }

        #region ICyProvidedBundleArgs_v1 Members

        public ICyInstQuery_v1 InstQuery_v1
        {
            get { return m_instQuery; }
        }

        public ICyTerminalQuery_v1 TermQuery_v1
        {
            get { return m_termQuery; }
        }

        public string BundleID
        {
            get { return m_bundleID; }
        }
        #endregion
    }
}
