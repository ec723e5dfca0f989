/*
 * Edits a list-valued property through a modal CyColonSepListEditorForm. The base editor turns the
 * current value's string into a list with CyBasic and hands that list to the form. On OK it
 * rebuilds the list from the form's items and converts it back to a string. The two subclasses
 * change only which form is built: one adds a directory browse mode, the other a file browse mode
 * with a filter, and both pass the anchor directory along. All three share EditWithGivenForm and
 * the modal edit style.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Collections.Generic;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.ProjMgmt.Common
{
	public class CyColonSepListEditor : UITypeEditor
	{
		/// <summary>
		/// Anchor directory that the subclasses pass to their browse-enabled forms; the base
		/// EditValue does not use it.
		/// </summary>
		protected readonly string AnchorDir;

		public CyColonSepListEditor(string anchorDir)
		{
			this.AnchorDir = anchorDir; 
		}

		public override object EditValue(ITypeDescriptorContext context,
										   IServiceProvider provider,
										   object value)
		{
			CyColonSepListEditorForm newEditorForm = new CyColonSepListEditorForm(context.PropertyDescriptor.Name);

			return EditWithGivenForm(newEditorForm, value);
		}

		/// <summary>
		/// Every EditValue override goes through here. On cancel, the list built from the input is
		/// converted back unchanged, so the caller still gets a string result and never the
		/// original object.
		/// </summary>
		protected object EditWithGivenForm(CyColonSepListEditorForm f, object value)
		{
			// set up
			List<string> values = CyBasic.ConvertStringToList(value.ToString());
			f.Items = values;

			// do stuff
			DialogResult diaRes = f.ShowDialog();

			// clean up
			if (diaRes == DialogResult.OK)
			{
				// Null and empty entries from the form are dropped, so an accepted blank row never
				// becomes an empty list element.
				values.Clear();
				foreach (string i in f.Items)
				{
					if (!String.IsNullOrEmpty(i)) values.Add(i);
				}
			}
			f.Dispose();
			return CyBasic.ConvertStrListToString(values);
		}

		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
	}

	public class CyColonSepListEditorWithDirFinder : CyColonSepListEditor
	{
		public CyColonSepListEditorWithDirFinder(string anchorDir)
			: base(anchorDir) { }

		public override object EditValue(ITypeDescriptorContext context,
										   IServiceProvider provider,
										   object value)
		{
			CyColonSepListEditorForm newEditorForm = new CyColonSepListEditorForm(context.PropertyDescriptor.Name,
				CyColBrowseDialogType.DIRECTORY, AnchorDir);

			return EditWithGivenForm(newEditorForm, value);
		}
	}

	public class CyColonSepListEditorWithFileFinder : CyColonSepListEditor
	{
		private String m_fileBrowseFilter;

		public CyColonSepListEditorWithFileFinder(String fileBrowseFilter, string anchorDir)
			: base(anchorDir)
		{
			m_fileBrowseFilter = fileBrowseFilter;
		}

		public CyColonSepListEditorWithFileFinder(string anchorDir)
			: this(String.Empty, anchorDir) { }

		public override object EditValue(ITypeDescriptorContext context,
										   IServiceProvider provider,
										   object value)
		{
			CyColonSepListEditorForm newEditorForm = new CyColonSepListEditorForm(context.PropertyDescriptor.Name,
				CyColBrowseDialogType.FILE, m_fileBrowseFilter, AnchorDir);

			return EditWithGivenForm(newEditorForm, value);
		}
	}
}
