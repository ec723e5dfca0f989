/*
 * Writes a one-line batch wrapper, "postlink.bat", next to the application project that calls the
 * library's post_link.bat. The constructor picks where that script lives: the generated
 * architecture directory for legacy exports, otherwise the export directory. PerformAction creates
 * the wrapper's directory, writes the file and turns any exception into a CyErr. Undo passes the
 * wrapper path to MakeUndoFile.
 */
using System;
using System.IO;

using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.IDE
{
	internal class CyExportCreateWrapperBat : CyAction, ICyIDEAction
	{
		public CyExportCreateWrapperBat(CyPrjMgmtProjectPrivoNoExe p, CyIDEData data)
			: base(p, data)
		{
			if (data.IsLegacyExport)
			{
				LibBatPath = Path.Combine(p.GenArchitectureDirRelative.ToString(), "post_link.bat");
			} else
			{
				LibBatPath = Path.Combine(CyIdeUtils.GetExportDirPath(p), "post_link.bat");
			}
			WrapperBatPath = GetWrapperBatPath(data.AppPrjPath);
			string toolchainFileExt = ".uvproj";

			string libPrjPath = CyIdeUtils.GetLibProjectPath(p, toolchainFileExt);
			LibPrjDir = Path.GetDirectoryName(libPrjPath);
		}
		/// <summary>
		/// Static, so CyUVLegacyNewAppProject can compute the same wrapper path for its post-build
		/// command without creating this action.
		/// </summary>
		internal static string GetWrapperBatPath(string appPrjPath)
		{
			string appPrjDir = Path.GetDirectoryName(appPrjPath);
			string wrapperBat = Path.Combine(appPrjDir, "postlink.bat");
			return wrapperBat;
		}
		protected string LibBatPath { get; private set; }
		protected string LibPrjDir { get; private set; }
		protected string WrapperBatPath { get; private set; }

		#region ICyIDEAction Members
		public string Title { get { return "Generate post-build script"; } }
		public string Description { get { return String.Empty; } }

		public CyErr PerformAction()
		{
			CyErr err = VerifyWeCanProceed();
			try
			{
				string wrapperDir = Path.GetDirectoryName(WrapperBatPath);
				if (err.IsOk)
				{
					err = CreateDirectoryIfNeeded(wrapperDir);
				}
				if (err.IsOk)
				{
					using (StreamWriter dst = new StreamWriter(WrapperBatPath, false))
					{
						WriteBatFile(dst);
					}
				}
			}
			catch (Exception e)
			{
				err = new CyErr("Unable to write the post-build script '{0}' : {1}.", WrapperBatPath, e.Message);
			}
			return err;
		}
		private void WriteBatFile(StreamWriter dst)
		{
			dst.WriteLine("@REM Post-processing wrapper script. This script is generated.");
			dst.WriteLine("@REM arg1 path to output directory (relative to the application project");
			// Produces e.g. "export\post_link.bat" "." "%~1" "App.uvproj"; "%~1" strips any quotes
			// from the wrapper's first argument before requoting it.
			dst.WriteLine(String.Format("\"{0}\" \"{1}\" \"%~1\" \"{2}\"", LibBatPath, ".", Path.GetFileName(AppPrjPath)));

		}
		public void Undo()
		{
			CyAction.MakeUndoFile(WrapperBatPath);
		}
		#endregion

		protected CyErr VerifyWeCanProceed()
		{
			return CyErr.Ok;
		}
	}
}
