namespace NorleNo.Common.Base
{
    /// <summary>
    /// A project sub ticket contains additional information
    /// </summary>
    public class CyRfrMgrSubTkt : ICyRfrTkt
    {
        /// <summary>
        /// canonicalName is stored as CanonicalFileName and blkName is reported as ComponentName,
        /// which lets RefreshRequired match this ticket by component.
        /// </summary>
        public CyRfrMgrSubTkt(CyRfrMgrAction action, ICyProjectMarker project, string blkName, string canonicalName, bool active)
        {
            m_action = action;
            m_project = project;
            m_blkName = blkName;
            CanonicalFileName = canonicalName;
            IsActive = active;
        }

        #region ICyRfrTkt Members

        public CyRfrMgrAction RfrAction
        {
            get { return m_action; }
        }

        public ICyProjectMarker Project
        {
            get { return m_project; }
        }

        public string ComponentName
        {
            get { return m_blkName; }
        }

        /// <summary>
        /// Component file name. For example, components map to this.
        /// May be null or empty.
        /// </summary>
        public readonly string CanonicalFileName;

        /// <summary>
        /// Active state of the component which this ticket represents.
        /// Files exist on disk only for Active components.
        /// </summary>
        public readonly bool IsActive;

        #endregion

        /// <summary>
        /// Returns null when the ticket is not a sub ticket, so callers must check before use.
        /// </summary>
        public static CyRfrMgrSubTkt GetAsSubPrjTkt(ICyRfrTkt itkt)
        {
            return itkt as CyRfrMgrSubTkt;
        }

        private readonly CyRfrMgrAction m_action;
        private readonly string m_blkName;
        private readonly ICyProjectMarker m_project;
    }
}
