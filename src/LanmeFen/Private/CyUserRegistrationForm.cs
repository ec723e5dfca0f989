/*
 * A registration dialog whose controls start from the values CyRegistrationStore holds for the
 * product key. Pressing Register passes the typed credentials to pvt_Register. Only an OK result
 * leads to pvt_SetDataCollection, which stores the usage-data choice, and then closes the form.
 * Any other result leaves the form open with a message. The never-ask flag is stored by Cancel and
 * also by every pvt_Register call, so it is saved whichever way the user leaves. The two static
 * helpers hold no form state and can also be called without showing the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanmeFen.Private
{
    /// <summary>
    /// The registration dialog: the user signs in with the account of the registration service,
    /// may choose to send usage data at one of the product's levels, or may ask never to be asked
    /// again.
    /// </summary>
    internal class CyUserRegistrationForm : Form
    {
        /// <summary>
        /// The product strings are kept in fields only so RegisterClicked can pass them to the
        /// static helpers.
        /// </summary>
        private readonly string m_productName;
        private readonly string m_productVersion;
        private readonly string m_productKey;
        private readonly TextBox m_userBox = new TextBox();
        private readonly TextBox m_passwordBox = new TextBox();
        private readonly CheckBox m_neverRegisterBox = new CheckBox();
        private readonly CheckBox m_gatherBox = new CheckBox();
        private readonly FlowLayoutPanel m_levelPanel = new FlowLayoutPanel();
        private readonly Label m_statusLabel = new Label();

        public CyUserRegistrationForm(string productName, string productVersion, string productKey, CyRegistration.LevelInfo levels)
        {
            m_productName = productName;
            m_productVersion = productVersion;
            m_productKey = productKey;

            Text = "Register " + productName;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            Size = new Size(440, 400);

            TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(10) };
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            m_userBox.Dock = DockStyle.Fill;
            // The box starts with the user ID typed at the last registration, which pvt_Register
            // stores in the same store.
            m_userBox.Text = CyRegistrationStore.GetLastRegisteredUsername();
            m_passwordBox.Dock = DockStyle.Fill;
            m_passwordBox.UseSystemPasswordChar = true;
            table.Controls.Add(new Label { Text = "User ID (e-mail):", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 0);
            table.Controls.Add(m_userBox, 1, 0);
            table.Controls.Add(new Label { Text = "Password:", AutoSize = true, Anchor = AnchorStyles.Left }, 0, 1);
            table.Controls.Add(m_passwordBox, 1, 1);

            m_gatherBox.Text = "Send anonymous usage data";
            m_gatherBox.AutoSize = true;
            m_gatherBox.Checked = CyRegistrationStore.GetGatherInfo(productKey);
            // The handler is attached after Checked is set from the store, so it does not fire for
            // that first value.
            m_gatherBox.CheckedChanged += (s, e) => m_levelPanel.Enabled = m_gatherBox.Checked;
            table.Controls.Add(m_gatherBox, 0, 2);
            table.SetColumnSpan(m_gatherBox, 2);

            m_levelPanel.FlowDirection = FlowDirection.TopDown;
            m_levelPanel.AutoSize = true;
            m_levelPanel.Dock = DockStyle.Fill;
            int storedLevel = CyRegistrationStore.GetReportingLevel(productKey);
            if (levels != null)
            {
                // Sorting comes before the buttons are built, so they appear top-down in sorted
                // order.
                levels.Levels.Sort();
                foreach (CyRegistration.Level level in levels.Levels)
                {
                    // Tag keeps the level value that SelectedLevel reads back. A button is
                    // pre-checked only when its value equals the stored level, so if no value
                    // matches, no button starts checked.
                    RadioButton button = new RadioButton { Text = level.LevelTitle, Tag = level.LevelVal, AutoSize = true, Checked = level.LevelVal == storedLevel };
                    new ToolTip().SetToolTip(button, level.LevelText);
                    m_levelPanel.Controls.Add(button);
                }
            }
            // This enables or disables the panel to match the gather box's starting state, which
            // the CheckedChanged handler did not see.
            m_levelPanel.Enabled = m_gatherBox.Checked;
            table.Controls.Add(m_levelPanel, 0, 3);
            table.SetColumnSpan(m_levelPanel, 2);

            m_neverRegisterBox.Text = "Do not ask me to register again";
            m_neverRegisterBox.AutoSize = true;
            m_neverRegisterBox.Checked = CyRegistrationStore.GetNeverRegisterFlag(productKey);
            table.Controls.Add(m_neverRegisterBox, 0, 4);
            table.SetColumnSpan(m_neverRegisterBox, 2);

            m_statusLabel.AutoSize = true;
            m_statusLabel.ForeColor = Color.DarkRed;
            table.Controls.Add(m_statusLabel, 0, 5);
            table.SetColumnSpan(m_statusLabel, 2);

            Button register = new Button { Text = "Register", Width = 90 };
            Button cancel = new Button { Text = "Cancel", Width = 90, DialogResult = DialogResult.Cancel };
            register.Click += RegisterClicked;
            // Cancel stores only the never-ask choice. Its DialogResult then closes the dialog
            // without registering.
            cancel.Click += (s, e) => CyRegistrationStore.SetNeverRegisterFlag(m_productKey, m_neverRegisterBox.Checked);
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { cancel, register });

            Controls.Add(table);
            Controls.Add(buttons);
            // Enter runs RegisterClicked, and Escape acts as Cancel.
            AcceptButton = register;
            CancelButton = cancel;
        }

        private int SelectedLevel
        {
            get
            {
                // The first checked radio button wins. If none is checked, or there were no
                // levels, this falls through to ReportingLevel0.
                foreach (Control c in m_levelPanel.Controls)
                {
                    RadioButton button = c as RadioButton;
                    if (button != null && button.Checked)
                        return (int)button.Tag;
                }
                return CyRegistration.ReportingLevel0;
            }
        }

        private void RegisterClicked(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            // The user ID is trimmed but the password is passed exactly as typed. Login
            // verification is always on from the dialog.
            CyStatusType result = pvt_Register(m_productName, m_productVersion, m_productKey,
                m_userBox.Text.Trim(), m_passwordBox.Text, true, m_neverRegisterBox.Checked);
            Cursor = Cursors.Default;
            switch (result)
            {
                // OK has the same value as ACCOUNT_VALID. This is the only case that stores the
                // data-collection choice and closes the form.
                case CyStatusType.OK:
                    pvt_SetDataCollection(m_productKey, m_gatherBox.Checked, SelectedLevel);
                    DialogResult = DialogResult.OK;
                    Close();
                    break;
                // The form stays open so the user can correct the credentials.
                case CyStatusType.AUTH_FAILED:
                    m_statusLabel.Text = "The user ID or password is not valid.";
                    break;
                // This case covers NET_FAILED and UNKNOWN alike.
                default:
                    m_statusLabel.Text = "The registration service could not be reached.";
                    break;
            }
        }

        /// <summary>
        /// Registers the product for the user. With login verification the account is checked
        /// with the registration service first; a valid account is stored as the product's
        /// registered user and the machine description is sent to the service.
        /// </summary>
        internal static CyStatusType pvt_Register(string productName, string productVersion, string productKey,
            string userId, string password, bool loginVerification, bool neverRegister)
        {
            // The flag is written before verification, so it is kept even when the account check
            // fails.
            CyRegistrationStore.SetNeverRegisterFlag(productKey, neverRegister);
            string registeredUser = userId;
            if (loginVerification)
            {
                CyRegistrationStatus status = CyUserRegistrationService.VerifyAccount(userId, password);
                // Any status other than a valid account goes back unchanged to the caller. In that
                // case nothing else is stored and nothing is sent.
                if (status.Status != CyStatusType.ACCOUNT_VALID)
                {
                    return status.Status;
                }
                // A non-empty user ID from the service replaces the typed one as the registered
                // user. For example, typed "a@b" with service ID "A@B" stores "A@B".
                if (!string.IsNullOrEmpty(status.UserID))
                {
                    registeredUser = status.UserID;
                }
            }
            CyRegistrationStore.SetProductRegisteredUsername(productKey, registeredUser);
            // The typed ID is stored here, not the service's, so this is what the user box shows
            // next time.
            CyRegistrationStore.SetLastRegisteredUsername(userId);
            CyUserRegistrationService.SendRegistrationInfo(productName, productVersion, registeredUser);
            return CyStatusType.OK;
        }

        /// <summary>Stores whether usage data is gathered and at which level.</summary>
        internal static void pvt_SetDataCollection(string productKey, bool gatherInfo, int reportingLevel)
        {
            CyRegistrationStore.SetGatherInfo(productKey, gatherInfo);
            // The level is written only while gathering is on. Turning gathering off leaves the
            // last stored level as it was.
            if (gatherInfo)
            {
                CyRegistrationStore.SetReportingLevel(productKey, reportingLevel);
            }
        }
    }
}
