/*
 * Modal property editor that opens a single-selection file dialog preset with the current value
 * and the filter. It returns the path that PathUtil.CreatePersistent builds from the chosen file
 * and the anchor directory.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.ProjMgmt.Common
{
	public class CyFileBrowserEditor : UITypeEditor
	{
		private readonly string m_anchorDir;
		private readonly string m_filter;

		public CyFileBrowserEditor(string anchorDir, string filter)
		{
			m_anchorDir = anchorDir;
			m_filter = filter;
		}

		public override object EditValue(ITypeDescriptorContext context,
										   IServiceProvider provider,
										   object value)
		{
			using (OpenFileDialog ofd = new OpenFileDialog
			{
				Multiselect = false,
				Filter = m_filter,
				FileName = value.ToString(),
				RestoreDirectory = true
			})
			{
				// do stuff and clean up
				if (ofd.ShowDialog() == DialogResult.OK)
				{
					// best practice is to save a persistent version of the path
					return CyApp.GetCurrentApp().PathUtil.CreatePersistent(ofd.FileName, m_anchorDir);
				}
				// On cancel the original object is returned, so the property keeps its previous
				// value.
				return value;
			}
		}

		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
	}
}
