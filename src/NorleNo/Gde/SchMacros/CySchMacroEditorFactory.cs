/*
 * Registers the schematic macro file type and builds its documents and models. A new model gets
 * project data, a sheet template and exactly one sheet with an empty name. An existing model is
 * loaded as an unshared copy through the plugin factory, and its load error is wrapped with the
 * file name.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.Db;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Framework;
using NorleNo.Gde.Common;

namespace NorleNo.Gde.SchMacros
{
	public class CySchMacroEditorFactory : ValleRixDocumentFactory<CySchMacro>
	{
		/// <summary>
		/// The same mode string is also passed to each CySchMacroDocument it creates.
		/// </summary>
		public const string SchMacroMode = "GDE Schematic Macro Editor";

		/// <summary>
		/// Key under which the sheet template is requested from the application data repository.
		/// </summary>
		private const string SCH_MACRO_TPL = "e32dabe1-977a-4be1-bd3b-5ab45132c5db";

		#region GDE Document Factory

		public CySchMacroEditorFactory(WellaTo framework)
			: base(framework)
		{
		}

		protected override string Mode
		{
			get { return SchMacroMode; }
		}

		protected override bool SupportsFindReplace
		{
			get { return true; }
		}

		protected override string FileTypeHandled
		{
			get { return "Schematic Macro File"; }
		}

		protected override ICollection<string> Extensions
		{
			get
			{
				// Only one extension is registered, the one for SCHEMATIC_MACRO.
				return new[] {CyComponentRepTypeInfo.GetFileExtension(CyComponentRepTypeEnums.SCHEMATIC_MACRO)};
			}
		}

		protected override bool MustBeInPrjToOpen
		{
			get { return true; }
		}

		protected override ValleRixDocument<CySchMacro> CreateDocument(CySchMacro model, string fileName, string canonicalName)
		{
			ICyEditorFactory fact = this;
			var doc = new CySchMacroDocument(Framework, SchMacroMode,
				CyComponentRepTypeInfo.GetFileExtension(CyComponentRepTypeEnums.SCHEMATIC_MACRO),
				fact.Filter);

			// Initialize runs right after construction, before the document is returned to the
			// base.
			doc.Initialize(model, fileName, canonicalName, false);
			return doc;
		}

		protected override CyRsltOrErr<CySchMacro> CreateNewModel(string fileName, string canonicalName)
		{
			string prjPath;
			ICyComponentManager mgr;
			CyErr prjErr = GetPrjDataToCreateNewModelFrom(canonicalName, out prjPath, out mgr);
			// If the project lookup fails, its error is returned and no model is built.
			if (prjErr.IsNotOk)
			{
				return new CyRsltOrErr<CySchMacro>(prjErr);
			}

			var model = new CySchMacro(prjPath, mgr, canonicalName);
			// The template goes in before the single sheet is created.
			model.InsertSheetTemplate(new CySheetTemplateUndoProxy(SchMacroSheetTemplate));
			CySheet.CreateSheet(model.SheetMgr, string.Empty);
			return new CyRsltOrErr<CySchMacro>(model);
		}

		public override CyRsltOrErr<CySchMacro> LoadExistingModel(string canonicalName)
		{
			var pluginFactory = GarreTecFactory.GetAppPlugin();
			var loadResult = pluginFactory.SchMacroFactory.AcquireUnsharedModel(canonicalName);

			if (loadResult.IsNotOk)
			{
				// The message puts the load error's own message after the name of the file that
				// failed.
				return new CyRsltOrErr<CySchMacro>(new CyErr("Unable to load {0}. " + loadResult.Error.Message, canonicalName));
			}

			return loadResult;
		}

		private static CySheetTemplate SchMacroSheetTemplate
		{
			get
			{
				// When the lambda runs, it builds an 11 by 8.5 inch template. Its point (-5.5,
				// -4.25) is minus half of each dimension.
				return CyApp.GetCurrentApp().GetFromDataRepository(SCH_MACRO_TPL,
					() => new CySheetTemplate(new SizeF(11, (float) 8.5), RectangleF.Empty,
						CySheetSize.Unit.Inch, ValleRixResource.SchMacroTemplateDisplayName, new PointF((float)-5.5, (float)-4.25)));
			}
		}

		#endregion
	}
}
