/*
 * Tells text set by code apart from text typed by the user. InternallySetText raises a flag around
 * the Text assignment, so the resulting OnTextChanged does not mark UserEnteredText. Every text
 * change also runs the overridable IsTextValid, and raises TextChangedAndIsValid when it passes.
 * Subclasses supply the validation and may refuse changes to the flag.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.GUI
{
    public class CyUserEnteredTextTrackedTextBox : TextBox
    {
        /// <summary>
        /// Only ever set to true in this class, so it stays true unless a subclass resets it
        /// through the protected setter.
        /// </summary>
        private bool m_userTypedTexted;
        private bool m_internallySettingText;

        public virtual bool UserEnteredText
        {
            get
            {
                return m_userTypedTexted;
            }
            protected set
            {
                m_userTypedTexted = value;
            }
        }

        private bool InternallySettingText
        {
            get
            {
                return m_internallySettingText;
            }
            set
            {
                m_internallySettingText = value;
            }
        }

        protected void InternallySetText(string text)
        {
            InternallySettingText = true;

            // Assigning a different Text raises OnTextChanged synchronously while the flag is
            // still set, which keeps this change from counting as typing.
            Text = text;

            InternallySettingText = false;
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (!InternallySettingText)
            {
                // Goes through the virtual property, so a subclass override can ignore it.
                UserEnteredText = true;
            }

            CyErr err;
            // The error is discarded here. The custom event fires only for valid text, while
            // base.OnTextChanged still raises TextChanged for any text.
            if (IsTextValid(out err))
            {
                OnTextChangedAndIsValid(EventArgs.Empty);
            }

            base.OnTextChanged(e);
        }

        private readonly Object m_lock = new Object();
        private event EventHandler m_textChangedAndIsValid;
        public event EventHandler TextChangedAndIsValid
        {
            add
            {
                // The same lock is passed to RaiseEvent, so adding, removing and raising handlers
                // are serialized.
                lock (m_lock)
                {
                    m_textChangedAndIsValid += value;
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_textChangedAndIsValid -= value;
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1030:UseEventsWhereAppropriate", Justification="Standard Event Handling Syntax")]
        protected virtual void OnTextChangedAndIsValid(EventArgs e)
        {
            CyBasic.RaiseEvent(m_textChangedAndIsValid, this, e, m_lock);
        }

        /// <summary>
        /// By default any text is accepted, with CyErr.OK.
        /// </summary>
        protected virtual bool IsTextValid(out CyErr err)
        {
            err = CyErr.OK;
            return true;
        }
    }
}
