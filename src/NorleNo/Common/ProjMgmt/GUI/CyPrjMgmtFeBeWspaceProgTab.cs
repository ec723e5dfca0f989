/*
 * Provides two cells for a project table view. The text cell shows a project's short name, with
 * the full name as its tooltip, and its tag holds the project, or is null for an entry built from
 * a name and error message. The checkbox cell can be locked: while not checkable, it accepts only
 * false, then becomes read-only and draws nothing.
 */
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.ProjMgmt.Model;
using System.IO;

namespace NorleNo.Common.ProjMgmt.GUI
{
    class CyProjTVTextBoxCell : CyTableViewTextCell
    {
        public string ProjectName
        {
            get { return m_projName; }
            private set
            {
                m_projName = value;
                ToolTipText = m_projName;
                CyErr err;
                var shName = CyPrjMgmtPrjFactory.GetProjectShortName(m_projName, out err);
                // If the factory reports an error, the file name without extension is shown
                // instead, so "dir/Foo.ext" gives "Foo".
                if (err.IsNotOk) shName = Path.GetFileNameWithoutExtension(m_projName);
                Text = shName;
            }
        }
        private string m_projName;

        public CyProjTVTextBoxCell(CyPrjMgmtProject proj) :
            base(false)
        {
            Tag = proj;
            ProjectName = proj.VirtualName;
        }

        public CyProjTVTextBoxCell(string projName, string errMsg) :
            base(false)
        {
            Tag = null;
            ProjectName = projName;
            ErrorText = errMsg;
        }
    }

    class CyDepTVCheckBoxCell : CyTableViewCheckBoxCell
    {
        public bool Checkable
        {
            get { return m_checkable; }
            set { m_checkable = value; }
        }
        bool m_checkable = true;

        public CyDepTVCheckBoxCell() :
            base(false)
        {
        }

        protected override void DrawContents(System.Drawing.Graphics g, System.Drawing.Rectangle clipBounds, System.Drawing.Rectangle contentBounds, NorleNo.Common.Base.Controls.CyTableViewStyle style)
        {
            // Read-only cells skip drawing, so a locked checkbox appears empty.
            if (!Readonly) base.DrawContents(g, clipBounds, contentBounds, style);            
        }

        public override object Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // A non-checkable cell still takes false so it can be cleared; any other value
                // cancels the table's edit and leaves the value unchanged.
                if (Checkable || (value is bool && !((bool)value)))
                {
                    base.Value = value;
                    if (!Checkable)
                    {
                        // Once cleared, the cell turns read-only and cannot be checked again.
                        Readonly = true;
                    }
                }
                else
                {
                    OwningTable.CancelEdit();
                }
            }
        }
    }
}
