using System;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt
{
    /// <summary>
    /// Catalog entry that creates or adds component items, such as files generated from device
    /// templates.
    /// </summary>
    public interface ICyComponentItemListViewItem : ICyListViewItem
    {
        /// <param name="existingPath">can be null if the config is being used</param>
        /// <param name="selectedConfig">can be null if the path or FileContainer is being used</param>
        CyAutoPmNewComponentItemInfo CreateInfo(String componentName, String itemName, String selectedArch, String selectedFamily, String selectedDevice, String existingPath, CyAutoPmLibTplConfig selectedConfig);

        /// <summary>
        /// For the UI to get preset naming strings, if any - currently only used for naming the main source and header files in a device family. See CyGeneratedFilesTemplateInfo
        /// </summary>
        ICyEnumerable<String> NameTemplates { get; }

        /// <summary>
        /// Text shown in the catalog list.
        /// </summary>
        String DisplayName { get; }

        /// <summary>
        /// Whether the user can supply parameters to this component - if not and we need some for it, we'll generate unique ones.
        /// </summary>
        Boolean UserCanName { get; }

        /// <summary>
        /// True if this device-dependent item must target "generic" chips.
        /// Targetting only families or devices is not supported.
        /// </summary>
        Boolean MustTargetGeneric { get; }

        /// <summary>
        /// True if this device-dependent item must not target generic chips.
        /// It can target all families and individual chips.
        /// </summary>
        Boolean MustNotTargetGeneric { get; }

        /// <summary>
        /// True if this device-dependent item does not support renaming the files,
        /// thus must use the name of the template as a file name.
        /// </summary>
        Boolean MustUseTemplateName { get; }
        
        /// <summary>
        /// Create a new instance. Simply create a file that references a template and has matching parameters.
        /// </summary>
        /// <param name="canonicalName">Unique name to assign the new object</param>
        /// <param name="manager">The component manager that will create and work with the new component</param>
        /// <param name="info">information needed to create the component item from a template</param>
        /// <returns>True if successful, false otherwise</returns>
        Boolean CreateNewComponentItem(String canonicalName, ICyComponentManager manager, ICyFileContainer container, CyAutoPmNewComponentItemInfo info);

        /// <summary>
        /// Add an existing component to the current component. If it has a template that is being copied, then we should only copy the parameters, as we don't want two versions of the same component in the same component hierarchy
        /// In all cases, we can copy the implementation files, but we change the result so it references the copied files
        /// </summary>
        /// <param name="dstCanonicalName">Name of destination component</param>
        /// <param name="srcCanonicalName">Name of source component</param>
        /// <param name="manager">Component Manager of the parent component (destination)</param>
        /// <param name="container">Container of the parent component (destination)</param>
        /// <param name="config">Configuration of the build to use, must not be null</param>
        Boolean AddExistingComponentItem(String dstCanonicalName, String srcCanonicalName, ICyComponentManager manager, ICyFileContainer container, CyAutoPmLibTplConfig config);

        /// <summary>
        /// Template type of the file.
        /// </summary>
        CyAutoPmTplType TemplateType { get; }

        /// <summary>
        /// When true, CreateInfo is given a config rather than a path.
        /// </summary>
        Boolean UsesConfig { get;}

        /// <summary>
        /// When false, AddExistingComponentItem should not be offered.
        /// </summary>
        Boolean SupportsAddExisting();
    }
}
