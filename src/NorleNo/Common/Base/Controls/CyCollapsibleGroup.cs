using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// A group of controls under a header line (a collapse button and DisplayedText). Collapsed
    /// hides the controls and shrinks the group to its header; with CollapseParentWithGroup the
    /// parent shrinks and grows by the same height.
    /// </summary>
    public class CyCollapsibleGroup : Panel
    {
        private readonly CyCollapseButton m_button;
        private readonly Label m_label;
        private int m_expandedHeight;

        public event EventHandler CollapsedStateChanged;

        public CyCollapsibleGroup()
        {
            m_button = new CyCollapseButton();
            m_button.Location = new Point(0, 0);
            m_button.CollapsedStateChanged += Button_CollapsedStateChanged;

            m_label = new Label();
            m_label.AutoSize = true;
            m_label.Location = new Point(CyCollapseButton.DeafultSize.Width + 4, 2);

            Controls.Add(m_button);
            Controls.Add(m_label);
            CollapseParentWithGroup = true;
        }

        public string DisplayedText
        {
            get { return m_label.Text; }
            set { m_label.Text = value; }
        }

        public bool CollapseParentWithGroup { get; set; }

        public bool Collapsed
        {
            get { return m_button.Collapsed; }
            set { m_button.Collapsed = value; }
        }

        private int HeaderHeight
        {
            get { return Math.Max(m_button.Height, m_label.Bottom) + Padding.Vertical; }
        }

        private void Button_CollapsedStateChanged(object sender, EventArgs e)
        {
            bool collapsed = m_button.Collapsed;
            int before = Height;
            SuspendLayout();
            foreach (Control c in Controls)
            {
                if (c != m_button && c != m_label)
                {
                    c.Visible = !collapsed;
                }
            }
            if (!AutoSize)
            {
                if (collapsed)
                {
                    m_expandedHeight = Height;
                    Height = HeaderHeight;
                }
                else if (m_expandedHeight > 0)
                {
                    Height = m_expandedHeight;
                }
            }
            ResumeLayout(true);
            if (CollapseParentWithGroup && Parent != null)
            {
                Parent.Height += Height - before;
            }
            CyBasic.RaiseEvent(CollapsedStateChanged, this, EventArgs.Empty);
        }
    }
}
