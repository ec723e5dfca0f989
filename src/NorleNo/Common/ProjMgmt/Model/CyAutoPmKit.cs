/*
 * Keeps a fixed copy of one kit's details, taken from a CyKitInfo at construction, for the
 * automation interface. Every property returns a stored field, so later changes to the kit object
 * are not seen here.
 */
using System.Collections.Generic;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// This class provides access to information about individual kits in
    /// PrivoNo Creator
    /// </summary>
    internal class CyAutoPmKit : CyAutoFwkBase, ICyAutoPmKit
    {
        private readonly string m_name;
        private readonly string m_installPath;
        private readonly string m_docFile;
        private readonly List<string> m_workspaces;
        private readonly bool m_valid;
        private readonly bool m_showOnStart;

        /// <summary>
        /// All six fields are read once in this constructor, and every property below returns one
        /// of them.
        /// </summary>
        public CyAutoPmKit(WellaTo fwk, CyKitInfo kit) : base(fwk)
        {
            m_name = kit.DisplayName;
            m_installPath = kit.Directory;
            m_docFile = kit.DocFilePath;
            // The workspace sequence is copied into a new list, so this snapshot does not share
            // the kit's own collection.
            m_workspaces = new List<string>(kit.Workspaces);
            m_valid = kit.Valid;
            m_showOnStart = kit.DisplayOnStartPage;
        }

        public string Name
        {
            get{return m_name;}
        }

        public string InstallPath
        {
            get{return m_installPath;}
        }

        public string DocFile
        {
            get{return m_docFile;}
        }

        public IEnumerable<string> Workspaces
        {
            get { return m_workspaces; }
        }

        public bool Valid
        {
            get { return m_valid; }
        }

        public bool ShowOnStartPage
        {
            get { return m_showOnStart; }
        }
    }
}
