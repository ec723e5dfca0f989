/*
 * Holds a document's pages in the order they were added and looks one up by its sheet, editor or
 * tab page, giving null when none matches; it also tracks the active page.
 */
using System;
using System.Collections.Generic;
using ActiproSoftware.UIStudio.TabStrip;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// The pages of a document, found by sheet, editor or tab page, and the active one.
    /// </summary>
    public class ValleRixPageCollection
    {
        private readonly List<ValleRixPage> m_pages = new List<ValleRixPage>();

        public ValleRixPage ActiveGdePage { get; set; }

        public void AddGdePage(ValleRixPage page)
        {
            m_pages.Add(page);
        }

        public void RemoveGdePage(ValleRixPage page)
        {
            m_pages.Remove(page);
            // Clears the active page when that page is removed, so it does not point at a page the
            // list no longer holds.
            if (ActiveGdePage == page)
                ActiveGdePage = null;
        }

        public bool Contains(CySheet sheet)
        {
            return GetGdePage(sheet) != null;
        }

        public ValleRixPage GetGdePage(CySheet sheet)
        {
            // Find returns the earliest-added match, so duplicates after it are never returned.
            return m_pages.Find(p => p.Sheet == sheet);
        }

        public ValleRixPage GetGdePage(IValleRixSheetEditor editor)
        {
            return m_pages.Find(p => p.Editor == editor);
        }

        public ValleRixPage GetGdePage(TabStripPage page)
        {
            return m_pages.Find(p => p.Page == page);
        }
    }
}
