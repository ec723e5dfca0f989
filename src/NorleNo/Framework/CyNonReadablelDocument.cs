#region Using directives

using System;

using NorleNo.Common.Base;
using NorleNo.JalneMex;
using System.IO;
using System.Windows.Forms;

#endregion

namespace NorleNo.Framework
{
    public class CyNonReadablelDocument : ICyDocument
    {
        private string m_path;

        public CyNonReadablelDocument(string path)
        {
            m_path = path;
        }

        #region ICyDocument members

        public void ShowDoc( bool giveFocus ) {}

        public void SetAsFocused() {}

        public string ShortName
        {
            get { return NorleNo.Common.Base.CyPathUtil.GetShortPathName( m_path ); }
        }

        public void RenameDoc(string newName, bool canonical)
        {
            CyErr err;

            m_path = canonical ?
                NorleNo.Common.Base.CyPathUtil.GetFileName(newName, out err) :
                Path.Combine(NorleNo.Common.Base.CyPathUtil.GetDirectoryName(m_path, out err), newName);
        }

        public void Save()
        {
        }

        public bool IsSaveAsMenuItemCurrentlyValid
        {
            get { return false; }
        }

        #region Save As and its variations

        public CyAutoFwkSaveAsInfo GetSaveAsInfo()
        {
            return null;
        }

        public CyAutoFwkSaveAsInfo GetSaveAsInfo(string canonicalName)
        {
            return null;
        }

        public CyAutoErr SaveAs(CyAutoFwkSaveAsInfo info)
        {
            return new CyAutoErr("SaveAs unsupported by non-readable docs");
        }

        #endregion

        public void CloseDoc()
        {
        }

        public bool ValidAsRecentFile()
        {
            return false;
        }

        public string TabText
        {
            get
            {
                return ShortName;
            }
            set { }
        }

        public string Mode
        {
            get { return String.Empty; }
        }

        public void RestrictionsUpdated(bool clearCache)
        {
        }

        public void OpenedInDocMgr()
        {
        }

        #region Mouse Handling

        public void SuspendMouseDownHandling()
        {
        }

        public void ResumeMouseDownHandling()
        {
        }

        #endregion

        #endregion

        #region ICyLoadedFile members

        public string CanonicalName
        {
            get { return m_path; }
        }

        public void ReloadFile()
        {
        }

        public DateTime TimeStamp
        {
            get { return File.GetLastWriteTimeUtc(m_path); }
        }

        public bool IsModified
        {
            get { return false; }
        }

        public bool IsReloadable
        {
            get { return false; }
        }

        #endregion

        #region ICyDocument Members


        public ICyAutoFwkDoc CreateAutomationProxy()
        {
            return new CyAutoFwkDoc(WellaTo.MainFramework, this);
        }

        #endregion

        [CyNonSerializable]
        private DateTime m_reloadQueryTime = DateTime.MinValue;

        public bool ShouldBeReloaded()
        {
            return CyDocumentManager.IsFirstReloadQuery(CanonicalName, ref m_reloadQueryTime);
        }
    }
}
