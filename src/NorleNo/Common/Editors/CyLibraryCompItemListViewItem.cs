/*
 * Describes the list entry for a library file in the new/add-existing component dialog and
 * supplies how it is created or copied on disk. Because instance methods cannot be named in a base
 * constructor initializer, placeholder static delegates that return false are passed to the base
 * and then replaced with the real instance methods. Both real methods place the file in the
 * library folder through the application's file editor plugin and set its build type from the
 * item's template type and configuration.
 */
using System.Drawing.Design;
using System.Resources;
using System.Windows.Forms;
using NorleNo.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Editors.Properties;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.Editors {
    public class CyLibraryCompItemListViewItem : CyComponentItemListViewItem {
        /// <summary>
        /// Placeholder with the add-existing signature; it returns false and is only in place until
        /// the constructor body assigns AddExistingMethod.
        /// </summary>
        private static bool FakeDelegate(string dstCanonicalName, string srcCanonicalName,
                                         ICyComponentManager manager, ICyFileContainer container, CyAutoPmLibTplConfig config) {
            return false;
        }

        /// <summary>
        /// Placeholder with the create-new signature, replaced by CreateNewLibFileOnDisk in the
        /// constructor body.
        /// </summary>
        private static bool FakeDelegate(string dstCanonicalName, string srcCanonicalName,
                                         ICyComponentManager manager, ICyFileContainer container, CyAutoPmNewComponentItemInfo info) {
            return false;
        }

        public CyLibraryCompItemListViewItem(string iconCaption, ICyEnumerable<string> nameTemplates, string description, string fileTemplate, CyAutoPmTplType template)
            : base(CyEditorResources.lib_icon, iconCaption, nameTemplates, description, CyComponentItemGroup.LibFile,
                   new CreateNewDelegate(FakeDelegate), new AddExistingDelegate(FakeDelegate), null, false, false, true, false, true, fileTemplate, CyEditorResources.AlreadyExists, template) {
                   CreateNewMethod = CreateNewLibFileOnDisk;
                   AddExistingMethod = CopyExistingLibFileOnDisk;
        }

        /// <summary>
        /// The result is true only when the plugin returned a file, and the build type is set only
        /// in that case.
        /// </summary>
        bool CopyExistingLibFileOnDisk(string dstCanonicalName, string srcCanonicalName,
                                       ICyComponentManager manager, ICyFileContainer container, CyAutoPmLibTplConfig config) {
            CyFileEditorFactoryPlugin factoryPlugin = CyFileEditorFactoryPlugin.GetAppPlugin();
            CyPrjMgmtFile file = factoryPlugin.CopyExistingOnDiskInFolder(CyPrjMgr.LibFolderName, dstCanonicalName, srcCanonicalName,
                                                                           container as ICyFolderContainer);
            if (file != null) {
                file.BuildType = CyBuildType.GetBuildType(TemplateType, config);
            }

            return file != null;
        }

        /// <summary>
        /// The config for the build type comes from the new-item info rather than from a separate
        /// parameter as in the copy path.
        /// </summary>
        private bool CreateNewLibFileOnDisk(string canonicalName, string fileTemplate, ICyComponentManager manager,
                                            ICyFileContainer container, CyAutoPmNewComponentItemInfo info) {
            CyFileEditorFactoryPlugin factoryPlugin = CyFileEditorFactoryPlugin.GetAppPlugin();
            CyPrjMgmtFile file = factoryPlugin.CreateNewInFolderOnDisk(CyPrjMgr.LibFolderName, canonicalName, fileTemplate, container as ICyFolderContainer);
            if (file != null) {
                file.BuildType = CyBuildType.GetBuildType(TemplateType, info.Config);
            }

            return file != null;
        }
    }
}
