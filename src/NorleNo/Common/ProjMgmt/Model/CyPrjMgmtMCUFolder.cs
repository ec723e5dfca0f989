/*
 * Models a project folder that carries a list of processor cores and pushes that list down to the
 * files and nested core folders it holds. Setting Cores copies the list, hands it to each direct
 * child file or core folder (nested folders pass it on in turn) and marks the folder modified.
 * Adding items through this class copies the folder's cores onto the new item. Some of those paths
 * do so only when the owning project has more than one selected processor. Folders restored from
 * serialized data keep their saved cores.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.ProjMgmt.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace NorleNo.Common.ProjMgmt.Model {
    
	public class CyPrjMgmtMCUFolder : CyPrjMgmtFolder, ICyMCUFolder {

		/// <summary>
		/// Never null once built: every constructor and the setter assign a list, and a null
		/// assignment becomes an empty list.
		/// </summary>
		private List<CyDcProcessor> m_cores;

		/// <summary>
		/// Unlike the component folder, cleanup receives the parent itself rather than its project;
		/// on failure only the error is returned.
		/// </summary>
		public static CyRsltOrErr<CyPrjMgmtMCUFolder> Restore(ICyBaseContainer parent, CyPrjMgmtMCUFolderSerialize serializedData) {
			// Deserialize the folder
			var newFolder = new CyPrjMgmtMCUFolder(serializedData);
			CyErr errs = newFolder.DeserializationCleanup(parent, serializedData);
			if (errs.IsNotOk) {
				return new CyRsltOrErr<CyPrjMgmtMCUFolder>(errs);
			}
			return new CyRsltOrErr<CyPrjMgmtMCUFolder>(newFolder);
		}

		protected CyPrjMgmtMCUFolder(CyAbsPath canonicalName, CyPrjMgmtMCUFolderSerialize serializedData) : base(canonicalName, serializedData) {
			// The saved core list must not be null, since the List constructor rejects null.
			m_cores = new List<CyDcProcessor>(serializedData.Cores);
		}

		public CyPrjMgmtMCUFolder(string folderNameInit)
			: base(folderNameInit) {
			m_cores = new List<CyDcProcessor>();
		}

		protected CyPrjMgmtMCUFolder(CyAbsPath canonicalName) : base(canonicalName) {
			m_cores = new List<CyDcProcessor>();
		}

		protected CyPrjMgmtMCUFolder(CyPrjMgmtMCUFolderSerialize serializedData) : base(serializedData) {
			m_cores = new List<CyDcProcessor>(serializedData.Cores);
		}

		internal override IXmlSerializable CreateSerializationObject() {
			return new CyPrjMgmtMCUFolderSerialize(this);
		}

		public IList<CyDcProcessor> Cores {
			get {
				// Returns the stored list itself, so changes made through it bypass the setter's
				// propagation and OnModified.
				return m_cores;
			}

			set {
				if (value == null) {
					m_cores = new List<CyDcProcessor>();
				} else {
					m_cores = new List<CyDcProcessor>(value);
				}

				// Children receive the value as passed, not this folder's copy. A child core
				// folder copies it again and passes it on, so the list reaches every depth of
				// nested core folders. Other item kinds are left alone.
				foreach (CyPrjMgmtItem itm in Items) {
					if (itm is CyPrjMgmtFile) {
						((CyPrjMgmtFile)itm).Cores = value;
					} else if (itm is CyPrjMgmtMCUFolder) {
						((CyPrjMgmtMCUFolder)itm).Cores = value;
					}
				}
				OnModified();
			}
		}

		/// <summary>
		/// Creates the folder.
		/// </summary>
		/// <param name="newFolderName">New name of the folder.</param>
		/// <param name="errors">The errors.</param>
		/// <returns></returns>
		public override ICyFolder CreateFolder(string newFolderName, out CyErr errors) {
			// A failed add returns null with the error in errors. After a successful add, this
			// folder's cores are copied only when the owning project selects more than one
			// processor.
			CyPrjMgmtMCUFolder newItem = new CyPrjMgmtMCUFolder(newFolderName);

			//we send false for the skipSetParent so due to this, the backlinks can be updated in the below call sequnce.
			errors = this.AddItem(newItem, false, false);
			if (errors.IsOk) {
				CyPrjMgmtProject proj = CyPrjMgmtItem.FindOwningPrj(this);
				if (proj != null && proj.SelectedProcessors.Count() > 1) {
					this.UpdateBuildProperties(newItem, this);
				}
			}

			if (!errors.IsOk)
				return null;
			return newItem;
		}

		/// <summary>
		/// Creates the folder.
		/// </summary>
		/// <param name="newFolderName">New name of the folder.</param>
		/// <param name="errors">The errors.</param>
		/// <returns></returns>
		public virtual ICyMCUFolder CreateMCUFolder(string newFolderName, out CyErr errors) {
			CyPrjMgmtMCUFolder newItem = new CyPrjMgmtMCUFolder(newFolderName);

			//we send false for the skipSetParent so due to this, the backlinks can be updated in the below call sequnce.
			errors = this.AddItem(newItem, false, false);
			if (errors.IsNotOk)
				return null;
			if (errors.IsOk) {
				CyPrjMgmtProject proj = CyPrjMgmtItem.FindOwningPrj(this);
				if (proj != null && proj.SelectedProcessors.Count() > 1) {
					this.UpdateBuildProperties(newItem, this);
				}
			}
			// Unlike CreateFolder, this sets the new folder's cores from a copy of this folder's
			// list after any successful add, whatever the processor count. It also passes them on
			// to the new folder's children.
			newItem.Cores = Cores.ToList();
			return newItem;
		}

		public bool ContainsMCUFolder(string name) {
			// Searches direct children only, by display name.
			CyPrjMgmtMCUFolder i = this.FindItemByDisplayName<CyPrjMgmtMCUFolder>(name, System.IO.SearchOption.TopDirectoryOnly, true);
			return (i == null) ? false : true;
		}

		protected override CyErr AddItem(CyPrjMgmtItem item, bool skipSetParent, bool findFilter, bool ignoreAlreadyExists) {
			// Every successful add through this override copies this folder's cores onto the item,
			// with no processor-count check.
			CyErr err = base.AddItem(item, skipSetParent, findFilter, ignoreAlreadyExists);
			if (err.IsOk) {
				UpdateBuildProperties(item, this);
			}
			return err;
		}

		public override CyErr AddFile(CyPrjMgmtFile newFile) {
			// The project-wide check that the file's build output is unique runs first, so a
			// rejected file is never added.
			CyErr err = CyPrjMgmtCommon.VerifyUniqueBuildOutputFile(Project, newFile);
			if (err.IsNotOk)
				return err;

			err = base.AddFile(newFile);
			if (err.IsOk) {
				UpdateFileBuildTypeEntries(newFile);
			}
			return err;
		}

		protected void UpdateFileBuildTypeEntries(CyPrjMgmtFile newFile) {
			CyPrjMgmtProject proj = CyPrjMgmtItem.FindOwningPrj(this);
			// Cores are copied only when more than one processor is selected; a folder with no
			// owning project copies none here.
			if (proj != null && proj.SelectedProcessors.Count() > 1) {
				this.UpdateBuildProperties(newFile, this);
			}
		}

		/// <summary>
		/// Adds or Replaces the Specified File.
		/// </summary>
		/// <param name="newFile">The File.</param>
		/// <returns></returns>
		public override CyErr AddOrReplaceFile(CyPrjMgmtFile newFile) {
			// Calls the base AddItem directly, skipping this class's override and passing
			// ignoreAlreadyExists as true. Cores are then copied only through the processor-count
			// check that follows.
			CyErr err = base.AddItem(newFile, false, true, true);
			if (err.IsOk) {
				UpdateFileBuildTypeEntries(newFile);
			}
			return err;
		}

		/// <summary>
		/// Copies cont's cores onto a file, or onto a core folder and then, recursively, onto every
		/// item below it. Example: adding folder B, which holds file f, under A with cores [c0, c1]
		/// sets B's cores; B's setter already gives f the list, and the loop then sets f's cores
		/// again from B.
		/// </summary>
		protected void UpdateBuildProperties(CyPrjMgmtItem item, CyPrjMgmtMCUFolder cont) {
			if (item is CyPrjMgmtFile) {
				CyPrjMgmtFile prjFile = (CyPrjMgmtFile)item;
				IList<CyDcProcessor> procs = cont.Cores;
				if (procs != null) {
					prjFile.Cores = procs;
				}
			} else if (item is CyPrjMgmtMCUFolder) {
				IList<CyDcProcessor> procs = cont.Cores;
				CyPrjMgmtMCUFolder prjFolder = (CyPrjMgmtMCUFolder)item;
				if (procs != null) {
					prjFolder.Cores = procs;
					foreach (CyPrjMgmtItem cld in prjFolder.Items) {
						UpdateBuildProperties(cld, prjFolder);
					}
				}
			}
		}

	}
}
