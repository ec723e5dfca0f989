using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;

namespace NorleNo.Common.ProjMgmt.Common
{
	/// <summary>
	/// Modal editor for a folder path; the path is returned exactly as selected, without making it
	/// relative to m_anchorDir.
	/// </summary>
	public class CyFolderBrowserEditor : UITypeEditor
	{
		private readonly string m_anchorDir;

		public CyFolderBrowserEditor(string anchorDir)
		{
			m_anchorDir = anchorDir;
		}

		// don't forget to do this otherwise the CyFileEditor won't be called
		// aka yet another 2 hours of life that I will never get back
		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context,
										   IServiceProvider provider,
										   object value)
		{
			// set up
			CyFolderBrowserDialog fbd = new CyFolderBrowserDialog();
			// value must not be null; cancelling returns it unchanged.
			fbd.SelectedPath = value.ToString();

			// do stuff and clean up
			if (fbd.ShowDialog(null) == DialogResult.OK)
			{
				return fbd.SelectedPath;
			}
			return value;
		}
	}
}
