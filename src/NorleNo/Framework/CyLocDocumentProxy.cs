/*
 * Base class for location-only documents: subclasses implement GoToLocs and get fixed answers for
 * every other document and loaded-file member. They report no name, no changes, no reload and no
 * saving, and SaveAs returns an error object instead of writing. The only state is the
 * reload-query time, which goes to the document manager to decide whether a reload query is the
 * first one.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    public abstract class CyLocDocumentProxy : ICyLocDocument
    {
        /// <summary>
        /// Starts at DateTime.MinValue and is passed by reference to
        /// CyDocumentManager.IsFirstReloadQuery, which may update it; it is marked to be left out
        /// of serialization.
        /// </summary>
        [CyNonSerializable]
        private DateTime m_reloadQueryTime = DateTime.MinValue;

        protected CyLocDocumentProxy() { }

        #region Implementation of ICyLocDocument

        public abstract void GoToLocs(IList<CyDocLoc> locations);

        public void GoToLocRange(CyDocLoc begin, CyDocLoc end) { }
        public void ShowLocs(IList<CyDocLoc> locations) { }

        public void HideLocs(IList<CyDocLoc> locations) { }

        public void ShowDoc(bool giveFocus) { }

        public void SetAsFocused() { }

        public void RenameDoc(string newName, bool canonical) { }

        public bool IsSaveAsMenuItemCurrentlyValid
        {
            get { return false; }
        }

        public void CloseDoc() { }

        #endregion

        #region Implementation of ICyDocument

        public string TabText { get { return "CyLocDocumentProxy"; } set { } }

        public string Mode
        {
            get { return string.Empty; }
        }

        public void RestrictionsUpdated(bool clearCache) { }

        public void OpenedInDocMgr() { }

        public void SuspendMouseDownHandling() { }

        public void ResumeMouseDownHandling() { }

        /// <summary>
        /// Wraps this proxy with the main framework so automation can address it like any document.
        /// </summary>
        public CyAutomation.ICyAutoFwkDoc CreateAutomationProxy()
        {
            return new CyAutoFwkDoc(WellaTo.MainFramework, this);
        }

        public CyAutomation.CyAutoFwkSaveAsInfo GetSaveAsInfo()
        {
            return null;
        }

        public CyAutomation.CyAutoFwkSaveAsInfo GetSaveAsInfo(string canonicalName)
        {
            return null;
        }

        public CyAutomation.CyAutoErr SaveAs(CyAutomation.CyAutoFwkSaveAsInfo info)
        {
            // Returns an error object rather than throwing, so automation callers get a failure
            // result.
            return new CyAutomation.CyAutoErr("SaveAs unsupported.");
        }

        #endregion

        #region Implementation of ICyLoadedFile

        public string CanonicalName
        {
            get { return string.Empty; }
        }

        public void ReloadFile() { }

        public DateTime TimeStamp
        {
            // Gives the current UTC time on each read, so the value is never stable between calls.
            get { return DateTime.UtcNow; }
        }

        public bool IsModified
        {
            get { return false; }
        }

        public bool IsReloadable
        {
            get { return false; }
        }

        public void Save() { }

        public string ShortName
        {
            get { return "CyLocDocumentProxy"; }
        }

        public bool ValidAsRecentFile()
        {
            return false;
        }

        public bool ShouldBeReloaded()
        {
            // Uses the empty CanonicalName as the key and keeps the query time in
            // m_reloadQueryTime across calls.
            return CyDocumentManager.IsFirstReloadQuery(CanonicalName, ref m_reloadQueryTime);
        }

        #endregion
    }
}
