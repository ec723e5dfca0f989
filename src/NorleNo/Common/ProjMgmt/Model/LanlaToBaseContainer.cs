/*
 * Defines the generic container that owns the child items of the project tree and the customizable
 * searches that walk it. Every find, whether first match, all matches, by canonical name, by
 * display name or by type, goes through a CyFindCustomization. It sets how deep the walk goes and
 * whether matched items are opened further, and its IsMatch and IsLikelyParentItem overrides
 * choose the result. Adds and removes follow a fixed order: permission through OnModified, then
 * IsChangeLegal, an optional redirect of files into a filter folder, name checks, SetParent, the
 * list change, and finally an OnItemChanged notice that bubbles up the Parent chain.
 * Deserialization, archiving and bundling recurse through Items the same way, and each stops at
 * the first error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel.Design.Serialization;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using System.Xml.Serialization;
using System.Collections;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Search policy object: the base class accepts every T and treats every item as a likely
    /// parent, so used as is it simply enumerates all items of type T.
    /// </summary>
    public class CyFindCustomization<T>
    {
        /// <summary>
        /// TopDirectoryOnly limits the search to the container's direct Items; AllDirectories also
        /// descends into child containers.
        /// </summary>
        public readonly SearchOption SearchOpt;
        /// <summary>
        /// When false, an item that is already a T is not searched inside, so
        /// AllItems&lt;CyPrjMgmtFile&gt;(AllDirectories, false) descends into folders but not into
        /// files.
        /// </summary>
        public readonly bool IsSelfNestableType;

        public CyFindCustomization(SearchOption searchOption, bool isSelfNestableType)
        {
            SearchOpt = searchOption;
            IsSelfNestableType = isSelfNestableType;
        }

        public virtual bool IsMatch(T item) { return true; }
        /// <summary>
        /// Lets a search order its descent: items that return false are searched only after every
        /// likely parent has been tried.
        /// </summary>
        public virtual bool IsLikelyParentItem(CyPrjMgmtItem item) { return true; }
    }
    public abstract class CyPrjMgmtBaseContainer : CyPrjMgmtItem, ICyBaseContainer
    {
        /// <summary>
        /// Created once per instance by CtorInit, which every constructor calls; the setter is
        /// private, so the list object itself is never replaced, only its contents.
        /// </summary>
        public CyPrjMgmtItemList Items { get; private set; }

        protected CyPrjMgmtBaseContainer(CyAbsPath canonicalName, CyPrjMgmtBaseContainerSerialize serializedData)
            : base(canonicalName, serializedData)
        {
            CtorInit();
        }

        protected CyPrjMgmtBaseContainer(CyAbsPath canonicalName, CyPrjMgmtItemSerialize serializedData)
            : base(canonicalName, serializedData)
        {
            CtorInit();
        }

        protected CyPrjMgmtBaseContainer(CyAbsPath canonicalName)
            : base(canonicalName)
        {
            CtorInit();
        }

        private void CtorInit()
        {
            Items = new CyPrjMgmtItemList(this);
        }

        // ICyBaseContainer impl ***********

        public CyErr IsOwnedItemRenameLegal(CyPrjMgmtItem item, string newDisplayName)
        {
            // Keeping the current name is always legal; this also means the owned-name check below
            // can never collide with the item itself.
            if (item.DisplayName == newDisplayName) return CyErr.Ok;

            // Do not allow a compiled file to be added if there is a compilable file with the same name
            CyPrjMgmtFile file = item as CyPrjMgmtFile;
            if (file != null)
            {
                // The file check spans the whole subtree but does not look inside files
                // themselves. Renaming a.c to b.c fails only if another b.c exists somewhere below
                // and both files have buildable types.
                foreach (CyPrjMgmtFile searchFile in AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories, false))
                {
                    if (searchFile != file &&
                        searchFile.DisplayName == newDisplayName &&
                        searchFile.BuildType.IsBuildableFileType &&
                        file.BuildType.IsBuildableFileType)
                    {
                        string msg = String.Format(CyPrjMgmtResource.CantRenameFileCompiled, searchFile.DisplayName);
                        return new CyErr(msg);
                    }
                }
            }

            // Only direct children are compared here, so a same-named item in a sub-folder does
            // not block the rename.
            bool exists = Items.Any(ownedItem => ownedItem.DisplayName == newDisplayName);

            return (exists) ? new CyErr("The name {0} is already being used by another item.",
                newDisplayName) : CyErr.Ok;
        }

        public void OwnedItemRenamed(CyPrjMgmtItem item)
        {
            OnModified();
        }
        
        public T Find<T>(CyFindCustomization<T> customization) where T : class
        {
            return FindInternal(customization);
        }

        /// <summary>
        /// Depth-first search that returns the first match in Items order. A direct child that
        /// matches wins at once; otherwise a child is searched inside when the search is deep and
        /// either it is not a T or T may nest. Children that IsLikelyParentItem rejects are queued
        /// and searched only after the loop has found nothing, so a canonical-name search first
        /// tries folders whose directory prefixes the wanted path.
        /// </summary>
        internal override T FindInternal<T>(CyFindCustomization<T> find)
        {
            T match = null;

            if (Items.Count > 0)
            {
                Queue<CyPrjMgmtItem> nestableYetSelfNonMatchingOwnedItems = new Queue<CyPrjMgmtItem>();

                foreach (CyPrjMgmtItem ownedItem in Items)
                {
                    T personalMatch = ownedItem as T;
                    // match is reset on each iteration, so a failed recursion into an earlier
                    // child cannot leak into later ones.
                    match = (personalMatch != null && find.IsMatch(personalMatch)) ? personalMatch : default(T);

                    if (match == null && find.SearchOpt == SearchOption.AllDirectories &&
                        (find.IsSelfNestableType || personalMatch == null))
                    {
                        if (find.IsLikelyParentItem(ownedItem))
                        {
                            match = ownedItem.FindInternal<T>(find);
                        }
                        else
                        {
                            nestableYetSelfNonMatchingOwnedItems.Enqueue(ownedItem);
                        }
                    }

                    if (match != null)
                    {
                        break;
                    }
                }

                while(match == null && nestableYetSelfNonMatchingOwnedItems.Count > 0)
                {
                    var item = nestableYetSelfNonMatchingOwnedItems.Dequeue();
                    match = item.FindInternal(find);
                }
            }

            return match;
        }

        #region FindAll
        public IEnumerable<T> FindAll<T>(CyFindCustomization<T> find) where T:class
        {
            var list = new List<T>();

            AddFoundItems(find, list);
            
            return list;
        }

        /// <summary>
        /// Collects matches in pre-order: each matching child is added before anything found inside
        /// it. The descent rule mirrors FindInternal, but nothing is deferred, because every branch
        /// has to be visited anyway.
        /// </summary>
        internal override void AddFoundItems<T>(CyFindCustomization<T> find, List<T> foundItems)
        {
            foreach (CyPrjMgmtItem ownedItem in Items)
            {
                T personalMatch = ownedItem as T;
                if (personalMatch != null && find.IsMatch(personalMatch))
                {
                    foundItems.Add(personalMatch);
                }

                if (find.SearchOpt == SearchOption.AllDirectories && (find.IsSelfNestableType || personalMatch == null))
                {
                    ownedItem.AddFoundItems(find, foundItems);
                }
            }
        }
        #endregion
        #region Found Items
        /// <summary>
        /// Searches the whole subtree. With isNestableType false, an item of type T is not looked
        /// inside, which prunes the walk when items of T cannot contain other T items.
        /// </summary>
        public T FindItemByCanonicalName<T>(CyAbsPath canonicalName, bool isNestableType = true) where T : CyPrjMgmtItem
        {
            var find = new CyFindItemByCanonicalName<T>(SearchOption.AllDirectories, isNestableType,
                canonicalName);

            var item = Find(find);

            return item;
        }

        /// <summary>
        /// By default only direct children are examined; pass AllDirectories to search the full
        /// subtree.
        /// </summary>
        public T FindItemByDisplayName<T>(string displayName, SearchOption searchOption = SearchOption.TopDirectoryOnly, bool isNestableType = true) where T : CyPrjMgmtItem
        {
            var find = new CyFindItemByDisplayName<T>(searchOption, isNestableType, displayName);

            var item = Find(find);
            
            return item;
        }

        /// <summary>
        /// The item named name: by canonical name when name is a full path, else by display name
        /// anywhere below; null when there is none.
        /// </summary>
        public T FindItemByName<T>(string name) where T : CyPrjMgmtItem
        {
            if (CyPathUtil.IsRooted(name))
            {
                CyRsltOrErr<CyAbsPath> path = CyAbsPath.Convert(name);
                // A rooted string that CyAbsPath cannot convert yields null rather than an error.
                return path.IsOk ? FindItemByCanonicalName<T>(path.Value) : null;
            }
            return FindItemByDisplayName<T>(name, SearchOption.AllDirectories);
        }

        public CyPrjMgmtItem FindItemByName(string name)
        {
            return FindItemByName<CyPrjMgmtItem>(name);
        }

        public IEnumerable<T> AllItems<T>(SearchOption searchOption, bool isNestableType = true) where T : class
        {
            var find = new CyFindCustomization<T>(searchOption, isNestableType);
            return FindAll(find);
        }
        #endregion
        #region CyFindItemByCanonicalName
        /// <summary>
        /// Matches by CyAbsPath equality. Its parent heuristic steers the search toward containers
        /// whose directory is a prefix of the target path.
        /// </summary>
        private class CyFindItemByCanonicalName<T> : CyFindCustomization<T> where T : CyPrjMgmtItem
        {
            readonly CyAbsPath CanonicalName;
            public CyFindItemByCanonicalName(SearchOption searchOption, bool isSelfNestableType, CyAbsPath canonicalName)
                : base(searchOption, isSelfNestableType)
            {
                CanonicalName = canonicalName;
            }

            public override bool IsMatch(T item)
            {
                return item.CanonicalName == CanonicalName;
            }

            public override bool IsLikelyParentItem(CyPrjMgmtItem parent)
            {
                // The prefix test ignores case. For example, a target under C:\Prj\Src is tried
                // first in a child whose VirtualDirectoryName is C:\Prj, and a child under
                // D:\Other is deferred.
                return CanonicalName.ToString().StartsWith(parent.VirtualDirectoryName,
                    StringComparison.OrdinalIgnoreCase);
            }
        }
        #endregion
        #region CyFindItemByDisplayName
        /// <summary>
        /// No parent heuristic here: a display name says nothing about location, so every child
        /// keeps the default likely-parent answer.
        /// </summary>
        private class CyFindItemByDisplayName<T> : CyFindCustomization<T> where T : CyPrjMgmtItem
        {
            readonly string DisplayName;
            public CyFindItemByDisplayName(SearchOption searchOption, bool isSelfNestableType, string displayName)
                : base(searchOption, isSelfNestableType)
            {
                DisplayName = displayName;
            }

            public override bool IsMatch(T item)
            {
                return item.DisplayName == DisplayName;
            }
        }
        #endregion

        /// <summary>
        /// Set by DeserializationCleanup. True when at least one serialized child could not be
        /// restored or parented.
        /// </summary>
        protected bool ItemsRemovedOnDeserializationCleanup { get; private set; }
        /// <summary>
        /// Handles post deserialization cleanup of the object and recursively by all its children.
        /// The ItemList of serializedData is expected to be null when given to the children, because the children won't
        /// have ownership of anything
        /// </summary>
        protected CyErr DeserializationCleanup(ICyBaseContainer parent, CyPrjMgmtBaseContainerSerialize serializedData)
        {
            // The base cleanup runs first. Its result is the only error returned, so children that
            // fail below are reported and dropped without failing this container.
            var errors = DeserializationCleanup(parent);
            
            int itemsNotRestored = 0;
            if (serializedData.ItemList != null)
            {
                foreach (IXmlSerializable o in serializedData.ItemList.Items)
                {
                    var item = CyPrjMgmtXmlSerializationTools.RestoreObject<CyPrjMgmtItem>(this, o);

                    CyErr error = CyErr.Ok;

                    // The || short-circuit means SetParent runs only on a successfully restored
                    // item, and error holds its result for the message on the next line.
                    if (item.IsNotOk || (error = item.Value.SetParent(this)).IsNotOk)
                    {
                        string message = item.IsNotOk ? item.Error.Message : error.Message;

                        // Each lost child is reported through the current message manager with its
                        // serialized type name, so the rest of the list is still restored.
                        prj.CorruptItemDeserialized(CyApp.CurrentMsgMgr, o.GetType().Name, this.DisplayName, message);
                        itemsNotRestored++;
                    }
                    else
                    {
                        Items.Add(item.Value);
                    }
                }
            }

            ItemsRemovedOnDeserializationCleanup = itemsNotRestored > 0;

            return errors;
        }

        protected override void RefreshFromOther(CyPrjMgmtItem other)
        {
            var otherContainer = (CyPrjMgmtBaseContainer)other;
            // Items is cleared first. Each item of the other container is then handed to this one
            // through UpdateParent.
            Items.Clear();

            // Looping over a copy keeps the iteration valid if UpdateParent alters
            // otherContainer.Items.
            var tmpList = new List<CyPrjMgmtItem>(otherContainer.Items);
            foreach (var item in tmpList)
            {
                item.UpdateParent(this);
            }

            base.RefreshFromOther(other);
        }

        public override CyErr FixupReferencesForBundling(Dictionary<string, string> archivingPaths, ref List<CyPrjMgmtProject> updatedPrjs)
        {
            // The container itself is fixed up before its children. The first failure at any level
            // stops the walk and is returned.
            var errors = base.FixupReferencesForBundling(archivingPaths, ref updatedPrjs);

            if (errors.IsNotOk)
                return errors;

            foreach (var item in Items)
            {
                errors = item.FixupReferencesForBundling(archivingPaths, ref updatedPrjs);
                if (errors.IsNotOk)
                    return errors;
            }

            return CyErr.Ok;
        }

        public override CyErr GetArchivingPaths(string oldAnchorDir, string newAnchorDir, bool includeSystemDeps, CyArchiverLevel level, ref Dictionary<string, string> archivingPaths, List<string> unfoundProjects)
        {
            // Children are processed before the container's own base paths, and a child error
            // skips the base call.
            CyErr errors = GetArchivingPathsForItems(oldAnchorDir, newAnchorDir, includeSystemDeps, level, ref archivingPaths, unfoundProjects);
            if (errors.IsNotOk)
                return errors;

            return base.GetArchivingPaths(oldAnchorDir, newAnchorDir, includeSystemDeps, level, ref archivingPaths, unfoundProjects);
        }

        protected CyErr GetArchivingPathsForItems(string oldAnchorDir, string newAnchorDir, bool includeSystemDeps, CyArchiverLevel level, ref Dictionary<string, string> archivingPaths, List<string> unfoundProjects)
        {
            CyErr errors;
            foreach (var item in Items)
            {
                // Items outside oldAnchorDir are skipped unless the level is BUNDLE. Then they are
                // archived relative to their own directory, or for a project the directory above
                // it, so the whole project folder is included.
                var isExternal = IsExternal(item.VirtualName, oldAnchorDir);
                if (isExternal)
                {
                    if (level != CyArchiverLevel.BUNDLE)
                        continue;

                    // if the project item is external, we still want to archive the containing project
                    string dir = item is CyPrjMgmtProject ? Path.GetDirectoryName(item.VirtualDirectoryName) : item.VirtualDirectoryName;
                    errors = item.GetArchivingPaths(dir, newAnchorDir, includeSystemDeps, level, ref archivingPaths, unfoundProjects);
                    if (errors.IsNotOk)
                        return errors;
                }
                else
                {
                    // Unloaded projects inside the anchor contribute no archiving paths.
                    if (item is CyPrjMgmtProjectUnloaded)
                        continue;

                    errors = item.GetArchivingPaths(oldAnchorDir, newAnchorDir, includeSystemDeps, level, ref archivingPaths, unfoundProjects);
                    if (errors.IsNotOk)
                        return errors;
                }
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Hook for subclasses to veto an add (isAdd true) or a removal. The base allows
        /// everything.
        /// </summary>
        protected virtual CyErr IsChangeLegal(CyPrjMgmtItem item, bool isAdd)
        {
            return CyErr.Ok;
        }

        public virtual void OnItemChanged(ICyBaseContainer container, CyPrjMgmtItem item, bool isAdd)
        {
            // The original container is passed unchanged, so every ancestor learns where the
            // change actually happened.
            if (Parent != null) Parent.OnItemChanged(container, item, isAdd);
        }

        public override List<string> GetFilesToClose()
        {
            var files = new List<string>();

            // Only direct children are visited here; each child's own GetFilesToClose covers
            // anything deeper.
            foreach (CyPrjMgmtItem item in AllItems<CyPrjMgmtItem>(SearchOption.TopDirectoryOnly, true))
            {
                files.AddRange(item.GetFilesToClose());
            }

            return files;
        }

        public virtual CyErr AddItem(CyPrjMgmtItem item, bool skipSetParent, bool findFilter)
        {
            return AddItem(item, skipSetParent, findFilter, false);
        }
        /// <summary>
        /// Order matters. Permission and legality are checked before anything changes. The redirect
        /// to a filter folder comes next, so a file lands in the folder whose Filters list its
        /// extension. SetParent comes before Items.Add, so a parenting failure leaves this list
        /// untouched.
        /// </summary>
        protected virtual CyErr AddItem(CyPrjMgmtItem item, bool skipSetParent, bool findFilter, bool ignoreAlreadyExists)
        {
            // The owning project is this container itself when it is a project; otherwise it is
            // looked up.
            var project = this as CyPrjMgmtProject ?? FindOwningPrj(this);

            bool addToFilter = findFilter && project != null;

            bool changePermitted = OnModified();
            if (!changePermitted) return new CyErr(CyPrjMgmtResource.PermissionDenied);

            CyErr errors = IsChangeLegal(item, true);
            if (errors.IsNotOk) return errors;

            // AddToFilter returns true only after a successful add into a filter, with errors Ok.
            // A failed filter add returns false with errors set, and the check below returns that
            // error instead of adding here.
            if (addToFilter && AddToFilter(item, skipSetParent, ignoreAlreadyExists, out errors))
            {
                return errors;
            }

            if (errors.IsNotOk) return errors;
            
            #region Add To Project
            if (Items.ContainsConflictingName(item))
            {
                // With ignoreAlreadyExists a name conflict counts as success, and the existing
                // item stays in place while the new one is not added.
                if (ignoreAlreadyExists)
                    return CyErr.Ok;

                CyStsMsgMgr mgr = CyApp.CurrentMsgMgr;
                prj.FailedAddingItem(mgr, item.DisplayName, this.DisplayName, CyPrjMgmtResource.ItemAlreadyExists);
                string mb = String.Format(CyPrjMgmtResource.FailedAddingItem, item.DisplayName, this.DisplayName, CyPrjMgmtResource.AlreadyExists);
                return new CyErr(mb);
            }

            // Empty names and ".exclude" skip name validation.
            if (!string.IsNullOrEmpty(item.DisplayName) && item.DisplayName != ".exclude")
            {
                errors = CyPrjMgmtItem.IsValidName(item.DisplayName);
                if (!errors.IsOk)
                {
                    prj.InvalidName(CyApp.CurrentMsgMgr, Path.GetFileName(item.DisplayName), errors.Message);
                    return errors;
                }
            }

            if (!skipSetParent)
            {
                errors = item.SetParent(this);
                if (errors.IsNotOk)
                {
                    CyStsMsgMgr mgr = CyApp.CurrentMsgMgr;
                    prj.FailedAddingItem(mgr, item.DisplayName, this.DisplayName, errors.Message);
                    // Caller should be prepared for failed calls to leave it in either the new parent or the old parent.
                    return errors;
                }
            }

            Items.Add(item);

            OnItemChanged(this, item, true);

            return CyErr.Ok;
            #endregion
        }

        /// <summary>
        /// Only files are redirected. The nested AddItem passes findFilter false, so the target
        /// filter adds the file to itself rather than searching again.
        /// </summary>
        private bool AddToFilter(CyPrjMgmtItem item, bool skipSetParent, bool ignoreAlreadyExists, out CyErr errors)
        {
            errors = CyErr.Ok;
            if (!(item is CyPrjMgmtFile))
                return false;

            CyPrjMgmtBaseContainer filter = FindMatchingFilter(item);
            if (filter != null)
            {
                errors = filter.AddItem(item, skipSetParent, false, ignoreAlreadyExists);

                return errors.IsOk;
            }

            return false;
        }

        internal CyPrjMgmtBaseContainer FindMatchingFilter(CyPrjMgmtItem item)
        {
            return FindMatchingFilter(item.VirtualName);
        }
        /// <summary>
        /// Search order: this container first, then every direct child container, then each child's
        /// subtree in turn. A matching direct child therefore beats a deeper match under an earlier
        /// sibling.
        /// </summary>
        internal CyPrjMgmtBaseContainer FindMatchingFilter(string itemName)
        {
            if (IsMatchingFilter(itemName))
                return this;

            foreach (CyPrjMgmtItem ownedItem in Items)
            {
                CyPrjMgmtBaseContainer container = ownedItem as CyPrjMgmtBaseContainer;
                if (container != null && container.IsMatchingFilter(itemName))
                    return container;
            }
            
            foreach (CyPrjMgmtItem ownedItem in Items)
            {
                CyPrjMgmtBaseContainer container = ownedItem as CyPrjMgmtBaseContainer;
                if (container != null)
                {
                    CyPrjMgmtBaseContainer match = container.FindMatchingFilter(itemName);
                    if (match != null)
                    {
                        return match;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// "a.c" gives "c". A name with no extension gives an empty string. Only CyPrjMgmtFolder
        /// instances can match, and the comparison ignores case.
        /// </summary>
        private bool IsMatchingFilter(string itemName)
        {
            string ext = Path.GetExtension(itemName);
            if(!string.IsNullOrEmpty(ext))
                ext = ext.Remove(0, 1);

            CyPrjMgmtFolder thisAsFolder = this as CyPrjMgmtFolder;
            // Only CyPrjMgmtFolder instances carry Filters. Any other container returns false, so
            // the search just passes through it.
            return thisAsFolder != null && CyBasic.ListContainsStringCaseInsensitive(thisAsFolder.Filters, ext);
        }

        /// <summary>
        /// Same gatekeeping as AddItem: permission, then legality, then existence. After removal,
        /// OnItemChanged fires while the item is still parented, and SetParent(null) detaches it
        /// last.
        /// </summary>
        public virtual CyErr RemoveItem(CyPrjMgmtItem item)
        {
            bool changePermitted = OnModified();
            if (!changePermitted) return new CyErr(CyPrjMgmtResource.PermissionDenied);

            CyErr errors = IsChangeLegal(item, false);
            if (errors.IsNotOk) return errors;

            // Presence is tested by display name among direct children only.
            if (!Items.Contains(item.DisplayName))
            {
                CyStsMsgMgr mgr = CyApp.CurrentMsgMgr;
                prj.FailedRemovingItem(mgr, item.DisplayName, DisplayName, CyPrjMgmtResource.ItemDoesntExist);
                string mb = String.Format(CyPrjMgmtResource.FailedRemovingItem, item.DisplayName, this.DisplayName, CyPrjMgmtResource.ItemDoesntExist);
                return new CyErr(mb);
            }

            Items.Remove(item);
            OnItemChanged(this, item, false);
            item.SetParent(null);
            return CyErr.Ok;
        }

        public virtual CyPrjMgmtFile CreateFile(CyAbsPath fileName, CyBuildType buildType, out CyErr errors)
        {
            // The file is created before it is added, so a failure in the add step returns null
            // after CreateFile has already run. On success the file is registered through
            // AddItemToSCC under the project's name, or the workspace's when the file has no
            // project.
            CyPrjMgmtFile file = new CyPrjMgmtFile(fileName, buildType, false);
            errors = file.CreateFile();
            if (errors.IsNotOk) return null;

            // findFilter true lets the new file move into a matching filter folder of the project.
            errors = AddItem(file, false, true);
            if (errors.IsNotOk) return null;

            var owner = file.Project == null ? file.Workspace : (CyPrjMgmtItem)file.Project;
            CyPrjMgr.AddItemToSCC(owner.VirtualName, file.VirtualName, true);

            return file;
        }

        public CyPrjMgmtNameRestrictedFile CreateNameRestrictedFile(string fileName, CyBuildType buildType,
            CyParentTypes validParent, out CyErr errors)
        {
            CyAbsPath cn = CyAbsPath.Convert(fileName).Value;

            var file = new CyPrjMgmtNameRestrictedFile(cn, buildType, validParent);

            errors = AddItem(file, false, true);
            if (!errors.IsOk) return null;

            return file;
        }

        public virtual CyErr AddFile(CyPrjMgmtFile newFile)
        {
            var errors = AddItem(newFile, false, true, false);
            return errors;
        }

        /// <summary>
        /// Unlike AddFile, a name conflict returns Ok without adding newFile; the existing item is
        /// kept.
        /// </summary>
        public virtual CyErr AddOrReplaceFile(CyPrjMgmtFile newFile)
        {
            var errors = AddItem(newFile, false, true, true);
            return errors;
        }

        public virtual CyErr RemoveFile(CyPrjMgmtFile fileToRemove)
        {
            return RemoveItem(fileToRemove);
        }

        /// <summary>
        /// Only direct children whose VirtualName matches and that are files are considered; the
        /// first such file is removed. No match returns Ok.
        /// </summary>
        public CyErr RemoveFile(string canonicalName)
        {
            foreach (CyPrjMgmtItem item in Items)
            {
                if (CyBasic.StringEqual(item.VirtualName, canonicalName) && item is CyPrjMgmtFile)
                    return RemoveFile(item as CyPrjMgmtFile);
            }

            return CyErr.Ok;
        }

        /// <summary>
        /// Child containers are searched first, through their own overrides, and this container's
        /// direct files follow. A file is included when its file type appears in types, it is not
        /// hidden and its build type is valid for the context.
        /// </summary>
        public virtual List<CyPrjMgmtFile> GetFilesByAction(CyBuildContext context, params CyFileType[] types)
        {
            var files = new List<CyPrjMgmtFile>();

            foreach (var container in AllItems<CyPrjMgmtBaseContainer>(SearchOption.TopDirectoryOnly, true))
            {
                files.AddRange(container.GetFilesByAction(context, types));
            }

            foreach (CyPrjMgmtFile file in AllItems<CyPrjMgmtFile>(SearchOption.TopDirectoryOnly, false))
            {
                // The file is added once for each matching entry in types.
                for (int i = 0; i < types.Length; i++)
                {
                    if (file.BuildType.FileType == types[i] && !file.Hidden && file.BuildType.IsValidFor(context))
                        files.Add(file);
                }
            }

            return files;
        }

        /// <summary>
        /// Writes the container to its file; only projects and workspaces have one.
        /// </summary>
        public virtual void Save()
        {
        }

        /// <summary>
        /// Enumeration covers direct children only, in Items order.
        /// </summary>
        public IEnumerator<CyPrjMgmtItem> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        #region Automation
        public override ICyAutoPmItem CreateAutomationPrjMgmtItemProxy()
        {
            return new CyAutoPmItemContainer(WellaTo.MainFramework, this);
        }
        #endregion Automation
    }
}
