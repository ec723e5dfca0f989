/*
 * A console panel that sends typed command text to a backend wrapper and shows the replies. A
 * command runs from the button or the Return key. Each accepted command is echoed, kept in a
 * history list that Up and Down cycle through, and recorded with its reply in a local log. The
 * checkbox switches the text box between that command log and the backend's own log, which
 * HandleLogChanged appends to while the box is unchecked. Backend callbacks can arrive off the UI
 * thread, so each handler re-posts itself through the wrapper's thread manager before touching
 * controls.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    public class CyConsoleView : UserControl
    {
        private static readonly String STATUS_TARGET_RUNNING = zalrovioviewmsg.consoleview_state_targetrun;
        private static readonly String STATUS_READY = zalrovioviewmsg.consoleview_state_ready;
        private static readonly String STATUS_RUNNING = zalrovioviewmsg.consoleview_state_running;

        /// <summary>
        /// Signature matching HandleLogChanged so that handler can re-post itself through
        /// AsyncInvoke.
        /// </summary>
        private delegate void LogChangedDelegate (object sender, CyLogChangedEventArgs args);

        /// <summary>
        /// Read only in the constructor to set the Run button's starting state; after that
        /// HandleDebugStateChanged enables and disables the button.
        /// </summary>
        private bool IsAvailable
        {
            get
            {
                return m_backendWrapper.RunStatus == CyAutoDbgRunState.Target_RunState_Inferior_Bus_Error;
            }
        }

        /// <summary>
        /// History of commands the backend accepted, oldest first; blank or rejected commands are
        /// never added.
        /// </summary>
        private CyVector<String> m_commands;
        /// <summary>
        /// Position in m_commands shown by Up/Down; -1 after a run means nothing is selected, so
        /// the next Up lands on the newest entry and the next Down on the oldest.
        /// </summary>
        private Int32 m_commandsIndex;
        /// <summary>
        /// Echoed commands plus their replies, kept whichever view is shown so that checking the
        /// box can rebuild the console text from it.
        /// </summary>
        private System.Text.StringBuilder m_consoleLog;
        private CyBackendWrapper m_backendWrapper;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button m_Run;
        private System.Windows.Forms.CheckBox m_showConsole;
        private System.Windows.Forms.LinkLabel m_link;
        private System.Windows.Forms.TextBox m_command;
        private System.Windows.Forms.StatusStrip m_status;
        private System.Windows.Forms.ToolStripStatusLabel m_statusRunning;
        private System.Windows.Forms.TextBox m_console;

        public CyConsoleView(CyBackendWrapper backendWrapper)
        {
            InitializeComponent();

            m_commands = new CyVector<string>();
            m_commandsIndex = 0;
            m_consoleLog = new System.Text.StringBuilder();

            m_backendWrapper = backendWrapper;

            m_backendWrapper.OnDebugStateChanged
                += new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged);

            m_backendWrapper.OnLogChanged
                += new EventHandler<CyLogChangedEventArgs>(HandleLogChanged);

            m_statusRunning.Text = STATUS_READY;

            m_Run.Enabled = IsAvailable;

            ConsoleWindowSettings.SettingsSaving +=
                new System.Configuration.SettingsSavingEventHandler(Default_SettingsSaving);

            // Called directly with null arguments to apply the current styles once at startup; the
            // handler ignores both arguments.
            Default_SettingsSaving(null, null);
        }

        /// <summary>
        /// Calls CyApp.AquireSettings on every access; the control keeps no reference of its own.
        /// </summary>
        private Properties.CyConsoleWindowSettings ConsoleWindowSettings
        {
            get
            {
                return CyApp.AquireSettings<Properties.CyConsoleWindowSettings>();
            }
        }

        /// <summary>
        /// Runs on each settings save without cancelling it, copying the output and input styles
        /// onto the console and command boxes so style edits show at once.
        /// </summary>
        private void Default_SettingsSaving(object sender,
            System.ComponentModel.CancelEventArgs e)
        {
            m_console.ForeColor = ConsoleWindowSettings.OutputStyle.Foreground;
            m_console.BackColor = ConsoleWindowSettings.OutputStyle.Background;
            m_console.Font = ConsoleWindowSettings.OutputStyle.FontType;

            m_command.ForeColor = ConsoleWindowSettings.InputStyle.Foreground;
            m_command.BackColor = ConsoleWindowSettings.InputStyle.Background;
            m_command.Font = ConsoleWindowSettings.InputStyle.FontType;
        }

        /// <summary>
        /// Completion callback handed to GenericBackendCommand; if it is called off the UI thread,
        /// it re-posts itself there and returns.
        /// </summary>
        private void CommandCompletedReply(CyCompletedCommandStatus<CyReturnedData, String> st)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(
                    new CyCommandComplete<CyReturnedData, String>(CommandCompletedReply),
                    new object[] { st }
                    );

                return;
            }

            // Three passes: each literal backslash-n pair becomes a newline, LF or CRLF line ends
            // become Environment.NewLine, and every double quote is dropped. For example, a quoted
            // reply a\nb with a literal backslash becomes a, a newline, then b.
            String data = System.Text.RegularExpressions.Regex.Replace(
                st.Data.Data, "\\\\n", Environment.NewLine);
            data = System.Text.RegularExpressions.Regex.Replace(
                data, "\\r?\\n", Environment.NewLine);
            data = System.Text.RegularExpressions.Regex.Replace(
                data, "\"", "");

            // Always logged, but appended to the box only when the box shows the command log;
            // otherwise the text appears the next time the box is checked.
            m_consoleLog.Append(data);
            if (m_showConsole.Checked)
            {
                m_console.AppendText(data);
            }
            m_console.ScrollToCaret();
            m_statusRunning.Text = STATUS_READY;
        }

        /// <summary>
        /// Re-posts itself to the UI thread like CommandCompletedReply; new backend log lines are
        /// appended only while the box is unchecked, because the unchecked view is the backend log.
        /// </summary>
        private void HandleLogChanged(object sender, CyLogChangedEventArgs args)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(
                    new LogChangedDelegate(HandleLogChanged),
                    new object[] { sender, args }
                    );

                return;
            }

            if (m_showConsole.Checked == false)
            {
                m_console.AppendText(args.NewText);
                m_console.AppendText(Environment.NewLine);
                m_console.ScrollToCaret();
            }
        }

        private void m_Run_Click(object sender, EventArgs e)
        {
            // Blank or whitespace-only input is ignored; the untrimmed text is what gets sent,
            // stored and echoed.
            if (m_command.Text.Trim().Length > 0)
            {
                CyErr err = m_backendWrapper.GenericBackendCommand<String>(m_command.Text,
                    CommandCompletedReply, m_command.Text);

                if (err.IsOk)
                {
                    m_statusRunning.Text = STATUS_RUNNING;

                    // Resetting to -1 makes history browsing start again from the ends after each
                    // run.
                    m_commandsIndex = -1;

                    // Add command to the end of the list of commands
                    m_commands.Add(m_command.Text);

                    // Record the command in the log
                    m_consoleLog.AppendLine(m_command.Text);

                    m_console.AppendText(m_command.Text + Environment.NewLine);

                    // Cleared only after a successful send, so rejected text stays in the box for
                    // editing.
                    m_command.Text = String.Empty;
                }
                else
                {
                    dbg.UnableToRunCommand(GarneZaPlugin.GetAppPlugin().DebugMessageMgr);
                }
            }
        }

        private void m_link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CyErr err = CyWinShell.OpenUrlInDefaultBrowser(
                "https://sourceware.org/gdb/onlinedocs/gdb/GDB_002fMI.html",
                0);

            if (err.IsNotOk)
            {
                bse.CannotOpenWebpage(GarneZaPlugin.GetAppPlugin().DebugMessageMgr,
                    "https://sourceware.org/gdb/onlinedocs/gdb/GDB_002fMI.html",
                    err.Message);
            }
        }

        /// <summary>
        /// Rebuilds the whole box: checked shows the local command log, unchecked shows the
        /// wrapper's full Log, which HandleLogChanged then keeps current.
        /// </summary>
        private void m_showConsole_CheckedChanged(object sender, EventArgs e)
        {
            m_console.Text = m_showConsole.Checked ? m_consoleLog.ToString() : m_backendWrapper.Log;
            m_console.ScrollToCaret();
        }

        private void m_command_KeyDown(object sender, KeyEventArgs e)
        {
            // Return sends the command; the arrow keys browse only when the history has entries,
            // which also keeps the modulo below from dividing by zero.
            if (e.KeyCode == Keys.Return)
            {
                m_Run_Click(null, null);
            }
            else if (m_commands.Count > 0)
            {
                if (e.KeyCode == Keys.Up)
                {
                    // Up moves to older entries and wraps from the oldest entry, or from -1, to
                    // the newest; with 3 commands and index -1 the sequence is 2, 1, 0, 2.
                    m_commandsIndex = (m_commandsIndex <= 0 ? m_commands.Count : m_commandsIndex) - 1;
                }
                else if (e.KeyCode == Keys.Down)
                {
                    // Down moves to newer entries and wraps to the oldest; with 3 commands, -1
                    // gives 0, and 2 gives 3 % 3 = 0.
                    m_commandsIndex = ++m_commandsIndex % m_commands.Count;
                }
                else
                {
                    // Other keys leave the typed text untouched.
                    return;
                }

                m_command.Text = m_commands[m_commandsIndex];
            }
        }

        /// <summary>
        /// Re-posts itself to the UI thread, then maps backend states to the Run button and status
        /// text; states not listed leave both unchanged.
        /// </summary>
        private void HandleDebugStateChanged(object sender, ZalroVioStateEventArgs e)
        {
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(
                    new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged),
                    new Object[] { sender, e }
                    );

                return;
            }

            switch (e.State)
            {
                case ZalroVioState.TargetRunning:
                    m_statusRunning.Text = STATUS_TARGET_RUNNING;
                    break;
                case ZalroVioState.Terminated:
                    m_Run.Enabled = false;
                    break;
                case ZalroVioState.Error:
                case ZalroVioState.Halted:
                    m_Run.Enabled = false;
                    m_statusRunning.Text = STATUS_TARGET_RUNNING;
                    break;
                case ZalroVioState.Waiting:
                    m_Run.Enabled = true;
                    m_statusRunning.Text = STATUS_READY;
                    break;
            }
        }

        /// <summary>
        /// Detaches from the wrapper and settings events; the new delegate instances still remove
        /// the handlers because delegates compare equal by target and method.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                m_backendWrapper.OnDebugStateChanged
                    -= new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged);
                m_backendWrapper.OnLogChanged
                    -= new EventHandler<CyLogChangedEventArgs>(HandleLogChanged);

                ConsoleWindowSettings.SettingsSaving -=
                    new System.Configuration.SettingsSavingEventHandler(Default_SettingsSaving);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CyConsoleView));
            this.m_Run = new System.Windows.Forms.Button();
            this.m_showConsole = new System.Windows.Forms.CheckBox();
            this.m_link = new System.Windows.Forms.LinkLabel();
            this.m_command = new System.Windows.Forms.TextBox();
            this.m_status = new System.Windows.Forms.StatusStrip();
            this.m_statusRunning = new System.Windows.Forms.ToolStripStatusLabel();
            this.m_console = new System.Windows.Forms.TextBox();
            this.m_status.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_Run
            // 
            resources.ApplyResources(this.m_Run, "m_Run");
            this.m_Run.Name = "m_Run";
            this.m_Run.UseVisualStyleBackColor = true;
            this.m_Run.Click += new System.EventHandler(this.m_Run_Click);
            // 
            // m_showConsole
            // 
            resources.ApplyResources(this.m_showConsole, "m_showConsole");
            this.m_showConsole.Checked = true;
            this.m_showConsole.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_showConsole.Name = "m_showConsole";
            this.m_showConsole.UseVisualStyleBackColor = true;
            this.m_showConsole.CheckedChanged += new System.EventHandler(this.m_showConsole_CheckedChanged);
            // 
            // m_link
            // 
            resources.ApplyResources(this.m_link, "m_link");
            this.m_link.Name = "m_link";
            this.m_link.TabStop = true;
            this.m_link.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.m_link_LinkClicked);
            // 
            // m_command
            // 
            resources.ApplyResources(this.m_command, "m_command");
            this.m_command.Name = "m_command";
            this.m_command.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_command_KeyDown);
            // 
            // m_status
            // 
            this.m_status.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_statusRunning});
            resources.ApplyResources(this.m_status, "m_status");
            this.m_status.Name = "m_status";
            // 
            // m_statusRunning
            // 
            this.m_statusRunning.Name = "m_statusRunning";
            resources.ApplyResources(this.m_statusRunning, "m_statusRunning");
            // 
            // m_console
            // 
            resources.ApplyResources(this.m_console, "m_console");
            this.m_console.Name = "m_console";
            this.m_console.ReadOnly = true;
            // 
            // CyConsoleView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_console);
            this.Controls.Add(this.m_status);
            this.Controls.Add(this.m_command);
            this.Controls.Add(this.m_link);
            this.Controls.Add(this.m_showConsole);
            this.Controls.Add(this.m_Run);
            this.MinimumSize = new System.Drawing.Size(460, 125);
            this.Name = "CyConsoleView";
            this.m_status.ResumeLayout(false);
            this.m_status.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
