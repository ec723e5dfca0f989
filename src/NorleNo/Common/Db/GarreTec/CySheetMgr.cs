/*
 * Keeps a document's sheets in order, along with which sheet is active and the template they show.
 * Inserting, removing and moving a sheet each update the list, mark the model modified and raise
 * the matching event. Insertion also gives the sheet a canvas when canvases are in use, and the
 * current template. The active sheet is tracked by index and clamped into range when read, so it
 * stays valid as the list shrinks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The ordered sheets (pages) of a document, the active one, and the sheet template shown on
    /// all of them. The index of a sheet is its position here.
    /// </summary>
    [Guid("B7D2E9F1-4A6C-4835-9E2B-1C7F3A5D8E04")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CySheetMgr
    {
        private CyVector<CySheet> m_sheets;
        /// <summary>
        /// Index of the active sheet; it can stand past the end, which the ActiveSheet getter
        /// clamps.
        /// </summary>
        private int m_activeIndex;
        [CyNonSerializable]
        private CySheetTemplateUndoProxy m_templateUndoProxy;

        [CyNonSerializable]
        private CySsModel m_model;
        /// <summary>
        /// Not serialized, so a loaded manager makes no canvases until this is set.
        /// </summary>
        [CyNonSerializable]
        private bool m_isUseCanvas;

        public event EventHandler<CySheetEventArgs> SheetAdded;
        public event EventHandler<CySheetEventArgs> SheetRemoved;
        public event EventHandler<CySheetEventArgs> SheetMoved;
        public event EventHandler ActiveSheetChanged;

        public CySheetMgr(CySsModel model)
        {
            m_model = model;
            m_sheets = new CyVector<CySheet>();
            m_activeIndex = 0;
        }

        protected CySheetMgr(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public CySsModel Model
        {
            get { return m_model; }
        }

        internal void pvt_SetModel(CySsModel model)
        {
            m_model = model;
            // A manager restored from an archive may have no list yet; every sheet is pointed back
            // at this manager.
            if (m_sheets == null) m_sheets = new CyVector<CySheet>();
            foreach (CySheet sheet in m_sheets) sheet.pvt_SetSheetMgr(this);
        }

        /// <summary>
        /// Whether the sheets keep canvases (a document shown in an editor) or not (a document
        /// only read).
        /// </summary>
        public bool IsUseCanvas
        {
            get { return m_isUseCanvas; }
            set { m_isUseCanvas = value; }
        }

        public IEnumerable<CySheet> Sheets
        {
            // Returns a copy, so callers can add or remove sheets while iterating it.
            get { return new List<CySheet>(m_sheets); }
        }

        public int SheetCount
        {
            get { return m_sheets.Count; }
        }

        public CySheet ActiveSheet
        {
            get
            {
                if (m_sheets.Count == 0) return null;
                // With 3 sheets and an active index of 5 this returns the sheet at 2; a negative
                // index gives the first sheet.
                return m_sheets[Math.Max(0, Math.Min(m_activeIndex, m_sheets.Count - 1))];
            }
            set
            {
                int index = m_sheets.IndexOf(value);
                // A sheet not in this manager, or the one already active, changes nothing and
                // raises no event.
                if (index >= 0 && index != m_activeIndex)
                {
                    m_activeIndex = index;
                    CyBasic.RaiseEvent(ActiveSheetChanged, this, EventArgs.Empty);
                }
            }
        }

        public int IndexOf(CySheet sheet)
        {
            return m_sheets.IndexOf(sheet);
        }

        public CySheet GetSheetByIndex(int index)
        {
            return index >= 0 && index < m_sheets.Count ? m_sheets[index] : null;
        }

        public CySheet this[int index]
        {
            get { return GetSheetByIndex(index); }
        }

        public CySheet GetSheetByName(string name)
        {
            foreach (CySheet sheet in m_sheets)
            {
                // Names match without regard to case, and the first match wins.
                if (string.Equals(sheet.Name, name, StringComparison.OrdinalIgnoreCase)) return sheet;
            }
            return null;
        }

        public void Insert(CySheet sheet)
        {
            Insert(sheet, m_sheets.Count);
        }

        /// <summary>
        /// Adds the sheet at a position; it becomes the active sheet.
        /// </summary>
        public void Insert(CySheet sheet, int index)
        {
            // An index out of range is clamped: with 2 sheets, 7 inserts at 2 (the end) and -1
            // inserts at 0.
            index = Math.Max(0, Math.Min(index, m_sheets.Count));
            sheet.pvt_SetSheetMgr(this);
            m_sheets.Insert(index, sheet);
            // The canvas is made before the template is applied, since applying one to a sheet
            // without a canvas does nothing.
            if (m_isUseCanvas) sheet.SetupCanvas();
            if (m_templateUndoProxy != null) sheet.pvt_SetSheetTemplate(m_templateUndoProxy.Template);
            // The new sheet becomes active without raising ActiveSheetChanged.
            m_activeIndex = index;
            if (m_model != null) m_model.SetIsModifiedState(true);
            CyBasic.RaiseEvent(SheetAdded, this, new CySheetEventArgs(sheet));
        }

        /// <summary>
        /// Makes the template the one the document's sheets show (the proxy is the undoable
        /// record of that choice).
        /// </summary>
        public void Insert(CySheetTemplateUndoProxy proxy)
        {
            // Only stores the proxy; sheets already shown are not updated, which is what
            // ApplySheetTemplate does.
            m_templateUndoProxy = proxy;
        }

        public void Remove(CySheet sheet)
        {
            int index = m_sheets.IndexOf(sheet);
            if (index < 0) return;
            // The removed sheet keeps its old index for undo and for the SheetRemoved handlers.
            sheet.pvt_SetRemovedIndex(index);
            m_sheets.RemoveAt(index);
            // Removing the last of 3 sheets while it is active moves the active index from 2 to 1;
            // removing the only sheet leaves 0.
            if (m_activeIndex >= m_sheets.Count) m_activeIndex = Math.Max(0, m_sheets.Count - 1);
            if (m_model != null) m_model.SetIsModifiedState(true);
            CyBasic.RaiseEvent(SheetRemoved, this, new CySheetEventArgs(sheet));
        }

        public void MoveSheetTo(int oldIndex, int newIndex)
        {
            if (oldIndex < 0 || oldIndex >= m_sheets.Count) return;
            // The target is clamped to an existing position: with 4 sheets, moving 0 to 9 puts the
            // sheet at 3.
            newIndex = Math.Max(0, Math.Min(newIndex, m_sheets.Count - 1));
            if (oldIndex == newIndex) return;
            CySheet sheet = m_sheets[oldIndex];
            m_sheets.RemoveAt(oldIndex);
            m_sheets.Insert(newIndex, sheet);
            // The moved sheet becomes active, again without ActiveSheetChanged.
            m_activeIndex = newIndex;
            if (m_model != null) m_model.SetIsModifiedState(true);
            CyBasic.RaiseEvent(SheetMoved, this, new CySheetEventArgs(sheet));
        }

        public CySheetTemplateUndoProxy TemplateUndoProxy
        {
            get { return m_templateUndoProxy; }
            set { m_templateUndoProxy = value; }
        }

        public CySheetTemplate Template
        {
            get { return m_templateUndoProxy == null ? null : m_templateUndoProxy.Template; }
        }

        /// <summary>
        /// Shows the template (or none) on every sheet.
        /// </summary>
        public void ApplySheetTemplate(CySheetTemplate template)
        {
            foreach (CySheet sheet in m_sheets)
            {
                // A null template clears the shapes from every sheet but leaves the proxy as it
                // is.
                if (template == null) sheet.pvt_ClearSheetTemplate();
                else sheet.pvt_SetSheetTemplate(template);
            }
        }

        /// <summary>
        /// A manager for an elaborated copy of the document: the same sheets, no canvases.
        /// </summary>
        public CySheetMgr CopyForElaboration(CySsModel modelCopy)
        {
            CySheetMgr copy = new CySheetMgr(modelCopy);
            // Sheets are copied with their name, zoom and disabled state; the copy makes no
            // canvases, because sheets are added directly and IsUseCanvas stays false.
            foreach (CySheet sheet in m_sheets)
            {
                CySheet sheetCopy = sheet.CopyForElaboration(copy);
                copy.m_sheets.Add(sheetCopy);
            }
            copy.m_activeIndex = m_activeIndex;
            // The template proxy is shared with the original, not copied.
            copy.m_templateUndoProxy = m_templateUndoProxy;
            return copy;
        }
    }
}
