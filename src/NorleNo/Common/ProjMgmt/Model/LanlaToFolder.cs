/*
 * Implements a project folder that is either virtual, with no canonical name and a display name
 * stored locally, or backed by a canonical name whose display name comes from the base class. Its
 * Filters list of extensions is what the container's filter search matches against, so files added
 * with filtering land in the folder that claims their extension. Folders can be restored from
 * serialized data, renamed only as virtual folders, and accept new files only after a
 * unique-build-output check for the owning project. For archiving, a folder reports its children's
 * paths but not its own.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel.Design.Serialization;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using NorleNo.Common.Base;
using NorleNo.JalneMex;
using NorleNo.Framework;
using System.Xml;
using System.Xml.Serialization;

using NorleNo.Common.ProjMgmt.Common;


namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyPrjMgmtFolder : CyPrjMgmtBaseContainer, ICyPrjFolderContainer, ICyVirtualFolder
    {
        private string m_displayName;
        private List<string> m_filters;

        /// <summary>
        /// Defines filters for virtual folders. Any virtual folder specifies the list of file
        /// attributes that it can host. For example, a virtual folder could
        /// specify "*.c; *.h" as the source code filter. When you use a tool Add
        /// Resource... dialog box or Add New Item... dialog box, these
        /// filters make sure that the virtual folder only hosts specified items.
        /// The list of filters is a list of extensions. If the list is empty, no filtering is done.
        /// </summary>
        public List<string> Filters
        {
            // The getter returns a copy, so callers cannot change the filters without going
            // through the setter and its OnModified call.
            get { return new List<string>(m_filters); }
            set 
            {
                // A null assignment clears the filters instead of storing null, so the filter
                // matching code can always read the list.
                if (value == null)
                    m_filters = new List<string>();
                else
                    m_filters = new List<string>(value);

                OnModified(); 
            }
        }

        public override int SortPriority
        {
            get { return 2; }
        }

        public override bool CanCut
        {
            get
            {
                var GeneratedFilesDirName = CyPrjMgmtResource.GeneratedFilesDirName;
                var classicGeneratedFilesFolder = LookUp<CyPrjMgmtFolder>(GeneratedFilesDirName);
                // Cutting is allowed only when LookUp finds no folder named by
                // GeneratedFilesDirName.
                return classicGeneratedFilesFolder == null;
            }
        }

        public static CyRsltOrErr<CyPrjMgmtFolder> Restore(ICyBaseContainer parent, CyPrjMgmtFolderSerialize serializedData)
        {
            // The folder is built first and then restored through DeserializationCleanup, which
            // also restores its children. Only the base cleanup error fails the restore; lost
            // children are reported without failing it.
            CyPrjMgmtFolder folder = new CyPrjMgmtFolder(serializedData);

            // One should not need owning item to validate as virtual identifier is merely cosmetic
            CyErr errors = folder.DeserializationCleanup(parent, serializedData);
            if (!errors.IsOk) return new CyRsltOrErr<CyPrjMgmtFolder>(errors);

            return new CyRsltOrErr<CyPrjMgmtFolder>(folder);
        }

        /// <summary>
        /// Passes a null canonical name, so a restored folder of this kind is virtual and takes its
        /// display name from the serialized Name.
        /// </summary>
        protected CyPrjMgmtFolder(CyPrjMgmtFolderSerialize serializedData) 
            : base(null, serializedData)
        {
            m_displayName = serializedData.Name;
            m_filters = new List<string>(serializedData.Filters);
        }

        /// <summary>
        /// Chains to the canonical-name constructor with null, which starts the filter list empty.
        /// </summary>
        public CyPrjMgmtFolder(string folderNameInit)
            : this((CyAbsPath)null)
        {
            // This is a virtual folder, no real folder
            m_displayName = folderNameInit;
        }

        /// <summary>
        /// Sets only the filters; the display name comes from the base CalcDisplayName when
        /// canonicalName is not null.
        /// </summary>
        protected CyPrjMgmtFolder(CyAbsPath canonicalName, CyPrjMgmtFolderSerialize serializedData) 
            : base(canonicalName, serializedData)
        {
            m_filters = new List<string>(serializedData.Filters);
        }

        protected CyPrjMgmtFolder(CyAbsPath canonicalName)
            : base(canonicalName)
        {
            m_filters = new List<string>();
        }

        protected override CyRsltOrErr<Tuple<ICyRenameAction, CyAbsPath>> CreateRenameActionForSelf(string newDisplayName)
        {
            // The returned tuple carries a null CyAbsPath, since the rename action is created on
            // the folder only and gives no new canonical path.
            var rslt = CyVirtualFolderRenameAction.Create(this, newDisplayName);
            if (!rslt.IsNotOk)
                return new CyRsltOrErr<Tuple<ICyRenameAction, CyAbsPath>>(Tuple.Create<ICyRenameAction, CyAbsPath>(rslt.Value, null));
            else
                return new CyRsltOrErr<Tuple<ICyRenameAction, CyAbsPath>>(rslt.Error);
        }

        /// <summary>
        /// This does not cause a rename on disk. This just overrides the display name which only matters for virtual folders.
        /// </summary>
        public CyErr SetVirtualFolderName(string displayName)
        {
            // Setting the same name is a no-op, so neither the canonical-name check nor
            // OnNamesChanged runs.
            if (m_displayName != displayName)
            {
                if (CanonicalName != null)
                {
                    return new CyErr("This is not a virtual folder. It requires a canonical name.");
                }

                m_displayName = displayName;

                OnNamesChanged(null, null);
            }

            return CyErr.Ok;
        }

        protected override string CalcDisplayName()
        {
            if (CanonicalName != null)
                return base.CalcDisplayName();
            else
                return m_displayName;
        }

        protected override CyErr IsValidDisplayName(string displayName)
        {
            // virtual folders can have any name they want
            return CyErr.Ok;
        }

        internal override System.Xml.Serialization.IXmlSerializable CreateSerializationObject()
        {
            return new CyPrjMgmtFolderSerialize(this);
        }

        /// <summary>
        /// findFilter false keeps the new folder in this folder rather than redirecting it to a
        /// filter.
        /// </summary>
        public virtual ICyFolder CreateFolder(string newFolderName, out CyErr errors)
        {
            var folder = new CyPrjMgmtFolder(newFolderName);
            errors = AddItem(folder, false, false);
            if (!errors.IsOk) return null;

            return folder;
        }

        public bool ContainsFolder(string name)
        {
            // Only direct children are checked, so a same-named folder deeper down is not found.
            return FindItemByDisplayName<CyPrjMgmtFolder>(name, SearchOption.TopDirectoryOnly, true) != null;
        }

        /// <summary>
        /// Same steps as the base CreateFile, except that the add goes through AddFile, so the
        /// unique-build-output check applies before the file joins the tree.
        /// </summary>
        public override CyPrjMgmtFile CreateFile(CyAbsPath fileName, CyBuildType buildType, out CyErr errors)
        {
            CyPrjMgmtFile file = new CyPrjMgmtFile(fileName, buildType, false);
            errors = file.CreateFile();
            if (errors.IsNotOk) return null;

            errors = AddFile(file);
            if (errors.IsNotOk) return null;

            var owner = file.Project == null ? file.Workspace : (CyPrjMgmtItem) file.Project;
            CyPrjMgr.AddItemToSCC(owner.VirtualName, file.VirtualName, true);

            return file;
        }

        public override CyErr AddFile(CyPrjMgmtFile newFile)
        {
            // The check runs against the owning Project before any add, and a failure leaves the
            // tree unchanged.
            CyErr errors = CyPrjMgmtCommon.VerifyUniqueBuildOutputFile(Project, newFile);
            if (errors.IsNotOk) return errors;

            return base.AddFile(newFile);
        }

        #region Automation
        public override ICyAutoPmItem CreateAutomationPrjMgmtItemProxy()
        {
            return new CyAutoPmFilterFolder(WellaTo.MainFramework, this);
        }
        #endregion Automation

        /// <summary>
        /// Only the children's paths are collected, skipping the base class's own archiving paths.
        /// </summary>
        public override CyErr GetArchivingPaths(string oldAnchorDir, string newAnchorDir, bool includeSystemDeps, CyArchiverLevel level, ref Dictionary<string, string> archivingPaths, List<string> unfoundProjects)
        {
            return GetArchivingPathsForItems(oldAnchorDir, newAnchorDir, includeSystemDeps, level, ref archivingPaths, unfoundProjects);
        }

        public override CyErr IsLegalParent(ICyBaseContainer potentialParent)
        {
            // Only a container implementing ICyPrjFolderContainer is accepted as a parent.
            return IsValidParentType(potentialParent, typeof(ICyPrjFolderContainer));
        }
        public bool SetHidden
        {
            get { return m_hidden; }
            set
            {
                // OnModified fires only on an actual change, so setting the same value leaves the
                // container unmodified.
                if (m_hidden != value)
                {
                    m_hidden = value;
                    OnModified();
                }
            }
        }
    }
}
