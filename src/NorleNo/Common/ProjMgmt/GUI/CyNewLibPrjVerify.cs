/*
 * Checks a new library project request and returns the first problem found as a CyErr, also
 * reporting it to the message manager, or CyErr.Ok. For a new workspace it first refuses an
 * existing workspace file. It then checks the location and derives the project file name from the
 * template's project type, refusing one that exists.
 */
using System.IO;
using System.Windows.Forms;
using NorleNo.JalneMex;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.GUI
{
	public class CyNewLibPrjVerify : ICyNewPrjWksVerify
	{
		public string WksPath { get; private set; }
		public string PrjCanonicalName { get; private set; }

		public CyErr Verify(CyAutoPmNewPrjWksInfo _info, ICyPrjListViewItem selectedTpl)
		{
			// Info of any other type ends the check with the mismatch error.
			CyAutoPmNewLibPrjInfo info = _info as CyAutoPmNewLibPrjInfo;
			if (info == null)
			{
				CyErr err2 = new CyErr("Unknown internal error, new design project validation mismatch");
				return err2;
			}

			if (!info.AddToCurrentWks)
			{
				// Any exception while building or checking the workspace path is reported as a
				// failure to create the workspace file.
				try
				{
					WksPath = Path.Combine(info.Location, info.WksName);

					string name = Path.GetFileName(WksPath);

					if (File.Exists(CyPrjMgmtWrkspcFactory.MakeWkspName(name, WksPath)))
					{
						prj.AlreadyExists(CyApp.CurrentMsgMgr, WksPath);
						CyErr err2 = new CyErr("Workspace '{0}' already exists", WksPath);
						return err2;
					}
				}
				catch (System.Exception ex)
				{
					prj.FailedToCreateWrkspcFile(CyApp.CurrentMsgMgr, WksPath, ex.Message);
					CyErr err2 = new CyErr("Error creating workspace '{0}' : {1}", info.WksName, ex.Message);
					return err2;
				}
			}

			CyErr err = CyLocationEntry.IsValidLocation(info.Location);
			if (err.IsNotOK)
			{
				return err;
			}

			// Recomputed after validation: the project goes into the location itself, or into the
			// new workspace folder beneath it.
			WksPath = info.Location;
			if (!info.AddToCurrentWks)
			{
				WksPath = Path.Combine(info.Location, info.WksName);
			}

			PrjCanonicalName = CyPrjMgmtPrjFactory.MakeProjectName(WksPath, info.Name, selectedTpl.PrjType, out err);
			if (err.IsNotOK)
			{
				prj.FailedToCreateTemplate(CyApp.CurrentMsgMgr, info.Name, err.Message, Application.ProductName);
				CyErr err2 = new CyErr("Unable to create project '{0}' : {1}", info.Name, err.Message);
				return err2;
			}

			if (File.Exists(PrjCanonicalName))
			{
				prj.AlreadyExists(CyApp.CurrentMsgMgr, PrjCanonicalName);
				CyErr err2 = new CyErr("Project '{0}' already exists", PrjCanonicalName);
				return err2;
			}

			return CyErr.Ok;
		}
	}
}
