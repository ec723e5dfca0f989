/*
 * Summarises a model for listing. The constructor from a CySsModel copies all four fields.
 * Otherwise only the component name and hierarchies come from serialization, and the file name and
 * project are supplied afterwards through pvt_SetFileName and the Project setter.
 */
using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// What is saved ahead of a document so catalogs can list it without loading it: the
    /// component name and its catalog hierarchies. The file name and project are set when the
    /// header is read.
    /// </summary>
    [Guid("D15B7E39-2C4A-4F86-9B3D-7A0E5C8F1D26")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CySsModelHeader : ICyCachedItem
    {
        private string m_compName;
        private string m_displayHierarchies;

        [CyNonSerializable]
        private string m_fileName;
        [CyNonSerializable]
        private ICyComponentManager m_project;

        public CySsModelHeader(CySsModel model)
        {
            m_compName = model.CompName;
            m_displayHierarchies = model.DisplayHierarchies;
            m_fileName = model.FileName;
            m_project = model.Project;
        }

        protected CySsModelHeader()
        {
        }

        protected CySsModelHeader(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public string CompName
        {
            get { return m_compName; }
        }

        public string DisplayHierarchies
        {
            // A stored null reads as an empty string, so callers need no null check.
            get { return m_displayHierarchies ?? string.Empty; }
        }

        public string FileName
        {
            get { return m_fileName; }
        }

        internal void pvt_SetFileName(string fileName)
        {
            m_fileName = fileName;
            // The component name is re-derived from the new file name, with the current name
            // passed along to CySsModel.GetCompName.
            m_compName = CySsModel.GetCompName(fileName, m_compName);
        }

        public ICyComponentManager Project
        {
            get { return m_project; }
            set { m_project = value; }
        }

        public bool IsUsingProject(ICyComponentManager project)
        {
            // The null test matters. Without it, a header with no project would match a null
            // argument, because ReferenceEquals(null, null) is true.
            return project != null && ReferenceEquals(m_project, project);
        }

        public void Dispose()
        {
        }

        public virtual void Disentangle()
        {
        }
    }
}
