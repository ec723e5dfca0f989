/*
 * Stands in as a document for file locations. The shared PROXY instance implements the location,
 * document and loaded-file interfaces, but its only active behavior is GoToLocs, which passes each
 * location's file name to CyWinShell.RevealInWindowsExplorer. Every other member does nothing or
 * returns a fixed answer such as false, null, the current time, an empty string or an error.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    internal class CyExternalDocLocProxy : ICyLocDocument, ICyDocument, ICyLoadedFile
    {
        /// <summary>
        /// One shared instance; the type holds no per-object state, so every caller can use this
        /// same object.
        /// </summary>
        public static readonly CyExternalDocLocProxy PROXY = new CyExternalDocLocProxy();

        public void ClearSelections()
        {
        }

        /// <summary>
        /// Makes one shell call per location, in list order, even when several locations name the
        /// same file; an empty list does nothing.
        /// </summary>
        public void GoToLocs(IList<CyDocLoc> locations)
        {
            foreach (CyDocLoc loc in locations)
            {
                CyWinShell.RevealInWindowsExplorer(loc.FileName);
            }
        }

        #region ICyLocDocument UI extensions
        public void GoToLocRange(CyDocLoc begin, CyDocLoc end) { }
        public void ShowLocs(IList<CyDocLoc> locations) { }
        public void HideLocs(IList<CyDocLoc> locations) { }
        #endregion

        #region ICyDocument Members

        public void ShowDoc(bool giveFocus) { }
        public void GoTo(int column, int row) { }
        public void SetAsFocused() { }
        public void RenameDoc(string newName, bool canonical) { }
        public bool SupportsSaveAs
        { get { return false; } }
        public void SaveAs() { }
        public void CloseDoc() { }
        public string TabText
        {
            get { return "CyExternalDocLocProxy"; }
            set {  }
        }

        public string Mode
        {
            get { return String.Empty; }
        }
        #endregion

        #region ICyLoadedFile Members

        public void RestrictionsUpdated(bool clearCache){ }
        public void OpenedInDocMgr() { }
        public string CanonicalName
        { get { return String.Empty; } }
        public void ReloadFile() { }

        /// <summary>
        /// Reports the current time on every read rather than a stored stamp.
        /// </summary>
        public DateTime TimeStamp
        { get { return DateTime.Now; } }
        public bool IsModified
        { get { return false; } }
        public bool IsReloadable
        { get { return false; } }
        public void Save(){ }
        public string ShortName
        {
            get { return "CyExternalDocLocProxy"; }
        }
        public bool ValidAsRecentFile()
        { return false; }
        /// <summary>
        /// Builds a new automation wrapper around this proxy on each call, tied to
        /// WellaTo.MainFramework.
        /// </summary>
        public ICyAutoFwkDoc CreateAutomationProxy()
        { return new CyAutoFwkDoc(WellaTo.MainFramework, this); }
        public CyAutoFwkSaveAsInfo GetSaveAsInfo()
        { return null; }
        public CyAutoFwkSaveAsInfo GetSaveAsInfo(string canonicalName)
        { return null; }
        public bool IsSaveAsMenuItemCurrentlyValid
        { get { return false; } }
        public void SuspendMouseDownHandling() { }
        public void ResumeMouseDownHandling() { }
        public bool ShouldBeReloaded()
        { return false; }
        /// <summary>
        /// Reports the failure as a returned error object instead of throwing.
        /// </summary>
        public CyAutoErr SaveAs(CyAutoFwkSaveAsInfo info)
        { return new CyAutoErr("SaveAs unsupported."); }
        #endregion

    }//CyExternalDocLocProxy
}//namespace NorleNo.Framework
