/*
 * Creates a new uVision application project for a legacy export. The constructor fills
 * ExpectedSettings (output name, per-configuration output and listing directories, post-build
 * command that runs the wrapper script) and stores the library output paths, API files,
 * dependencies, processor and toolchain. PerformAction refuses to overwrite an existing project or
 * options file, copies the C51_app.uvproj template, runs UpdateAppProject, copies the options
 * template and registers the device database, stopping at the first error. The GetKeySettings
 * override maps each ExpectedSettings key to the XML nodes it controls. AdditionalUpdates rebuilds
 * the file groups and include paths. Undo passes both created files to MakeUndoFile.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;

using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.IDE
{
	internal class CyUVLegacyNewAppProject : CyUVLegacyUpdateAppProject
	{
		#region Constructors
		public CyUVLegacyNewAppProject(NorleNo.Common.ProjMgmt.Model.CyPrjMgmtProjectPrivoNoExe p, CyIDEData data)
			: base(p, data)
		{
			CyApp app = CyApp.GetCurrentApp();

			// We use a wrapper script based on the creator postbuild
			string extDir = Path.GetDirectoryName(AppPrjPath);
			string wrapperBat = CyExportCreateWrapperBat.GetWrapperBatPath(AppPrjPath);
			// The wrapper path is passed through CreatePersistent against the project directory
			// before it is embedded in both UserProg1Name commands below.
			string wrapperRelBat = app.PathUtil.CreatePersistent(wrapperBat, extDir, false);
			// Each ExpectedSettings key must match a key registered in GetKeySettings; for
			// example, "C:\x\Design.uvproj" gives "Design".
			ExpectedSettings["OutputName"] = Path.GetFileNameWithoutExtension(AppPrjPath);

			CreatorPrjDir = p.VirtualDirectoryName;

			// Get information about another project
			string libPrjPath;
			libPrjPath = CyIdeUtils.GetLibProjectPath(p, ".uvproj");
			string staticLibName = Path.GetFileNameWithoutExtension(libPrjPath) + ".lib";
			// For GCC the name follows the archive convention: "Lib.lib" becomes "libLib.lib",
			// then "libLib.a".
			if (CyBaseToolchain.GCC == CyIdeUtils.GetBaseToolchain(p.ToolchainID))
			{
				staticLibName = "lib" + staticLibName;
				staticLibName = Path.ChangeExtension(staticLibName, ".a");
			}
			string prjDir = Path.GetDirectoryName(libPrjPath);
			string toolchainDirName = CyUVisionUtils.GetToolchainOutputDir(p.ToolchainID);
			// For example, <libPrjDir>\<toolchainDir>\Debug\Lib.lib; these paths are put in the
			// DebugLib and ReleaseLib groups.
			LibPrjDebugOutputPath = Path.Combine(prjDir,
												Path.Combine(toolchainDirName,
															Path.Combine("Debug", staticLibName)));
			LibPrjReleaseOutputPath = Path.Combine(prjDir,
												Path.Combine(toolchainDirName,
															Path.Combine("Release", staticLibName)));

			ExpectedSettings["Debug/OutputDirectory"] = Path.Combine(toolchainDirName, "Debug");
			ExpectedSettings["Debug/ListingPath"] = ExpectedSettings["Debug/OutputDirectory"];
			// The quoted output directory is the wrapper's first argument (its "%~1"), for
			// example: postlink.bat "<toolchainDir>\Debug".
			ExpectedSettings["Debug/UserProg1Name"] = String.Format("{0} \"{1}\"",
																	wrapperRelBat,
																	ExpectedSettings["Debug/OutputDirectory"]);
			ExpectedSettings["Release/OutputDirectory"] = Path.Combine(toolchainDirName, "Release");
			ExpectedSettings["Release/ListingPath"] = ExpectedSettings["Release/OutputDirectory"];
			ExpectedSettings["Release/UserProg1Name"] = String.Format("{0} \"{1}\"",
																	wrapperRelBat,
																	ExpectedSettings["Release/OutputDirectory"]);

			ApiFiles = data.AppFiles;

			DependencyList = p.GetDependencyListCopy();

			// First() throws if no processor is selected; the processor feeds the CyBuildContext
			// used to resolve dependency outputs.
			Processor = p.SelectedProcessors.First();
			ToolchainGuid = p.GetCurrentToolchain().Guid;
		}
		#endregion

		#region Properties
		protected IEnumerable<string> ApiFiles { get; private set; }
		protected CyDependencyList DependencyList { get; private set; }
		protected Guid ToolchainGuid { get; private set; }
		protected CyDcProcessor Processor { get; private set; }
		protected string LibPrjDebugOutputPath { get; private set; }
		protected string LibPrjReleaseOutputPath { get; private set; }
		protected string CreatorPrjDir { get; private set; }
		#endregion

		#region ICyIDEAction Members
		public override string Title { get { return String.Format("Create {0} application project", CyIDEExportManager.UVisionProductName); } }
		public override string Description { get { return String.Empty; } }

		public override CyErr PerformAction()
		{
			// Build a new project

			CyErr err = VerifyWeCanProceed();

			// The exists check also reports through err, so a failed check keeps its own error; an
			// existing file becomes an error rather than being overwritten.
			if (err.IsOk && CyFile.Exists(AppPrjPath, out err) && err.IsOk)
			{
				err = new CyErr("The {0} application project file '{1}' already exists.", CyIDEExportManager.UVisionProductName, AppPrjPath);
			}
			if (err.IsOk && CyFile.Exists(OptPath, out err) && err.IsOk)
			{
				err = new CyErr("The {0} application options file '{1}' already exists.", CyIDEExportManager.UVisionProductName, OptPath);
			}

			string prjDir;
			if (err.IsOk)
			{
				prjDir = Path.GetDirectoryName(AppPrjPath);
				err = CreateDirectoryIfNeeded(prjDir);
			}

			string srcPath = null;
			if (err.IsOk)
			{
				// GetTemplateFile's result is combined with TemplateDir to form the full template
				// path.
				srcPath = CyIdeUtils.GetTemplateFile(CyIDE.uVision, null, @"C51_app.uvproj");
				srcPath = Path.Combine(CyIdeUtils.TemplateDir, srcPath);
				if (!CyFile.Exists(srcPath, out err) || err.IsNotOk)
					err = new CyErr("Unable to find application project template '{0}'.", srcPath);
			}

			if (err.IsOk)
			{
				err = CyIdeUtils.CopyTemplateFile(srcPath, AppPrjPath);
			}

			if (err.IsOk)
			{
				// This must follow the copy, because it edits the copied template file at
				// AppPrjPath.
				err = UpdateAppProject();
			}

			// Template the options file
			string srcOptPath;
			srcOptPath = Path.Combine(CyIdeUtils.TemplateDir, "uvision_opt.uvopt");
			if (err.IsOk)
			{
				if (!CyFile.Exists(srcOptPath, out err) || err.IsNotOk)
					err = new CyErr("Unable to find template file '{0}'.", srcOptPath);
			}
			if (err.IsOk)
			{
				err = CyIdeUtils.CopyTemplateFile(srcOptPath, OptPath);
			}
			// The first usable processor's type decides which device database CyuVisionCDBRegister
			// registers.
			CyDcProcessorType procType = Project.SelectedDevice.UsableProcessors[0].Type;

			CyuVisionCDBRegister cdbRegister = new CyuVisionCDBRegister(procType);
			if (err.IsOk)
			{
				err = cdbRegister.RegisterDeviceDatabase();
			}
			return err;
		}

		public override void Undo()
		{
			CyAction.MakeUndoFile(AppPrjPath);
			CyAction.MakeUndoFile(OptPath);
		}
		#endregion

		#region ICyIDEActionXml Members

		/// <summary>
		/// Target nodes are picked by TargetName, and AfterMake is searched anywhere beneath the
		/// matching Target.
		/// </summary>
		protected override Dictionary<string, List<XmlNode>> GetKeySettings(XmlDocument document)
		{
			Dictionary<string, List<XmlNode>> dict = base.GetKeySettings(document);
			CyIdeUtils.AddNodeSettingToDict(document, dict,
											"OutputName",
											@"//OutputName");

			CyIdeUtils.AddNodeSettingToDict(document, dict,
											"Debug/OutputDirectory",
											@"//Target[TargetName='Debug']/OutputDirectory");
			CyIdeUtils.AddNodeSettingToDict(document, dict,
											"Debug/ListingPath",
											@"//Target[TargetName='Debug']/ListingPath");
			CyIdeUtils.AddNodeSettingToDict(document, dict,
											"Debug/UserProg1Name",
											@"//Target[TargetName='Debug']//AfterMake/UserProg1Name");
		
			CyIdeUtils.AddNodeSettingToDict(document, dict,
											"Release/OutputDirectory",
											@"//Target[TargetName='Release']/OutputDirectory");
			CyIdeUtils.AddNodeSettingToDict(document, dict,
											"Release/ListingPath",
											@"//Target[TargetName='Release']/ListingPath");
			CyIdeUtils.AddNodeSettingToDict(document, dict,
											"Release/UserProg1Name",
											@"//Target[TargetName='Release']//AfterMake/UserProg1Name");
			return dict;
		}

		protected override bool AdditionalUpdates(XmlDocument document)
		{
			base.AdditionalUpdates(document);

			CyApp app = CyApp.GetCurrentApp();
			string prjDir = Path.GetDirectoryName(AppPrjPath);

			string groupNameXPath = @"//Groups/Group[GroupName='Firmware']/Files";
			foreach (XmlNode groupNameNode in document.SelectNodes(groupNameXPath))
			{
				// RemoveAll empties the template's Files node, so each Firmware group holds
				// exactly the ApiFiles entries.
				groupNameNode.RemoveAll();

				foreach (string apiFile in ApiFiles)
				{
					CyUVisionUtils.AddFileToProject(document, groupNameNode, apiFile, prjDir);
				}
			}

			// Add the other project projects
			string libGroupXPath = @"//Groups/Group[GroupName='ReleaseLib']/Files";
			foreach (XmlNode fileNode in document.SelectNodes(libGroupXPath))
			{
				// Each configuration group gets its own static library and dependency outputs
				// resolved for that configuration.
				fileNode.RemoveAll();
				AddLibraryDependencies(document, fileNode, "Release", LibPrjReleaseOutputPath);
			}
			libGroupXPath = @"//Groups/Group[GroupName='DebugLib']/Files";
			foreach (XmlNode fileNode in document.SelectNodes(libGroupXPath))
			{
				fileNode.RemoveAll();
				AddLibraryDependencies(document, fileNode, "Debug", LibPrjDebugOutputPath);
			}
			// Add the application files
			List<string> absOutputFiles;
			List<string> absStdlabelFiles;
			// Only the stdlabel list is used here; it replaces the contents of every Start group.
			CyUVisionUtils.GetProjectGeneratedFiles(Project,
													ToolchainGuid,
													out absOutputFiles,
													out absStdlabelFiles);
			string startGroupXPath = @"//Groups/Group[GroupName='Start']/Files";
			foreach (XmlNode startGroupNode in document.SelectNodes(startGroupXPath))
			{
				startGroupNode.RemoveAll();
				foreach (string genFile in absStdlabelFiles)
				{
					CyUVisionUtils.AddFileToProject(document,
													startGroupNode,
													genFile,
													prjDir);
				}
			}

			#region Legacy Export Fixup
			var defineValues = CyUVisionUtils.GetToolchainSettings(Project, Project.ToolchainID);
			string relGenSourceDir = app.PathUtil.CreatePersistent(GeneratedSourceDir, prjDir, false);
			string relCreatorPrjDir = CreatorPrjDir;
			relCreatorPrjDir = app.PathUtil.CreatePersistent(relCreatorPrjDir, prjDir, false);

			// The Creator project directory comes first, then the generated source directory,
			// joined as "<creatorDir>;<genSourceDir>".
			string includePath = string.Join(";", new[] { relCreatorPrjDir, relGenSourceDir });

			CyUVisionUtils.ApplyToolchainSettings(includePath, document, defineValues);
			#endregion Legacy Export Fixup

			return true;
		}

		/// <summary>
		/// Adds this project's static library first, then, for each dependency project, its output
		/// file for the given configuration. Dependencies that cannot be loaded, or whose output is
		/// not on disk, are skipped without error.
		/// </summary>
		private void AddLibraryDependencies(XmlDocument document, XmlNode node, string config, string staticLibPath)
		{
			CyErr err;
			CyPrjMgmtPrjFactory factory = CyPrjMgmtPrjFactory.GetAppPlugin();
			CyBuildContext ctx = new CyBuildContext(ToolchainGuid, Processor, config);

			string prjDir = Path.GetDirectoryName(AppPrjPath);

			// Now add the lib for this project
			CyUVisionUtils.AddFileToProject(document, node, staticLibPath, prjDir);

			// Add the libs for the other PrivoNo Creator projects that we depend on
			foreach (string depLibProjectName in DependencyList.GetDependencies(CyPrjMgmtDependencySetFlags.All))
			{
				CyRsltOrErr<CyPrjMgmtProject> rslt = factory.GetProjectInstance(depLibProjectName, false);
				if (rslt.IsOk)
				{
					string outputFile = rslt.Value.GetOutputFile(ctx);
					// MapPath rewrites outputFile in place before the existence check.
					CyIdeUtils.MapPath(outputFile, out outputFile);
					if (CyFile.Exists(outputFile, out err) && err.IsOk)
					{
						CyUVisionUtils.AddFileToProject(document, node, outputFile, prjDir);
					}
				}
			}
		}
		#endregion
	}
}
