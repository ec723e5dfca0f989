/*
 * Backs a UDB design document on the generic document base. For each sheet it picks an editor by
 * the sheet's runtime type: a code sheet gets a code editor, and any other sheet gets the shape
 * editor. It builds the matching automation proxy using the same pairing. Save As is always
 * disabled, sheets may always be added, and the special tab sits at the end. Shape-edit requests
 * that arrive through ICyUdbShapeEditor are passed on to the active editor. Navigation to "iovar"
 * locations goes to the UDB factory's property window.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.JalneMex;
using NorleNo.Framework;
using NorleNo.Gde.Common;

namespace NorleNo.Gde.Udb
{
	public class CyUdbDocument : ValleRixDocument<CyUdbModel>, ICyUdbShapeEditor
	{
		public CyUdbDocument(WellaTo framework, string mode, string defaultSaveAsExt, string saveAsFilters)
			: base(framework, mode, defaultSaveAsExt, saveAsFilters, GarreTecShapePreferences.ShapePreference)
		{
		}

		/// <summary>
		/// The property-window unregistration runs only on explicit disposal (disposing true) and
		/// happens before base cleanup, so the finalizer path never looks up the plugin.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				ValleRixPlugin plugin = ValleRixPlugin.GetAppPlugin();
				plugin.UdbFactory.PropWindow.UnregisterEditor(this);
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The choice rests on the runtime sheet type, not on the model. CreateAutomationSheetProxy
		/// casts editors on the assumption that this same code-sheet/other-sheet pairing holds.
		/// </summary>
		protected override IValleRixSheetEditor CreateSheetEditor(CySheet sheet, CyUdbModel model)
		{
			CyUdbCodeSheet codeSheet = sheet as CyUdbCodeSheet;
			if (codeSheet != null)
			{
				return new CyUdbCodeEditor(Framework, codeSheet, this);
			}
			else
			{
				return new CyUdbEditor(Framework, sheet, this);
			}
		}

		/// <summary>
		/// Editors created by CreateSheetEditor belong to this document and are disposed here when
		/// the base tears them down.
		/// </summary>
		protected override void DestroySheetEditor(IValleRixSheetEditor editor)
		{
			editor.Dispose();
		}

		protected override string SaveAsInitialDirectory
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Always false, whatever the document's state.
		/// </summary>
		public override bool IsSaveAsMenuItemCurrentlyValid
		{
			get { return false; }
		}

		protected override string GetAddSheetDisplayName()
		{
			return "UDB";
		}

		protected override void OnBeforeFileNameChanged(CyUdbModel model)
		{
		}

		protected override void OnAfterFileNameChanged(CyUdbModel model)
		{
		}

		protected override void PrugePostSaveNotices(CyUdbModel model)
		{
		}

		protected override bool CanAddSheet
		{
			get { return true; }
		}

		protected override void DocumentRenamed(CyUdbModel model, string oldCompName)
		{
		}

		protected override ValleRixDocumentFactory<CyUdbModel> GetFactory()
		{
			return ValleRixPlugin.GetAppPlugin().UdbFactory;
		}

		protected override CySpecialTabLocation SpecialTabLocation
		{
			get { return CySpecialTabLocation.End; }
		}

		/// <summary>
		/// After base handling, only the first "iovar" location is used and any others are ignored.
		/// If ParseIOVarDocLoc rejects the FileLoc, nothing further happens. The property window
		/// receives SelectFirstTabIfVerilogIsVisible as a callback.
		/// </summary>
		protected override void GoToLocs(Dictionary<string, List<CyDocLoc>> locsByNamespace)
		{
			base.GoToLocs(locsByNamespace);

			List<CyDocLoc> locs;
			if (locsByNamespace.TryGetValue("iovar", out locs))
			{
				if (locs.Count > 0)
				{
					var loc = locs[0];
					CyUdbNameSrc nameSrc;
					string varName;
					if (CyUdbModel.ParseIOVarDocLoc(loc.FileLoc, out nameSrc, out varName))
					{
						ValleRixPlugin.GetAppPlugin().UdbFactory.PropWindow.GoTo(nameSrc, varName, SelectFirstTabIfVerilogIsVisible);
					}
				}
			}
		}

		/// <summary>
		/// Switches to the sheet at index 0 only when the code editor is active, so the shape view
		/// becomes visible. This assumes the sheet manager holds at least one sheet.
		/// </summary>
		private void SelectFirstTabIfVerilogIsVisible()
		{
			if (ActiveEditor is CyUdbCodeEditor)
			{
				SetActiveSheet(Model.SheetMgr.GetSheetByIndex(0));
			}
		}

		/// <summary>
		/// Uses the same type test as CreateSheetEditor. The `as` casts give null if the editor is
		/// not of the paired type.
		/// </summary>
		protected override ICyAutoGdeSheet CreateAutomationSheetProxy(
									WellaTo fwk,
									CySheet sheet,
									IValleRixSheetEditor editor)
		{
			CyUdbCodeSheet codeSheet = sheet as CyUdbCodeSheet;
			if (codeSheet != null)
			{
				return new CyAutoGdeUdbCodeSheet(fwk, sheet, editor as CyUdbCodeEditor);
			}
			else
			{
				return new CyAutoGdeGdeSheet<CyUdbDocument, CyUdbModel>(fwk, sheet, editor as CyUdbEditor);
			}
		}

		#region ICyUdbShapeEditor Members

		/// <summary>
		/// Null when there is no active editor or when the active one does not implement
		/// ICyUdbShapeEditor.
		/// </summary>
		private ICyUdbShapeEditor ActiveShapeEditor
		{
			get { return ActiveEditor as ICyUdbShapeEditor; }
		}

		/// <summary>
		/// Each explicit interface member below reads ActiveShapeEditor once and forwards the call
		/// unchanged. When it is null, the request is silently dropped.
		/// </summary>
		void ICyUdbShapeEditor.EditDatapathReg(CyUdbDatapath dp)
		{
			ICyUdbShapeEditor se = ActiveShapeEditor;
			if (se != null)
			{
				se.EditDatapathReg(dp);
			}
		}

		void ICyUdbShapeEditor.EditDatapathCond(CyUdbDatapath dp)
		{
			ICyUdbShapeEditor se = ActiveShapeEditor;
			if (se != null)
			{
				se.EditDatapathCond(dp);
			}
		}

		void ICyUdbShapeEditor.EditDatapathInputs(CyUdbDatapath dp)
		{
			ICyUdbShapeEditor se = ActiveShapeEditor;
			if (se != null)
			{
				se.EditDatapathInputs(dp);
			}
		}

		void ICyUdbShapeEditor.EditDatapathInstr(CyUdbDatapath dp, CyUdbInstruction instr)
		{
			ICyUdbShapeEditor se = ActiveShapeEditor;
			if (se != null)
			{
				se.EditDatapathInstr(dp, instr);
			}
		}

		void ICyUdbShapeEditor.EditControlReg(CyUdbControlReg cr)
		{
			ICyUdbShapeEditor se = ActiveShapeEditor;
			if (se != null)
			{
				se.EditControlReg(cr);
			}
		}

		void ICyUdbShapeEditor.EditStatusReg(CyUdbStatusReg sr)
		{
			ICyUdbShapeEditor se = ActiveShapeEditor;
			if (se != null)
			{
				se.EditStatusReg(sr);
			}
		}

		void ICyUdbShapeEditor.EditStatusIntReg(CyUdbStatusIntReg si)
		{
			ICyUdbShapeEditor se = ActiveShapeEditor;
			if (se != null)
			{
				se.EditStatusIntReg(si);
			}
		}

		void ICyUdbShapeEditor.EditCount7(CyUdbCount7 c7)
		{
			ICyUdbShapeEditor se = ActiveShapeEditor;
			if (se != null)
			{
				se.EditCount7(c7);
			}
		}

		void ICyUdbShapeEditor.EditFsmState(CyUdbFsmState state)
		{
			ICyUdbShapeEditor se = ActiveShapeEditor;
			if (se != null)
			{
				se.EditFsmState(state);
			}
		}

		void ICyUdbShapeEditor.EditFsmTransition(CyUdbFsmTransition transition)
		{
			ICyUdbShapeEditor se = ActiveShapeEditor;
			if (se != null)
			{
				se.EditFsmTransition(transition);
			}
		}

		#endregion
	}
}
