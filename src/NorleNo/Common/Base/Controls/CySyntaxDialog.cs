/*
 * A dialog holding a syntax editor with member-list support, plus OK and Cancel buttons. Its
 * properties pass text, font, read-only state and member-list items straight through to the
 * editor. The constructor runs InitializeComponent first, because the editor only exists after it,
 * and then sets wrapping, split and read-only rendering. The editor's Enter event can open the
 * IntelliPrompt list when the matching flag is set.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using NorleNo.Common.Base.Controls;
using ActiproSoftware.SyntaxEditor;
using System.Drawing.Printing;

namespace NorleNo.Common.Base.Controls
{
    public partial class CySyntaxDialog : Base.Controls.CyDialog
    {
        #region Properties

        /// <summary>
        /// Defaults to off; when on, focusing the editor opens its IntelliPrompt list.
        /// </summary>
        private bool m_showIntellisenceOnEnter = false;

        public bool ShowIntellisenceOnEnter
        {
            get { return m_showIntellisenceOnEnter; }
            set { m_showIntellisenceOnEnter = value; }
        }

        #endregion

        #region Constructors

        public CySyntaxDialog()
        {
            InitializeComponent();

            m_textControl.UseDisabledRenderingForReadOnlyMode = true;
            // Wraps text both visually and in the document, and disables splitting so the dialog
            // shows a single view.
            m_textControl.WordWrap = ActiproSoftware.SyntaxEditor.WordWrapType.VisualAndDocument;
            m_textControl.SplitType = ActiproSoftware.SyntaxEditor.SyntaxEditorSplitType.None;
            // The handler reads ShowIntellisenceOnEnter each time the editor gains focus, so the
            // flag can be changed after construction.
            m_textControl.Enter +=new EventHandler(TextControl_Enter);
        }

        #endregion

        #region readonly

        /// <summary>
        /// Read-only state lives on the editor's document. The constructor's disabled-rendering
        /// setting makes a read-only document look disabled.
        /// </summary>
        public bool IsReadonly
        {
            get { return m_textControl.Document.ReadOnly; }
            set { m_textControl.Document.ReadOnly = value; }
        }

        #endregion

        #region Events

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Resize to fix auto layout bug in SyntaxBox
            m_textControl.Size = new Size(m_textControl.Size.Width - 1, m_textControl.Size.Height);
            // Shrinking by one pixel and growing back leaves the size unchanged but forces two
            // resize passes on the editor.
            m_textControl.Size = new Size(m_textControl.Size.Width + 1, m_textControl.Size.Height);
        }

        private void TextControl_Enter(object sender, EventArgs e)
        {
            if (this.ShowIntellisenceOnEnter)
            {
                m_textControl.ShowIntelliPrompt();
            }
        }

        #endregion

        #region Document Text

        public string DocumentText
        {
            get
            {
                return m_textControl.Text;
            }
            set
            {
                m_textControl.Text = value;
            }
        }

        public Font DocumentFont
        {
            get
            {
                return m_textControl.Font;
            }
            set
            {
                m_textControl.Font = value;
            }
        }

        #endregion

        #region Intellisence Data

        /// <summary>
        /// Sets and returns the editor's member-list array; the dialog keeps no copy of its own.
        /// </summary>
        public ActiproSoftware.SyntaxEditor.IntelliPromptMemberListItem[] MemberListData
        {
            set
            {
                this.m_textControl.MemberListData = value;
            }

            get 
            {
                return this.m_textControl.MemberListData; 
            }
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();

                // member list data is disposed externally; this dialog doesn't manage its lifetime
                m_textControl.Dispose();
            }
            base.Dispose(disposing);
        }
        
        #endregion
    }
}
