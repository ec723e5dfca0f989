using System;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Common.Db;
using NorleNo.JalneMex;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Library;

namespace NorleNo.Gde.Tuner {
	/// <summary>
	/// Placeholder document: it has no content, never reports changes and only tracks its path.
	/// </summary>
	public class CyTunerDocument : ICyDocument, ICyLoadedFile {

		private string m_path;

		public CyTunerDocument(string path) {
			m_path = path;
		}

		#region ICyDocument Members

		public void ShowDoc(bool giveFocus) {
		}

		public void GoTo(int column, int row) {
		}

		public void SetAsFocused() {
		}

		public string ShortName {
			get { 
				return CyPathUtil.GetShortPathName(m_path);
			}
		}

		public void RenameDoc(string newName, bool canonical) {
			CyErr err;
			// A canonical name is used as the full path; otherwise the new name is joined to
			// the current directory. Any path error in err is ignored.
			m_path = (canonical ? newName : System.IO.Path.Combine(CyPathUtil.GetDirectoryName(m_path, out err), newName));
		}

		public void Save() {
		}

		public bool SupportsSaveAs {
			get { return false; }
		}

		public CyAutoFwkSaveAsInfo GetSaveAsInfo() {
			return null;
		}

		/// <summary>Tuner DLLs have no Save As, so there is nothing to describe.</summary>
		public CyAutoFwkSaveAsInfo GetSaveAsInfo(string canonicalName) {
			return null;
		}

		public bool IsSaveAsMenuItemCurrentlyValid {
			get { return false; }
		}

		// The tuner window has no mouse-driven editing to hold off.
		public void SuspendMouseDownHandling() {
		}

		public void ResumeMouseDownHandling() {
		}

		/// <summary>
		/// Reports the unsupported call to the message manager and also returns an error, matching
		/// SupportsSaveAs being false.
		/// </summary>
		public CyAutoErr SaveAs(CyAutoFwkSaveAsInfo info) {
			gde.NotImplemented(CyApp.GetCurrentApp().MessageManager, "SaveAs");
			return new CyAutoErr("SaveAs unsupported by tuners");
		}

		public void CloseDoc() {
		}

		public bool ValidAsRecentFile() {
			return false;
		}

		public string TabText {
			get {
				return ShortName;
			}
			// Tab text always follows the path's short name, so assigned values are dropped.
			set {
		
			}
		}

		public string Mode {
			get {
				return String.Empty;
			}
		}

		public void RestrictionsUpdated(bool clearCache) {
		}

		public void OpenedInDocMgr() {
		}

		public string CanonicalName {
			get { return m_path; }
		}

		#endregion

		#region ICyLoadedFile Members

		public void ReloadFile() {
		}

		public DateTime TimeStamp {
			// For a missing file GetLastWriteTime returns a fixed default time rather than
			// throwing.
			get { return System.IO.File.GetLastWriteTime(m_path); }
		}

		public bool IsModified {
			get { return false; }
		}

		public bool IsReloadable {
			get { return false; }
		}

		/// <summary>Not reloadable (see IsReloadable), so it never asks to be reloaded.</summary>
		public bool ShouldBeReloaded() {
			return false;
		}
		#endregion

		#region ICyAutomation Members

		/// <summary>
		/// Factory method to create a ICyAutoFwkDoc
		/// </summary>
		/// <returns></returns>
		public ICyAutoFwkDoc CreateAutomationProxy() {
			return new CyAutoFwkDoc(WellaTo.MainFramework, this);
		}

		#endregion

	}
}
