/*
 * Models a component folder inside a project that manages components. It is restored from
 * serialized data, accepts only identifier names, and accepts only a component manager as its
 * parent. It refuses even that parent when its stored persistent name no longer matches its
 * display name. A rename first gathers actions for the matching single-file representations below
 * it, then adds a step that has the application plugin rename the component in dependent files,
 * and only then adds the base folder's own actions. After the names change, the project library is
 * told the old name. Export archiving and a fixed sort priority complete the type.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;
using System.IO;
using NorleNo.Common.ProjMgmt.Library;
using ICSharpCode.SharpZipLib.GZip;
using System.Xml.Serialization;
using NorleNo.JalneMex;
using NorleNo.Framework;
using System.Linq;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.ProjMgmt.Model {
	//..........................................................................................
	///<summary>
	///  Interface for the CyPrjMgmtComponent folder object exposed to the outside
	///</summary>
	public class CyPrjMgmtComponent : CyPrjMgmtPhyFolder {
		/// <summary>
		/// Fixed at 2 for every component folder, whatever it holds.
		/// </summary>
		public override int SortPriority {
			get {
				return 2;
			}
		}

		/// <summary>
		/// Set only by the serialization constructor; when true, IsLegalParent returns an error
		/// even for a valid parent.
		/// </summary>
		private readonly bool m_hasCdt205544Corruption = false;

		/// <summary>
		/// Builds the folder, then runs DeserializationCleanup against the parent's project; if
		/// cleanup fails, only the error is returned and the new folder is dropped.
		/// </summary>
		public static CyRsltOrErr<CyPrjMgmtComponent> Restore(ICyBaseContainer parent, CyPrjMgmtComponentSerialize serializedData) {
			// Deserialize the folder
			var newCompFolder = new CyPrjMgmtComponent(parent, serializedData);
			CyErr errs = newCompFolder.DeserializationCleanup(parent.Project, serializedData);
			if (errs.IsNotOk) {
				return new CyRsltOrErr<CyPrjMgmtComponent>(errs);
			}
			return new CyRsltOrErr<CyPrjMgmtComponent>(newCompFolder);
		}

		/// <summary>
		/// Rename step that asks the application plugin to rename the component in dependent files;
		/// undo makes the same call with the two names swapped.
		/// </summary>
		private class CyUpdateCompNameInFilesAction : CyPrjMgmtItem.ICyRenameAction {
			private readonly CyPrjMgmtComponent m_comp;
			private readonly string m_oldName;
			private readonly string m_newName;

			public CyUpdateCompNameInFilesAction(CyPrjMgmtComponent comp, string oldName, string newName) {
				m_comp = comp;
				m_oldName = oldName;
				m_newName = newName;
			}

			public static CyRsltOrErr<CyUpdateCompNameInFilesAction> Create(CyPrjMgmtComponent comp, string oldName, string newName) {
				CyUpdateCompNameInFilesAction action = new CyUpdateCompNameInFilesAction(comp, oldName, newName);
				return new CyRsltOrErr<CyUpdateCompNameInFilesAction>(action);
			}

			/// <summary>
			/// The renamed map is not read, and the step reports success once the plugin call
			/// returns.
			/// </summary>
			public CyErr PerformAction(Dictionary<string, string> renamed) {
				CyPrjMgr.GetAppPlugin().RenameComponents(m_comp, m_oldName, m_newName);
				return CyErr.Ok;
			}
			public void UndoAction() {
				CyPrjMgr.GetAppPlugin().RenameComponents(m_comp, m_newName, m_oldName);
			}

			/// <summary>
			/// Yields nothing, so this step adds no files to source-control rename or checkout.
			/// </summary>
			public System.Collections.Generic.IEnumerable<CyAbsPath> GetSccFilesToRename() {
				yield break;
			}

			public System.Collections.Generic.IEnumerable<CyAbsPath> GetSccFilesToCheckout() {
				yield break;
			}
		}

		protected CyPrjMgmtComponent(ICyBaseContainer parent, CyPrjMgmtComponentSerialize serializedData)
			: base(parent, serializedData) {
			// Figure out if component folder name has been reset to a 'legal' name.  Prohibit builds until the CDT205544 corruption is resolved.
			var persistentName = Path.GetFileName(serializedData.PersistentName);
			// Only the file-name part of the persistent name is compared, and the comparison is
			// ordinal and case-sensitive. A persistent name ending in 'Adc' with display name
			// 'Adc_1' sets the flag; the same persistent name with display name 'Adc' does not.
			m_hasCdt205544Corruption = (persistentName != DisplayName);
		}

		/// <summary>
		/// Building from a canonical name leaves the corruption flag false.
		/// </summary>
		public CyPrjMgmtComponent(CyAbsPath canonicalName)
			: base(canonicalName) {
		}

		protected override CyErr IsValidDisplayName(string displayName) {
			// The identifier check runs before the base folder's name rules, so an identifier
			// error is reported ahead of any base error.
			CyErr error = CyBasic.IsValidIdentifierName(displayName);
			if (error.IsNotOk) {
				return error;
			}

			return base.IsValidDisplayName(displayName);
		}

		protected override CyErr CreateAdditionalRenameActions(string newDisplayName, CyAbsPath newCanonicalName, 
			List<CyPrjMgmtItem.ICyRenameAction> actions,
			HashSet<CyPrjMgmtItem> alreadyProcessedItems,
			HashSet<CyAbsPath> alreadyProcessedFiles, 
			CyRenameOptionFilesBehavior renameOptionalFiles) {
			// Walks files at every depth below the component; a file already handled by an earlier
			// pass is skipped, so it is never renamed twice.
			foreach (CyPrjMgmtFile file in this.AllItems<CyPrjMgmtFile>(SearchOption.AllDirectories)) {
				if (!alreadyProcessedItems.Contains(file)) {
					string fileExt = file.CanonicalName.Extension;
					CyComponentRepTypeEnums repType = CyComponentRepTypeInfo.GetRepType(fileExt);
					// Only files whose extension maps to a single-file representation are renamed,
					// each to the new component name followed by that file's own extension.
					if (CyComponentRepTypeInfo.IsSingleFile(repType)) {
						CyRsltOrErr<CyPrjMgmtItem.CyRenameAction> rltFileAction = CyPrjMgmtItem.CyRenameAction.Create(file.CanonicalName, newDisplayName + fileExt, CanonicalName, newCanonicalName, file);
						// The first failing action stops the walk and returns its error; actions
						// already appended stay in the list.
						if (rltFileAction.IsNotOk) {
							return rltFileAction.Error;
						}
						actions.Add(rltFileAction.Value);
						// Recording the file in both sets keeps the base class and later passes
						// from acting on it again.
						alreadyProcessedItems.Add(file);
						alreadyProcessedFiles.Add(file.CanonicalName);
					}
				}
			}

			// DisplayName is read now, before any action runs, so the step holds the pre-rename
			// name for both perform and undo.
			CyRsltOrErr<CyUpdateCompNameInFilesAction> rltComponentInTextFileDependenciesAction = CyUpdateCompNameInFilesAction.Create(this, DisplayName, newDisplayName);
			if (rltComponentInTextFileDependenciesAction.IsOk) {
				actions.Add(rltComponentInTextFileDependenciesAction.Value);
			}

			// The base folder's actions are appended after this class's own.
			return base.CreateAdditionalRenameActions(newDisplayName, newCanonicalName, actions, alreadyProcessedItems, alreadyProcessedFiles, renameOptionalFiles);
		}

		protected override void OnNamesChanged(CyAbsPath oldCanonicalName, CyAbsPath newCanonicalName) {
			// Base handling runs first; then the library receives the old canonical name as text.
			// Project must implement ICyComponentManager, or the cast throws.
			base.OnNamesChanged(oldCanonicalName, newCanonicalName);

			// update file dependencies
			ICyComponentManager mgr = (ICyComponentManager)Project;
			CyLibrary lib = mgr.Library;
			lib.ComponentRenamed(oldCanonicalName.ToString());
		}

		internal override IXmlSerializable CreateSerializationObject() {
			return new CyPrjMgmtComponentSerialize(this);
		}

		/// <summary>
		/// Always a new empty list, whatever the context or types, so a component folder
		/// contributes no files to any build action.
		/// </summary>
		public override List<CyPrjMgmtFile> GetFilesByAction(CyBuildContext context, params CyFileType[] types) {
			return new List<CyPrjMgmtFile>();
		}

		public override string ToString() {
			return " - " + base.ToString();
		}

		public override CyErr IsLegalParent(ICyBaseContainer potentialParent) {
			// Any parent that is not a component manager type is rejected first; the corruption
			// check applies only to parents that pass it.
			CyErr result = IsValidParentType(potentialParent, typeof(ICyComponentManager));
			if (result.IsNotOk) {
				return result;
			}

			if (m_hasCdt205544Corruption) {
				// The message reports both the display name and the persistent name that the
				// project file would store.
				return new CyErr("The component name has become out of sync with its persistent name in the owning project file: name = {0}, persistent = {1}.",
					DisplayName, CalcPersistentNameString(CyPersistentFlags.FILE | CyPersistentFlags.NAME | CyPersistentFlags.WRITE));
			}

			return CyErr.Ok;
		}

		//..........................................................................................
		public override void OnItemChanged(ICyBaseContainer container, CyPrjMgmtItem item, bool isAdd) {
			// Forwards the change straight to the owning component manager without calling the
			// base handling; a parent of any other type makes the cast throw.
			ICyComponentManager parent = (ICyComponentManager)Parent;
			parent.OnItemChanged(container, item, isAdd);
		}

		public override ICyAutoPmItem CreateAutomationPrjMgmtItemProxy() {
			return new CyAutoPmComponent(WellaTo.MainFramework, this);
		}

		internal CyErr GetArchivingPathsForExport(string newAnchorDir, ref Dictionary<string, string> archivingPaths) {
			List<string> virtualPaths = new List<string>(); // This would be a problem if the components were folders with file dependencies, else a componoent is just an empty folder.  We probably don't need to deal with this until components become full folders.
			CyPrjMgmtBaseContainer baseContainer = this;
			// The first call goes through a reference typed CyPrjMgmtBaseContainer, the second
			// through base. Both fill the same dictionary and virtual path list, and an error from
			// the first skips the second.
			CyErr error = baseContainer.GetArchivingPaths(VirtualName, newAnchorDir, false /* arg not used */ , CyArchiverLevel.COMPLETE, ref archivingPaths, virtualPaths);
			if (error.IsNotOk) {
				return error;
			}
			// Archive folders in a component
			error = base.GetArchivingPaths(VirtualName, newAnchorDir, false /* arg not used */ , CyArchiverLevel.COMPLETE, ref archivingPaths, virtualPaths);
			return error;
		}

		internal string GetExportAnchorDir(string canonicalArchiveFolder) {
			// For example, archive folder 'exp' and component 'Adc' give 'exp' joined to 'Adc'
			// with the platform's directory separator.
			return Path.Combine(canonicalArchiveFolder, DisplayName);
		}

	}
}
