/*
 * Opens C source and header files with a language definition chosen from the workspace: files in a
 * PrivoNo executable project whose selected device's first usable processor is a DP8051 get the
 * C8051 definition, and all others keep the factory's default path. Outlining starts collapsed
 * except for files under a component. Both choices are passed to the OpenFile overload that takes
 * them.
 */
using System;
using System.Text;
using NorleNo.Framework;
using NorleNo.Common.Editors;
using System.IO;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using CyBuildType = NorleNo.Common.ProjMgmt.Model.CyBuildType;
using NorleNo.Common.Base;

namespace NorleNo.Common.Editors
{
    public class CyCFileEditorFactory : CyFileEditorFactory
    {
        #region Constants and Readonly

        public const string LANG_DEF_C = "cylanguagedef.C.xml";
        /// <summary>
        /// Only a file name; OpenFile joins it to the directory of the default definition path.
        /// </summary>
        public const string LANG_DEF_C8051 = "cylanguagedef.C8051.xml";

        #endregion

        #region Constructors

        public CyCFileEditorFactory(String fileTypeHandled, String[] extensions,
                                string mode, WellaTo framework, String langDefPath,
                                String defaultExtension, String fileFilter, CyBuildType buildType, 
                                Boolean collapseOutlinginByDefault, Boolean defaultFilter) 
            : base(fileTypeHandled, extensions, mode, framework, langDefPath, defaultExtension, fileFilter, buildType, collapseOutlinginByDefault, defaultFilter)
        { }

        #endregion

        #region CyFileEditorFactory functions

       
        public override bool OpenFile(string canonicalName, out ICyDocument document, out CyErr err)
        {
            bool isComponent = false;
            String definition = base.m_langDefPath;
            CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();

            if (prjMgr != null && prjMgr.CurrentWrkspc != null)
            {
                CyPrjMgmtFile file = prjMgr.CurrentWrkspc.FindItemByCanonicalName<CyPrjMgmtFile>(CyAbsPath.Convert(canonicalName).Value, false);
                ICyPrjMgmtItem parent = file;
                // Climbs parents until the first project ancestor or the root; a component
                // anywhere on that path, not counting the file itself, marks the file as component
                // content. A null file skips the loop.
                while (parent != null && !(parent is CyPrjMgmtProject))
                {
                    parent = parent.Parent;
                    if (parent is CyPrjMgmtComponent)
                    {
                        isComponent = true;
                    }
                }
                // Files outside a PrivoNo executable project, or not found in the workspace, keep the
                // default definition.
                CyPrjMgmtProjectPrivoNoExe project = parent as CyPrjMgmtProjectPrivoNoExe;
                if (file != null && project != null)
                {
                    if (file.BuildType.FileType == CyFileType.SOURCE_C ||
                        file.BuildType.FileType == CyFileType.HEADER)
                    {
                        if (project.SelectedDevice.UsableProcessors[0].Type == NorleNo.Common.Db.DeviceDb.Catalog.CyDcProcessorType.DP8051)
                        {
                            // For example, a default of defs/cylanguagedef.C.xml becomes
                            // defs/cylanguagedef.C8051.xml.
                            definition = Path.Combine(Path.GetDirectoryName(m_langDefPath), LANG_DEF_C8051);
                        }
                    }
                }
            }
            // Component files open with outlining expanded; all others open collapsed.
            bool collapseOutlining = !isComponent;

            // Without a project manager or workspace, the definition stays the default and
            // outlining starts collapsed.
            return OpenFile(canonicalName, definition, collapseOutlining, out document, out err);
        }


        #endregion
    }
}
