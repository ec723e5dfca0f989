using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Db;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.DeviceDb.Catalog;


namespace NorleNo.Common.ProjMgmt.IDE
{
    internal abstract class CyIdeLibProjectBuilder : ICyIdeLibProjectBuilder
    {
        #region ICyIdeLibProjectBuilder Members

        #region Public Properties

        public abstract string Name
        {
            get;
        }

        public abstract CyIDE IDE
        {
            get;
        }

        public abstract string ProjectFileExt
        {
            get;
        }

        #endregion

        #region Public Functions

        /// <summary>
        /// Returns true if the specified device is supported by this IDE, false otherwise
        /// </summary>
        /// <param name="device">Device to be queried</param>
        public abstract bool SupportsDevice(ICyDcDevice device);

        /// <summary>
        /// Validates that the given IDE project is correct for the given device.
        /// </summary>
        /// <param name="ideProj">IDE project to validate</param>
        /// <param name="device">Device being used</param>
        /// <param name="flashAddr">Selected internal flash start address</param>
        /// <param name="flashSize">Selected internal flash size</param>
        /// <param name="sramAddr">Selected internal sram start address</param>
        /// <param name="sramSize">Selected internal sram size</param>
        /// <returns>Success or failure.</returns>
        public abstract CyErr ValidateProjectDevice(string ideProj, ICyDcDevice device, uint flashAddr, uint flashSize, uint sramAddr, uint sramSize);

        /// <summary>
        /// Returns true if a valid project file exists on the given PrivoNo project.
        /// </summary>
        /// <param name="project">state project</param>
        /// <param name="context">Project build context</param>
        public virtual bool IsUpToDate( CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context )
        {
            string      libProject = CyIdeUtils.GetLibProjectPath( project, ProjectFileExt );

            CyErr       err;
            bool        anythingUpdated = true;

            // Check that the project needs an update
            if ( CyFile.Exists( libProject, out err ) )
            {
                XmlDocument document;

                // newFile is false, so derived classes skip their full-update settings during this
                // check.
                err = GetProjectUpdates( project, 
                                         context,
                                         libProject, 
                                         false,
                                         out document, 
                                         out anythingUpdated );
            }

            // The project counts as up to date only when the file exists, loading and syncing
            // succeed, and no change would be made. A missing file leaves anythingUpdated true.
            // The changes are made only to the in-memory document and are never saved here.
            return ( err.IsOk && !anythingUpdated );
        }

        /// <summary>
        /// Creates a new Library project
        /// </summary>
        /// <param name="project">PDL project</param>
        public virtual CyBuildStatus GenerateLibraryFiles( CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context )
        {
            CyErr           err = CyErr.Ok;
            bool            updated = false;
            string          libProject = CyIdeUtils.GetLibProjectPath( project, ProjectFileExt );

            // Handle the case where the toolchain changes
            bool            makeNew = false;

            if ( !File.Exists( libProject ) )
            {
                makeNew = true;
            }
            else
            {
                XmlDocument document;
                var         oldToolchainType = CyBaseToolchain.GCC;

                err = CyIdeUtils.LoadDocument( libProject, out document );

                if ( err.IsOk )
                {
                    oldToolchainType = CyUVisionUtils.CheckUVisionPrjToolChain( document );
                }

                var newToolchainType = CyIdeUtils.GetBaseToolchain( context.ToolchainID );

                // A toolchain change rebuilds the file from the matching template instead of
                // patching it, because each toolchain has its own template layout. If loading
                // fails, the comparison runs against the GCC default, but err stays failed, so no
                // regeneration or update happens and the build reports failure.
                if ( newToolchainType != oldToolchainType )
                {
                    makeNew = true;
                    err = CyFile.Delete( libProject );
                }
            }

            if ( makeNew && err.IsOk )
            {
                err = GenerateLibraryProjectFile( project, context, libProject );
            }

            if ( err.IsOk )
            {
                err = UpdateLibraryProjectFile( project, context, libProject, makeNew, out updated );
            }

            // Skipped means the file existed, loaded, and needed no change. Succeeded is returned
            // only when something was written.
            CyBuildStatus   status = CyBuildStatus.Skipped;

            if ( err.IsNotOk )
            {
                // A file created in this pass is deleted on failure, so the next build starts
                // again from the template rather than from a half-written file. A file that
                // already existed is kept, and the error is posted to both notice sets, pointing
                // at the project file.
                if ( makeNew )
                {
                    CyFile.DeleteIfExists( libProject );
                    CyPrjMgr.BuildStsMsgWriter.WriteLine( "ERROR: Failed to generate IDE export libraries. " + err.Message );
                }
                else
                {
                    CyPrjMgr        factory = CyPrjMgr.GetAppPlugin();
                    CyDocLoc[]      docLoc = new CyDocLoc[] { new CyDocLoc( CyIdeUtils.GetLibProjectPath( project, ProjectFileExt ),
                                                                            string.Empty,
                                                                            string.Empty,
                                                                            string.Empty,
                                                                            CyDocLoc.EXTERNAL_DOCLOC_HANDLER_GUID ) };

                    Guid?           projId = CyPrjMgmtProject.GetProjectId( project );

                    factory.BuildNoticeSet.BuildError( projId,
                                                        null,
                                                        docLoc,
                                                        err.Message );

                    factory.NoticeSet.BuildError( projId,
                                                    null,
                                                    docLoc,
                                                    err.Message );
                }

                status = CyBuildStatus.Failed;
            }
            else if ( updated )
            {
                status = CyBuildStatus.Succeeded;
            }

            return status;
        }

        /// <summary>
        /// Generates the base Library project file in \LIB.
        /// </summary>
        /// <param name="project">PrivoNo project</param>
        /// <param name="context">Project build context</param>
        /// <param name="libProject">Project file to be generated.</param>
        /// <returns>Error or Ok</returns>
        protected virtual CyErr GenerateLibraryProjectFile( CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context, string libProject )
        {
            string          toolchainDir = string.Empty;
            var             toolchainType = CyIdeUtils.GetBaseToolchain( context.ToolchainID );

            // A toolchain outside these three leaves toolchainDir empty, so the template name is
            // just the extension.
            switch ( toolchainType )
            {
                case CyBaseToolchain.C51 :  toolchainDir = "C51_lib"; break;
                case CyBaseToolchain.MDK :  toolchainDir = "MDK_lib"; break;
                case CyBaseToolchain.GCC :  toolchainDir = "GCC_lib"; break;
            }

            string          projTemplateFile = CyIdeUtils.GetTemplateFile( IDE, null, toolchainDir + ProjectFileExt );
            string          templatePath = Path.Combine( CyIdeUtils.TemplateDir, projTemplateFile );
            CyErr           err = CyIdeUtils.CopyTemplateFile( templatePath, libProject );

            return err;
        }

        /// <summary>
        /// Verifies that the new project name can exist on disk.
        /// </summary>
        /// <param name="project">UVision project</param>
        /// <param name="newName">Proposed new project name</param>
        /// <returns>Ok or else the go away error.</returns>
        public CyErr IsNewProjectNameLegal(CyPrjMgmtProjectPrivoNoExe project, string newName)
        {
            CyErr               err = CyErr.Ok;

            // Only PrivoNo 3 devices are checked. For any other device, Ok is returned without
            // probing the path.
            if ( CyDcUtils.IsPrivoNo3( project.SelectedDevice ) )
            {
                // Calculate the new virtual name that the project would have.
                string      parentDir = Path.GetDirectoryName( project.VirtualDirectoryName );
                string      virtName = CyPrjMgmtPrjFactory.MakeProjectName( parentDir,
                                                                            newName,
                                                                            project.ProjType,
                                                                            out err );

                if ( err.IsOk )
                {
                    string      makFile = CyIdeUtils.GetLibProjectPath( virtName,
                                                                        project.SelectedDevice.HardwareDie.ArchMemberName,
                                                                        ProjectFileExt );

                    // GetFullPath is called only to see whether the path is too long. Its result
                    // is discarded.
                    try
                    {
                        // Just see if it can make the file path
                        Path.GetFullPath( makFile );
                    }
                    catch ( PathTooLongException )
                    {
                        err = new CyErr( CyPrjMgmtResource.PrjFilePathTooLong,
                                         newName );
                    }
                    catch ( Exception ex )
                    {
                        err = new CyErr( ex );
                    }
                }
            }

            return err;
        }

        #endregion

        #region Protected Functions

        /// <summary>
        /// Updates the base Library project file in \LIB.
        /// Adds new files, removes existing files, updates project generated files
        /// and updates the project settings.
        /// </summary>
        /// <param name="project">PDL project</param>
        /// <param name="context">Project build context</param>
        /// <param name="projFile">Project file to be generated.</param>
        /// <param name="newFile">If true then this project file is just gettting generated.  
        ///                         Most settings will just be copied over.
        ///                         Used to update an old project file.  Otherwise mostly new. </param>
        /// <param name="anythingUpdated">Set to true if the project required a save, false otherwise.</param>
        /// <returns>Error or Ok</returns>
        protected virtual CyErr UpdateLibraryProjectFile( CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context, string projFile, bool newFile, out bool anythingUpdated )
        {
            XmlDocument     document;

            // Load the XmlDocument
            var             err = GetProjectUpdates( project, context, projFile, newFile, out document, out anythingUpdated );

            if ( err.IsOk )
            {
                if ( anythingUpdated )
                {
                    err = CyIdeUtils.SaveDocument( document, projFile );
                }
            }

            return err;
        }

        /// <summary>
        /// Loads a project file XmlDocument and updates the document with any updates
        /// required for the project.
        /// </summary>
        /// <param name="project">PrivoNo project being generated.</param>
        /// <param name="context">Project build context</param>
        /// <param name="projFile">Project file being generated.</param>
        /// <param name="newFile">If true then this project file is just gettting generated.  
        ///                         Most settings will just be copied over.
        ///                         Used to update an old project file.  Otherwise mostly new. </param>
        /// <param name="document">Output document object.</param>
        /// <param name="updated">Output boolean that will be set to true if the project 
        ///                         file needed updating.  Useful to determine when the document
        ///                         needs to be saved back to disk.</param>
        /// <returns>Ok or Error</returns>
        protected CyErr GetProjectUpdates( CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context, string projFile, bool newFile, out XmlDocument document, out bool updated )
        {
            CyErr           err = CyErr.Ok;
            document = null;
            updated = false;

            try
            {
                err = CyIdeUtils.LoadDocument( projFile, out document );

                if ( err.IsOk )
                {
                    // Both steps use |= so that either one can mark the document as changed. The
                    // second step runs only if the first succeeded.
                    updated |= SyncKeySettings( project, context, document, out err );
                }

                if ( err.IsOk )
                {
                    updated |= AdditionalUpdates( project, context, document, newFile, out err );
                }
            }
            catch ( Exception ex )
            {
                err = new CyErr( "Unable to read project file '{0}' : {1}.", 
                                 projFile,
                                 ex.Message );
            }

            return err;
        }

        /// <summary>
        /// Synchronizes the input project settings with the generator's expected project
        /// keyed settings.
        /// </summary>
        /// <param name="project">PrivoNo project</param>
        /// <param name="context">Project build context</param>
        /// <param name="document">Project project file to be modified.</param>
        /// <returns>True if there were changes, false otherwise.</returns>
        protected virtual bool SyncKeySettings( CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context, XmlDocument document, out CyErr err )
        {
            bool                updated = false;
            Dictionary<string, string>      newSettings;

            err = GetExpectedKeySettings( project, context, out newSettings );

            if ( err.IsOk )
            {
                Dictionary<string, List<XmlNode>>    oldSettings;

                err = GetKeySettings( document, out oldSettings );

                if ( err.IsOk )
                {
                    updated = UpdateSettings( newSettings, oldSettings );
                }
            }

            return updated;
        }

        /// <summary>
        /// Updates a project file with expected new key settings.
        /// </summary>
        /// <param name="newSettings">Expected new settings</param>
        /// <param name="oldSettings">Old settings locations in the project</param>
        /// <returns>True if the settings were updated.</returns>
        protected bool UpdateSettings( Dictionary<string, string> newSettings, Dictionary<string, List<XmlNode>> oldSettings )
        {
            bool            updated = false;

            // Only keys that have nodes in the document are updated, so an expected setting with
            // no node is ignored. Every key found must also be in newSettings, or the indexer
            // throws. GetProjectUpdates turns that exception into an error.
            foreach ( string key in oldSettings.Keys )
            {
                foreach ( var node in oldSettings[key] )
                {
                    string      oldValue = node.InnerText;
                    string      newValue = newSettings[key];

                    if ( oldValue != newValue )
                    {
                        updated = true;
                        node.InnerText = newValue;
                    }
                }
            }

            return updated;
        }

        /// <summary>
        /// Virtual/abstract function that applies any other required modifications to the
        /// project settings.
        /// </summary>
        /// <param name="project">PrivoNo project</param>
        /// <param name="context">Project build context</param>
        /// <param name="document">Xml document to be modified</param>
        /// <returns>True if any modifications were made, false otherwise.</returns>
        protected virtual bool AdditionalUpdates( CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context, XmlDocument document, bool newFile, out CyErr err )
        {
            // The base class makes no extra changes. Overrides add IDE-specific edits and report
            // whether the document changed.
            err = CyErr.Ok;

            return false;
        }


        /// <summary>
        /// Gets a list of files that this project should be dependent on.  Only
        /// returned if the dependecy file exists on disk.
        /// </summary>
        /// <param name="project">Project being built</param>
        /// <param name="context">Project build context</param>
        /// <param name="dependencies">Output dependency list.</param>
        /// <returns>Success or failure.</returns>
        protected static CyErr GetProjectDependencies( CyPrjMgmtProjectPrivoNoExe project, 
                                                       CyBuildContext context,
                                                       out List<string> dependencies )
        {
            CyErr           err = CyErr.Ok;

            var             factory = CyPrjMgmtPrjFactory.GetAppPlugin();
            // Output files that do not exist on disk are skipped without error. The first project
            // that cannot be resolved stops the loop and returns its error, with the list holding
            // only what was found before it.
            IEnumerable<string>    projects = CyPrjMgr.GetDefaultDependencies(
                                                                    project.VirtualName,
                                                                    CyPrjMgmtDependencySet.System,
                                                                    CyPrjMgmtDependencyTypeFlags.All );

            dependencies = new List<string>();

            foreach ( string name in projects )
            {
                var         rslt = factory.GetProjectInstance( name, false );

                if ( rslt.IsOk )
                {
                    string      dep = rslt.Value.GetOutputFile( context );

                    if ( File.Exists( dep ) )
                    {
                        dependencies.Add( dep );
                    }
                }
                else
                {
                    err = rslt.Error;

                    break;
                }
            }

            return err;
        }

        #endregion

        #region Abstract Protected Functions
        /// <summary>
        /// Virutal function that is implemented in inheritors to collect the project file
        /// nodes that hold the keyed settings.
        /// </summary>
        /// <param name="document">Document being compared.</param>
        /// <param name="newSettings">Output nodes of the document, by setting key.</param>
        /// <returns>Success or failure.</returns>
        protected abstract CyErr GetKeySettings( XmlDocument document, out Dictionary<string, List<XmlNode>> newSettings );

        /// <summary>
        /// Gets the expected values that need to be inserted into the project file.
        /// </summary>
        /// <param name="context">Project build context</param>
        protected abstract CyErr GetExpectedKeySettings( CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context,  out Dictionary<string, string> currentSettings );

        #endregion

        #endregion
    }


    internal class CyUVisionLibProjectBuilder : CyIdeLibProjectBuilder
    {
        #region Public Properties

        public override string Name
        {
            get { return CyIDEExportManager.UVisionProductName; }
        }

        public override CyIDE IDE
        {
            get { return CyIDE.uVision; }
        }

        public override string ProjectFileExt
        {
            get { return ".uvproj"; }
        }


        #endregion

        #region Public Functions

        /// <summary>
        /// Returns true if the specified device is supported by uVision, false otherwise
        /// </summary>
        /// <param name="device">Device to be queried</param>
        public override bool SupportsDevice( ICyDcDevice device )
        {
            // Only the first usable processor decides support.
            return device.UsableProcessors[0].Type == CyDcProcessorType.DP8051;
        }

        public override bool IsUpToDate( CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context )
        {
            string          libProject = CyIdeUtils.GetLibProjectPath( project, ProjectFileExt );

            // uVision keeps an options file next to the project with the same base name. If it is
            // missing, the project is reported as not up to date, so GenerateLibraryFiles
            // recreates it.
            libProject = Path.ChangeExtension( libProject, ".uvopt" );

            // Only proceed with other checks if the opts file exists.
            bool            upToDate = File.Exists( libProject ) ? base.IsUpToDate( project, context ) : false;

            return upToDate;
        }

        /// <summary>
        /// Creates a new Library project
        /// </summary>
        /// <param name="project">PDL project</param>
        public override CyBuildStatus GenerateLibraryFiles( CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context )
        {
            // Generate the options file first.
            string          templatePath = Path.Combine( CyIdeUtils.TemplateDir, "uvision_opt.uvopt" );

            string          libProject = CyIdeUtils.GetLibProjectPath( project, ProjectFileExt );

            libProject = Path.ChangeExtension( libProject, ".uvopt" );

            CyErr           err = CyErr.Ok;

            // An existing options file is never overwritten, so user options survive rebuilds.
            if ( !File.Exists( libProject ) )
            {
                err = CyIdeUtils.CopyTemplateFile( templatePath, libProject );
            }

            if ( err.IsNotOk )
            {
                CyPrjMgr.BuildStsMsgWriter.WriteLine( "ERROR: Failed to generate IDE export libraries. " + err.Message );

                return CyBuildStatus.Failed;
            }

            // The options file must exist before the base step, or IsUpToDate stays false on every
            // build.
            return base.GenerateLibraryFiles( project, context );
        }

        /// <summary>
        /// Validates that the given IDE project is correct for the given device.
        /// </summary>
        /// <param name="ideProj">IDE project to validate</param>
        /// <param name="device">Device being used</param>
        /// <param name="flsAddr">Selected internal flash start address</param>
        /// <param name="flsSize">Selected internal flash size</param>
        /// <param name="sramAddr">Selected internal sram start address</param>
        /// <param name="sramSize">Selected internal sram size</param>
        /// <returns>Success or failure.</returns>
        public override CyErr ValidateProjectDevice( string ideProj, ICyDcDevice device, uint flsAddr, uint flsSize, uint sramAddr, uint sramSize )
        {
            CyErr       err = CyErr.Ok;

            try
            {
                XmlDocument     doc;

                err = CyIdeUtils.LoadDocument( ideProj, out doc );

                StringBuilder   builder = new StringBuilder();

                // The loop stops at the first mismatching node, so each check reports at most one
                // line. The flash and SRAM checks always run, and all mismatches are joined into a
                // single error.
                foreach ( XmlNode node in doc.SelectNodes( "//Device" ) )
                {
                    if ( node.InnerText != device.PartNumber )
                    {
                        string          message = "Error: Project's device is: '{0}', but should be '{1}'";

                        builder.AppendFormat( message, node.InnerText, device.PartNumber ).AppendLine();

                        break;
                    }
                }

                foreach ( XmlNode node in doc.SelectNodes( "//Cpu" ) )
                {
                    // The expected CPU string depends on the selected memory layout, so a layout
                    // change also shows up here.
                    string          cpu = CyUVisionUtils.GenerateCpuString( device,
                                                                        flsAddr,
                                                                        flsSize,
                                                                        sramAddr,
                                                                        sramSize );

                    if ( node.InnerText != cpu )
                    {
                        string          message = "Error: Project's CPU is: '{0}', but should be '{1}'";

                        builder.AppendFormat( message, node.InnerText, cpu ).AppendLine();

                        break;
                    }
                }

                string          nodeValue;

                if ( !VerifyUintEntry( doc, "//OnChipMemories/IRO/StartAddress", flsAddr, out nodeValue ) )
                {
                    string          message = "Error: Project's base Flash address is: '{0}', but should be '0x{1:X}'";

                    builder.AppendFormat( message, nodeValue, flsAddr ).AppendLine();
                }

                if ( !VerifyUintEntry( doc, "//OnChipMemories/IRO/Size", flsSize, out nodeValue ) )
                {
                    string          message = "Error: Project's Flash size is: '{0}', but should be '0x{1:X}'";

                    builder.AppendFormat( message, nodeValue, flsSize ).AppendLine();
                }

                if ( !VerifyUintEntry( doc, "//OnChipMemories/Ocr1/StartAddress", sramAddr, out nodeValue ) )
                {
                    string          message = "Error: Project's base SRAM address is: '{0}', but should be '0x{1:X}'";

                    builder.AppendFormat( message, nodeValue, sramAddr ).AppendLine();
                }

                if ( !VerifyUintEntry( doc, "//OnChipMemories/Ocr1/Size", sramSize, out nodeValue ) )
                {
                    string          message = "Error: Project's SRAM size is: '{0}', but should be '0x{1:X}'";

                    builder.AppendFormat( message, nodeValue, sramSize ).AppendLine();
                }

                if ( builder.Length > 0 )
                {
                    err = new CyErr( builder.ToString() );
                }
            }
            catch ( Exception ex )
            {
                err = new CyErr( ex );
            }

            return err;
        }

        #endregion

        #region Protected Functions

        /// <summary>
        /// Collects the project file nodes that hold the keyed settings.
        /// </summary>
        /// <param name="document">Document being compared.</param>
        /// <param name="settings">Output nodes of the document, by setting key.</param>
        protected override CyErr GetKeySettings( XmlDocument document, out Dictionary<string, List<XmlNode>> settings )
        {
            settings = new Dictionary<string, List<XmlNode>>();

            CyIdeUtils.AddNodeSettingToDict( document, settings, "Cpu", "//Cpu" );
            CyIdeUtils.AddNodeSettingToDict( document, settings, "Device", "//Device" );
            CyIdeUtils.AddNodeSettingToDict( document, settings, "OutputName", "//OutputName" );
            CyIdeUtils.AddNodeSettingToDict( document, settings, "CreateLib", "//CreateLib" );
            CyIdeUtils.AddNodeSettingToDict( document, settings, "CreateExe", "//CreateExecutable" );
            CyIdeUtils.AddNodeSettingToDict( document, settings, "OnChipMemories/IRO/StartAddress", "//OnChipMemories/IRO/StartAddress" );
            CyIdeUtils.AddNodeSettingToDict( document, settings, "OnChipMemories/IRO/Size", "//OnChipMemories/IRO/Size" );
            CyIdeUtils.AddNodeSettingToDict( document, settings, "OnChipMemories/Ocm1/StartAddress", "//OnChipMemories/Ocm1/StartAddress" );
            CyIdeUtils.AddNodeSettingToDict( document, settings, "OnChipMemories/Ocm1/Size", "//OnChipMemories/Ocm1/Size" );

            return CyErr.Ok;
        }

        /// <summary>
        /// Gets the expected values that need to be inserted into the project file.
        /// </summary>
        protected override CyErr GetExpectedKeySettings( CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context, out Dictionary<string, string> settings )
        {
            settings = new Dictionary<string, string>();

            string          libProject = CyIdeUtils.GetLibProjectPath( project, ProjectFileExt );

            libProject = Path.GetFileNameWithoutExtension( libProject );

            CyUVisionUtils.SetExpectedFlashAndSRAM( settings, project );

            settings.Add( "Device", project.SelectedDevice.PartNumber );
            settings.Add( "OutputName", libProject );
            settings.Add( "CreateLib", "1" );
            settings.Add( "CreateExe", "0" );

            return CyErr.Ok;
        }

        /// <summary>
        /// Virtual/abstract function that applies any other required modifications to the
        /// project settings.
        /// </summary>
        /// <param name="project">PrivoNo project</param>
        /// <param name="document">Xml document to be modified</param>
        /// <returns>True if any modifications were made, false otherwise.</returns>
        protected override bool AdditionalUpdates( CyPrjMgmtProjectPrivoNoExe project, CyBuildContext context, XmlDocument document, bool fullUpdate, out CyErr err )
        {
            bool            updated = false;

            string          prjDir = CyIdeUtils.GetLibProjectPath( project, ProjectFileExt );
            prjDir = Path.GetDirectoryName( prjDir );

            List<string>    files;
            List<string>    excluded;

            err = CyUVisionUtils.GetProjectGeneratedFiles( project, context.ToolchainID, out files, out excluded );

            if ( err.IsOk )
            {
                CyApp           app = CyApp.GetCurrentApp();
                string          virtName = project.VirtualDirectoryName;

                // Remove files no longer needed.
                foreach ( XmlNode fileGrp in document.SelectNodes( "//Groups/Group[GroupName='Source Files']/Files" ) )
                {
                    List<XmlNode>       remove = new List<XmlNode>();
                    List<string>        current = new List<string>( files );

                    foreach ( XmlNode file in fileGrp.ChildNodes )
                    {
                        // Only File elements are matched. Other children of the group are left
                        // alone.
                        if ( file.Name == "File" )
                        {
                            bool    found = false;

                            foreach ( string path in files )
                            {
                                string          transPath = app.PathUtil.CreatePersistent( path,
                                                                                            virtName,
                                                                                            false );

                                XmlNode         attr = file.SelectSingleNode( "FilePath" );

                                if ( attr != null && transPath == attr.InnerText )
                                {
                                    current.Remove( path );
                                    found = true;
                                    break;
                                }
                            }

                            if ( !found )
                            {
                                remove.Add( file );
                            }
                        }
                    }

                    // The flag is computed before the group is changed, from the pending removals
                    // and additions.
                    updated |= remove.Count > 0 || current.Count > 0;

                    foreach ( XmlNode node in remove )
                    {
                        fileGrp.RemoveChild( node );
                    }

                    foreach ( string path in current )
                    {
                        CyUVisionUtils.AddFileToProject( document, fileGrp, path, virtName );
                    }
                }
            }

            // Mod the rest of the entries
            if ( err.IsOk && fullUpdate )
            {
                string          tcOutDir = CyUVisionUtils.GetToolchainOutputDir( context.ToolchainID );
                string          driverPath = CyUVisionUtils.GetDriverPath( project.SelectedDevice.UsableProcessors[0].Type );

                Dictionary<string,string>       identified = new Dictionary<string,string>();
                identified.Add( "Utils/Flash1/Capability", "1" );
                identified.Add( "Utils/Flash", driverPath );
                identified.Add( "FlashDriverDll", driverPath );
                identified.Add( "TargetDlls/Driver", driverPath );
                // For an output directory name D, the values become ".\D\Debug\" and
                // ".\D\Release\".
                identified.Add( "Debug/OutputDirectory", @".\" + 
                                                        tcOutDir + 
                                                        @"\Debug\" );
                identified.Add( "Release/OutputDirectory", @".\" +
                                                        tcOutDir + 
                                                        @"\Release\" );

                Dictionary<string, List<XmlNode>>   nodes = new Dictionary<string, List<XmlNode>>();

                CyIdeUtils.AddNodeSettingToDict( document, nodes, "Utils/Flash1/Capability", "//Utilities/Flash1/Capability" );
                CyIdeUtils.AddNodeSettingToDict( document, nodes, "Utils/Flash", "//Utilities/Flash2" );
                CyIdeUtils.AddNodeSettingToDict( document, nodes, "FlashDriverDll", "//FlashDriverDll" );
                CyIdeUtils.AddNodeSettingToDict( document, nodes, "TargetDlls/Driver", "//DebugOption/TargetDlls/Driver" );
                CyIdeUtils.AddNodeSettingToDict( document, nodes, "Debug/OutputDirectory", "//Target[TargetName='Debug']/TargetOption/TargetCommonOption/OutputDirectory" );
                CyIdeUtils.AddNodeSettingToDict( document, nodes, "Release/OutputDirectory", "//Target[TargetName='Release']/TargetOption/TargetCommonOption/OutputDirectory" );

                updated |= UpdateSettings( identified, nodes );

                // Modify the toolchain based settings
                var         settings = CyUVisionUtils.GetToolchainSettings( project, context.ToolchainID );
                string      archDir = NorleNo.Common.Base.CyApp.GetCurrentApp().PathUtil.CreatePersistent( project.GenArchitectureDir.ToString(),
                                                                                                            project.VirtualDirectoryName,
                                                                                                            false );

                // The current directory comes first in the path list, ahead of the generated
                // architecture directory.
                updated |= CyUVisionUtils.ApplyToolchainSettings( @".;" + archDir,
                                                                   document,
                                                                   settings );
            }

            return updated;
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Returns true when no node matches the path, leaving actualValue empty. It stops at the
        /// first node that fails strict parsing or differs from expected, and actualValue keeps
        /// that node's text for the message.
        /// </summary>
        private static bool VerifyUintEntry( XmlDocument document, string xpath, uint expected, out string actualValue )
        {
            bool        isOk = true;
            actualValue = string.Empty;

            foreach ( XmlNode node in document.SelectNodes( xpath ) )
            {
                actualValue = node.InnerText;

                uint        flashAddr;
                if ( !CyBasic.ParseUnsignedIntegerStrict( actualValue, out flashAddr ) ||
                     flashAddr != expected )
                {
                    isOk = false;

                    break;
                }
            }

            return isOk;
        }

        #endregion
    }
}
