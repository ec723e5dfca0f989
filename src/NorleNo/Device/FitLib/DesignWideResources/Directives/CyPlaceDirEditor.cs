using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Bar;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Framework;

namespace NorleNo.Device.FitLib.DesignWideResources.Directives 
{
    /// <summary>
    /// Table editor for placement directives: edits in the grid go straight to the model, and model
    /// errors are shown as cell error text.
    /// </summary>
    public class CyPlaceDirEditor : CyResourceEditor<CyPlaceDirModel>, ICyCommandTarget
	{
        private static readonly CyCommandID AddDirectiveId = CyCommandID.ObtainID("Directive", "Add");
        private static readonly CyCommandID RemoveDirectiveId = CyCommandID.ObtainID("Directive", "Remove");
        private const int AddDirectiveImageIndex = 0;
        private const int RemoveDirectiveImageIndex = 1;
        private BarCommandLink[] m_toolbarLinks;
        private WellaTo m_framework;
        private CyPlaceDirTV m_tv;

        private CyPlaceDirTV DwrTv { get { return m_tv; } }

        public static Tuple<string, Image, CyDwrEditorCreator> SetupInfo 
        {
            get
            {
                return new Tuple<string, Image, CyDwrEditorCreator>(
                        ralrilor.PlaceDir,
                        ralrilor.DirectiveImage,
                        (dwrMgr, fwk) => new CyPlaceDirEditor(dwrMgr, fwk));
            }
        }

        /// <summary>
        /// The view must exist and the framework must be set before CreateCommandLinks, which
        /// registers handlers on that framework.
        /// </summary>
        private CyPlaceDirEditor(ICyResourceEditorMgr dwrMgr, WellaTo framework)
			: base(dwrMgr, NorleNo.Common.Db.DeviceDb.Catalog.CyResourceType.PlaceDir)
		{
			m_tv = new CyPlaceDirTV();
			m_framework = framework;
			m_toolbarLinks = CreateCommandLinks();
			InitData();

            DwrTv.PlaceDirTableCellTextChanged += DwrTv_PlaceDirTableCellTextChanged;
            DwrTv.UserDeletingRows += DwrTv_UserDeletingRows;
		}

		private void InitData()
		{
			UpdateDataFromModel();
			UpdateErrorsFromModel();
		}

		protected override void Dispose(bool wasUser)
		{
			if (wasUser)
			{
                // Unhooks the cell event and the command handlers so the framework and view no
                // longer call into a disposed editor.
                DwrTv.PlaceDirTableCellTextChanged -= DwrTv_PlaceDirTableCellTextChanged;
                DwrTv.UserDeletingRows -= DwrTv_UserDeletingRows;
				m_framework.UnregisterAllCommandHandlers(this);
				m_framework = null;
			}
			base.Dispose(wasUser);
		}

		private BarCommandLink[] CreateCommandLinks()
		{
			CyUniqueID imageStripId = new CyUniqueID("CyDirectiveEditor", new Guid("{407BF37A-8EAC-43af-A2BD-B50A8C8CEEFE}"), "Place Directive Toolbar Images");
			// The image strip is shared under a fixed ID, so it is added only once for all editor
			// instances.
			if (!m_framework.ImageStrips.ContainsKey(imageStripId))
			{
                m_framework.ImageStrips.Add(imageStripId, ralrilor.DirectiveEditorImages);
			}
	
			CyButtonCommand addDirectiveCommand = CyButtonCommand.Obtain(m_framework, AddDirectiveId, ralrilor.AddDirectiveText, AddDirectiveImageIndex, imageStripId);
			addDirectiveCommand.CanCustomizeCreate = false;
			BarCommandLink addDirectiveCmdLink = addDirectiveCommand.CreateCommandLink(true);
			addDirectiveCmdLink.DisplayStyle = BarCommandLinkDisplayStyle.ImageAndText;

			CyButtonCommand removeDirectiveCommand = CyButtonCommand.Obtain(m_framework, RemoveDirectiveId, ralrilor.RemoveDirectiveText, RemoveDirectiveImageIndex, imageStripId);
			removeDirectiveCommand.CanCustomizeCreate = false;
			BarCommandLink removeDirectiveCmdLink = removeDirectiveCommand.CreateCommandLink(true);
			removeDirectiveCmdLink.DisplayStyle = BarCommandLinkDisplayStyle.ImageAndText;

            m_framework.RegisterCommandHandler(AddDirectiveId, this, AddDirectiveClicked);
            m_framework.RegisterCommandHandler(RemoveDirectiveId, this, RemoveDirectiveClicked);

			return new BarCommandLink[] {addDirectiveCmdLink, removeDirectiveCmdLink};
		}

		#region ICyResourceEditor Members

		public override IEnumerable<BarCommandLink> ToolbarLinks
		{
			get 
			{
				return m_toolbarLinks; 
			}
		}

		public override int ToolbarLinksCount
		{
			get
			{
				return m_toolbarLinks.Length;
			}
		}

		#endregion

		#region ICyCommandTarget Members

        void DwrTv_PlaceDirTableCellTextChanged(object sender, CyTableCellTextEventArgs e)
        {
            ResModel.SetDirectiveValue(e.RowIndex, e.ColName, e.ChangedValue);
        }

        // Delete on selected rows removes their directives from the model, as Remove Directive
        // does, last first; the table then shows the model's rows in place of removing its own.
        void DwrTv_UserDeletingRows(object sender, CyTableViewCancelableRowsEventArgs e)
        {
            e.Cancel = true;
            foreach (int index in e.Rows.Select(r => r.Index).OrderByDescending(i => i).ToList())
            {
                ResModel.RemoveDirective(index);
            }
        }

		public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
		{
			handler(sender, e);
		}

		public bool IsValid(CyCommandID commandId)
		{
			// A locked table rejects both commands; remove also needs a selected row.
			if (Locked)
			{
				return false;
			}
			// Neither acts while another document is in front of this editor's .cydwr.
			if (commandId == AddDirectiveId)
			{
				return IsFocusedEditor();
			}
			if (commandId == RemoveDirectiveId)
			{
                return (IsFocusedEditor()) && (DwrTv.Selection.SelectedItem != null);
			}
			return false;
		}
		#endregion

		private void AddDirectiveClicked(object sender, CyCommandClickedEventArgs e)
		{
			// Ends any edit first so the pending cell value is committed before the model changes
			// the row list.
			DwrTv.EndEdit();
			ResModel.AddDirective();

            // The new directive is assumed to be the last row; focus moves to its component cell
            // with the text selected, ready for typing.
            if (DwrTv.Rows.Count != 0)
            {
                CyTableViewCell myCell = DwrTv.Rows[DwrTv.Rows.Count - 1].Cells[CyPlaceDirTV.ComponentColName];
                DwrTv.CurrentCell = myCell;
                DwrTv.BeginEdit(selectAll: true);
            }
		}

		private void RemoveDirectiveClicked(object sender, CyCommandClickedEventArgs e)
		{
			DwrTv.EndEdit();
            CyTableViewRow selRow = DwrTv.Selection.SelectedItem;
			// Checks for a negative index in case the selected row is not yet bound to a model
			// row.
			if (selRow != null && selRow.Index >= 0)
			{
				ResModel.RemoveDirective(DwrTv.Selection.SelectedItem.Index);
			}
		}

		public override Control DisplayControl
		{
			get 
			{
				return DwrTv;
			}
		}

		public override Image ResourceImage
		{
			get 
			{
                return ralrilor.DirectiveImage;
			}
		}

		public override string HelpTopic
		{
			get { return @"GDE/Directives_Editor.htm"; }
		}

		public override void GoToLocs(IList<CyDocLoc> locations)
		{
			//This gets called on a double click of an error message in the error list.
			//The last entry in the collection contains the file location information
			//This call forwards to a method in the grid that will scroll to the correct portion
			string fileLoc = locations[(locations.Count - 1)].FileLoc;
			DwrTv.GoToErrorRow(fileLoc);
		}

		public override void GoToLocRange(CyDocLoc begin, CyDocLoc end)
		{
			//This method is always called because the soonest one is chosen
			//However, we really only want to do something if only one error was given
			//therefore we do nothing
		}

		public override void ShowLocs(IList<CyDocLoc> locations)
		{
			//This gets called on a single click of an error message in the error list.
			//This call does the same as GotToLocs()
			string fileLoc = locations[(locations.Count - 1)].FileLoc;
			DwrTv.GoToErrorRow(fileLoc);
		}

		public override void HideLocs(IList<CyDocLoc> locations)
		{
			//We don't do anything here because we don't want
			//the selection to change when a new errors or sites
			//are brought up in the error list
		}

		protected override void UpdateDataFromModel()
		{
			DwrTv.Update(ResModel.Directives);
        }

		protected override void UpdateErrorsFromModel()
		{
            // Placeholder rows are skipped because they have no directive in the model; errors are
            // looked up by the row index as text.
            foreach (CyTableViewRow row in DwrTv.Rows)
			{
                if (row.IsPlaceholder == false)
                {
                    string msg = ResModel.GetErrorMsg(row.Index.ToString());
                    int colIndex = CyPlaceDirModel.GetErrorLocation(msg);
                    DwrTv.SetPlaceDirCellErrorText(row.Index, colIndex, msg);
                }
			}
		}

		public override void CommitChanges()
		{
			DwrTv.CommitEdit();
		}

		/// <summary>
		/// Only the current cell's dirty flag counts, so unsaved edits in other cells are not
		/// reported here.
		/// </summary>
		public override bool ContainsUncommitedChanges
		{
			get { return DwrTv.IsCurrentCellDirty; }
		}

		public override bool Locked
		{
			get 
			{
				return m_tv.Locked; 
			}
			set 
			{
				m_tv.Locked = value;
			}
		}
	}
}
