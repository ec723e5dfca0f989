/*
 * Hosts a schematic macro model in the editor framework and exposes it to automation.
 * CySchMacroDocument creates one CySchMacroEditor per sheet and disposes each editor when the base
 * hands it back. It turns off adding sheets and Save As, and lets the model be read through
 * ICySchematicDocument. CyAutoGdeSchematicMacroDoc reads instances from the document's current
 * model. It runs each query inside SafeCall or SafeCallCustom and wraps every CyInst it returns in
 * a new CyAutoGdeInst.
 */
using System;
using System.Collections.Generic;
using NorleNo.JalneMex;
using NorleNo.Extensions.Common;
using NorleNo.Common.Base;
using NorleNo.Common.Db;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Gde.Common;
using NorleNo.Gde.Schematic;

namespace NorleNo.Gde.SchMacros
{
	public class CySchMacroDocument : ValleRixDocument<CySchMacro>, ICyComponentCatalogClient, ICySchematicDocument
	{
		public CySchMacroDocument(WellaTo framework, string mode, string defaultSaveAsExt, string saveAsFilters)
			: base(framework, mode, defaultSaveAsExt, saveAsFilters,
				GarreTecShapePreferences.ShapePreference)
		{
		}

		protected override IValleRixSheetEditor CreateSheetEditor(CySheet sheet, CySchMacro model)
		{
			// The editor is given the model's project, taken through model.Project.Project, and
			// this document as its owner.
			return new CySchMacroEditor(model.Project.Project, Framework, sheet, this);
		}

		protected override void DestroySheetEditor(IValleRixSheetEditor editor)
		{
			// Editors made in CreateSheetEditor are released here, so each one is disposed once
			// the base drops it.
			editor.Dispose();
		}

		protected override string SaveAsInitialDirectory
		{
			get { return string.Empty; }
		}

		protected override void OnBeforeFileNameChanged(CySchMacro model)
		{
		}

		protected override void OnAfterFileNameChanged(CySchMacro model)
		{
		}

		protected override void PrugePostSaveNotices(CySchMacro model)
		{
			
		}

		protected override void DocumentRenamed(CySchMacro model, string oldCompName)
		{
			
		}

		protected override bool CanAddSheet
		{
			// Sheets cannot be added from the editor, so a new model keeps only the one sheet the
			// factory creates for it.
			get { return false; }
		}

		protected override CySpecialTabLocation SpecialTabLocation
		{
			get { return CySpecialTabLocation.None; }
		}

		protected override ValleRixDocumentFactory<CySchMacro> GetFactory()
		{
			return ValleRixPlugin.GetAppPlugin().SchMacroFactory;
		}

		protected override void PerformUpdateFromPerferences()
		{
			// Solder dots are recomputed on the model first, so the base preference update runs
			// against dots that are already current.
			Model.UpdateSolderDots();
			base.PerformUpdateFromPerferences();
		}

		CyInstBindContext ICyComponentCatalogClient.CreateBindContext()
		{
			// The bind context is built over whatever model the document holds at the time of the
			// call.
			return new CyEditorInstBindContext(Model);
		}

		public override bool IsSaveAsMenuItemCurrentlyValid
		{
			get { return false; }
		}

		protected override string GetAddSheetDisplayName()
		{
			return string.Empty;
		}

		protected override ICyAutoGdeSheet CreateAutomationSheetProxy(WellaTo fwk, CySheet sheet,
			IValleRixSheetEditor editor)
		{
			// The `as` cast passes null to the proxy when the editor is not a CySchMacroEditor.
			return new CyAutoGdeGdeSheet<CySchMacroDocument, CySchMacro>(fwk, sheet, editor as CySchMacroEditor);
		}

		CySchematic ICySchematicDocument.Schematic
		{
			// The macro model is returned as its CySchematic base type.
			get { return this.Model; }
		}

		protected override ICyAutoFwkDoc CreateAutomationProxy()
		{
			return new CyAutoGdeSchematicMacroDoc(Framework, this);
		}
	}

	#region CyAutoGdeSchematicMacroDoc

	public class CyAutoGdeSchematicMacroDoc : CyAutoGdeDoc<CySchMacro>, ICyAutoGdeSchematicMacroDoc, ICyAutoGdeInstDoc
	{
		public CyAutoGdeSchematicMacroDoc( WellaTo fwk, CySchMacroDocument editor )
			: base( fwk, editor )
		{
		} // CyAutoGdeSchematicMacroDoc

		#region ICyAutoGdeInstDoc Members

		int ICyAutoGdeInstDoc.InstCount
		{
			get
			{
				// The count stays 0 when there is no document or no model.
				return ( SafeCallCustom<int>( () =>
				{
					int val = 0;
					var doc = GetGdeDocument();
					if ( doc != null )
					{
						CySchematic schematic = doc.Model;
						if ( schematic != null )
						{
							val = schematic.InstCount;
						}
					}
					return ( val );
				} ) );
			}

		} // InstCount

		/// <summary>
		///     Iterate over the top-level instances inside this schematic.
		/// </summary>
		IEnumerable<ICyAutoGdeInst> ICyAutoGdeInstDoc.Insts
		{
			get
			{
				return ( SafeCallCustom<List<ICyAutoGdeInst>>( () =>
				{
					// A fresh list of new wrappers is built on each read, and it is empty when the
					// document is gone.
					List<ICyAutoGdeInst> insts = new List<ICyAutoGdeInst>();
					var doc = GetGdeDocument();
					if ( doc != null )
					{
						CySchematic schematic = doc.Model;

						foreach ( CyInst inst in schematic.Insts )
						{
							insts.Add( new CyAutoGdeInst( inst, GetFramework() ) );
						}
					}

					return ( insts );
				} ) );
			}

		} //Insts

		public CyAutoErr GetInstsBySheetName( string sheetName, out IEnumerable<ICyAutoGdeInst> insts )
		{
			// A lambda cannot assign an out parameter, so the result is collected in this local
			// and copied out afterwards.
			IEnumerable<ICyAutoGdeInst> _insts = null;
			CyAutoErr err = SafeCall( () =>
			{
				List<ICyAutoGdeInst> instList = new List<ICyAutoGdeInst>();
				var doc = GetGdeDocument();
				if ( doc != null )
				{
					CySchMacro model = doc.Model;
					foreach ( CyInst inst in model.Insts )
					{
						// The sheet name must match exactly, including case. Instances without a
						// carton or a sheet are skipped.
						if ( inst.Carton != null && inst.Carton.Sheet != null && inst.Carton.Sheet.Name == sheetName )
						{
							instList.Add( new CyAutoGdeInst( inst, GetFramework() ) );
						}
					}
				}

				_insts = instList;
				return ( CyAutoErr.Ok );
			} );

			// _insts stays null unless the lambda reached its assignment.
			insts = _insts;
			return ( err );
		}

		CyAutoErr ICyAutoGdeInstDoc.GetInstByName( string instName, out ICyAutoGdeInst _inst )
		{
			// The method returns OK with a null _inst when no name matches. Only an exception that
			// escapes SafeCallCustom turns into an error.
			CyAutoErr err = CyAutoErr.OK;
			_inst = null;

			try
			{
				_inst = SafeCallCustom<ICyAutoGdeInst>( () =>
				{
					ICyAutoGdeInst inst = null;
					var doc = GetGdeDocument();
					if ( doc != null )
					{
						CySchematic schematic = doc.Model;
						if ( schematic != null )
						{
							foreach ( CyInst i in schematic.Insts )
							{
								// The name is compared in lower case, so "R1" finds an instance
								// named "r1". The loop stops at the first match.
								if ( i.LowerCasedName == instName.ToLower() )
								{
									inst = new CyAutoGdeInst( i, GetFramework() );
									break;
								}
							}
						}
					}

					return ( inst );
				} );
			}
			catch ( Exception ex )
			{
				err = new CyAutoErr( ex );
			}

			return ( err );

		} // GetInstByName

		#endregion // ICyAutoGdeInstDoc Members
	}

	#endregion

}
