using System;
using System.Collections.Generic;

using ActiproSoftware.UIStudio;
using ActiproSoftware.UIStudio.Bar;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;


namespace NorleNo.Common.Db.DeviceDb.Catalog {
	/// <summary>
	/// Implemented by the window hosting resource editors so an editor can ask whether it is
	/// current and show or hide its toolbar.
	/// </summary>
	public interface ICyResouceEditorParent {
		/// <summary>
		/// Selected differs from focused: a selected editor may not yet be visible.
		/// </summary>
		bool IsSelectedEditor(ICyResourceEditor editor);		//editor may not be shown but it might be the editor that will be shown when we are focused
		bool IsFocusedEditor(ICyResourceEditor editor);			//editor is shown on the display
		void HideToolbar(ICyResourceEditor editor);
		void DisplayToolbar(ICyResourceEditor editor);
	}
	/// <summary>
	/// GUID and type-mapper attribute give this interface a fixed identity; changing the GUID
	/// breaks anything bound to it.
	/// </summary>
	[Guid("25ADA5C6-5200-425a-BDCA-FF20C0F6C459"), CyTypeMapperAttribute]
	public interface ICyResourceEditor : IDisposable {
		/// <summary>
		/// The page setup, preview and print calls are only meaningful when CanPrint is true.
		/// </summary>
		bool CanPrint { get; }
		void PageSetup(string printDocName);
		void PrintPreview(string printDocName);
		void Print(string printDocName);

		//editor methods
		IEnumerable<ActiproSoftware.UIStudio.Bar.StatusBarPanel> StatusPanels { get; }
		Control DisplayControl { get; }
		string ResourceName { get; }

		Image ResourceImage { get; }
		string HelpTopic { get; }
		
		/// <summary>
		/// Location calls take CyDocLoc values, such as ones built by
		/// ICyResourceModelMgr.CreateDocLoc.
		/// </summary>
		void GoToLocs(IList<CyDocLoc> locations);
		void GoToLocRange(CyDocLoc begin, CyDocLoc end);
		void ShowLocs(IList<CyDocLoc> locations);
		void HideLocs(IList<CyDocLoc> locations);

		IEnumerable<BarCommandLink> ToolbarLinks { get; }		//The links Gradient Editor,...
		/// <summary>
		/// Kept with ToolbarLinks so a host can size a toolbar without enumerating the links.
		/// </summary>
		int ToolbarLinksCount { get; }


		/// <summary>
		/// Shown and Hidden track visibility; ParentEnter and ParentLeave track activation, and the
		/// two can differ.
		/// </summary>
		void Shown();
		void Hidden();

		void ParentEnter();						//parent of editor has told us we are the active control, the editor might not be showed at this time
		void ParentLeave();						//parent of editor has told us we are no longer the active control,,the editor might not be showed at this time

		/// <summary>
		/// Set by the host; editors use it to query focus and toggle their toolbar.
		/// </summary>
		ICyResouceEditorParent Parent { get; set; }		
		
		/// <summary>
		/// Pushes pending edits into the model; check ContainsUncommitedChanges first to avoid
		/// needless commits.
		/// </summary>
		void CommitChanges();
		bool ContainsUncommitedChanges { get; }

		/// <summary>
		/// When locked, the editor should not accept edits.
		/// </summary>
		bool Locked { get; set; }

		bool IsUndoRedoValid { get; }
		object UndoHelperObj { get; set; }
	}
}
