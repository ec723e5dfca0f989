namespace NorleNo.Common.Base
{
    /// <summary>
    /// Most basic unit of information passed with a CyRfrMgrAction request.
    /// </summary>
    public class CyRfrMgrPrjTkt : ICyRfrTkt
    {
        /// <summary>
        /// The ticket holds no component, so ComponentName is always empty and it matches any
        /// component of its project.
        /// </summary>
        public CyRfrMgrPrjTkt(ICyProjectMarker project, CyRfrMgrAction action, CySsModelRefreshReasons reason)
        {
            m_project = project;
            m_action = action;
            Reason = reason;
        }

        #region ICyRfrTkt Members

        public ICyProjectMarker Project
        {
            get { return m_project; }
        }

        public CyRfrMgrAction RfrAction
        {
            get { return m_action; }
        }

        public string ComponentName
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The reason which caused the refresh manager to fire...
        /// </summary>
        public readonly CySsModelRefreshReasons Reason;

        #endregion

        /// <summary>
        /// Returns null for tickets of any other type, including sub tickets.
        /// </summary>
        public static CyRfrMgrPrjTkt GetAsPrjTkt(ICyRfrTkt itkt)
        {
            return itkt as CyRfrMgrPrjTkt;
        }

        private readonly ICyProjectMarker m_project;
        private readonly CyRfrMgrAction m_action;
    }
}
