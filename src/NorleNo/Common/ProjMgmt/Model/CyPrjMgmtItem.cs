using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Toolchains;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Model
{
    #region ICyBaseContainer
    /// <summary>
    /// A container that holds workspace items and can list, search, add and remove them.
    /// </summary>
    public interface ICyBaseContainer : ICyFileContainer, IEnumerable<CyPrjMgmtItem>
    {
        // Generic Functions
        T FindItemByCanonicalName<T>(CyAbsPath canonicalName, bool isNestableType = true) where T : CyPrjMgmtItem;
        T FindItemByDisplayName<T>(string displayName, SearchOption searchOption = SearchOption.TopDirectoryOnly, bool isNestableType = true) where T : CyPrjMgmtItem;

        /// <summary>
        /// Without a value, isNestableType defaults to true.
        /// </summary>
        IEnumerable<T> AllItems<T>(SearchOption searchOption, bool isNestableType = true) where T : class;

        T Find<T>(CyFindCustomization<T> customization) where T : class;
        IEnumerable<T> FindAll<T>(CyFindCustomization<T> find) where T : class;

        /// <summary>
        /// skipSetParent leaves the item's Parent unchanged; findFilter chooses whether filtering
        /// rules pick where it goes.
        /// </summary>
        CyErr AddItem(CyPrjMgmtItem item, bool skipSetParent, bool findFilter);
        CyErr RemoveItem(CyPrjMgmtItem item);
        /// <summary>
        /// isAdd is true for an addition and false for a removal.
        /// </summary>
        void OnItemChanged(ICyBaseContainer container, CyPrjMgmtItem item, bool isAdd);
        /// <summary>
        /// Called before a rename so the container can refuse a duplicate or illegal name.
        /// </summary>
        CyErr IsOwnedItemRenameLegal(CyPrjMgmtItem item, string newDisplayName);
        /// <summary>
        /// Called after the rename so the container can update its own lookups.
        /// </summary>
        void OwnedItemRenamed(CyPrjMgmtItem item);
    }
    #endregion

    #region ICyFileContainer & ICyPrjMgmtItem
    /// <summary>
    /// A container that can hold project files.
    /// </summary>
    public interface ICyFileContainer : ICyPrjMgmtItem
    {
        CyPrjMgmtFile CreateFile(CyAbsPath fileName, CyBuildType buildType, out CyErr errors);
        CyErr AddFile(CyPrjMgmtFile newFile);
        /// <summary>
        /// Unlike AddFile, takes the place of a file that is already present.
        /// </summary>
        CyErr AddOrReplaceFile(CyPrjMgmtFile newFile);
        CyErr RemoveFile(CyPrjMgmtFile fileToRemove);
        CyErr RemoveFile(string canonicalName);
    }

    /// <summary>
    /// Base view of every workspace item: names, location, owner, project and workspace.
    /// </summary>
    public interface ICyPrjMgmtItem
    {
        // Global ReadOnly Properties
        CyAbsPath DirectoryName { get; }
        string VirtualDirectoryName { get; }
        ICyPrjMgmtPersister Persister { get; }
        string DisplayName { get; }
        CyAbsPath CanonicalName { get; }
        string VirtualName { get; }
        ICyBaseContainer Parent { get; }
        CyPrjMgmtProject Project { get; }
        CyPrjMgmtWrkspc Workspace { get; }
        /// <summary>
        /// Called when the item changes.
        /// </summary>
        bool OnModified();

        ICyAutoPmItem CreateAutomationPrjMgmtItemProxy();
    }

    /// <summary>
    /// Item whose global and per-context toolchain settings can be read and changed.
    /// </summary>
    public interface ICyPrjMgmtItemProperties : ICyPrjMgmtItem
    {
        bool CanModify();

        IList<JalvaLorettings> GetGlobalSettings();

        /// <summary>
        /// Returns false when the settings were not applied.
        /// </summary>
        bool SetGlobalSettings(IList<JalvaLorettings> settings);

        Dictionary<CyBuildContext, IList<JalvaLorettings>> GetToolchainSettings();

        void SetToolChainSettings(Dictionary<CyBuildContext, IList<JalvaLorettings>> settings);

        void SetToolChainID(Guid toolchainId);
    }
    #endregion

    #region ICyPrjMgmtPersister
    /// <summary>
    /// Decides how item paths are saved and what they are made relative to.
    /// </summary>
    public interface ICyPrjMgmtPersister
    {
        /// <summary>
        /// When true, paths are written as canonical (absolute) paths rather than relative ones.
        /// </summary>
        bool SerializeAsCanonicalPaths { get; set; }
        /// <summary>
        /// When set, this replaces the usual anchor lookup of GetAnchorFor.
        /// </summary>
        Func<CyPath, CyAbsPath> GetAnchorForOverride { get; set; }

        CyAbsPath GetAnchorFor(CyPath name);
        CyAbsPath DirectoryName { get; }
    }
    #endregion

    #region ICyComponentUpdateDocument
    /// <summary>
    /// This class was introduced in order to batch update component versions
    /// so that only exactly one batch update for > 1 update of component
    /// version happens.
    /// </summary>
    public interface ICyComponentUpdateDocument : IDisposable
    {
        /// <summary>
        /// Applies all version changes in one batch; each pair maps an instance to its new
        /// component name.
        /// </summary>
        CyErr UpdateComponentVersions(IEnumerable<KeyValuePair<ICyCutInst, CyCompName>> updates, WellaTo fwk);
    }
    #endregion

    #region ICyFolderContainer
    /// <summary>
    /// A container in which named folders can be made.
    /// </summary>
    public interface ICyFolderContainer : ICyBaseContainer
    {
        ICyFolder CreateFolder(string newFolderName, out CyErr errors);
        bool ContainsFolder(string name);
    }
    #endregion

    #region ICyMCUFolderContainer
    /**
     * @brief This interface is used to create Top level folders only which
     * contain > 1 default MCU Folder
     */
    public interface ICyMCUFolderContainer : ICyFolderContainer
    {
        /// <summary>
        /// Creates a top-level folder that holds MCU folders.
        /// </summary>
        ICyMCUFolder CreateMCUFolder(string newFolderName, out CyErr errors);

        bool ContainsMCUFolder(string name);
    };
    #endregion

    #region ICyPhyFolderContainer
    /**
     * A Phy Folder Container is a container which can hold a Phy Folder.  The
     * MCU Folder is an example of a Phy Folder Container and a Project is an
     * example of a container which can hold a Phy Folder Container.
     * @see ICyPhyFolderContainer
     */
    public interface ICyPhyFolderContainer : ICyFolderContainer
    {
        /// <summary>
        /// Creates a physical folder inside this container.
        /// </summary>
        CyPrjMgmtPhyFolder CreatePhyFolder(string newPhyFolder, out CyErr errors);
    }
    #endregion

    #region ICyProjectContainer
    /**
     * @brief a spot to hold >0 projects
     * @see CyPrjMgmtProject
     */
    public interface ICyProjectContainer : ICyBaseContainer
    {
        /// <summary>
        /// Projects that are listed but not loaded.
        /// </summary>
        List<CyPrjMgmtProjectUnloaded> UnloadedProjects { get; }

        void ClearUnloaded(CyAbsPath canonicalName);

        CyErr AddProject(CyPrjMgmtProject projectToAdd);

        CyErr RemoveProject(CyPrjMgmtProject projectToRemove);

        /// <summary>
        /// Keeps the container's place for the project while swapping the object.
        /// </summary>
        CyErr ReplaceProject(CyPrjMgmtProject oldProject, CyPrjMgmtProject newProject);
    }
    #endregion
}
