using System;
using System.Collections.Generic;
using NorleNo.Common.Base.Controls;
using ActiproSoftware.SyntaxEditor;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Table cell whose in-place editor shows a completion list when it gets focus; subscribers to
    /// MemberListDisplaying can supply the list items.
    /// </summary>
    public class CyTableViewEnhancedTextCell : CyTableViewTextCell, ICyTableViewEditingCell
    {
        public CyTableViewEnhancedTextCell(bool spansAllColumns) : base(spansAllColumns) { }

        public CyTableViewEnhancedTextCell(bool spansAllColumns, string text) : base(spansAllColumns, text) { }

        #region ICyTabelViewEditingCell Members

        /// <summary>
        /// Each call builds a new editor seeded with the cell's current Text, so edits start from
        /// the stored value.
        /// </summary>
        ICyTabelViewEditingControl ICyTableViewEditingCell.CreateEditingControl()
        {
            CyEnhancedEditingControl control = new CyEnhancedEditingControl(this, Text);
            return control;
        }

        #endregion

        /// <summary>
        /// Defines the cell level editing control. The editing control is used
        /// when an actual edit is taking place.
        /// </summary>
        private class CyEnhancedEditingControl : CyDGVLargeTextEditingControl, ICyTabelViewEditingControl
        {
            private CyTableViewEnhancedTextCell m_cell;
            /// <summary>
            /// Stays true only while the constructor assigns the initial text, so that assignment
            /// does not mark the cell dirty.
            /// </summary>
            private readonly bool m_initializing = true;

            // constructor
            public CyEnhancedEditingControl(CyTableViewEnhancedTextCell cell, string initialValue) : base()
            {
                m_cell = cell;

                // Must come before m_initializing is cleared; setting Text raises OnTextChanged,
                // and the flag keeps this first change from reporting the cell as dirty.
                Text = initialValue;
                m_initializing = false;
            }

            #region Property Overrides

            // overridden due to timing causes of a cell binding errors when data changes to new text (eg entering a value)
            protected override void OnTextChanged(EventArgs e)
            {
                // Only edits made after construction mark the owning table's current cell dirty,
                // and this happens before the base handlers run.
                if (!m_initializing)
                    m_cell.OwningTable.NotifyCurrentCellDirty(true);

                base.OnTextChanged(e);
            }

            #endregion

            #region event overrides

            /// <summary>
            /// Occurs when the control gets focus and displays the param name
            /// list.
            /// </summary>
            /// <param name="e">Event arguments.</param>
            protected override void OnTextControlGotFocus(EventArgs e)
            {
                // Display the IntelliPrompt member list (if it is not already displayed)
                if (!IntellisenceListVisible)
                {
                    // allow anyone who is interested to add additional completion items
                    CyTVEnhancedTextCellEventArgs args = new CyTVEnhancedTextCellEventArgs(m_cell);
                    // Subscribers get a chance to fill the list first; if none sets Handled, the
                    // list data is cleared rather than left over from the last focus.
                    m_cell.OnMemberListDisplaying(args);
                    if (args.Handled)
                    {
                        MemberListData = args.MemberListData;
                    }
                    else
                    {
                        MemberListData = null;
                    }
                    // The whole text is selected before the prompt opens, so picking an item or
                    // typing replaces the old value.
                    SelectAll();
                    ShowIntelliPrompt();
                }
                // Notify the base class
                base.OnTextControlGotFocus(e);
            }

            #endregion

            #region ICyTabelViewEditingCell Members

            /// <summary>
            /// Clipboard commands do nothing in this editor, and the matching Can* properties
            /// always return false, so callers should not offer them.
            /// </summary>
            public void Copy()
            {
            }

            public bool CanCopy
            {
                get { return false; }
            }

            public void Cut()
            {
            }

            public bool CanCut
            {
                get { return false; }
            }

            public void Paste()
            {
            }

            public bool CanPaste
            {
                get { return false; }
            }

            // EditingControl returns "this"
            public System.Windows.Forms.Control EditingControl
            {
                get{ return this;}
            }

            /// <summary>
            /// Applies row specific style to the editing control.
            /// </summary>
            /// <param name="style">Row style to apply.</param>
            public void ApplyCellStyleToEditingControl(CyTableViewStyle style)
            {
                Font = style.Font;
                BackColor = style.BackColor;
                ForeColor = style.ForeColor;
                Padding = style.Padding;
                // The border is always removed whatever the style says, so the editor sits flush
                // inside the cell.
                BorderStyle = System.Windows.Forms.BorderStyle.None;
            }

            /// <summary>
            /// Prepares the specific editing control for editing.
            /// </summary>
            /// <param name="selectAll">Should the editing control select all its content?</param>
            public void PrepareEditingControlForEdit(bool selectAll)
            {
                if (selectAll)
                    SelectAll();
            }

            /// <summary>
            /// Gets or sets the formatted value within the cell.
            /// </summary>
            public object EditingControlFormattedValue
            {
                get { return Text; }
                // A null value throws here, because ToString is called without a check.
                set { Text = value.ToString(); }
            }

            /// <summary>
            /// Explicit implementation that forwards to the editor's own SelectAll.
            /// </summary>
            void ICyTabelViewEditingControl.SelectAll()
            {
                SelectAll();
            }

            #endregion
        }

        #region member list

        /// <summary>
        /// Provides data for a member list displaying event.
        /// </summary>
        public class CyTVEnhancedTextCellEventArgs : EventArgs
        {
            CyTableViewEnhancedTextCell m_cell;
            /// <summary>
            /// Defaults to false, which makes the editor clear its member list.
            /// </summary>
            bool m_handled = false;
            IntelliPromptMemberListItem[] m_listData = null;

            public CyTVEnhancedTextCellEventArgs(CyTableViewEnhancedTextCell cell)
            {
                m_cell = cell;
            }

            #region Property

            /// <summary>
            /// True to indicate that the member list was handled; false to have the
            /// owner determine the completions.
            /// </summary>
            public bool Handled
            {
                get { return m_handled; }
                set { m_handled = value; }
            }

            public IntelliPromptMemberListItem[] MemberListData
            {
                get { return m_listData; }
                set { m_listData = value; }
            }

            public CyTableViewEnhancedTextCell Cell
            {
                get { return m_cell; }
                set { m_cell = value; }   
            }

            #endregion


        }

        #endregion

        #region Events

        /// <summary>
        /// Backing delegate for the private event; OnMemberListDisplaying invokes this field
        /// directly.
        /// </summary>
        private EventHandler<CyTVEnhancedTextCellEventArgs> m_memberListDisplayingHandler;

        /// <summary>
        /// the event wrapper here is done to cut down on lock objects
        /// </summary>
        private event EventHandler<CyTVEnhancedTextCellEventArgs> m_memberListDisplaying
        {
            add
            {
                EventHandler<CyTVEnhancedTextCellEventArgs> oldHandler; 
                EventHandler<CyTVEnhancedTextCellEventArgs> assumedHandler = this.m_memberListDisplayingHandler;   
                // Lock-free update: the combined delegate is stored only if the field still holds
                // the value that was read, and otherwise the loop retries with the newer value.
                do
                {
                    oldHandler = assumedHandler;
                    EventHandler<CyTVEnhancedTextCellEventArgs> newHandler = (EventHandler<CyTVEnhancedTextCellEventArgs>)System.Delegate.Combine(oldHandler, value);
                    assumedHandler = System.Threading.Interlocked.CompareExchange<EventHandler<CyTVEnhancedTextCellEventArgs>>(ref this.m_memberListDisplayingHandler, newHandler, oldHandler);
                }
                while (assumedHandler != oldHandler);
            }
            remove
            {
                EventHandler<CyTVEnhancedTextCellEventArgs> oldHandler;
                EventHandler<CyTVEnhancedTextCellEventArgs> assumedHandler = this.m_memberListDisplayingHandler;
                do
                {
                    // Same compare-and-swap retry as in add; removing a handler that was never
                    // added leaves the delegate unchanged.
                    oldHandler = assumedHandler;
                    EventHandler<CyTVEnhancedTextCellEventArgs> newHandler = (EventHandler<CyTVEnhancedTextCellEventArgs>)System.Delegate.Remove(oldHandler, value);
                    assumedHandler = System.Threading.Interlocked.CompareExchange<EventHandler<CyTVEnhancedTextCellEventArgs>>(ref this.m_memberListDisplayingHandler, newHandler, oldHandler);
                }
                while (assumedHandler != oldHandler);
            }
        }

        private readonly object m_lock = new object();

        /// <summary>
        /// Occurs when the member list for the editor is about to be displayed.
        /// </summary>
        public event EventHandler<CyTVEnhancedTextCellEventArgs> MemberListDisplaying
        {
            add
            {
                // The public accessors also take m_lock, so changes go through both the lock and
                // the compare-and-swap loop.
                lock (m_lock)
                {
                    m_memberListDisplaying += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_memberListDisplaying -= value;
                }
            }
        }

            /// <summary>
        /// Raises the <see cref="MemberListDisplaying"/> event.
        /// </summary>
        /// <param name="e">An <see cref="CyTVEnhancedTextCellEventArgs"/> that contains the event data.</param>
        protected virtual void OnMemberListDisplaying(CyTVEnhancedTextCellEventArgs e)
        {
            CyBasic.RaiseEvent(this.m_memberListDisplayingHandler, this, e);
        }

    #endregion
    }
}
