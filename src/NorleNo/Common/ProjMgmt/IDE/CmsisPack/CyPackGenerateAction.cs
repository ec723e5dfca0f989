/*
 * Exports a project as a CMSIS software pack. PerformAction rejects devices that the export
 * manager does not support for pack export, fills in a default toolchain, and checks the
 * architecture of each usable processor before calling PackExportProject. That method runs up to
 * three steps in a fixed order, and each runs only if the one before left the error Ok: generating
 * a GPDSC, building the pack in a temporary directory, and copying install scripts. Failures are
 * passed back as CyErr values instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using System.IO;
using System.Xml;

namespace NorleNo.Common.ProjMgmt.IDE.CmsisPack
{
    class CyPackGenerateAction : CyAction, ICyIDEAction
    {
        public CyPackGenerateAction(CyPrjMgmtProjectPrivoNoExe p, CyIDEData data)
            : base(p, data)
        {
            this.AppFiles = data.AppFiles;
        }

        protected IEnumerable<string> AppFiles { get; private set; }

        #region ICyIDEAction Members
        public CyErr PerformAction()
        {
            CyErr retErr = CyErr.Ok;
            // Each later step runs only while retErr is Ok, so an unsupported device ends the
            // action here with this message.
            if (!CyIDEExportManager.SupportsExportCmsisPack(Project.SelectedDevice))
            {
                retErr = new CyErr(string.Format("Export to generated CMSIS-Pack is not supported for device {0}", Project.SelectedDevice));
            }

            if (retErr.IsOk)
            {
                // An empty toolchain becomes the generic MDK value, which CreatePack later passes
                // on when it copies the design files.
                if (string.IsNullOrEmpty(Data.Toolchain)) { Data.Toolchain = "ARM MDK Generic"; }
                retErr = IsSupportedDevice(Project.SelectedDevice);
                if (retErr.IsOk)
                {
                    retErr = PackExportProject(Project, Data);
                }
            }
            return retErr;
        }



        public string Title
        {
            get
            {
                return string.Format("Export the project software pack to a {0} application project.", CyPrjMgmtResource.SoftwarePackProductName);
            }
        }

        public string Description { get { return string.Empty; } }
        #endregion

        #region ICyUndoable Members

        public void Undo()
        {
            MakeUndoFile(AppPrjPath);
        }

        #endregion

        /// <summary>
        /// Every usable processor must be one of the four listed types. For example, a device with
        /// CortexM0 and CortexM4 processors passes, but the first processor of any other type ends
        /// the loop with the UnsupportedArch error. A device with no usable processors returns Ok.
        /// </summary>
        internal static CyErr IsSupportedDevice(ICyDcDevice device)
        {
            foreach (CyDcProcessor p in device.UsableProcessors)
            {
                switch (p.Type)
                {
                    case CyDcProcessorType.DP8051:
                    case CyDcProcessorType.CortexM0:
                    case CyDcProcessorType.CortexM3:
                    case CyDcProcessorType.CortexM4:
                        continue;
                    default:
                        return new CyErr(string.Format(CyPrjMgmtResource.UnsupportedArch, CyPrjMgmtResource.SoftwarePackProductName, p.Type));
                }
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Each step's result gates the next one, so a GPDSC failure skips pack creation and script
        /// copying. Devices that support neither GPDSC nor software packs still reach the script
        /// step.
        /// </summary>
        internal static CyErr PackExportProject(CyPrjMgmtProjectPrivoNoExe project, CyIDEData data)
        {
            CyErr err = CyErr.Ok;

            // create the GPDSC
            if (CyIDEExportManager.SupportsGpdsc(project.SelectedDevice))
            {
                err = CreateGPDSC(project, data);
            }

            // copy the files and create the pdsc
            if (err.IsOk && CyIDEExportManager.SupportsSoftwarePack(project.SelectedDevice))
            {
                err = CreatePack(project, data);
            }

            // copy the install scripts for PrivoNo 6
            if (err.IsOk && data.IDE == CyIDE.CmsisPack &&
                CyDcUtils.IsMxS40(project.SelectedDevice))
            {
                err = CopyPackScripts(project);
            }
            return err;
        }

        private static CyErr CopyPackScripts(CyPrjMgmtProjectPrivoNoExe project)
        {
            CyErr err = CyErr.Ok;
            string scriptDir = Path.Combine(project.VirtualDirectoryName, "Export", "Pack");
            string appScriptDir = Path.Combine(CyApp.GetCurrentApp().InstallLocation, "scripts");
            string[] files = null;
            // When no copy fails, the method returns the result of this directory listing.
            err = CyDirectory.GetFiles(appScriptDir, out files);
            foreach (string file in files)
            {
                string fileName = Path.GetFileName(file);
                // Only installer files whose names start with PackInstall are copied. They
                // overwrite any existing files in the project's Export/Pack folder.
                if (fileName.StartsWith("PackInstall"))
                {
                    string destFile = Path.Combine(scriptDir, fileName);
                    try
                    {
                        File.Copy(file, destFile, true);
                    }
                    catch (Exception ex)
                    {
                        // The first failed copy becomes the returned error and stops the loop, so
                        // later scripts are not copied.
                        err = new CyErr(ex);
                        break;
                    }
                }
            }
            return err;
        }

        private static CyErr CreatePack(CyPrjMgmtProjectPrivoNoExe project, CyIDEData data)
        {
            CyErr err;

            CyAbsPath tempDir;
            // All pack contents are staged in this temporary directory, which is disposed when the
            // using block ends. CreatePackFile is the last step that reads from it.
            using (CyPathMgr.GetAppPlugin().CreateTempDirectory(out tempDir))
            {
                // copy files
                err = CyPackUtils.CopyAllDesignFilesSoftwarePack(tempDir.ToString(), data.PackName.UserPackName,
                    project, data.Toolchain, data.AddDatasheetToPack);

                // The PDSC sits next to the copied design files and is named after
                // PackName.PDSCName.
                string pdscFile = Path.Combine(tempDir.ToString(), data.PackName.PDSCName + ".pdsc");

                if (err.IsOk && CyDcUtils.IsMxS40(project.SelectedDevice))
                {
                    err = CyPackUtils.CopyElfTool(project, tempDir.ToString(), data.PackName.UserPackName);
                }

                // create the pdsc
                if (err.IsOk)
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.IndentChars = "  ";
                    settings.Indent = true;
                    // The XML is written as UTF-8 without a byte-order mark and indented with two
                    // spaces.
                    settings.Encoding = new UTF8Encoding(false);
                    // The writer is disposed at the end of this block, so the file is flushed and
                    // closed before VerifyPdscFile reads it.
                    using (XmlWriter writer = XmlWriter.Create(pdscFile, settings))
                    {
                        err = CyPackXmlGenerator.GeneratePdsc(writer, project, data);
                    }
                }

                // verify the pdsc
                if (err.IsOk)
                {
                    err = CyPackUtils.VerifyPdscFile(pdscFile);
                }

                // create the pack
                if (err.IsOk)
                {
                    err = CyPackUtils.CreatePackFile(tempDir.ToString(), project, data.PackName);
                }
            }

            return err;
        }

        private static CyErr CreateGPDSC(CyPrjMgmtProjectPrivoNoExe project, CyIDEData data)
        {
            CyErr err;

            // The new GPDSC is first written to the project's codegentemp folder under the file
            // name from AppPrjPath, so it can be compared with the existing file before anything
            // is replaced.
            string gpdscFile = Path.Combine(project.VirtualDirectoryName, "codegentemp", Path.GetFileName(data.AppPrjPath));

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.IndentChars = "  ";
            settings.Indent = true;
            settings.Encoding = new UTF8Encoding(false);
            using (XmlWriter writer = XmlWriter.Create(gpdscFile, settings))
            {
                err = CyPackXmlGenerator.GenerateGpdsc(writer, project, data);
            }
            if (err.IsOk)
            {
                string existingGpdsc = data.AppPrjPath;
                // CyFile.Exists also sets err. If the file is missing, the copy below creates it,
                // and the copy's result replaces err.
                if (CyFile.Exists(existingGpdsc, out err))
                {
                    CyRsltOrErr<bool> rslt = CyFile.Compare(existingGpdsc, gpdscFile);
                    // An identical file, or a failed comparison, leaves the existing GPDSC
                    // untouched. This returns the result from Exists.
                    if (!rslt.IsOk || rslt.Value)
                    {
                        // the comparison failed or they are the same so don't copy it over
                        return err;
                    }
                }
                // overwrite the existing
                err = CyFile.Copy(gpdscFile, existingGpdsc, true);
            }
            return err;
        }
    }
}
