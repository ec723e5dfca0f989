/*
 * Represents a project folder that mirrors a real directory on disk, with its virtual name used as
 * the directory path. It can be restored from serialized data, created on disk and added as a
 * child, and pruned recursively. Rename support turns a folder rename into update actions for
 * every item anywhere in the tree whose canonical name lies under this folder. Add and move checks
 * require physical folders and files to sit under this folder's path. Archiving records this
 * folder's path rebased from an old anchor directory to a new one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.JalneMex;
using System.Linq;


namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyPrjMgmtPhyFolder : CyPrjMgmtFolder, ICyPhyFolderContainer
    {
        #region Properties

        public override int SortPriority
        {
            get
            {
                return 0;
            }
        }
        #endregion

        #region Operations

        public static CyRsltOrErr<CyPrjMgmtPhyFolder> Restore(ICyBaseContainer parent, CyPrjMgmtPhysicalFolderSerialize serializedData)
        {
            // The object is built first and then cleaned up against its parent; a cleanup error is
            // returned instead of the folder.
            var newPrjMgmtDir = new CyPrjMgmtPhyFolder(parent, serializedData);
            var errs = newPrjMgmtDir.DeserializationCleanup(parent, serializedData);
            if (!errs.IsOk)
            {
                return new CyRsltOrErr<CyPrjMgmtPhyFolder>(errs);
            }
            return new CyRsltOrErr<CyPrjMgmtPhyFolder>(newPrjMgmtDir);
        }

        protected CyPrjMgmtPhyFolder(ICyBaseContainer parent, CyPrjMgmtPhysicalFolderSerialize serializedData)
            : base(CyPrjMgmtItem.CalculateCanonicalName(parent, serializedData), serializedData)
        {
        }

        #endregion
        public CyPrjMgmtPhyFolder(CyAbsPath canonicalName)
            : base(canonicalName)
        {
        }

        public override string VirtualDirectoryName
        {
            get
            {
                return VirtualName.ToString();
            }
        }

        /// <summary>
        /// Returns whether the given display name is valid for this type of item.
        /// </summary>
        /// <param name="displayName">The display name to validate.</param>
        /// <returns>Whether the given display name is valid for this type of item.</returns>
        protected override CyErr IsValidDisplayName(string displayName)
        {
            return CyPrjMgmtItem.IsValidName(displayName);
        }

        /// <summary>
        /// Creates the action for which this class itself should take.
        /// </summary>
        /// <param name="newDisplayName">The new display name for this item.</param>
        protected override CyRsltOrErr<Tuple<CyPrjMgmtItem.ICyRenameAction, CyAbsPath>> CreateRenameActionForSelf(string newDisplayName)
        {
            // Create the action for this file.
            var actionRslt = CyRenameAction.Create(CanonicalName, newDisplayName, this);
            if (actionRslt.IsNotOk)
            {
                return new CyRsltOrErr<Tuple<ICyRenameAction, CyAbsPath>>(actionRslt.Error);
            }
            return new CyRsltOrErr<Tuple<ICyRenameAction, CyAbsPath>>(Tuple.Create((ICyRenameAction)actionRslt.Value,
                actionRslt.Value.NewCanonicalName));
        }

        protected override CyErr CreateAdditionalRenameActions(string newDisplayName, CyAbsPath newCanonicalName, List<ICyRenameAction> actions,
            HashSet<CyPrjMgmtItem> alreadyProcessedItems, HashSet<CyAbsPath> alreadyProcessedFiles, CyRenameOptionFilesBehavior renameOptionalFiles)
        {
            // Update the canonical name of any item within this folder
            var root = (ICyBaseContainer)this;
            // The climb to the root is needed because descendants are located by canonical-name
            // prefix across the whole tree, not only among direct children.
            while (root.Parent != null)
            {
                root = root.Parent;
            }
            foreach (var item in root.AllItems<CyPrjMgmtItem>(SearchOption.AllDirectories, true))
            {
                // Items without a canonical name, items already handled, the folder itself, and
                // anything not under this folder's path are skipped.
                if (item.CanonicalName == null ||
                    alreadyProcessedItems.Contains(item) || item == this ||
                    !this.CanonicalName.IsDescendant(item.CanonicalName))
                {
                    continue;
                }
                // Each update action rewrites the item's canonical name by replacing this folder's
                // old path prefix with the new one.
                var actionRslt = CyItemUpdateAction.Create(item, this.CanonicalName, newCanonicalName);
                if (actionRslt.IsNotOk)
                {
                    // The first failure returns immediately, and actions already added to the list
                    // stay there.
                    return actionRslt.Error;
                }
                actions.Add(actionRslt.Value);
                alreadyProcessedItems.Add(item);
                // Recording the item and its path lets later rename passes, including the base
                // class, skip them.
                alreadyProcessedFiles.Add(item.CanonicalName);
            }
            return base.CreateAdditionalRenameActions(newDisplayName, newCanonicalName, actions, alreadyProcessedItems, alreadyProcessedFiles, renameOptionalFiles);
        }

        internal override IXmlSerializable CreateSerializationObject()
        {
            return new CyPrjMgmtPhysicalFolderSerialize(this);
        }

        public override CyErr AddFile(CyPrjMgmtFile newFile)
        {
            var errors = AddItem(newFile, false, true, false);
            return errors;
        }

        protected override CyErr IsChangeLegal(CyPrjMgmtItem item, bool isAdd)
        {
            // Only physical folders and files are path-checked; other item types are always
            // accepted.
            if (((item is CyPrjMgmtPhyFolder) || (item is CyPrjMgmtFile)))
            {
                if (!IsUnderDirectory(item.VirtualName, VirtualName))
                {
                    return new CyErr(string.Format(CyPrjMgmtResource.IllegalDir, VirtualName,
                        item.VirtualName));
                }
            }
            return CyErr.Ok;
        }

        private static bool IsUnderDirectory(string path, string dir)
        {
            // The prefix match ignores case, so "C:\Proj" matches "c:\proj\src".
            if (!path.StartsWith(dir, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // An identical path or an empty directory counts as inside.
            if (path.Length == dir.Length || dir.Length == 0)
            {
                return true;
            }
            char last = dir[dir.Length - 1];
            if (last == Path.DirectorySeparatorChar || last == Path.AltDirectorySeparatorChar)
            {
                return true;
            }
            // This rejects sibling names that share a prefix: with dir "C:\a\b", the path
            // "C:\a\bc" has next char 'c' and fails, while "C:\a\b\x" has '\' and passes.
            char next = path[dir.Length];
            return next == Path.DirectorySeparatorChar || next == Path.AltDirectorySeparatorChar;
        }

        public override ICyAutoPmItem CreateAutomationPrjMgmtItemProxy()
        {
            return new CyAutoPmPhysicalFolder(NorleNo.Framework.WellaTo.MainFramework, this);
        }

        public override CyErr GetArchivingPaths(string oldAnchorDir, string newAnchorDir, bool includeSystemDeps, CyArchiverLevel level, ref Dictionary<string, string> archivingPaths, List<string> unfoundProjects)
        {
            string sNewCanonicalName;
            // The new name is this folder's path moved from the old anchor directory to the new
            // one, and it is stored under the current path as key.
            CyPrjMgmtItem.GenerateNewCanonicalName(VirtualName, oldAnchorDir, newAnchorDir, out sNewCanonicalName);
            archivingPaths[VirtualName] = sNewCanonicalName;
            return base.GetArchivingPaths(oldAnchorDir, newAnchorDir, includeSystemDeps, level, ref archivingPaths, unfoundProjects);
        }


        internal CyErr CreateFolderOnDisk()
        {
            // An existing directory is reported as an error, so callers that may reuse a directory
            // have to check for it first, as CreateAndAddFolder does.
            if (Directory.Exists(VirtualName))
            {
                var error = string.Format(CyPrjMgmtResource.DirAlreadyExists, VirtualName);
                return new CyErr(error);
            }

            var errors = CyDirectory.CreateDirectory(VirtualName);
            if (errors.IsNotOk)
            {
                return errors;
            }
            return CyErr.Ok;
        }

        internal void DeleteEmpty()
        {
            // Subfolders are handled before this folder's own deletion is attempted.
            foreach (var subFolder in AllItems<CyPrjMgmtPhyFolder>(SearchOption.TopDirectoryOnly, true))
            {
                // First, try to delete all the folders beneath this
                subFolder.DeleteEmpty();
            }
            var isDeleted = CyDirectory.Delete(VirtualName);
            // The folder is removed from its parent only when the directory deletion reports
            // success, so a failed delete leaves the project tree unchanged.
            if (isDeleted.IsOk)
            {
                Parent.RemoveItem(this);
            }
        }
        public virtual CyPrjMgmtPhyFolder CreatePhyFolder(string newPhyFolder, out CyErr errors)
        {
            // The new folder's path is this folder's path joined with the given name.
            var newFolder = CyAbsPath.Convert(Path.Combine(VirtualName, newPhyFolder)).Value;
            var newFolderObj = new CyPrjMgmtPhyFolder(newFolder);
            CreateAndAddFolder(newPhyFolder, newFolderObj, out errors);
            if (!errors.IsOk)
            {
                // On failure null is returned, and the reason is in errors.
                return null;
            }
            return newFolderObj;
        }

        protected void CreateAndAddFolder(string newPhyFolder, CyPrjMgmtPhyFolder newFolderObj, out CyErr errors)
        {
            // A directory that already exists on disk is adopted as is; only a missing one is
            // created.
            if (!Directory.Exists(newFolderObj.VirtualName))
            {
                errors = newFolderObj.CreateFolderOnDisk();
                if (errors.IsNotOk)
                {
                    return;
                }
            }

            errors = AddItem(newFolderObj, false, false);
            if (errors.IsNotOk)
            {
                // If the project refuses the new item, the directory at the new path is deleted,
                // whether it was just created or already existed.
                CyDirectory.Delete(newFolderObj.VirtualName);
            }
        }

        public override CyErr IsLegalParent(ICyBaseContainer potentialParent)
        {
            // Only containers that implement ICyPhyFolderContainer are accepted as parents.
            return IsValidParentType(potentialParent, typeof (ICyPhyFolderContainer));
        }
    }
}
