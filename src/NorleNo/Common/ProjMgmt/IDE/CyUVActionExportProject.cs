/*
 * Exports the current design as a uVision application project. PerformAction runs a chain of
 * checks in which each step runs only if every earlier one succeeded. The chain checks that the
 * device supports uVision export, fills in the toolchain if none is set, and accepts only listed
 * Cortex-M cores. It then registers the device database and calls ExportProject. ExportProject
 * writes the export XML, finds the uVision executable and checks its version, then runs it to
 * convert the project and maps its exit code to a CyErr. Undo only calls MakeUndoFile on the
 * application project path.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt;
using NorleNo.Common.Db.DeviceDb.Catalog;

#endregion Using directives

namespace NorleNo.Common.ProjMgmt.IDE
{
    /// <summary>
    /// Exports to a KeilV5 application project
    /// </summary>
    internal class CyUVActionExportProject : CyAction, ICyIDEAction
    {
        public CyUVActionExportProject(CyPrjMgmtProjectPrivoNoExe p, CyIDEData data)
            : base(p, data)
        {
            // The sequence is stored as given when the object is built, so assigning a new
            // sequence to data.AppFiles later is not seen here.
            AppFiles = data.AppFiles;
        }
        protected IEnumerable<string> AppFiles { get; private set; }
        #region ICyIDEAction Interface

        /// <summary>
        /// The first failing step's error is returned and later steps are skipped; a failed
        /// database registration is the one case whose error is replaced, with the generic
        /// not-found message.
        /// </summary>
        public CyErr PerformAction()
        {
            CyErr e = CyErr.Ok;

            if (!CyIDEExportManager.SupportsExportUVision(Project.SelectedDevice))
            {
                e = new CyErr(String.Format("Export to uVision is not supported for device {0}", Project.SelectedDevice));
            }

            // The toolchain is defaulted only when empty, so a toolchain the caller already chose
            // is kept.
            if (e.IsOk && string.IsNullOrEmpty(Data.Toolchain))
            {
                Data.Toolchain = Project.GetCurrentToolchain().GenericName;
            }

            if (e.IsOk)
            {
                e = VerifyWeCanProceed();
            }

            if (e.IsOk)
            {
                // Only the first usable processor decides which database gets registered, matching
                // the architecture check in VerifyWeCanProceed.
                CyDcProcessorType procType = Project.SelectedDevice.UsableProcessors[0].Type;
                CyuVisionCDBRegister cuvreg = new CyuVisionCDBRegister(procType);
                e = cuvreg.RegisterDeviceDatabase();
                // The detail of a registration failure is dropped and reported to the user as
                // uVision not being found.
                if (e.IsNotOk)
                {
                    e = new CyErr(CyPrjMgmtResource.UVisionNotFound);
                }
            }

            if (e.IsOk)
            {
                e = ExportProject();   
            }

            return e;
        }


        public string Title
        {
            get
            {
                return string.Format("{0} a {1} application project.", CyPrjMgmtResource.ExportPrjToIdeTitle, CyIDEExportManager.UVisionProductName);
            }
        }
        public string Description
        {
            get
            {
                return string.Empty;
            }
        }

        public void Undo()
        {
            MakeUndoFile(AppPrjPath);
        }

        #endregion ICyIDEAction Interface

        #region Methods
        /// <summary>
        /// Checks the first usable processor against a fixed list of Cortex-M cores; any other type
        /// yields UnsupportedArch naming the processor.
        /// </summary>
        private CyErr VerifyWeCanProceed()
        {
            CyDcProcessorType pt = Project.SelectedDevice.UsableProcessors[0].Type;

            switch (pt)
            {
                case CyDcProcessorType.CortexM0:
                case CyDcProcessorType.CortexM0p:
                case CyDcProcessorType.CortexM3:
                case CyDcProcessorType.CortexM4:
                case CyDcProcessorType.CortexM7:
                    return CyErr.Ok;
                default:
                    return new CyErr(string.Format(CyPrjMgmtResource.UnsupportedArch, CyIDEExportManager.UVisionProductName, CyDcUtils.GetProcessorName(pt)));
            }
        }


        /// <summary>
        /// Always writes the export XML; under unit tests it stops there and returns that write's
        /// result without locating or launching uVision.
        /// </summary>
        private CyErr ExportProject()
        {
            CyKeilChipExportWriter exporter = new CyKeilChipExportWriter(Project, Data);
            // The device database path is read up front because it is passed to uVision as the -c
            // argument.
            string devicedbinfo = CyuVisionCDBRegister.GetPSoCCDBPath();

            CyErr err = exporter.WriteExportXMLFile();
            if (err.IsOk && !CyApp.GetCurrentApp().IsUnitTest)
            {
                CyDcProcessorType pt = Project.SelectedDevice.UsableProcessors[0].Type;
                CyRsltOrErr<CyUVisionPathInfo> uVisionPathInfo = CyUVisionInfo.GetUVisionExePath(pt);
                if (uVisionPathInfo.IsOk)
                {
                    err = CyErr.Ok;
                    string uVisionEXEPath = uVisionPathInfo.Value.Path;
                    CyApp app = CyApp.GetCurrentApp();

                    if (File.Exists(uVisionEXEPath))
                    {
                        CyVersion vers = uVisionPathInfo.Value.Version;
                        // With no version information the check is skipped and the launch still
                        // goes ahead.
                        if (vers != null) // if we didn't find the version there's nothing we can do
                        {
                            string compatMajor = "4";
                            string compatMinor = "72a";
                            // A reported version of 0.0 is treated as unknown and blocks the
                            // export, naming the minimum version.
                            if (vers.MajorString == "0" && vers.MinorString == "0")
                            {
                                err = new CyErr(CyPrjMgmtResource.UVisionUnknownVersionFound, compatMajor + "." + compatMinor);
                            }
                            else if(CompareVersionPart(vers.MajorString, compatMajor) < 0 ||
                                    (CompareVersionPart(vers.MajorString, compatMajor) == 0 && CompareVersionPart(vers.MinorString, compatMinor) < 0))
                            {
                                // Example: 5.x passes because 5 beats 4; 4.8 is too low because
                                // "8" has fewer digits than "72a"; 4.72 is too low because the
                                // numbers tie and the empty suffix sorts before "a".
                                err = new CyErr(CyPrjMgmtResource.UVisionMDKTooLow, vers.AsNumber, compatMajor + "." + compatMinor);
                            }
                        }
                    }
                    else
                    {
                        err = new CyErr(CyPrjMgmtResource.UVisionNotFound);
                    }

                    if (err.IsOk && !app.IsUnitTest)
                    {
                        Process p = new Process();
                        // Strip off the path and extension for the required Target name
                        // The Target name is used by uVision during conversion but
                        // uVision does not include this when exporting the conversion
                        // result for use by the Galdenia IDE. The name stirpping logic is
                        // adapted from uVision itself.
                        string target = Path.GetFileNameWithoutExtension(Data.AppPrjPath);
                        // Each value is quoted so paths containing spaces reach uVision as single
                        // arguments.
                        p.StartInfo.Arguments = string.Format("\"{0}\" -t \"{1}\" -i \"{2}\" -c \"{3}\"",
                            Data.AppPrjPath, target, exporter.XMLOutputFile, devicedbinfo);
                        p.StartInfo.CreateNoWindow = false;
                        p.StartInfo.FileName = uVisionEXEPath;
                        p.Start();
                        // Wait for the process to finish and grab the return code we want.
                        while (!p.HasExited)
                        {
                            // Polls every 10 ms; ExitCode is only read after HasExited is true,
                            // since it is not available while the process runs.
                            Thread.Sleep(10);
                        }
                        int ret = p.ExitCode;
                        // Dispose comes after reading ExitCode because the code is taken from the
                        // process object.
                        p.Dispose();

                        switch (ret)
                        {
                            case 11:  // Unable to open .uvproj for write
                            case 13:  // Warning issued when saving .uvproj after export
                                // We should have caught these earlier but if not have an error message
                                string fileName = Path.GetFileName(AppPrjPath);
                                err = new CyErr(CyPrjMgmtResource.KeilFailedWriteProject, fileName);
                                break;
                            case 12:  // Did not find a device in the DB for project conversion
                                err = new CyErr(CyPrjMgmtResource.KeilDidNotFindDevice);
                                break;
                            case 15:  // Export XML file had errors
                                string xmlFileName = Path.GetFileName(exporter.XMLOutputFile);
                                err = new CyErr(CyPrjMgmtResource.KeilExportXMLError, xmlFileName);
                                break;
                            case 0:   // Success
                            case 1:   // Success w/ modification from workarounds (e.g. a group with too many files)
                                err = CyErr.Ok;
                                break;
                            default:  // We don't care what this is we just want to know it failed
                                // Unrecognised codes are shown in hexadecimal, so an exit code of
                                // 255 appears as "FF".
                                err = new CyErr(string.Format(CyPrjMgmtResource.UnknownKeilError, ret.ToString("X")));
                                break;
                        }

                    }
                }
                else
                {
                    // Reached when the executable path lookup itself fails, as opposed to the path
                    // existing but the file being absent.
                    err = new CyErr(CyPrjMgmtResource.UVisionNotFound);
                }
            }

            return err;
        }

        /// <summary>
        /// Compares version parts by their leading number first, then by any trailing text.
        /// </summary>
        private static int CompareVersionPart(string a, string b)
        {
            // Counts the leading digits of each part. Leading zeros are stripped, so digit length
            // decides first and no integer parsing or overflow is involved; "007" and "7" tie.
            // When the numbers tie, the remaining text is compared ordinally.
            int i = 0;
            while (i < a.Length && char.IsDigit(a[i])) i++;
            int j = 0;
            while (j < b.Length && char.IsDigit(b[j])) j++;
            string na = a.Substring(0, i).TrimStart('0');
            string nb = b.Substring(0, j).TrimStart('0');
            if (na.Length != nb.Length) return na.Length.CompareTo(nb.Length);
            int c = string.CompareOrdinal(na, nb);
            return c != 0 ? c : string.CompareOrdinal(a.Substring(i), b.Substring(j));
        }



        #endregion Methods
    }

}
