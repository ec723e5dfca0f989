using NorleNo.Common.Base;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using System.Windows.Forms;
using NorleNo;
using NorleNo.JalneMex;
using System.IO;

namespace NorleNo.Common.ProjMgmt.Model
{
	/// <summary>
	/// This is a folder belonging only to a Workspace (not Project specific)
	/// </summary>
	public class CyPrjMgmtWrkspcFolder : CyPrjMgmtBaseContainer, ICyProjectContainer, ICyWrkspcFolderContainer, ICyVirtualFolder
	{
        #region Restore
        /// <summary>
        /// Builds a folder from saved data in two stages: construct with the serialized name, then
        /// restore children and reparent unloaded projects to the new folder.
        /// </summary>
        public static CyRsltOrErr<CyPrjMgmtWrkspcFolder> Restore(ICyBaseContainer parent,
            CyPrjMgmtWkspFolderSerialize serializedData)
        {
            // The object needs the serialization to be valid in the constructor to compute its canonical name.
            // However we want to fill the members that reference other the other objects after the other objects load.
            // This is why we don't deserialize as part of the constructor.
            CyPrjMgmtWrkspcFolder newObject = new CyPrjMgmtWrkspcFolder(serializedData);
            // Projects are kept as unloaded placeholders here, so each needs this folder set as
            // its parent before the folder is returned.
            CyErr result = newObject.DeserializationCleanup(parent, serializedData);
            if (result.IsNotOk)
            {
                return new CyRsltOrErr<CyPrjMgmtWrkspcFolder>(result);
            }
            foreach (var unloadedPrj in newObject.m_unloadedProjects)
            {
                result = unloadedPrj.SetParent(newObject);
                // Stops at the first project whose parent cannot be set and returns that error
                // instead of the folder.
                if (result.IsNotOk)
                {
                    return new CyRsltOrErr<CyPrjMgmtWrkspcFolder>(result);
                }
            }
            return new CyRsltOrErr<CyPrjMgmtWrkspcFolder>(newObject);
        }

        /// <summary>
        /// Recreates children in the order projects, folders, files, and returns only the base
        /// class result.
        /// </summary>
        private CyErr DeserializationCleanup(ICyBaseContainer parent, CyPrjMgmtWkspFolderSerialize serializedData)
        {
            CyErr result = base.DeserializationCleanup(parent, serializedData);
            // process projects
            foreach (var item in serializedData.Projects)
            {
                string rawProjectPath = item.Value;
                CyErr err;
                // Saved project paths may be relative; they are made canonical against the
                // parent's virtual directory, so a parent must be supplied.
                string canonicalPath = CyApp.Current.PathUtil.CreateCanonical(rawProjectPath,
                    parent.VirtualDirectoryName, out err);
                CyAbsPath projectCanonicalName = CyAbsPath.Convert(canonicalPath).Value;
                // Projects are not opened here; each becomes an unloaded placeholder keyed by its
                // canonical path.
                CyPrjMgmtProjectUnloaded newUnloadedProject = new CyPrjMgmtProjectUnloaded(projectCanonicalName);
                m_unloadedProjects.Add(newUnloadedProject);
            }

            // process folders
            foreach (var item in serializedData.Folders)
            {
                var deserialized = CyPrjMgmtXmlSerializationTools.RestoreObject<CyPrjMgmtWrkspcFolder>(this, item);
                if (deserialized.IsNotOk)
                {
                    continue;
                }
                CyPrjMgmtWrkspcFolder folder = deserialized.Value;
                // Nested folders and files are added with the same flag pair, which differs from
                // the one used when items are added interactively.
                AddItem(folder, true, false);
            }

            // process files
            foreach (var item in serializedData.Files)
            {
                var deserialized = CyPrjMgmtXmlSerializationTools.RestoreObject<CyPrjMgmtFile>(this, item);
                if (deserialized.IsNotOk)
                {
                    continue;
                }
                CyPrjMgmtFile newFile = deserialized.Value;
                AddItem(newFile, true, false);
            }

            return result;
        }

        /// <summary>
        /// Deserialization constructor; the parent is null until DeserializationCleanup supplies
        /// it.
        /// </summary>
        protected CyPrjMgmtWrkspcFolder(CyPrjMgmtWkspFolderSerialize serializedData)
            : base(null, serializedData)   //only used for deserialization
        {
            // DO NOT DO MUCH HERE.  This is actually a dummy. Most things will be REPLACED
            // when serialized later
            m_displayName = serializedData.Name;
            // The unloaded list must exist before DeserializationCleanup fills it.
            m_unloadedProjects = new List<CyPrjMgmtProjectUnloaded>();
        }
        #endregion

        /// <summary>
        /// Found by walking up from this folder, so it reflects wherever the folder currently sits
        /// in the tree.
        /// </summary>
        public CyPrjMgmtWrkspc ParentWrkspc
        {
            get
            {
                return FindOwningWksp(this);
            }
        }

        /// <summary>
        /// This is a folder withing the workspace - it is NOT contained directly by a project.
        /// However, it may contain projects, who then may obviously have a project.
        /// </summary>
        public override CyPrjMgmtProject Project
        {
            // A workspace folder is never inside a project, so it has no project of its own even
            // when it holds projects.
            get { return null; }
        }

        #region Construct
        /// <summary>
        /// Creates a virtual folder with no parent; it is attached later by AddItem.
        /// </summary>
        public CyPrjMgmtWrkspcFolder(string folderName)
            : base(null) // virtual container with unknown parent
        {
            // DO NOT DO MUCH HERE.  This is actually a dummy. Most things will be REPLACED
            // when loaded later.   They are not EXACTLY replaced, but significant things will be.
            m_displayName = folderName;
            m_unloadedProjects = new List<CyPrjMgmtProjectUnloaded>();
        }
        #endregion

        #region Rename

        /// <summary>
        /// Renaming a virtual folder touches no file on disk, so the second tuple element, a new
        /// path, is always null.
        /// </summary>
        protected override CyRsltOrErr<Tuple<CyPrjMgmtItem.ICyRenameAction, CyAbsPath>>
            CreateRenameActionForSelf(string newDisplayName)
        {
            CyRsltOrErr<CyPrjMgmtItem.CyVirtualFolderRenameAction> createRslt =
                CyPrjMgmtItem.CyVirtualFolderRenameAction.Create(this, newDisplayName);

	        if (createRslt.IsNotOk)
	        {
		        return new CyRsltOrErr<Tuple<CyPrjMgmtItem.ICyRenameAction, CyAbsPath>>(createRslt.Error);
	        }

            return new CyRsltOrErr<Tuple<CyPrjMgmtItem.ICyRenameAction, CyAbsPath>>(
                Tuple.Create((CyPrjMgmtItem.ICyRenameAction)createRslt.Value, (CyAbsPath)null));
        }

        #endregion

        #region Virtual Folder Methods

        public CyErr SetVirtualFolderName(string displayName)
        {
            // Renaming to the same name does nothing and raises no event.
            if (m_displayName != displayName)
            {
                // Only a folder without a canonical name, that is a virtual one, may be renamed
                // this way.
                if (CanonicalName != null)
                {
                    return new CyErr("This is not a virtual folder. It requires a canonical name.");
                }
                m_displayName = displayName;
                // Lets listeners such as tree nodes pick up the new text.
                OnNamesChanged(null, null);
            }
            return CyErr.Ok;
        }

        private string m_displayName;
        #endregion

        #region Accessors/Mutators/Properties
        protected override string CalcDisplayName()
        {
            return m_displayName;
        }

        /// <summary>
        /// Any name is accepted here; duplicate checks belong to the workspace browser.
        /// </summary>
        protected override CyErr IsValidDisplayName(string displayName)
        {
            // No little file or dir assistance should not disallow whatever folder name we want.
            // Workspace browser may disallow things like a duplicate name, but that's not
            // this class' job.
            return CyErr.Ok;
        }
        #endregion

        #region Serialization

        internal override IXmlSerializable CreateSerializationObject()
        {
            return new CyPrjMgmtWkspFolderSerialize(this);
        }
        #endregion

        #region Add/Removal
        /// <summary>
        /// The base checks run first; the workspace rule, at most one such item per directory,
        /// applies only when they pass.
        /// </summary>
        protected override CyErr IsChangeLegal(CyPrjMgmtItem item, bool isAdd)
        {
            // Do no action if the object is not valid
            CyErr err = base.IsChangeLegal(item, isAdd);
            if (err.IsNotOk)
            {
                return err;
            }

            // Cannot contain more than ONE allowed item in same dir.
            return CyPrjMgmtWrkspc.IsChangeLegalHelper(this, item, isAdd);
        }
        #endregion

        #region Events
        /// <summary>
        /// Keeps UnloadedProjects in step with the children as unloaded projects are added or
        /// removed.
        /// </summary>
        override public void OnItemChanged(ICyBaseContainer container, CyPrjMgmtItem item, bool isAdd)
        {
            base.OnItemChanged(container, item, isAdd);

            if (item is CyPrjMgmtProjectUnloaded)
            {
                if (isAdd)
                {
                    CyPrjMgmtProjectUnloaded unloadedPrj = item as CyPrjMgmtProjectUnloaded;
                    m_unloadedProjects.Add(unloadedPrj);
                }
                else
                {
                    CyPrjMgmtProjectUnloaded unloadedPrj = item as CyPrjMgmtProjectUnloaded;
                    m_unloadedProjects.Remove(unloadedPrj);
                }
            }
        }

        #endregion

        /// <summary>
        /// Get a proxy for this wksp / folder that is exposed to python
        /// </summary>
        /// <returns>the object</returns>
        override public ICyAutoPmItem CreateAutomationPrjMgmtItemProxy()
        {
            return new CyAutoPmWksFolder(WellaTo.MainFramework, this);
        }

        override public CyErr GetArchivingPaths(string oldAnchorDir, string newAnchorDir,
            bool includeSystemDeps, CyArchiverLevel level,
            ref Dictionary<string, string> archivingPaths, List<string> unfoundProjects)
        {
            return GetArchivingPathsForItems(oldAnchorDir, newAnchorDir, includeSystemDeps, level, ref archivingPaths, unfoundProjects);
        }

        #region automation

        /// <summary>
        /// Create a folder directly beneath this folder
        /// </summary>
        /// <param name="newFolderName">the name of the new folder</param>
        /// <param name="errors">errors</param>
        /// <returns>the folder or null if error or virt folder already exists</returns>
        public ICyFolder CreateFolder(string newFolderName, out CyErr errors)
        {
            // Returns null when AddItem rejects the folder, for example because a folder of that
            // name already exists; errors then holds the reason.
            CyPrjMgmtWrkspcFolder newFolder = new CyPrjMgmtWrkspcFolder(newFolderName);
            errors = AddItem(newFolder, false, false);
            if (errors.IsNotOk)
            {
                return null;
            }
            return newFolder;
        }

        /// <summary>
        /// Determine if a virt folder already has a child virt folder of the same name
        /// </summary>
        /// <param name="name">the name</param>
        /// <returns>true if so</returns>
        public bool ContainsFolder(string name)
        {
            // Only direct children are searched.
            return FindItemByDisplayName<CyPrjMgmtWrkspcFolder>(name, SearchOption.TopDirectoryOnly, true) != null;
        }
        #endregion automation

        #region validation
        public override CyErr IsLegalParent(ICyBaseContainer potentialParent)
        {
            // Only containers that implement ICyWrkspcFolderContainer may hold this folder.
            return IsValidParentType(potentialParent, typeof(ICyWrkspcFolderContainer));
        }
        #endregion validation

        public override int SortPriority { get { return 0; } }

        /// <summary>
        /// Returns the live list, so callers' changes affect this folder.
        /// </summary>
        public List<CyPrjMgmtProjectUnloaded> UnloadedProjects { get { return m_unloadedProjects; } }

        private List<CyPrjMgmtProjectUnloaded> m_unloadedProjects;
        #region Project Functions
        public void ClearUnloaded(CyAbsPath canonicalName)
        {
            CyPrjMgmtWrkspc.RemoveUnloadedPrj(this.m_unloadedProjects, canonicalName);
        }

        public CyErr AddProject(CyPrjMgmtProject projectToAdd)
        {
            CyErr err = AddItem(projectToAdd, false, false);
            // An added PrivoNo executable project becomes the workspace's current project, but only
            // when the folder belongs to a workspace.
            if ((err.IsOk) && ((projectToAdd is CyPrjMgmtProjectPrivoNoExe) && (this.Workspace != null)))
            {
                this.Workspace.CurrentProject = projectToAdd;
            }
            return err;
        }

        public CyErr RemoveProject(CyPrjMgmtProject projectToRemove)
        {
            return RemoveItem(projectToRemove);
        }

        public CyErr ReplaceProject(CyPrjMgmtProject oldProject, CyPrjMgmtProject newProject)
        {
            return CyPrjMgmtWrkspc.ReplaceProject(this, oldProject, newProject);
        }
        #endregion
    }

}
