using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using System;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// Flags enum. The values start at 2, so bit 1 is unused; All combines the three parent kinds.
    /// </summary>
    [Flags]
    public enum CyParentTypes
    {
        None = 0,
        Wksp = 2,
        Design = 4,
        Library = 8,
        All = Wksp | Design | Library,
        // Names other parts use: a project (design or library), and a project or a folder in one.
        Project = Design | Library,
        ProjectAndFolder = Design | Library,
    }

    /// <summary>
    /// Interface used by module catalog to get image and name for item.
    /// </summary>
    public interface ICyItemListViewItem : ICyListViewItem
    {
        /// <summary>
        /// Creates the item from the given template. On failure, err holds the reason and file may
        /// be unset.
        /// </summary>
        Boolean CreateNewItem(String canonicalName, CyAutoPmTplType template, out CyPrjMgmtFile file, out CyErr err);

        /// <summary>
        /// True if item can be renamed using the "Rename" option
        /// </summary>
        Boolean CanBeRenamed { get; }

        /// <summary>
        /// What is the valid parent type of this item?
        /// </summary>
        CyParentTypes ValidParentType { get; }

        /// <summary>
        /// True if the file item uses the name of the parent (component) as its base name.
        /// </summary>
        Boolean UseParentName { get; }

        /// <summary>
        /// For changes that are in memory only, but should not be saved
        /// </summary>
        void CleanUpChanges();

        /// <summary>
        /// File extension
        /// </summary>
        String FileExtension { get; }

        /// <summary>
        /// Template type of the file.
        /// </summary>
        CyAutoPmTplType TemplateType { get; }

    }
}
