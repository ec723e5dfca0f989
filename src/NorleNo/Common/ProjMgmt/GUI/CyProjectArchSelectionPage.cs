/*
 * Lets the user choose what to archive (the workspace or one of the given projects) and an archive
 * level. The constructor fills both combo boxes. Each project entry's display text is also its key
 * in m_projs, so GetSelectedItem can map the shown text back to the model item. Changing the level
 * selection sets m_archLevel and rewrites the description box. Changing the project selection
 * re-checks the level selection.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public partial class CyProjectArchSelectionPage : UserControl
    {
        public CyProjectArchSelectionPage()
        {
            InitializeComponent();
        }

        public CyProjectArchSelectionPage(List<CyPrjMgmtProject> list, CyPrjMgmtWrkspc wrkspc)
            : this()
        {
            // Default level only; setting SelectedIndex below raises
            // m_levelComboBox_SelectedIndexChanged, which replaces it if the first item's text
            // equals cCOMPLETE.
            m_archLevel = CyArchiverLevel.TYPICAL;
                
            m_levelComboBox.Items.AddRange(new object[] { CyPrjMgmtResource.Complete, CyPrjMgmtResource.Typical });
            m_levelComboBox.SelectedIndex = 0;
            string text = string.Empty;
            foreach (CyPrjMgmtItem item in list)
            {            
                // Libraries are told apart by type. For example, a library named Foo becomes the
                // Library resource, a space, then Foo, and that one string is used both as the
                // m_projs key and as the combo entry.
                text = item is CyPrjMgmtProjectPrivoNoLib ? CyPrjMgmtResource.Library : CyPrjMgmtResource.Project;
                       
                text = text + " " + item.DisplayName;

                m_projs.Add(text, item);

                m_projectComboBox.Items.Add(text);
            }

            text = CyPrjMgmtResource.WorkspaceName + " " + wrkspc.DisplayName;
            m_projs.Add(text, wrkspc);
            // The workspace goes to index 0, ahead of every project, so it is the default
            // selection.
            m_projectComboBox.Items.Insert(0, text);
            if (m_projectComboBox.Items.Count > 0)
            {
                m_projectComboBox.SelectedIndex = 0;
            }

            CheckSelectedPrj();
        }

        /// <summary>
        /// Looks up the combo's current text in m_projs, whose keys are compared ignoring case.
        /// </summary>
        public CyPrjMgmtItem GetSelectedItem { get { CyPrjMgmtItem it; m_projs.TryGetValue(GetProjName, out it); return it; } }
        public string GetProjName { get { return m_projectComboBox.Text; } }       
        public string GetLevelText { get { return m_levelComboBox.Text; } }
        public CyArchiverLevel GetArchLevel { get { return m_archLevel; } }

        private void m_levelComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            string t = string.Empty;
            string s = m_levelComboBox.SelectedItem as string;
            if (s != null)
            {
                // Compares the selected text with the literal constants. Text that matches neither
                // leaves m_archLevel unchanged and leaves the description with only the two line
                // breaks and the note.
                switch (s)
                {
                    case cCOMPLETE:
                        m_archLevel = CyArchiverLevel.COMPLETE;
                        t = CyPrjMgmtResource.ArchCompleteDescription;
                        break;
                    case cTYPICAL:
                        m_archLevel = CyArchiverLevel.TYPICAL;
                        t = CyPrjMgmtResource.ArchTypicalDescription;
                        break;
                }
            }
            t = t + Environment.NewLine + Environment.NewLine + CyPrjMgmtResource.ArchNote;
            m_levelDescription.Text = t;
        }

        private const string cCOMPLETE = "Complete";
        private const string cTYPICAL = "Typical";

        /// <summary>
        /// Keeps the current level if it is still listed, otherwise falls back to the first level.
        /// This runs at the end of the constructor and on each project change.
        /// </summary>
        private void CheckSelectedPrj()
        {
            string s = m_levelComboBox.SelectedItem as string;
            if (m_levelComboBox.Items.Contains(s))
            {
                m_levelComboBox.SelectedItem = s;
            }
            else if (m_levelComboBox.Items.Count > 0)
            {
                m_levelComboBox.SelectedIndex = 0;
            }
        }

        private void m_projectComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckSelectedPrj();
        }       
    }
}
