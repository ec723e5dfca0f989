/*
 * Shows the current frame's arguments followed by its locals while the debugged target is stopped.
 * Each update reads both lists from the backend and compares the joined names with the cached
 * m_vars. A different list rebuilds every row, and an identical one only refreshes values. No
 * state change clears the cache here, so a rebuild happens only on the first stopped update or
 * when the name list differs.
 */
using System;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Debugger.Properties;
using NorleNo.JalneMex;

namespace NorleNo.Common.Debugger
{
    public class CyLocalsView : CyVariableView
    {
        /// <summary>
        /// Argument names then local names that the rows were built from, in row order; null until
        /// the first stopped update.
        /// </summary>
        private string[] m_vars;

        /// <summary>
        /// Constructor
        /// </summary>
        public CyLocalsView(CyBackendWrapper backendWrapper, CyStsMsgMgr msgMgr)
            : base(backendWrapper, msgMgr)
        {
            AddHelp(@"Debugger/Locals_Window.htm");
            ExternalizeStrings();
        }

        protected override CyVariableWindowSettings WindowDisplaySettings
        {
            get { return CyApp.AquireSettings<CyLocalsWindowSettings>(); }
        }

        /// <summary>
        /// The comparison is order-sensitive and reports a change when the lengths differ or any
        /// position holds another name. For example, cached [x, y] against new [x, y, z] fails the
        /// length test, and [y, x] differs at index 0.
        /// </summary>
        private bool StackChanged(string[] nStack)
        {
            if (nStack.Length != m_vars.Length)
            {
                return true;
            }

            for (int i = 0; i < nStack.Length; i++)
            {
                if (nStack[i] != m_vars[i])
                {
                    return true;
                }
            }

            return false;
        }

        protected override void UpdateDisplay()
        {
            SuspendUpdate();

            UpdateNodeStyles(m_tree.Rows, WindowDisplaySettings.PlainText);

            Enabled = m_backendWrapper.RunStatus == CyAutoDbgRunState.EN_DBG_STOPPED;
            m_message.Visible = !Enabled;

            if (Enabled)
            {
                // Create every time
                string[] locals = m_backendWrapper.Locals;
                string[] args = m_backendWrapper.Arguments;

                // Arguments fill the first args.Length slots and locals follow them; with 2
                // arguments and 3 locals, vars has 5 entries, with arguments at 0-1 and locals at
                // 2-4.
                string[] vars = new string[locals.Length + args.Length];
                Array.Copy(args, 0, vars, 0, args.Length);
                Array.Copy(locals, 0, vars, args.Length, locals.Length);

                // The null test runs first, so StackChanged never reads a null cache.
                if ((m_vars == null) || StackChanged(vars))
                {
                    // Create all items
                    m_vars = vars;

                    // Old rows are removed first, since the new list may be shorter or in a
                    // different order.
                    m_tree.Rows.Clear();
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

        protected override ContextMenuStrip LayoutMenuStrip()
        {
            // "-" entries become separators in the strip.
            return new ContextMenuStrip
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
                // Detaches the base view's items before base disposal, because a ToolStrip
                // disposes the items it still holds.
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
