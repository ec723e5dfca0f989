/*
 * Exports the project to Eclipse by adding .project and .cproject entries to the project's IDE
 * export XML. PerformAction first checks device support and the processor architecture, then loads
 * the export data through CyIdeExportFileMgr, changes it in memory, and writes it back to the same
 * path. Each step runs only while the error so far is Ok. Undo passes AppPrjPath to the base
 * class's MakeUndoFile.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.IDE
{
	internal class CyEclipseExportProjectAction : CyAction, ICyIDEAction
	{
		#region CyEclipseExportProjectAction

		public CyEclipseExportProjectAction (CyPrjMgmtProjectPrivoNoExe p, CyIDEData data)
			: base (p, data)
		{

		}

		#endregion

		#region ICyIDEAction Members

		/// <summary>
		/// Returns the first error met, because every later step is guarded by err.IsOk; an
		/// unsupported device or architecture therefore never reaches the XML read or write.
		/// </summary>
		public CyErr PerformAction ()
		{
			CyErr err = CyErr.Ok;
			if (!CyIDEExportManager.SupportsExportEclipse(Project.SelectedDevice))
			{
				err = new CyErr (string.Format ("Export to Eclipse is not supported for device {0}", Project.SelectedDevice));
			}

			if (err.IsOk)
			{
				err = VerifyWeCanProceed ();
			}

			if (err.IsOk)
			{
				string IDEXMLPath = string.Empty;
				err = CyIdeExportFileMgr.GetIdeXmlPath (Project, out IDEXMLPath, null);
				if (err.IsOk)
				{
					CyIdeExportFileMgr fileMgr = new CyIdeExportFileMgr ();
					CyIdeExportData fileData;
					err = fileMgr.DeserializeFromXML (IDEXMLPath, out fileData);

					// find folder for this project (should be only one such folder)
					if (err.IsOk)
					{
						string folderPath = Project.DirectoryName.ToString ();
						IList<string> empty = new List<string> ();
						foreach (CyIdeExportDataFolder folder in fileData.Project.GetFolders ())
						{
							// Folders are matched by exact string equality with the project
							// directory, so a path that differs only in case or a trailing
							// separator does not match.
							if (folder.Path == folderPath)
							{
								// add the files to object
								CyIdeExportDataFile prjFile = new CyIdeExportDataFile (".project", CyIDEExportFileBuildTypeEnum.UNKNOWN, empty);
								CyIdeExportDataFile cPrjFile = new CyIdeExportDataFile (".cproject", CyIDEExportFileBuildTypeEnum.UNKNOWN, empty);

								folder.AddFile (prjFile);
								folder.AddFile (cPrjFile);
								// Only the first matching folder gets the two entries; if no
								// folder matches, the data is still serialized back with no
								// entries added.
								break;
							}
						}

						// add object back to manager
						fileMgr.SetFileData (fileData);
						// SerializeToXML reports failure as false rather than as a CyErr, so that
						// result is turned into the EclipseUpdateActionFailed error here.
						bool attempt = fileMgr.SerializeToXML (IDEXMLPath);
						if (!attempt)
						{
							err = new CyErr (CyPrjMgmtResource.EclipseUpdateActionFailed);
						}
					}
				}
			}
			return err;
		}

		public string Title
		{
			get { return string.Format ("{0} {1}", CyPrjMgmtResource.EclipseUpdateActionText, CyPrjMgmtResource.EclipseProductName); }
		}

		public string Description
		{
			get { return string.Empty; }
		}

		public void Undo ()
		{
			MakeUndoFile (AppPrjPath);
		}

		#endregion

		#region Helpers

		private CyErr VerifyWeCanProceed ()
		{
			CyErr retVal;
			// Only the first usable processor's type decides: Cortex-M0, M3, M4 and 8051 pass, and
			// any other type gives an UnsupportedArch error that names that processor.
			CyDcProcessorType arch = Project.SelectedDevice.UsableProcessors[0].Type;
			switch (arch)
			{
				case CyDcProcessorType.CortexM0:
				case CyDcProcessorType.CortexM3:
				case CyDcProcessorType.CortexM4:
				case CyDcProcessorType.DP8051:
					retVal = CyErr.Ok;
					break;
				default:
					retVal = new CyErr (string.Format (CyPrjMgmtResource.UnsupportedArch, 
						CyIDEExportManager.UVisionProductName, CyDcUtils.GetProcessorName (arch)));
					break;
			}
			return retVal;
		}

		#endregion
	}
}
