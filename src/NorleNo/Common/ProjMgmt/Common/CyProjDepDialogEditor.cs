/*
 * Modal property editor that opens the dependencies dialog for the project given at construction,
 * together with that project's parent workspace. The dialog does its own work, and the edited
 * value always comes back as an empty string.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;

using NorleNo.Common.ProjMgmt.GUI;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.Common
{
	public class CyProjDepDialogEditor : UITypeEditor 
	{
		private CyPrjMgmtProject m_project;

		public CyProjDepDialogEditor(CyPrjMgmtProject proj) 
		{
			m_project = proj;
		}

		public override object EditValue(ITypeDescriptorContext context,
										   IServiceProvider provider,
										   object value) 
		{
			CyPrjMgmtWrkspc proj = m_project.ParentWrkspc;
			using (CyDependenciesDialog dia = new CyDependenciesDialog(proj, m_project))
			{
				dia.ShowDialog();
			}

			return String.Empty;
		}

		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
	}
}
