using System;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Common;

namespace NorleNo.Common.ProjMgmt.Model {
    /// <summary>
    /// This class creates new projects from predefined example projects and loads the created project
    /// through the document manager
    /// </summary>
    public class CyExamplePrjCreationCtrl {

        #region Utility
        /// <summary>
        /// This method creates a temporary directory on some random folder in the users temporary directory
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        private static string CreateTempDirectory(out CyErr error) {
            // The random name keeps concurrent creations from sharing a folder; the path is
            // returned even when creation fails, so callers must check the error.
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            error = CyDirectory.CreateDirectory(dir);
            return dir;
        }
        #endregion

        #region Project creation wrapper
        /// <summary>
        /// Convenience overload that keeps the documentation file, so no file name for removal is
        /// needed.
        /// </summary>
        internal static CyErr CreateProject(string examplePrjName, string exampleCanonicalCyPrjDir, string examplePrjFolderExtn, string archDisplayName,
            string targetPrjName, string targetCanonicalCyPrjDir, out CyPrjMgmtProject proj) {
            return CreateProject(examplePrjName, exampleCanonicalCyPrjDir, examplePrjFolderExtn, archDisplayName, targetPrjName, targetCanonicalCyPrjDir, true, String.Empty, out proj);
        }

        /// <summary>
        /// Copies the example into a temp folder, renames it there, copies the renamed folder to
        /// the target directory, then opens it. Returns OK only when the final project instance was
        /// obtained; proj is null on any failure.
        /// </summary>
        internal static CyErr CreateProject(string examplePrjName, string exampleCanonicalCyPrjDir, string examplePrjFolderExtn, string archDisplayName,
           string targetPrjName, string targetCanonicalCyPrjDir, bool includeDocumentation, string removeDocFileName, out CyPrjMgmtProject proj) {

            CyErr _err = CyErr.OK;
            // Get project factory instance to use further
            CyPrjMgmtPrjFactory genericPrjFactory = CyPrjMgmtPrjFactory.GetAppPlugin();
            // Get the targetPrjName with .cyprj extension and join with canonical target project dir, as this complete path is required to get started with project factory
            string canonicalTargetPrjName = Path.Combine(targetCanonicalCyPrjDir, targetPrjName + ".cyprj");
            // proj must be assigned on every path, including early failure.
            proj = null;
            // Create a temp dir
            string tempDir = CreateTempDirectory(out _err);
            if (_err.IsOk) {
                // Get the example project name by appending example project extention (.cydsn / .cyacd) with tempdir and example folder name i.e ExampleName.(cydsn/cyacd)
                string tempDirParentFolder = Path.Combine(tempDir, examplePrjName + examplePrjFolderExtn);
                // Create a parent directory in tempDir
                _err = CyDirectory.CreateDirectory(tempDirParentFolder);
                if (_err.IsOk) {
                    // Copy the complete example project inside created tempDirParentFolder
                    _err = CyDirectory.Copy(exampleCanonicalCyPrjDir, tempDirParentFolder, true);
                    if (_err.IsOk) {
                        // Rename reports this flag separately because the folder and file may
                        // already have been moved even when it returns an error.
                        bool isProjectSetToNewFolderAndFileName;
                        // Generate example project full path inside tempDirParentFolder by appending the .cyprj extention
                        string targetPrjFolder = Path.Combine(tempDirParentFolder, examplePrjName + ".cyprj");
                        // Get instance using the example project i.e from <tempDirParentFolder>\<ExamplePrjName><.cydsn/.cyacd>\<ExamplPrjName>.cyprj
                        CyRsltOrErr<CyPrjMgmtProject> examplePrjRslt = genericPrjFactory.GetProjectInstanceFromPath(targetPrjFolder);
                        _err = examplePrjRslt.Error;
                        CyPrjMgmtProject examplePrj = examplePrjRslt.IsOk ? examplePrjRslt.Value : null;
                        if (_err.IsOk) {
                            // If targetPrjName is not same as examplePrjName then only rename it
                            if (!String.Equals(targetPrjName, examplePrjName)) {
                                // The rename acts on the temp copy, so the source example folder
                                // is never touched.
                                _err = examplePrj.Rename(targetPrjName, CyPrjMgmtItem.CyRenameOptionFilesBehavior.RENAME_ALL_WITHOUT_PROMPT);
                                isProjectSetToNewFolderAndFileName = CyBasic.StringEqual(Path.GetFileNameWithoutExtension(examplePrj.VirtualName), targetPrjName);
                                // A rename that moved the folder and file name counts as success
                                // even when it returns an error.
                                if (_err.IsOk || isProjectSetToNewFolderAndFileName) {
                                    _err = CyErr.Ok;
                                    // Now only in PrivoNo Exe case we need to look for device and adjust the device
                                    if (examplePrjFolderExtn == ".cydsn") {
                                        // The cast assumes every .cydsn example loads as a PrivoNo
                                        // executable project; another type would give null here.
                                        CyPrjMgmtProjectPrivoNoExe privonoExePrj = examplePrj as CyPrjMgmtProjectPrivoNoExe;
                                        // The device changes only when the example targets another
                                        // architecture; an unknown architecture name leaves the
                                        // device unchanged.
                                        if (!String.Equals(archDisplayName, privonoExePrj.SelectedDevice.MarketingArchitecture.DisplayName)) {
                                            //Get Desired Device from the Marketing Architecture and assign it to selected device
                                            ICyDcCatalog catalog = CyDcPlugin.GetAppPlugin().DeviceCatalog;
                                            ICyDcMarketingArchitecture march = catalog.GetMarketingArchitecture(archDisplayName);
                                            if (march != null) {
                                                privonoExePrj.SelectedDevice = march.DefaultDevice;
                                            }
                                        }
                                    }
                                }
                            }
                            // This block also runs when the names match and no rename happened.
                            if (_err.IsOk) {
                                if (!includeDocumentation) {  // Remove Documentation File
                                    CyPrjMgmtItem oItem = examplePrj.FindItemByName(removeDocFileName);
                                    if (oItem != null) {
                                        // Delete and remove errors are deliberately overwritten,
                                        // so a missing documentation file never fails the
                                        // creation.
                                        _err = CyFile.Delete(oItem.CanonicalName);
                                        _err = examplePrj.RemoveItem(oItem);
                                        _err = CyErr.Ok;
                                    }
                                }
                                examplePrj.Save();
                                // From the now modified example design, generate a new directory from target name and relocate it to tempFolder, so that it can be easily copied to targetCanonical Folder
                                tempDirParentFolder = Path.Combine(tempDir, targetPrjName + examplePrjFolderExtn);
                                targetPrjFolder = Path.Combine(tempDirParentFolder, targetPrjName + ".cyprj");
                                // Ok so far we are good till now, release these instance again so that there is no conflict when we copy the directory
                                genericPrjFactory.ReleaseProjectInstance(targetPrjFolder);
                                // now copy it back to targetCanonicalCyPrjDir
                                _err = CyDirectory.Copy(tempDirParentFolder, targetCanonicalCyPrjDir, true);
                            } else {
                                // Release the temp instance so it does not outlive the temp directory
                                genericPrjFactory.ReleaseProjectInstance(targetPrjFolder);
                            }
                        }
                    }
                }
            }
            // Get model instance irrespective of project is open or not
            if (_err.IsOk) {
                // The target path is built from the target name, so it points at the copied
                // project rather than the temp one.
                CyRsltOrErr<CyPrjMgmtProject> projRslt = genericPrjFactory.GetProjectInstance(canonicalTargetPrjName, true);
                _err = projRslt.Error;
                proj = projRslt.IsOk ? projRslt.Value : null;
            }
            // A failed open may still return an instance, so proj is cleared to keep the
            // null-on-failure rule.
            if (_err.IsNotOk) {
                proj = null;
            }
            // Finally delete the temp directory
            CyDirectory.Delete(tempDir, true);

            // The temp directory is deleted on every path; a delete failure does not affect the
            // returned error.
            return _err;
        }
        #endregion
    }
}
