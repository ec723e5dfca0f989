#region Using directives

using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Db.DeviceDb.Catalog;

#endregion Using directives

namespace NorleNo.Common.ProjMgmt.IDE
{
    /// <summary>
    /// Perform a run-time check of the keil application project settings against
    /// the exported project file. This covers:
    /// 
    /// 1. PrivoNo Mini on file system vs. version exported.
    /// 2. User's command line arguments vs. assembler options vs. what's exported.
    /// 3. User's file name changes that back-annotate up to project settings
    /// 4. Path changes of things compared to absolute.
    /// 
    /// Step will also log to the console if it finds what it thinks is a setting that's
    /// been modified.
    /// </summary>
    internal class CyUVLegacyUpdateAppProject : CyAction, ICyIDEAction
    {
        public CyUVLegacyUpdateAppProject(CyPrjMgmtProjectPrivoNoExe p, CyIDEData data)
            : base(p, data)
        {
            ExpectedSettings = new Dictionary<string, string>();

            // ExpectedSettings must hold a value for every key that GetKeySettings adds. Device is
            // set here, and the memory keys come from SetExpectedFlashAndSRAM.
            ExpectedSettings[@"Device"] = p.SelectedDevice.PartNumber;

            CyUVisionUtils.SetExpectedFlashAndSRAM(ExpectedSettings, p);

            // The .uvopt options file sits beside the project and shares its base name. For
            // example, App.uvproj pairs with App.uvopt.
            OptPath = Path.Combine(Path.GetDirectoryName(data.AppPrjPath), Path.GetFileNameWithoutExtension(data.AppPrjPath) + ".uvopt");

            uint start, end;
            p.GetFlashStartEndBytes(out start, out end);
            FlashEffectiveStartAddress = start;

            BackupFilePath = null;

            GeneratedSourceNoArchDir = p.GenFilesDir.ToString();
            GeneratedSourceDir = p.GenArchitectureDir.ToString();
        }


        protected Dictionary<string, string> ExpectedSettings
        {
            get;
            private set;
        }
        protected UInt32 FlashEffectiveStartAddress
        {
            get;
            private set;
        }
        protected string BackupFilePath
        {
            get;
            private set;
        }
        protected string GeneratedSourceNoArchDir
        {
            get;
            private set;
        }
        protected string GeneratedSourceDir
        {
            get;
            private set;
        }
        protected string OptPath
        {
            get;
            private set;
        }

        #region ICyIDEAction Interface
        public virtual string Title
        {
            get { return string.Format("Update {0} application project.", CyIDEExportManager.UVisionProductName); }
        }
        public virtual string Description
        {
            get { return "Close any open instances of " + CyIDEExportManager.UVisionProductName + " before clicking Export."; }
        }

        /// <summary>
        /// Device databases are registered before the project is touched, and the backup is taken
        /// before any edit. This leaves a copy for Undo if the update fails partway.
        /// </summary>
        public virtual CyErr PerformAction()
        {
            CyErr err = VerifyWeCanProceed();

            // Register .cdb files so uVision has access to info about various device varients.
            CyDcProcessorType pt = Project.SelectedDevice.UsableProcessors[0].Type;
            CyuVisionCDBRegister cuvreg = new CyuVisionCDBRegister(pt);

            if (err.IsOk)
            {
                err = cuvreg.RegisterDeviceDatabase();
            }

            if (err.IsOk)
            {
                err = BackupExistingAppFile();
            }

            if (err.IsOk)
            {
                err = UpdateAppProject();
            }

            return err;
        }

        protected CyErr BackupExistingAppFile()
        {
            CyErr err;

            if (!CyFile.Exists(AppPrjPath, out err) || err.IsNotOk)
            {
                return new CyErr("Unable to find {0} application project '{1}'.", CyIDEExportManager.UVisionProductName, AppPrjPath);
            }

            bool backupCouldFindFile = false;
            // Uses the first free suffix, from .bak-0 up to .bak-9999, so earlier backups are
            // never overwritten.
            for (int i = 0; i < 10000; ++i)
            {
                BackupFilePath = AppPrjPath + ".bak-" + i.ToString();
                // A failed existence check is not taken as a free slot, so the loop moves on to
                // the next suffix.
                if (!CyFile.Exists(BackupFilePath, out err) && err.IsOk)
                {
                    // Backup file doesn't exist, so use that.
                    err = CyFile.Copy(AppPrjPath, BackupFilePath);
                    if (err.IsNotOk)
                    {
                        return new CyErr("Unable to backup '{0}' to '{1}' : {2}.", AppPrjPath, BackupFilePath, err.Message);
                    }
                    backupCouldFindFile = true;
                    break;
                }
            }
            if (!backupCouldFindFile)
            {
                return new CyErr("Unable to backup '{0}' -- too many backup files found (>={1}).", AppPrjPath, 10000);
            }

            return CyErr.Ok;

        }

        /// <summary>
        /// Undo restores only when this run made a backup. The current project is recorded first,
        /// and then the backup is moved back over it.
        /// </summary>
        public virtual void Undo()
        {
            CyErr err;
            if (!String.IsNullOrEmpty(BackupFilePath) && CyFile.Exists(BackupFilePath, out err) && err.IsOk)
            {
                MakeUndoFile(AppPrjPath);
                if (err.IsOk)
                {
                    err = CyFile.Move(BackupFilePath, AppPrjPath);
                }
            }
        }


        protected CyErr UpdateAppProject()
        {
            CyErr err = CyErr.Ok;
            CyBaseToolchain projToolchain, userToolchain;
            XmlDocument document = null;
            bool documentModified = false;

            
            try
            {
                err = CyIdeUtils.LoadDocument(AppPrjPath, out document);

                if (err.IsNotOk)
                {
                    return err;
                }

                projToolchain = CyUVisionUtils.CheckUVisionPrjToolChain(document);

                userToolchain = CyIdeUtils.GetBaseToolchain(Project.ToolchainID);
 
                // If the toolchain is the same, the project is edited in place and saved only if
                // something changed. If the toolchain differs, the project is rebuilt from
                // scratch.
                if (projToolchain == userToolchain)
                {
                    // Syncronize the expected PrivoNo build settings, and/or react to any fixups in the project's paths
                    // per what the user has outlined in Command Line Arguments in PrivoNo Creator.
                    if (err.IsOk)
                    {
                        documentModified |= SyncKeySettings(document);
                        // The |= operator makes both updates always run, even when SyncKeySettings
                        // already reported a change.
                        documentModified |= AdditionalUpdates(document);

                        if (documentModified)
                        {
                            err = CyIdeUtils.SaveDocument(document, AppPrjPath);
                        }
                    }

                }
                else
                {
                    // Legacy project with toolchain changes. Need to overwrite project and reimport source files.

                    CyVector<string> paths = new CyVector<string>();

                    // Only files in the Firmware group are carried over, without duplicates and in
                    // their original order. These become the sources for the regenerated project.
                    XmlNode groupFilesNode = document.SelectSingleNode("//Groups/Group[GroupName='Firmware']/Files");
                    if (groupFilesNode != null)
                    {
                        XmlNodeList groupFileList = groupFilesNode.SelectNodes("File/FilePath");
                        foreach (XmlNode groupFile in groupFileList)
                        {
                            string filePath = groupFile.InnerText;
                            if (!paths.Contains(filePath))
                            {
                                paths.Add(filePath);
                            }
                        }
                    }

                    Data.AppFiles = paths;

                    // Delete old project files
                    if (err.IsOk)
                    {
                        // Both the project and its .uvopt are deleted before regeneration, so the
                        // new project never mixes with old options.
                        err = CyFile.Delete(AppPrjPath);
                    }

                    if (err.IsOk)
                    {
                        err = CyFile.Delete(OptPath);
                    }

                    // Generate new ones using app files from project
                    if(err.IsOk)
                    {
                        CyUVLegacyNewAppProject newAppProject = new CyUVLegacyNewAppProject(Project, Data);
                        err = newAppProject.PerformAction();
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception while reading or rewriting the project becomes a single error
                // message. The backup stays available for Undo.
                err = new CyErr("Unable to read {0} application project '{1}' : {2}.", CyIDEExportManager.UVisionProductName, AppPrjPath, e.Message);
            }

            return err;
        }

        protected virtual bool SyncKeySettings(XmlDocument document)
        {
            bool documentModified = false;
            var nodeSettingDict = GetKeySettings(document);

            foreach (string setting in nodeSettingDict.Keys)
            {
                foreach (XmlNode n in nodeSettingDict[setting])
                {
                    string prjValue = n.InnerText;
                    // Throws KeyNotFoundException if a setting found in the document has no
                    // expected value.
                    string expectedValue = ExpectedSettings[setting];
                    
                    if (prjValue != expectedValue)
                    {
                        documentModified = true;
                        // Every matching node is overwritten, for example one per target, so all
                        // targets end up with the same device and memory values.
                        n.InnerText = expectedValue;
                    }
                }
            }
            return documentModified;
        }

        /// <summary>
        /// Performs additional project file updates.
        /// </summary>
        /// <param name="document">XML document for the project file.</param>
        /// <returns>Returns true if any settings were changed in the project.</returns>
        protected virtual bool AdditionalUpdates(XmlDocument document)
        {
            CyApp app = CyApp.GetCurrentApp();
            string projectFileDir = Path.GetDirectoryName(AppPrjPath);

            bool documentModified = false;

            XmlNode sfrFileNode = document.SelectSingleNode("//SFDFile");
            if (sfrFileNode != null)
            {
                string svdPath = Path.Combine(Project.VirtualDirectoryName, Project.GetSvdFileName());
                string sfrPath = Path.ChangeExtension(svdPath, ".sfr");

                // The SFD path points to the .sfr next to the project's SVD only while that SVD
                // exists. If the SVD is missing, the path is cleared only when it was the one this
                // code would set, so a path the user chose is left alone.
                if (File.Exists(svdPath))
                {
                    if (sfrFileNode.InnerText != sfrPath)
                    {
                        documentModified = true;
                        sfrFileNode.InnerText = sfrPath;
                    }
                }
                else
                {
                    if (sfrFileNode.InnerText == sfrPath)
                    {
                        documentModified = true;
                        sfrFileNode.InnerText = "";
                    }
                }
            }

            // Search for the path to Generated_Source in each "IncludePath" setting
            // and set it to the Arch based path
            foreach (XmlNode includePathNode in document.SelectNodes("//IncludePath"))
            {
                string includePath = includePathNode.InnerText;

                // Split on ';'
                string[] includePathSplit = includePath.Split(new char[] { ';' });

                int lastGenFilesPath = -1;

                // Check the splits, stopping at the first GenFile path found
                for (int i = 0; i < includePathSplit.Length; i++)
                {
                    string includePathTrim = includePathSplit[i].Trim();
                    // One surrounding quote is removed from each end before matching. The match
                    // ignores case and looks for a prefix, so subfolders of the generated source
                    // directory also match.
                    if (includePathTrim.Length > 0 && includePathTrim[0] == '"')
                    {
                        includePathTrim = includePathTrim.Substring(1);
                    }
                    if (includePathTrim.Length > 0 && includePathTrim[includePathTrim.Length - 1] == '"')
                    {
                        includePathTrim = includePathTrim.Substring(0, includePathTrim.Length - 1);
                    }

                    string absExpectedGenFilesPath = app.PathUtil.CreatePersistent(GeneratedSourceNoArchDir, projectFileDir, false);
                    if (includePathTrim.StartsWith(absExpectedGenFilesPath, StringComparison.OrdinalIgnoreCase))
                    {
                        lastGenFilesPath = i;
                        // Only the first matching segment in each IncludePath is replaced.
                        break;
                    }
                }

                // If GenFilePath found, update it to the architecture specific path
                if (lastGenFilesPath >= 0)
                {
                    documentModified = true;
                    // The replaced segment is written exactly as CreatePersistent returns it.
                    // Other segments keep their original text, quotes and spacing.
                    includePathSplit[lastGenFilesPath] = app.PathUtil.CreatePersistent(GeneratedSourceDir, projectFileDir, false);

                    // Recreate included path using fixed segment
                    string newIncludePath = String.Join(";", includePathSplit);
                    includePathNode.InnerText = newIncludePath;
                }
            }

            return documentModified;
        }

        protected virtual Dictionary<string, List<XmlNode>> GetKeySettings(XmlDocument document)
        {
            // Since there can be multiple nodes for a given setting (e.g. due to multiple targets) use a list of XmlNode for each setting.
            Dictionary<string, List<XmlNode>> nodeSettingDict = new Dictionary<string, List<XmlNode>>();

            CyIdeUtils.AddNodeSettingToDict(document, nodeSettingDict, @"Device", @"//Device");
            CyIdeUtils.AddNodeSettingToDict(document, nodeSettingDict, @"Cpu", @"//Cpu");

            // It's important to make sure here we use xpath that searches only the top level item under OnChipMemories
            // and not "any" matching item elsewhere in the project.
            CyIdeUtils.AddNodeSettingToDict(document, nodeSettingDict, @"OnChipMemories/IRO/StartAddress", @"//OnChipMemories/IRO/StartAddress");
            CyIdeUtils.AddNodeSettingToDict(document, nodeSettingDict, @"OnChipMemories/IRO/Size", @"//OnChipMemories/IRO/Size");
            CyIdeUtils.AddNodeSettingToDict(document, nodeSettingDict, @"OnChipMemories/Ocm1/StartAddress", @"//OnChipMemories/Ocm1/StartAddress");
            CyIdeUtils.AddNodeSettingToDict(document, nodeSettingDict, @"OnChipMemories/Ocm1/Size", @"//OnChipMemories/Ocm1/Size");

            return nodeSettingDict;
        }



        protected CyErr VerifyWeCanProceed()
        {
            CyErr err = CyErr.Ok;

            // Only PrivoNo 3 devices can take the legacy update. For any other device the error names
            // its marketing family.
            if (CyDcUtils.IsPrivoNo3(Project.SelectedDevice))
            {
                err = CyErr.Ok;
            }
            else
            {
                err = new CyErr(string.Format(CyPrjMgmtResource.UnsupportedArch, CyIDEExportManager.UVisionProductName, Project.SelectedDevice.MarketingSeries.MarketingFamily.Name));
            }

            return err;
        }

        #endregion ICyIDEAction Interface
    }

}
