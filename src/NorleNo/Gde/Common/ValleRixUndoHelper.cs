using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// Stored with each undo entry: the sheet that was active when it was pushed (may be null), and
    /// optionally the shapes selected on it. Undoing or redoing the entry makes that sheet active
    /// again and restores the selection.
    /// </summary>
    public class ValleRixUndoHelper : ICyUndoHelper
    {
        private readonly IValleRixDocument m_document;
        private readonly CySheet m_activeSheet;
        private readonly List<string> m_selectedIds;

        public ValleRixUndoHelper(IValleRixDocument document, CySheet activeSheet)
            : this(document, activeSheet, null)
        {
        }

        private ValleRixUndoHelper(IValleRixDocument document, CySheet activeSheet, List<string> selectedIds)
        {
            m_document = document;
            m_activeSheet = activeSheet;
            m_selectedIds = selectedIds;
        }

        /// <summary>
        /// A copy of the helper that also holds the shapes selected now on its sheet.
        /// </summary>
        public static ValleRixUndoHelper CreateHelperWithSelectionData(ValleRixUndoHelper helper)
        {
            List<string> ids = null;
            if (helper.m_activeSheet != null && helper.m_document != null)
                ids = helper.m_document.GetSelectedShapeIds(helper.m_activeSheet);
            return new ValleRixUndoHelper(helper.m_document, helper.m_activeSheet, ids ?? new List<string>());
        }

        public int SelectedIdCount
        {
            get { return m_selectedIds == null ? 0 : m_selectedIds.Count; }
        }

        private void Restore()
        {
            if (m_activeSheet != null && m_document != null)
                m_document.SetActive(m_activeSheet, m_selectedIds);
        }

        #region ICyUndoHelper Members

        public void DoingUndoInsert()
        {
            Restore();
        }

        public void DoingUndoRemove()
        {
            Restore();
        }

        public void DoingUndoModify()
        {
            Restore();
        }

        #endregion
    }
}
