/*
 * Builds a fixed, self-sizing dialog from one status message. A two-column table holds the type
 * icon on the left, and the summary, description box and message id on the right. A right-to-left
 * row of buttons spans both columns at the bottom. The shorter constructors chain into the longest
 * one, with null button texts and the detail mode OFF unless given. The result kind decides which
 * buttons exist and which become AcceptButton and CancelButton, and so what Enter and Escape do. A
 * description not shown at first is revealed by a Details button, which then hides itself.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// The dialog that shows one status message: an icon for the message type, the summary, the
    /// description (shown at once, or behind a Details button), the message id, and the buttons
    /// of the message's result kind, each with an optional text of its own.
    /// </summary>
    public class CyMessageBox : Form
    {
        /// <summary>
        /// ON shows a non-empty description when the box opens; OFF keeps it behind the Details
        /// button.
        /// </summary>
        public enum ShowDetail
        {
            OFF,
            ON
        }

        private readonly TextBox m_descBox;
        private readonly Button m_detailsButton;
        private readonly FlowLayoutPanel m_buttons;

        /// <summary>
        /// With no result kind given, the box has a single OK button.
        /// </summary>
        public CyMessageBox(string msgId, string summary, string desc, CyStsMsgType type)
            : this(msgId, summary, desc, type, CyStsMsgResult.OK)
        {
        }

        public CyMessageBox(string msgId, string summary, string desc, CyStsMsgType type, CyStsMsgResult result)
            : this(msgId, summary, desc, type, result, null, null, null, null, null, ShowDetail.OFF)
        {
        }

        public CyMessageBox(string msgId, string summary, string desc, CyStsMsgType type, CyStsMsgResult result,
            bool showDetail)
            : this(msgId, summary, desc, type, result, null, null, null, null, null,
                showDetail ? ShowDetail.ON : ShowDetail.OFF)
        {
        }

        public CyMessageBox(string msgId, string summary, string desc, CyStsMsgType type, CyStsMsgResult result,
            string okText, string cancelText, string yesText, string noText, string retryText, ShowDetail showDetail)
        {
            Text = Application.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            // GrowAndShrink makes the form fit its content, including the description box when
            // Details reveals it; the fixed border stops the user from resizing it.
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(10);

            TableLayoutPanel layout = new TableLayoutPanel();
            layout.AutoSize = true;
            layout.ColumnCount = 2;
            layout.Dock = DockStyle.Fill;

            PictureBox icon = new PictureBox();
            icon.Size = new Size(32, 32);
            icon.Image = GetIcon(type).ToBitmap();
            layout.Controls.Add(icon, 0, 0);

            Label summaryLabel = new Label();
            summaryLabel.AutoSize = true;
            // The summary wraps at 480 pixels, the same width as the description box below it.
            summaryLabel.MaximumSize = new Size(480, 0);
            summaryLabel.Text = PlainText(summary);
            layout.Controls.Add(summaryLabel, 1, 0);

            m_descBox = new TextBox();
            m_descBox.Multiline = true;
            m_descBox.ReadOnly = true;
            m_descBox.ScrollBars = ScrollBars.Vertical;
            m_descBox.Size = new Size(480, 120);
            // Trimming makes a whitespace-only description count as empty, so neither the box nor
            // the Details button appears for it.
            m_descBox.Text = PlainText(desc == null ? string.Empty : desc.Trim());
            m_descBox.Visible = showDetail == ShowDetail.ON && m_descBox.Text.Length > 0;
            layout.Controls.Add(m_descBox, 1, 1);

            // With no id, row 2 of the table stays empty.
            if (!string.IsNullOrEmpty(msgId))
            {
                Label idLabel = new Label();
                idLabel.AutoSize = true;
                idLabel.ForeColor = SystemColors.GrayText;
                idLabel.Text = msgId;
                layout.Controls.Add(idLabel, 1, 2);
            }

            m_buttons = new FlowLayoutPanel();
            m_buttons.AutoSize = true;
            m_buttons.FlowDirection = FlowDirection.RightToLeft;
            m_buttons.Dock = DockStyle.Fill;
            layout.Controls.Add(m_buttons, 0, 3);
            layout.SetColumnSpan(m_buttons, 2);

            // The result buttons go in before the Details button, so in the right-to-left row
            // Details ends up left of them.
            AddResultButtons(result, okText, cancelText, yesText, noText, retryText);

            m_detailsButton = new Button();
            m_detailsButton.AutoSize = true;
            m_detailsButton.Text = "Details";
            // Details appears only when there is a description that is not already visible; for ON
            // with text, it stays hidden.
            m_detailsButton.Visible = !m_descBox.Visible && m_descBox.Text.Length > 0;
            m_detailsButton.Click += delegate
            {
                m_descBox.Visible = true;
                m_detailsButton.Visible = false;
            };
            m_buttons.Controls.Add(m_detailsButton);

            Controls.Add(layout);
        }

        private void AddResultButtons(CyStsMsgResult result, string okText, string cancelText,
            string yesText, string noText, string retryText)
        {
            // Buttons are added right to left: the last one added stands leftmost.
            if (result == CyStsMsgResult.OK_CANCEL || result == CyStsMsgResult.YES_NO_CANCEL
                || result == CyStsMsgResult.RETRY_CANCEL)
            {
                // Cancel is added first so it stands rightmost, and Escape answers Cancel.
                CancelButton = AddButton(cancelText ?? "Cancel", DialogResult.Cancel);
            }
            if (result == CyStsMsgResult.YES_NO || result == CyStsMsgResult.YES_NO_CANCEL)
            {
                // No is added before Yes, so for YES_NO_CANCEL the row reads Yes, No, Cancel from
                // left to right.
                Button no = AddButton(noText ?? "No", DialogResult.No);
                AcceptButton = AddButton(yesText ?? "Yes", DialogResult.Yes);
                // For YES_NO there is no Cancel button, so Escape answers No.
                if (CancelButton == null)
                {
                    CancelButton = no;
                }
            }
            else if (result == CyStsMsgResult.RETRY_CANCEL)
            {
                // RETRY_CANCEL gives Retry left of Cancel, with Enter as Retry and Escape as
                // Cancel.
                AcceptButton = AddButton(retryText ?? "Retry", DialogResult.Retry);
            }
            else
            {
                // Every other result, OK and OK_CANCEL included, lands here; for plain OK the one
                // button serves both Enter and Escape.
                AcceptButton = AddButton(okText ?? "OK", DialogResult.OK);
                if (CancelButton == null)
                {
                    CancelButton = AcceptButton;
                }
            }
        }

        /// <summary>Puts a control (an option check box) at the left of the buttons.</summary>
        protected void AddOptionControl(Control control)
        {
            // The control joins the same right-to-left flow after every button added in the
            // constructor, so it stands leftmost.
            m_buttons.Controls.Add(control);
        }

        private Button AddButton(string text, DialogResult result)
        {
            Button b = new Button();
            b.AutoSize = true;
            // The 75-pixel minimum keeps short texts such as "OK" at a common width, while longer
            // custom texts widen the button.
            b.MinimumSize = new Size(75, 0);
            b.Text = text;
            b.DialogResult = result;
            m_buttons.Controls.Add(b);
            return b;
        }

        private static Icon GetIcon(CyStsMsgType type)
        {
            switch (type)
            {
                case CyStsMsgType.ERROR:
                    return SystemIcons.Error;
                case CyStsMsgType.WARNING:
                    return SystemIcons.Warning;
                default:
                    // Any type other than error or warning gets the information icon.
                    return SystemIcons.Information;
            }
        }

        /// <summary>
        /// Messages may mark line breaks with &lt;br&gt;; the box shows them as line breaks.
        /// </summary>
        private static string PlainText(string text)
        {
            if (text == null)
            {
                return string.Empty;
            }
            // Only the exact forms "<br>" and "<BR>" are replaced, so "a<br>b" shows on two lines
            // but "<Br>" stays as text.
            return text.Replace("<br>", Environment.NewLine).Replace("<BR>", Environment.NewLine);
        }
    }
}
