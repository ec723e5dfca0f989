/*
 * Lets the user edit a list of placement strings in a modal dialog, one per line, and exposes the
 * accepted list through Data. The constructor fills the text box from a vector built from the
 * given placements, and Cancel closes the dialog without replacing it. OK trims each line and
 * skips blank ones. It accepts the list only if every remaining line yields at least one folder
 * from CyCommonPlacementEditor.SplitPath; otherwise it shows a warning and the dialog stays open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Edits the catalog placements of a schematic macro: one placement path per line
    /// ("Folder/Subfolder/"), each of which is checked when the dialog closes.
    /// </summary>
    public class CySchMacroCatalogPlacementEditor : Form
    {
        private readonly TextBox m_placements;
        private CyVector<string> m_data;

        public CySchMacroCatalogPlacementEditor(CySchMacro macro, CyVector<string> placements)
        {
            // A null list gives an empty editor and an empty, non-null Data.
            m_data = placements == null ? new CyVector<string>() : new CyVector<string>(placements);

            Text = macro == null ? "Catalog Placement" : "Catalog Placement - " + macro.CompName;
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 260);

            Label label = new Label { Text = "One placement per line, folders separated by '/':", Location = new Point(8, 8), AutoSize = true };
            m_placements = new TextBox
            {
                Multiline = true,
                ScrollBars = ScrollBars.Vertical,
                AcceptsReturn = true,
                Location = new Point(8, 28),
                Size = new Size(404, 190),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                Lines = m_data.ToArray()
            };
            // OK has no DialogResult of its own, so clicking it closes the form only once OkClick
            // sets one after validation.
            Button ok = new Button { Text = "OK", Location = new Point(256, 228), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            Button cancel = new Button { Text = "Cancel", Location = new Point(337, 228), DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
            ok.Click += OkClick;
            Controls.AddRange(new Control[] { label, m_placements, ok, cancel });
            CancelButton = cancel;
        }

        /// <summary>
        /// The placements entered (the ones given, until OK is pressed).
        /// </summary>
        public CyVector<string> Data
        {
            get { return m_data; }
        }

        private void OkClick(object sender, EventArgs e)
        {
            CyVector<string> data = new CyVector<string>();
            foreach (string line in m_placements.Lines)
            {
                string placement = line.Trim();
                // Whitespace-only lines are dropped, so an all-blank box yields an empty list.
                if (placement.Length == 0)
                {
                    continue;
                }
                if (CyCommonPlacementEditor.SplitPath(placement, true).Length == 0)
                {
                    MessageBox.Show(this, string.Format("'{0}' names no folder.", placement), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    // Returning before m_data is replaced keeps the previous list and leaves the
                    // dialog open for correction.
                    return;
                }
                data.Add(placement);
            }
            // Replaced only after every line passed, so Data never holds a partly validated list.
            m_data = data;
            DialogResult = DialogResult.OK;
        }
    }
}
