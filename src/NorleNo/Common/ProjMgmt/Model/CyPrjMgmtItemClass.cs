using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using NorleNo.Common.Base;
using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Framework.SCCMgr;

namespace NorleNo.Common.ProjMgmt.Model
{
    /// <summary>
    /// Base of every item of the workspace tree (workspace, workspace folders, projects, folders
    /// and files). An item has a canonical name (its path on disk; null for a virtual folder), a
    /// display name and a parent container. Renames are done as a list of actions (the item's own
    /// and those of the items that move with it), run in order and undone in reverse on failure.
    /// </summary>
    public abstract class CyPrjMgmtItem : ICyPrjMgmtItem
    {
        /// <summary>
        /// Characters not allowed in item names, besides the non-printable ones.
        /// </summary>
        private const string IllegalNameChars = "%#=$\\`,();&\"<>|";

        private CyAbsPath m_canonicalName;
        private ICyBaseContainer m_parent;
        protected bool m_hidden;

        #region constructors
        protected CyPrjMgmtItem(CyAbsPath canonicalName, CyPrjMgmtItemSerialize serializedData)
        {
            m_canonicalName = canonicalName;
            if (serializedData != null)
            {
                m_hidden = serializedData.Hidden;
                AddedByCodeGen = serializedData.AddedByCodeGen;
            }
        }

        protected CyPrjMgmtItem(CyAbsPath canonicalName, bool addedByCodeGen = false)
        {
            m_canonicalName = canonicalName;
            AddedByCodeGen = addedByCodeGen;
        }
        #endregion

        #region names
        public CyAbsPath CanonicalName
        {
            get { return m_canonicalName; }
        }

        public string DisplayName
        {
            get { return CalcDisplayName(); }
        }

        /// <summary>
        /// The display name, as lists of items show it.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// The path of the item; a virtual folder, which has none, gets its display name under the
        /// directory of its parent.
        /// </summary>
        public virtual string VirtualName
        {
            get
            {
                if (m_canonicalName != null)
                    return m_canonicalName.ToString();
                string dir = m_parent != null ? m_parent.VirtualDirectoryName : null;
                return string.IsNullOrEmpty(dir) ? DisplayName : Path.Combine(dir, DisplayName ?? string.Empty);
            }
        }

        /// <summary>
        /// The directory the item lives in; a virtual folder lives in the directory of its parent.
        /// </summary>
        public virtual string VirtualDirectoryName
        {
            get
            {
                if (m_canonicalName != null)
                    return m_canonicalName.DirectoryName.ToString();
                return m_parent != null ? m_parent.VirtualDirectoryName : string.Empty;
            }
        }

        public CyAbsPath DirectoryName
        {
            get
            {
                if (m_canonicalName != null)
                    return m_canonicalName.DirectoryName;
                return m_parent != null ? m_parent.DirectoryName : null;
            }
        }

        public string CanonicalDir
        {
            get { return VirtualDirectoryName; }
        }

        /// <summary>
        /// The file name of the canonical name; subclasses without one give their own.
        /// </summary>
        protected virtual string CalcDisplayName()
        {
            return m_canonicalName != null ? Path.GetFileName(m_canonicalName.ToString()) : string.Empty;
        }

        /// <summary>
        /// The name written to the project files: relative to the persister's anchor when asked
        /// for a relative or workspace-relative name, else the full path.
        /// </summary>
        public string CalcPersistentNameString(CyPersistentFlags flags = CyPersistentFlags.Default)
        {
            if (m_canonicalName == null)
                return DisplayName;

            string full = m_canonicalName.ToString();
            CyAbsPath anchor = null;
            if (flags == CyPersistentFlags.WorkspaceRelativeCanonical)
            {
                anchor = Workspace != null ? Workspace.DirectoryName : null;
            }
            else if ((flags & CyPersistentFlags.Relative) == CyPersistentFlags.Relative)
            {
                ICyPrjMgmtPersister persister = Persister;
                anchor = persister != null ? persister.GetAnchorFor(m_canonicalName) : null;
            }
            else if ((flags & CyPersistentFlags.Absolute) == CyPersistentFlags.Absolute)
            {
                // Saved names stay relative to the persister's anchor for what lies under it (the
                // project moves, is archived or copied with its files), absolute for the rest.
                ICyPrjMgmtPersister persister = Persister;
                CyAbsPath own = persister != null ? persister.GetAnchorFor(m_canonicalName) : null;
                anchor = own != null && own.IsDescendant(m_canonicalName) ? own : null;
            }

            return anchor == null ? full : MakeRelative(anchor.ToString(), full);
        }

        /// <summary>
        /// The canonical name of an item restored from saved data: its persistent name taken from
        /// the anchor of the parent's persister when it is relative. Null for items saved without
        /// a path (virtual folders).
        /// </summary>
        public static CyAbsPath CalculateCanonicalName(ICyBaseContainer parent, CyPrjMgmtItemSerialize serializedData)
        {
            string persistent = serializedData.PersistentName;
            if (string.IsNullOrEmpty(persistent))
                return null;

            persistent = persistent.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            if (!Path.IsPathRooted(persistent) && parent != null && parent.Persister != null)
            {
                CyAbsPath anchor = parent.Persister.GetAnchorFor(null);
                if (anchor != null)
                    persistent = Path.Combine(anchor.ToString(), persistent);
            }

            var rslt = CyAbsPath.Convert(Path.GetFullPath(persistent));
            return rslt.IsOk ? rslt.Value : null;
        }

        /// <summary>
        /// Gives the place of oldPath once the tree under oldAnchorDir is moved to newAnchorDir.
        /// A path outside oldAnchorDir keeps its file name and goes straight under newAnchorDir.
        /// </summary>
        public static void GenerateNewCanonicalName(string oldPath, string oldAnchorDir, string newAnchorDir, out string newPath)
        {
            string relative;
            if (!IsExternal(oldPath, oldAnchorDir))
                relative = MakeRelative(oldAnchorDir, oldPath);
            else
                relative = Path.GetFileName(oldPath);
            newPath = Path.Combine(newAnchorDir, relative);
        }

        /// <summary>
        /// True when path is not inside anchorDir.
        /// </summary>
        protected internal static bool IsExternal(string path, string anchorDir)
        {
            if (string.IsNullOrEmpty(anchorDir) || string.IsNullOrEmpty(path))
                return true;
            string dir = anchorDir.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
            string full = path.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            dir = dir.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            return !full.StartsWith(dir, StringComparison.OrdinalIgnoreCase);
        }

        private static string MakeRelative(string anchorDir, string path)
        {
            if (IsExternal(path, anchorDir))
            {
                Uri from = new Uri(anchorDir.TrimEnd('/', '\\') + Path.DirectorySeparatorChar);
                Uri to = new Uri(path);
                string rel = Uri.UnescapeDataString(from.MakeRelativeUri(to).ToString());
                return rel.Replace('/', Path.DirectorySeparatorChar);
            }
            return path.Substring(anchorDir.TrimEnd('/', '\\').Length + 1);
        }

        /// <summary>
        /// Records that oldName is now newName, and moves every recorded name under oldName too.
        /// </summary>
        public static void AddMapping(Dictionary<string, string> origNamesToNewNames, string oldName, string newName)
        {
            if (origNamesToNewNames == null || oldName == newName)
                return;
            foreach (var key in origNamesToNewNames.Keys.ToList())
            {
                if (CyBasic.StringEqual(origNamesToNewNames[key], oldName))
                    origNamesToNewNames[key] = newName;
            }
            if (!origNamesToNewNames.ContainsKey(oldName))
                origNamesToNewNames[oldName] = newName;
        }

        /// <summary>
        /// A name is legal when it is not empty and made of printable ASCII characters other than
        /// %#=$\`,();&amp;"&lt;&gt;| and those the file system refuses.
        /// </summary>
        public static CyErr IsValidName(string name)
        {
            if (string.IsNullOrEmpty(name) || name.Trim().Length == 0)
                return new CyErr("The name cannot be empty.");

            foreach (char c in name)
            {
                if (c < 0x20 || c > 0x7E || IllegalNameChars.IndexOf(c) >= 0 ||
                    (c != '/' && c != ':' && Path.GetInvalidFileNameChars().Contains(c) && c != Path.DirectorySeparatorChar))
                {
                    return new CyErr(string.Format("The name \"{0}\" contains the illegal character '{1}'.", name, c));
                }
            }
            if (name.EndsWith(".") || name.EndsWith(" "))
                return new CyErr(string.Format("The name \"{0}\" cannot end with a period or a space.", name));

            return CyErr.Ok;
        }

        protected virtual CyErr IsValidDisplayName(string displayName)
        {
            return IsValidName(displayName);
        }

        /// <summary>
        /// Whether the item could take this display name (name rules and its container's rules).
        /// </summary>
        public CyErr IsValidRename(string newDisplayName)
        {
            CyErr err = IsValidDisplayName(newDisplayName);
            if (err.IsNotOk)
                return err;
            if (m_parent != null)
                return m_parent.IsOwnedItemRenameLegal(this, newDisplayName);
            return CyErr.Ok;
        }

        /// <summary>
        /// Sets the canonical name alone, with none of the work of a rename (for computing paths
        /// against another location; the caller sets the name back).
        /// </summary>
        internal void JamInName(CyAbsPath canonicalName)
        {
            m_canonicalName = canonicalName;
        }

        /// <summary>
        /// Gives the item its new canonical name and tells it the names changed.
        /// </summary>
        internal void ChangeNames(CyAbsPath newCanonicalName)
        {
            CyAbsPath old = m_canonicalName;
            m_canonicalName = newCanonicalName;
            OnNamesChanged(old, newCanonicalName);
        }

        protected virtual void OnNamesChanged(CyAbsPath oldCanonicalName, CyAbsPath newCanonicalName)
        {
        }

        protected virtual void OnRenamed(CyAbsPath oldCanonicalName, CyAbsPath newCanonicalName)
        {
            if (m_parent != null)
                m_parent.OwnedItemRenamed(this);
        }
        #endregion

        #region tree
        public ICyBaseContainer Parent
        {
            get { return m_parent; }
        }

        public virtual CyPrjMgmtProject Project
        {
            get { return m_parent != null ? m_parent.Project : null; }
        }

        public virtual CyPrjMgmtWrkspc Workspace
        {
            get { return m_parent != null ? m_parent.Workspace : null; }
        }

        public virtual ICyPrjMgmtPersister Persister
        {
            get { return m_parent != null ? m_parent.Persister : null; }
        }

        public bool Hidden
        {
            get { return m_hidden; }
        }

        public bool AddedByCodeGen { get; set; }

        /// <summary>
        /// Items of lower priority come first when the tree is sorted.
        /// </summary>
        /// <summary>
        /// The order of items in the trees: by sort priority, then display name (ignoring case),
        /// then canonical name; 0 only for the same item.
        /// </summary>
        public int CompareTo(CyPrjMgmtItem other)
        {
            if (other == null)
                return 1;
            int result = SortPriority.CompareTo(other.SortPriority);
            if (result == 0)
                result = string.Compare(DisplayName, other.DisplayName, StringComparison.OrdinalIgnoreCase);
            if (result == 0)
                result = string.Compare(m_canonicalName != null ? m_canonicalName.ToString() : null,
                    other.m_canonicalName != null ? other.m_canonicalName.ToString() : null, StringComparison.OrdinalIgnoreCase);
            return result;
        }

        public virtual int SortPriority
        {
            get { return 1; }
        }

        public virtual bool CanCopy
        {
            get { return true; }
        }

        public virtual bool CanCut
        {
            get { return true; }
        }

        /// <summary>
        /// Asks the owner for permission to change; the owning project or workspace answers.
        /// </summary>
        public virtual bool OnModified()
        {
            return m_parent == null || m_parent.OnModified();
        }

        public virtual CyErr IsLegalParent(ICyBaseContainer potentialParent)
        {
            return CyErr.Ok;
        }

        protected CyErr IsValidParentType(ICyBaseContainer potentialParent, Type parentType)
        {
            if (potentialParent == null || parentType.IsInstanceOfType(potentialParent))
                return CyErr.Ok;
            return new CyErr(string.Format("'{0}' cannot be placed in '{1}'.", DisplayName, potentialParent.DisplayName));
        }

        /// <summary>
        /// Sets the parent without adding the item to it (the container does that).
        /// </summary>
        public CyErr SetParent(ICyBaseContainer parent)
        {
            if (parent != null)
            {
                CyErr err = IsLegalParent(parent);
                if (err.IsNotOk)
                    return err;
            }
            m_parent = parent;
            return CyErr.Ok;
        }

        /// <summary>
        /// Moves the item into newParent; on failure it is put back where it was.
        /// </summary>
        public virtual CyErr UpdateParent(ICyBaseContainer newParent)
        {
            if (m_parent != null && m_parent.Equals(newParent))
                return CyErr.Ok;

            CyErr status = IsLegalParent(newParent);
            if (status.IsNotOk)
                return status;

            var originalParent = m_parent;
            if (originalParent != null)
            {
                status = originalParent.RemoveItem(this);
                if (status.IsNotOk)
                    return status;
            }

            status = newParent.AddItem(this, false, false);
            if (status.IsNotOk && originalParent != null)
                originalParent.AddItem(this, false, false);

            return status;
        }

        /// <summary>
        /// Called after an item is rebuilt from saved data: attaches it to its parent.
        /// </summary>
        protected CyErr DeserializationCleanup(ICyBaseContainer parent)
        {
            m_parent = parent;
            return CyErr.Ok;
        }

        /// <summary>
        /// Takes the state of a freshly reloaded copy of this item.
        /// </summary>
        protected virtual void RefreshFromOther(CyPrjMgmtItem other)
        {
            m_canonicalName = other.m_canonicalName;
            m_hidden = other.m_hidden;
            AddedByCodeGen = other.AddedByCodeGen;
        }

        public static CyPrjMgmtProject FindOwningPrj(CyPrjMgmtItem item)
        {
            return item.GetAncestorOfType<CyPrjMgmtProject>();
        }

        public static CyPrjMgmtWrkspc FindOwningWksp(CyPrjMgmtItem item)
        {
            return item.GetAncestorOfType<CyPrjMgmtWrkspc>();
        }

        /// <summary>
        /// The nearest container above this item that is a T.
        /// </summary>
        public T GetAncestorOfType<T>() where T : class
        {
            for (ICyBaseContainer p = m_parent; p != null; p = p.Parent)
            {
                T t = p as T;
                if (t != null)
                    return t;
            }
            return null;
        }

        public CyPrjMgmtItem FindParentOfType(Type type)
        {
            for (ICyBaseContainer p = m_parent; p != null; p = p.Parent)
            {
                if (type.IsInstanceOfType(p))
                    return p as CyPrjMgmtItem;
            }
            return null;
        }

        public bool IsDescendantOfType(Type type)
        {
            return FindParentOfType(type) != null;
        }

        public bool IsAncestorOf(CyPrjMgmtItem item)
        {
            for (ICyBaseContainer p = item != null ? item.Parent : null; p != null; p = p.Parent)
            {
                if (ReferenceEquals(p, this))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The direct child of this container with the given display name, or null.
        /// </summary>
        public T LookUp<T>(string displayName) where T : CyPrjMgmtItem
        {
            var container = this as ICyBaseContainer;
            return container == null ? null :
                container.FindItemByDisplayName<T>(displayName, SearchOption.TopDirectoryOnly, true);
        }

        public static bool ListContainsItem<T>(IEnumerable<T> list, T item) where T : CyPrjMgmtItem
        {
            return list.Any(i => ReferenceEquals(i, item) ||
                (i.CanonicalName != null && item.CanonicalName != null && i.CanonicalName == item.CanonicalName));
        }

        internal virtual T FindInternal<T>(CyFindCustomization<T> find) where T : class
        {
            return null;
        }

        internal virtual void AddFoundItems<T>(CyFindCustomization<T> find, List<T> foundItems) where T : class
        {
        }
        #endregion

        #region serialization, archive, close
        internal virtual IXmlSerializable CreateSerializationObject()
        {
            return new CyPrjMgmtItemSerialize(this);
        }

        public virtual List<string> GetFilesToClose()
        {
            return new List<string>();
        }

        /// <summary>
        /// Gives the item (a copy being bundled) its place in the archive as its name.
        /// </summary>
        public virtual CyErr FixupReferencesForBundling(Dictionary<string, string> archivingPaths, ref List<CyPrjMgmtProject> updatedPrjs)
        {
            string newName;
            if (m_canonicalName != null && archivingPaths.TryGetValue(VirtualName, out newName))
                JamInName(CyAbsPath.Convert(newName).Value);
            return CyErr.Ok;
        }

        /// <summary>
        /// Adds the item's own file and its place in the archive.
        /// </summary>
        public virtual CyErr GetArchivingPaths(string oldAnchorDir, string newAnchorDir, bool includeSystemDeps, CyArchiverLevel level,
            ref Dictionary<string, string> archivingPaths, List<string> unfoundProjects)
        {
            if (m_canonicalName != null)
            {
                string newName;
                GenerateNewCanonicalName(VirtualName, oldAnchorDir, newAnchorDir, out newName);
                archivingPaths[VirtualName] = newName;
            }
            return CyErr.Ok;
        }

        public virtual ICyAutoPmItem CreateAutomationPrjMgmtItemProxy()
        {
            return new CyAutoPmItem(WellaTo.MainFramework, this);
        }
        #endregion

        #region rename
        public enum CyRenameOptionFilesBehavior
        {
            NO_RENAME,
            PROMPT_USER,
            PROMPT_USER_NO_CANCEL,
            RENAME_ALL_WITHOUT_PROMPT,
        }

        /// <summary>
        /// One step of a rename: done in order, undone in reverse order when a later step fails.
        /// </summary>
        public interface ICyRenameAction
        {
            CyErr PerformAction(Dictionary<string, string> renamed);
            void UndoAction();
            IEnumerable<CyAbsPath> GetSccFilesToRename();
            IEnumerable<CyAbsPath> GetSccFilesToCheckout();
        }

        /// <summary>
        /// Renames a file or directory on disk (through source control) and, when given, the item
        /// that stands for it. CurrentCanonicalName is where the file is when the action runs: the
        /// old name moved from an old to a new directory when that directory is renamed first.
        /// </summary>
        public class CyRenameAction : ICyRenameAction
        {
            public readonly CyPrjMgmtItem Item;
            public CyAbsPath OldCanonicalName { get; private set; }
            public CyAbsPath CurrentCanonicalName { get; private set; }
            public CyAbsPath NewCanonicalName { get; private set; }

            protected CyRenameAction(CyPrjMgmtItem item, CyAbsPath oldCanonicalName, CyAbsPath currentCanonicalName, CyAbsPath newCanonicalName)
            {
                Item = item;
                OldCanonicalName = oldCanonicalName;
                CurrentCanonicalName = currentCanonicalName;
                NewCanonicalName = newCanonicalName;
            }

            public static CyRsltOrErr<CyRenameAction> Create(CyAbsPath canonicalName, string newFileName, CyPrjMgmtItem item)
            {
                return Create(canonicalName, newFileName, null, null, item);
            }

            public static CyRsltOrErr<CyRenameAction> Create(CyAbsPath canonicalName, string newFileName,
                CyAbsPath oldDir, CyAbsPath newDir, CyPrjMgmtItem item = null)
            {
                var current = Rebase(canonicalName, oldDir, newDir);
                if (current.IsNotOk)
                    return new CyRsltOrErr<CyRenameAction>(current.Error);

                var newName = CyAbsPath.Convert(Path.Combine(Path.GetDirectoryName(current.Value.ToString()), newFileName));
                if (newName.IsNotOk)
                    return new CyRsltOrErr<CyRenameAction>(newName.Error);

                return new CyRsltOrErr<CyRenameAction>(new CyRenameAction(item, canonicalName, current.Value, newName.Value));
            }

            public virtual CyErr PerformAction(Dictionary<string, string> renamed)
            {
                CyErr err = Move(CurrentCanonicalName, NewCanonicalName);
                if (err.IsNotOk)
                    return err;

                renamed[OldCanonicalName.ToString()] = NewCanonicalName.ToString();
                if (Item != null)
                {
                    Item.ChangeNames(NewCanonicalName);
                    Item.OnRenamed(OldCanonicalName, NewCanonicalName);
                }
                return CyErr.Ok;
            }

            public virtual void UndoAction()
            {
                Move(NewCanonicalName, CurrentCanonicalName);
                if (Item != null)
                    Item.ChangeNames(OldCanonicalName);
            }

            public virtual IEnumerable<CyAbsPath> GetSccFilesToRename()
            {
                yield return CurrentCanonicalName;
            }

            public virtual IEnumerable<CyAbsPath> GetSccFilesToCheckout()
            {
                yield return CurrentCanonicalName;
            }

            private static CyErr Move(CyAbsPath from, CyAbsPath to)
            {
                if (from == to)
                    return CyErr.Ok;
                var sccMgr = CySCCMgr.GetAppPlugin();
                if (Directory.Exists(from.ToString()))
                    return sccMgr.RenameDir(from.ToString(), to.ToString());
                return sccMgr.RenameFile(from.ToString(), to.ToString());
            }
        }

        /// <summary>
        /// Gives an item the new name it takes when a directory above it is renamed; nothing is
        /// moved on disk by this action.
        /// </summary>
        public class CyItemUpdateAction : ICyRenameAction
        {
            private readonly CyPrjMgmtItem m_item;
            private readonly CyAbsPath m_oldName;
            private readonly CyAbsPath m_newName;

            private CyItemUpdateAction(CyPrjMgmtItem item, CyAbsPath oldName, CyAbsPath newName)
            {
                m_item = item;
                m_oldName = oldName;
                m_newName = newName;
            }

            public static CyRsltOrErr<CyItemUpdateAction> Create(CyPrjMgmtItem item, CyAbsPath oldDir, CyAbsPath newDir)
            {
                var newName = Rebase(item.CanonicalName, oldDir, newDir);
                if (newName.IsNotOk)
                    return new CyRsltOrErr<CyItemUpdateAction>(newName.Error);
                return new CyRsltOrErr<CyItemUpdateAction>(new CyItemUpdateAction(item, item.CanonicalName, newName.Value));
            }

            public CyErr PerformAction(Dictionary<string, string> renamed)
            {
                renamed[m_oldName.ToString()] = m_newName.ToString();
                m_item.ChangeNames(m_newName);
                return CyErr.Ok;
            }

            public void UndoAction()
            {
                m_item.ChangeNames(m_oldName);
            }

            public IEnumerable<CyAbsPath> GetSccFilesToRename()
            {
                yield break;
            }

            public IEnumerable<CyAbsPath> GetSccFilesToCheckout()
            {
                yield break;
            }
        }

        /// <summary>
        /// Renames a virtual folder: only its display name changes.
        /// </summary>
        public class CyVirtualFolderRenameAction : ICyRenameAction
        {
            private readonly ICyVirtualFolder m_folder;
            private readonly string m_oldName;
            private readonly string m_newName;

            private CyVirtualFolderRenameAction(ICyVirtualFolder folder, string oldName, string newName)
            {
                m_folder = folder;
                m_oldName = oldName;
                m_newName = newName;
            }

            public static CyRsltOrErr<CyVirtualFolderRenameAction> Create(CyPrjMgmtItem folder, string newDisplayName)
            {
                var virtualFolder = folder as ICyVirtualFolder;
                if (virtualFolder == null)
                    return new CyRsltOrErr<CyVirtualFolderRenameAction>(
                        new CyErr(string.Format("'{0}' is not a virtual folder.", folder.DisplayName)));
                return new CyRsltOrErr<CyVirtualFolderRenameAction>(
                    new CyVirtualFolderRenameAction(virtualFolder, folder.DisplayName, newDisplayName));
            }

            public CyErr PerformAction(Dictionary<string, string> renamed)
            {
                return m_folder.SetVirtualFolderName(m_newName);
            }

            public void UndoAction()
            {
                m_folder.SetVirtualFolderName(m_oldName);
            }

            public IEnumerable<CyAbsPath> GetSccFilesToRename()
            {
                yield break;
            }

            public IEnumerable<CyAbsPath> GetSccFilesToCheckout()
            {
                yield break;
            }
        }

        /// <summary>
        /// path moved from under oldDir to under newDir; path itself when no directory is given or
        /// it is not under oldDir.
        /// </summary>
        private static CyRsltOrErr<CyAbsPath> Rebase(CyAbsPath path, CyAbsPath oldDir, CyAbsPath newDir)
        {
            if (oldDir == null || newDir == null || IsExternal(path.ToString(), oldDir.ToString()))
                return new CyRsltOrErr<CyAbsPath>(path);
            string rel = path.ToString().Substring(oldDir.ToString().TrimEnd('/', '\\').Length + 1);
            return CyAbsPath.Convert(Path.Combine(newDir.ToString(), rel));
        }

        /// <summary>
        /// The action that renames the item itself, and its new canonical name (null when no path
        /// changes).
        /// </summary>
        protected virtual CyRsltOrErr<Tuple<ICyRenameAction, CyAbsPath>> CreateRenameActionForSelf(string newDisplayName)
        {
            var rslt = CyRenameAction.Create(CanonicalName, newDisplayName, this);
            if (rslt.IsNotOk)
                return new CyRsltOrErr<Tuple<ICyRenameAction, CyAbsPath>>(rslt.Error);
            return new CyRsltOrErr<Tuple<ICyRenameAction, CyAbsPath>>(
                Tuple.Create((ICyRenameAction)rslt.Value, rslt.Value.NewCanonicalName));
        }

        /// <summary>
        /// Adds the actions of the items that move with this one.
        /// </summary>
        protected virtual CyErr CreateAdditionalRenameActions(string newDisplayName, CyAbsPath newCanonicalName,
            List<ICyRenameAction> actions, HashSet<CyPrjMgmtItem> alreadyProcessedItems,
            HashSet<CyAbsPath> alreadyProcessedFiles, CyRenameOptionFilesBehavior renameOptionalFiles)
        {
            return CyErr.Ok;
        }

        /// <summary>
        /// Renames the item (and what moves with it). The files are checked out from source
        /// control first; if one step fails, the steps done are undone in reverse order.
        /// </summary>
        public CyErr Rename(string newDisplayName, CyRenameOptionFilesBehavior renameOptionalFiles)
        {
            Dictionary<string, string> renamed;
            return Rename(newDisplayName, out renamed, renameOptionalFiles);
        }

        /// <summary>
        /// As Rename above; renamed gives the files moved, old path to new path.
        /// </summary>
        public CyErr Rename(string newDisplayName, out Dictionary<string, string> renamed, CyRenameOptionFilesBehavior renameOptionalFiles)
        {
            renamed = new Dictionary<string, string>();
            if (newDisplayName == DisplayName)
                return CyErr.Ok;

            CyErr err = IsValidRename(newDisplayName);
            if (err.IsNotOk)
                return err;

            if (!OnModified())
                return new CyErr(CyPrjMgmtResource.PermissionDenied);

            var self = CreateRenameActionForSelf(newDisplayName);
            if (self.IsNotOk)
                return self.Error;

            var actions = new List<ICyRenameAction> { self.Value.Item1 };
            var processedItems = new HashSet<CyPrjMgmtItem> { this };
            var processedFiles = new HashSet<CyAbsPath>();
            if (CanonicalName != null)
                processedFiles.Add(CanonicalName);

            err = CreateAdditionalRenameActions(newDisplayName, self.Value.Item2, actions, processedItems, processedFiles, renameOptionalFiles);
            if (err.IsNotOk)
                return err;
            if (actions.Count == 0)
                return CyErr.Ok;

            var checkout = actions.SelectMany(a => a.GetSccFilesToCheckout()).Where(p => p != null)
                .Select(p => p.ToString()).Where(p => File.Exists(p)).Distinct().ToList();
            foreach (var file in checkout)
            {
                err = CyPrjMgr.HavePermissionToModify(VirtualName, file, true);
                if (err.IsNotOk)
                    return err;
            }

            var done = new Stack<ICyRenameAction>();
            foreach (var action in actions)
            {
                err = action.PerformAction(renamed);
                if (err.IsNotOk)
                {
                    while (done.Count > 0)
                        done.Pop().UndoAction();
                    return err;
                }
                done.Push(action);
            }

            if (CanonicalName == null)
                OnRenamed(null, null);
            OnModified();
            return CyErr.Ok;
        }
        #endregion
    }
}
