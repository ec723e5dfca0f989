/*
 * Exports the project to IAR by writing a connection XML file for each selected processor through
 * CyIARConnectionXMLWriter. PerformAction first checks device support and that the EWARM version
 * is at least CyEWARMInfo.MinIARVersion. Undo builds a writer only to learn the output file to
 * pass to MakeUndoFile.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.IDE
{
	internal class CyIARExportProject : CyAction, ICyIDEAction
	{
		public CyIARExportProject (CyPrjMgmtProjectPrivoNoExe proj, CyIDEData data)
			: base (proj, data)
		{

		}

		#region ICyIDEAction Members

		public string Title
		{
			get
			{
				return string.Format ("{0} a {1} project connection XML file.",
					CyPrjMgmtResource.ExportPrjToIdeTitle,
					CyPrjMgmtResource.IARProductName);
			}
		}

		public string Description
		{
			get { return string.Empty; }
		}

		public CyErr PerformAction ()
		{
			CyErr err = CyErr.Ok;
			if (!CyIDEExportManager.SupportsExportIar (Project.SelectedDevice))
			{
				err = new CyErr (string.Format ("Export to IAR is not supported for device {0}", Project.SelectedDevice));
			}

			if (err.IsOk)
			{
				CyVersion iarVer = CyEWARMInfo.GetEWARMVersion ();
				// When no installed EWARM version is found, 7.10.3 is assumed, and that default is
				// what the minimum-version check and the writers then receive.
				if (iarVer == null)
				{
					iarVer = new CyVersion (7, 10, 3);
				}

				if (iarVer != null)
				{
					// CompareTo returning zero or less means the minimum is not newer than iarVer;
					// for example, a minimum of 7.10.3 with the assumed 7.10.3 passes.
					if (CyEWARMInfo.MinIARVersion.CompareTo (iarVer) <= 0)
					{
						foreach (CyDcProcessor proc in Project.SelectedProcessors)
						{
							CyIARConnectionXMLWriter writer = new CyIARConnectionXMLWriter (Project, Data, iarVer, proc);
							CyErr writeErr = writer.WriteExportXMLFile ();
							// Each processor's file is still written after an earlier failure;
							// only the first error is kept and returned.
							if (err.IsOk)
							{
								err = writeErr;
							}
						}
					}
					else
					{
						err = new CyErr (CyPrjMgmtResource.EWARMTooOld);
					}
				}
			}
			return err;
		}

		public void Undo ()
		{
			CyVersion iarVer = CyEWARMInfo.GetEWARMVersion ();
			// A null processor is passed because this writer is only used to read XMLOutputFile
			// for the undo file.
			CyIARConnectionXMLWriter writer = new CyIARConnectionXMLWriter (Project, Data, iarVer, null);
			MakeUndoFile (writer.XMLOutputFile);
		}

		#endregion
	}
}
