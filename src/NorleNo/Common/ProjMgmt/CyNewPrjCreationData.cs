/*
 * Collects and checks everything needed to create a new workspace, a new project, or both, and
 * holds it in read-only fields. The path-based Create turns a directory plus bare workspace and
 * project names into canonical file names, then calls the canonical-name Create. That method runs
 * the checks in a fixed order and returns the first error it meets, or the built object. The
 * Boolean properties at the end read the chosen mode back from which names are null.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.ProjMgmt;
using NorleNo.JalneMex;

namespace NorleNo.Common.ProjMgmt {
	/// <summary>Feature: Project Lifecycle.</summary>
	public class CyNewPrjCreationData {
		//[note] This class can/will contain both project data and workspace data

		public readonly ICyProjectContainer OwningContainer;

		public readonly String WorkspaceCanonicalName; //Eg, "Example/Example.cywrk". If null then keep original workspace.
		public readonly String ProjectCanonicalName;   //Eg, "Example2/Example2.cyprj".
		public readonly ICyDcDevice Device;
		public readonly Boolean UserSelectedDevice;
		public readonly String NewSchematicSheetTemplateName; //Templates can return "" rather than null.
		public readonly ICyArchivedPrjPath ArchivedPrjPath;
		public readonly String DependentProjectCanonicalName;
		public readonly IEnumerable<CyDcProcessor> Processors;
		/// <summary>
		/// Pairs of target IDE and setting for the new project. They are stored exactly as supplied
		/// and are never checked here.
		/// </summary>
		public readonly IEnumerable<Tuple<CyAutomation.CyAutoPmInternalExport.TargetIde, CyAutomation.CyAutoPmInternalExport.Setting>> TargetIDEs;

		/// <summary>
		/// Performs no validation. The Create factories perform the checks before calling it.
		/// </summary>
		public CyNewPrjCreationData(String workspaceCanonicalName, String projectCanonicalName, ICyDcDevice device,
									Boolean userSelectedDevice, String newSchematicSheetTemplateName,
									ICyArchivedPrjPath archivedPrjPath, String dependentProjectCanonicalName,
									ICyProjectContainer owningContainer, IEnumerable<CyDcProcessor> processors, IEnumerable<Tuple<CyAutomation.CyAutoPmInternalExport.TargetIde, CyAutomation.CyAutoPmInternalExport.Setting>> targetIDEs) {
			WorkspaceCanonicalName = workspaceCanonicalName;
			ProjectCanonicalName = projectCanonicalName;
			Device = device;
			UserSelectedDevice = userSelectedDevice;
			NewSchematicSheetTemplateName = newSchematicSheetTemplateName;
			ArchivedPrjPath = archivedPrjPath;
			DependentProjectCanonicalName = dependentProjectCanonicalName;
			OwningContainer = owningContainer;
            Processors = processors;
            TargetIDEs = targetIDEs;
		}

		/// <summary>
		/// Order of checks: workspace name, then project name and whether the owning container
		/// already holds it, then the archive, then the dependent project, then the device. A null
		/// name skips the checks that belong to it.
		/// </summary>
		public static CyRsltOrErr<CyNewPrjCreationData> Create(String workspaceCanonicalName, String projectCanonicalName, ICyDcDevice device, Boolean userSelectedDevice,
							String newSchematicSheetTemplateName, ICyArchivedPrjPath archivedPrjPath, String dependentProjectCanonicalName, ICyProjectContainer owningContainer, IEnumerable<CyDcProcessor> processors, IEnumerable<Tuple<CyAutomation.CyAutoPmInternalExport.TargetIde, CyAutomation.CyAutoPmInternalExport.Setting>> targetIDEs) {
			CyErr err = ValidatePath(workspaceCanonicalName);
			if (err.IsNotOk) return new CyRsltOrErr<CyNewPrjCreationData>(err);

			// A workspace file that already exists is refused, which keeps Create from overwriting
			// an existing workspace.
			if (workspaceCanonicalName != null && CyFile.Exists(workspaceCanonicalName, out err))
				return new CyRsltOrErr<CyNewPrjCreationData>(
					new CyErr("You have entered a file/directory name that already exists on disk. Name: \"{0}\". Enter a unique name and try again.", workspaceCanonicalName)
				);

			err = ValidatePath(projectCanonicalName);
			if (err.IsNotOk) return new CyRsltOrErr<CyNewPrjCreationData>(err);
			if (projectCanonicalName != null) {
				if (CyFile.Exists(projectCanonicalName, out err))
					return new CyRsltOrErr<CyNewPrjCreationData>(
						new CyErr("You have entered a file/directory name that already exists on disk. Name: \"{0}\". Enter a unique name and try again.", projectCanonicalName)
					);
				else if (owningContainer != null) {
					// If the project name cannot be converted to an absolute path, the containment
					// check is skipped rather than reported as an error.
					CyRsltOrErr<CyAbsPath> projectAbsPath = CyAbsPath.Convert(projectCanonicalName);
					if (projectAbsPath.IsOk) {
						var owningProject = owningContainer.FindItemByCanonicalName<CyPrjMgmtProject>(projectAbsPath.Value);
						if (owningProject != null)
							return new CyRsltOrErr<CyNewPrjCreationData>(
								new CyErr(CyPrjMgmtResource.AlreadyContainsProject,
										  owningContainer.DisplayName,
										  owningProject.DisplayName));
					}
				}
			}

			if (archivedPrjPath != null) {
				err = archivedPrjPath.Validate();
				if (err.IsNotOk) return new CyRsltOrErr<CyNewPrjCreationData>(err);
			}

			err = ValidatePath(dependentProjectCanonicalName);
			if (err.IsNotOk) return new CyRsltOrErr<CyNewPrjCreationData>(err);
			if (dependentProjectCanonicalName != null) {
				// The dependent project must exist on disk, a workspace must be open, and that
				// workspace must contain the project. These three checks run in that order.
				if (!CyFile.Exists(dependentProjectCanonicalName, out err) || err.IsNotOk)
					return new CyRsltOrErr<CyNewPrjCreationData>(new CyErr("Cannot find project to update dependencies of. '{0}'", dependentProjectCanonicalName));

				CyPrjMgr prjMgr = CyPrjMgr.GetAppPlugin();
				if (prjMgr.CurrentWrkspc == null)
					return new CyRsltOrErr<CyNewPrjCreationData>(new CyErr("Cannot set \"Dependency of\" without a workspace being open."));
				if (prjMgr.CurrentWrkspc.FindItemByCanonicalName<CyPrjMgmtProject>(CyAbsPath.Convert(dependentProjectCanonicalName).Value) == null)
					return new CyRsltOrErr<CyNewPrjCreationData>(new CyErr("The current workspace does not contain the project to update the \"Dependency of\". '{0}'", dependentProjectCanonicalName));
			}

			// A device may be null only when the user did not choose one.
			if (userSelectedDevice && device == null) return new CyRsltOrErr<CyNewPrjCreationData>(new CyErr("The user cannot have selected a null device."));

			CyNewPrjCreationData data = new CyNewPrjCreationData(
				workspaceCanonicalName,
				projectCanonicalName,
				device,
				userSelectedDevice,
				newSchematicSheetTemplateName,
				archivedPrjPath,
				dependentProjectCanonicalName,
				owningContainer,
				processors,
				targetIDEs
			);
			return new CyRsltOrErr<CyNewPrjCreationData>(data);
		}

		/// <summary>
		/// A null path counts as valid, because null means that part was not requested. Any other
		/// path must convert to a system path and also pass the item-name rules.
		/// </summary>
		internal static CyErr ValidatePath(String path) {
			if (path != null) {
				CyRsltOrErr<CySysPath> sysPath = CySysPath.Convert(path);
				if (sysPath.IsNotOk) return sysPath.Error;
				CyErr err = CyPrjMgmtItem.IsValidName(path);
				if (err.IsNotOk) return err;
			}
			return CyErr.Ok;
		}

		/// <summary>Implements the rules for a project creation are supposed to work.</summary>
		/// <param name="path">Path to directoryToDisplay containing the project.</param>
		/// <param name="wkspName">See below [Rules].</param>
		/// <param name="projName">See below [Rules].</param>
		/// <param name="prjType"></param>
		/// <param name="device">Valid device on which project is based on.</param>
		/// <param name="newSchematicSheetTemplateName"></param>
		/// <param name="archivedPrjPath">The path to the archive that is being created from.</param>
		/// <returns>Or err.</returns>
		/// [Rules] (order from most specific to least specific):
		/// * If wkspName == null, add new project to current workspace.
		/// * If projName == null, only create/add workspace (or fail if workspace already exists) -- ie, don't add a project.
		/// * Don't create a workspace that already exists.
		public static CyRsltOrErr<CyNewPrjCreationData> Create(
			String path, String wkspName, String projName, CyPrjType prjType, ICyDcDevice device, Boolean userSelectedDevice, String newSchematicSheetTemplateName,
			ICyArchivedPrjPath archivedPrjPath, String dependentProjectCanonicalName, ICyProjectContainer owningContainer,
            IEnumerable<CyDcProcessor> processors, IEnumerable<Tuple<CyAutomation.CyAutoPmInternalExport.TargetIde, CyAutomation.CyAutoPmInternalExport.Setting>> targetIDEs
		) {
			// Traced example: path "root", wkspName "x/Demo" and projName "P" give the workspace
			// "root/Demo/Demo.cywrk". The project name is then built inside "root/Demo".
			String wkspCanonicalName = null, projCanonicalName = null;
			try {
				if (String.IsNullOrEmpty(wkspName)) wkspCanonicalName = null;
				else {
					// Only the final name segment is kept, so any directory parts in the workspace
					// name are dropped.
					wkspName = System.IO.Path.GetFileName(wkspName);
					String wkspFileName = wkspName + ".cywrk";
					String wkspDir = System.IO.Path.Combine(path, wkspName);
					wkspCanonicalName = System.IO.Path.Combine(wkspDir, wkspFileName);
				}
				if (String.IsNullOrEmpty(projName)) projCanonicalName = null;
				else {
					// The raw project name is checked before its directory parts are stripped. An
					// invalid name fails here and returns at the check below.
					CyErr err = CyFile.IsValidName(projName);
					if (err.IsOk) {
						projName = System.IO.Path.GetFileName(projName);
						// Without a workspace, the project goes directly under the supplied path.
						// Otherwise it goes under the new workspace's folder.
						String parentDir = (wkspCanonicalName == null) ? path : System.IO.Path.GetDirectoryName(wkspCanonicalName);
						projCanonicalName = CyPrjMgmtPrjFactory.MakeProjectName(parentDir, projName, prjType, out err);
					}
					if (err.IsNotOk) return new CyRsltOrErr<CyNewPrjCreationData>(err);
				}
			} catch (Exception exc) {
				// Exceptions thrown while building the paths, for example by Path.Combine on a
				// null path, are returned as errors instead of escaping.
				return new CyRsltOrErr<CyNewPrjCreationData>(new CyErr(exc));
			}
			return CyNewPrjCreationData.Create(wkspCanonicalName, projCanonicalName, device, userSelectedDevice, newSchematicSheetTemplateName,
                archivedPrjPath, dependentProjectCanonicalName, owningContainer, processors, targetIDEs);
		}

		/// <summary>
		/// AddToCurrentWksp and AddToNewWksp are always opposite, because both depend only on
		/// whether WorkspaceCanonicalName is null.
		/// </summary>
		public Boolean AddToCurrentWksp { get {
			return WorkspaceCanonicalName == null;
		} }
		public Boolean AddToNewWksp { get {
			return WorkspaceCanonicalName != null;
		} }
		public Boolean CreateEmptyWksp { get {
			return ProjectCanonicalName == null;
		} }
		/// <summary>
		/// CreateEmptyProject and CreateProjectFromArchive never hold at the same time, because
		/// they depend on opposite values of ArchivedPrjPath.
		/// </summary>
		public Boolean CreateEmptyProject { get {
			return ArchivedPrjPath == null && ProjectCanonicalName != null;
		} }
		/// <summary>
		/// Is true whenever an archive is given, even when ProjectCanonicalName is null.
		/// </summary>
		public Boolean CreateProjectFromArchive { get {
			return ArchivedPrjPath != null;
		} }
	}
}
