/*
 * A resizable tool window with the expression text on the left and a sorted list of option keys on
 * the right, with a description label below the list. SetExprOptions stores the option dictionary
 * and lists only the keys of visible options. Selecting a key looks it up in the dictionary to
 * show its description; double-clicking a key inserts the option's text. The caller sets and reads
 * Expression around ShowDialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Gde.Symbol
{
    /// <summary>
    /// Asks for the default expression of a parameter definition. The names, functions and enum
    /// items the expression may use are listed beside it; a double click inserts one at the
    /// caret.
    /// </summary>
    public class CyParamEditExpressionEntryDialog : Form
    {
        /// <summary>
        /// With AcceptsReturn off, Enter presses OK instead of adding a line; Ctrl+Enter still
        /// inserts a newline.
        /// </summary>
        private readonly TextBox m_expression = new TextBox { Multiline = true, ScrollBars = ScrollBars.Vertical, AcceptsReturn = false };
        /// <summary>
        /// Keys are shown alphabetically whatever order the dictionary enumerates them in.
        /// </summary>
        private readonly ListBox m_options = new ListBox { Sorted = true };
        private readonly Label m_description = new Label { AutoEllipsis = true, Dock = DockStyle.Bottom, Height = 32 };
        /// <summary>
        /// Lets both handlers find the option behind a listed key. It is never null, because
        /// SetExprOptions replaces null with an empty dictionary.
        /// </summary>
        private Dictionary<string, CyExprOption> m_exprOptions = new Dictionary<string, CyExprOption>();

        public CyParamEditExpressionEntryDialog()
        {
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(520, 300);

            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill, SplitterDistance = 300 };
            m_expression.Dock = DockStyle.Fill;
            m_options.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(m_expression);
            split.Panel2.Controls.Add(m_options);
            split.Panel2.Controls.Add(m_description);
            m_options.DoubleClick += OptionDoubleClick;
            m_options.SelectedIndexChanged += OptionSelected;

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(split);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Expression
        {
            get { return m_expression.Text; }
            // Null is stored as empty text, so the getter never returns null.
            set { m_expression.Text = value ?? string.Empty; }
        }

        public void SetExprOptions(Dictionary<string, CyExprOption> options)
        {
            // The list is rebuilt from scratch, so an earlier call leaves no stale keys behind.
            m_exprOptions = options ?? new Dictionary<string, CyExprOption>();
            m_options.Items.Clear();
            foreach (KeyValuePair<string, CyExprOption> option in m_exprOptions)
            {
                // Hidden options are left out of the list but stay in the dictionary.
                if (option.Value.Visible)
                {
                    m_options.Items.Add(option.Key);
                }
            }
        }

        private void OptionSelected(object sender, EventArgs e)
        {
            CyExprOption option;
            string key = m_options.SelectedItem as string;
            // When nothing is selected, or the key is not found, the description is cleared.
            m_description.Text = key != null && m_exprOptions.TryGetValue(key, out option) ? option.Description : string.Empty;
        }

        private void OptionDoubleClick(object sender, EventArgs e)
        {
            CyExprOption option;
            string key = m_options.SelectedItem as string;
            if (key == null || !m_exprOptions.TryGetValue(key, out option))
            {
                return;
            }
            // SelectedText replaces the current selection, or inserts at the caret when nothing is
            // selected. For example, for key X with empty option text and no selection, X is
            // inserted at the caret.
            m_expression.SelectedText = string.IsNullOrEmpty(option.Text) ? key : option.Text;
            // Focus goes back to the expression box, so typing continues right after the inserted
            // text.
            m_expression.Focus();
        }
    }
}
