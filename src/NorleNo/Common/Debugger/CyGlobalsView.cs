/*
 * Shows global variables in a tree while the debugged target is stopped. The name list is read
 * from the backend once and cached in m_vars, and later updates only refresh the existing rows.
 * When debugging stops or ends, the cache and rows are dropped, so the next update builds them
 * again. A state change arriving off the thread manager's thread is re-posted to that thread
 * before the tree is touched.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Debugger.Properties;
using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    public class CyGlobalsView : CyVariableView
    {
        /// <summary>
        /// Global names the current rows were built from, in row order; null means no rows have
        /// been built yet.
        /// </summary>
        private string[] m_vars;

        public CyGlobalsView(CyBackendWrapper backendWrapper, CyStsMsgMgr msgMgr)
            : base(backendWrapper, msgMgr)
        {
            AddHelp(@"Debugger/Locals_Window.htm");
            ExternalizeStrings();
        }

        protected override CyVariableWindowSettings WindowDisplaySettings
        {
            // Settings come from the globals-specific settings type, so this window's display
            // options are kept apart from other variable windows.
            get { return CyApp.AquireSettings<CyGlobalsWindowSettings>(); }
        }

        protected override void HandleDebugStateChanged(object sender, ZalroVioStateEventArgs args)
        {
            // Re-posts the same call asynchronously to the thread manager's thread and returns, so
            // the rows are only changed on that thread.
            if (m_backendWrapper.ThreadManager.InvokeRequired)
            {
                m_backendWrapper.ThreadManager.AsyncInvoke(new EventHandler<ZalroVioStateEventArgs>(HandleDebugStateChanged), sender, args);
                return;
            }

            if ((args.State == ZalroVioState.DebugStopped) || (args.State == ZalroVioState.NotDebugging))
            {
                // Clearing both the cache and the rows makes the next stopped update rebuild from
                // a fresh Globals list; every other state goes to the base class.
                m_vars = null;
                m_tree.Rows.Clear();
                return;
            }

            base.HandleDebugStateChanged(sender, args);
        }

        protected override void UpdateDisplay()
        {
            SuspendUpdate();

            UpdateNodeStyles(m_tree.Rows, WindowDisplaySettings.PlainText);

            // Values are read only while the target is stopped; in any other run state the tree is
            // disabled and the message is shown instead.
            Enabled = m_backendWrapper.RunStatus == CyAutoDbgRunState.EN_DBG_STOPPED;
            m_message.Visible = !Enabled;

            if (Enabled)
            {
                if (m_vars == null)
                {
                    // Create all items
                    m_vars = m_backendWrapper.Globals;

                    foreach (string name in m_vars)
                    {
                        CyTableViewRow row = CreateRow(name, false, IMAGE_VARIABLE);
                        m_tree.Rows.Add(row);
                        GetVariableData(name, row);
                    }
                }
                else
                {
                    // Just refresh items
                    foreach (CyTableViewRow row in m_tree.Rows)
                    {
                        RefreshRow(row);
                    }
                }
            }
            else
            {
                m_message.Text = zalrovioviewmsg.generic_unavailable_running;
            }

            AllowResumeUpdate();
        }

        protected override System.Windows.Forms.ContextMenuStrip LayoutMenuStrip()
        {
            // A "-" entry becomes a separator in the strip; the other entries are items declared
            // by the base view.
            return new System.Windows.Forms.ContextMenuStrip
            {
                Items = {
                            m_copy, "-", 
                            m_edit_value, m_add_watchpoint_display,
                            m_select_all, "-", 
                            m_radix_display, "-",
                            m_expand_children, m_collapse_parent
                        }
            };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Takes the base view's items out of the tree's menu before base disposal, because
                // a ToolStrip disposes the items it still contains when it is disposed.
                m_tree.ContextMenuStrip.Items.Remove(m_copy);
                m_tree.ContextMenuStrip.Items.Remove(m_select_all);
                m_tree.ContextMenuStrip.Items.Remove(m_radix_display);
                m_tree.ContextMenuStrip.Items.Remove(m_add_watchpoint_display);
                m_tree.ContextMenuStrip.Items.Remove(m_edit_value);
                m_tree.ContextMenuStrip.Items.Remove(m_expand_children);
                m_tree.ContextMenuStrip.Items.Remove(m_collapse_parent);
            }
            base.Dispose(disposing);
        }
    }
}
