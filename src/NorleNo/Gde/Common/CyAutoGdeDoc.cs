/*
 * Exposes a design document to automation. Each member runs its work through the base class's
 * SafeCall or SafeCallCustom and reads pages from the model's sheet manager, turning each CySheet
 * it hands out into a proxy made by the document's CreateAutomationSheetProxy. Page commands that
 * take no name act on whichever page is active, so a caller chooses the page first with
 * ActivateSheet. A lookup by name that finds nothing returns a CyAutoErr carrying a message naming
 * the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Framework;
using NorleNo.JalneMex;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// Automation view of a design document: its pages, the active page, adding, renaming,
    /// enabling and removing pages, and undo/redo. Each call runs on the UI thread.
    /// </summary>
    /// <typeparam name="T">The model type of the document.</typeparam>
    public class CyAutoGdeDoc<T> : CyAutoFwkDoc, ICyAutoGdeDoc where T : CySsModel
    {
        readonly WellaTo m_fwk;
        readonly ValleRixDocument<T> m_doc;

        protected internal CyAutoGdeDoc(WellaTo fwk, ValleRixDocument<T> doc)
            : base(fwk, doc)
        {
            m_fwk = fwk;
            m_doc = doc;
        }

        /// <summary>Gets the document this object stands for.</summary>
        protected ValleRixDocument<T> GetGdeDocument()
        {
            return m_doc;
        }

        IEnumerable<CySheet> ModelSheets
        {
            // Re-read on every use, so counts and lookups reflect the sheet list at the moment of
            // the call. Cast throws if the manager holds anything that is not a CySheet.
            get { return m_doc.Model.SheetMgr.Sheets.Cast<CySheet>(); }
        }

        public int SheetCount
        {
            // Walks the whole sheet sequence to count it on each read.
            get { return SafeCallCustom(() => ModelSheets.Count()); }
        }

        public IEnumerable<ICyAutoGdeSheet> Sheets
        {
            // ToList forces the proxies to be built inside the SafeCallCustom call; without it,
            // the deferred Select would run later, when the caller enumerates.
            get { return SafeCallCustom(() => ModelSheets.Select(s => m_doc.CreateAutomationSheetProxy(m_fwk, s)).ToList()); }
        }

        public ICyAutoGdeSheet ActiveSheet
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    CySheet sheet = m_doc.ActiveSheet;
                    // Null when the document has no active page.
                    return sheet == null ? null : m_doc.CreateAutomationSheetProxy(m_fwk, sheet);
                });
            }
        }

        public CyAutoErr ActivateSheet(string sheetName)
        {
            return SafeCall(() =>
            {
                CySheet sheet = FindSheet(sheetName);
                // The active page stays as it was when the name is not found.
                if (sheet == null) return new CyAutoErr(string.Format("There is no page named \"{0}\".", sheetName));
                m_doc.SetActiveSheet(sheet);
                return CyAutoErr.Ok;
            });
        }

        public CyAutoErr AddSheet(out ICyAutoGdeSheet sheet)
        {
            // An out parameter cannot be used inside a lambda, so the result is captured in this
            // local and copied to sheet afterwards.
            ICyAutoGdeSheet added = null;
            CyAutoErr err = SafeCall(() =>
            {
                m_doc.AddPage();
                // The proxy returned is for whichever page is active after AddPage, taken to be
                // the new page. It is null if no page is active.
                CySheet active = m_doc.ActiveSheet;
                added = active == null ? null : m_doc.CreateAutomationSheetProxy(m_fwk, active);
                return CyAutoErr.Ok;
            });
            sheet = added;
            return err;
        }

        public CyAutoErr RemoveActiveSheet()
        {
            // Acts on the active page, like the rename, enable and disable commands below.
            return SafeCall(() => { m_doc.DeletePage(); return CyAutoErr.Ok; });
        }

        public CyAutoErr RenameActiveSheet(string newName)
        {
            return SafeCall(() => { m_doc.RenamePage(newName); return CyAutoErr.Ok; });
        }

        public CyAutoErr EnableActiveSheet()
        {
            return SafeCall(() => { m_doc.EnablePage(); return CyAutoErr.Ok; });
        }

        public CyAutoErr DisableActiveSheet()
        {
            return SafeCall(() => { m_doc.DisablePage(); return CyAutoErr.Ok; });
        }

        public CyAutoErr GetSheetByName(string sheetName, out ICyAutoGdeSheet sheet)
        {
            ICyAutoGdeSheet found = null;
            CyAutoErr err = SafeCall(() =>
            {
                CySheet s = FindSheet(sheetName);
                // The out sheet stays null on this path.
                if (s == null) return new CyAutoErr(string.Format("There is no page named \"{0}\".", sheetName));
                found = m_doc.CreateAutomationSheetProxy(m_fwk, s);
                return CyAutoErr.Ok;
            });
            sheet = found;
            return err;
        }

        public CyAutoErr Undo()
        {
            return SafeCall(() => { m_doc.Undo(); return CyAutoErr.Ok; });
        }

        public CyAutoErr Redo()
        {
            return SafeCall(() => { m_doc.Redo(); return CyAutoErr.Ok; });
        }

        CySheet FindSheet(string sheetName)
        {
            // Matching is ordinal and case-sensitive, so "Page1" does not find "page1". With
            // duplicate names the first page in manager order wins.
            return ModelSheets.FirstOrDefault(s => string.Equals(s.Name, sheetName, StringComparison.Ordinal));
        }
    }
}
