using System;

using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;

namespace NorleNo.Framework
{
    /// <summary>
    /// Implements the EventArgs class for a clicked event on a toolbar
    /// </summary>
    public class CyCommandClickedEventArgs : EventArgs
    {
        TabbedMdiWindow m_focusedDocument;
        CyCommandID m_commandID;
        bool m_handled;
        BarCommandLink m_link;
        BarCommand m_cmd;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="command">Command of the toolbar receiving the clicked event</param>
        /// <param name="commandLink">Command Link of the toolbar receiving the clicked event</param>
        /// <param name="focusDocument">Currently focused document when the clicked event occurred</param>
        /// <param name="id">ID associated with the command</param>
        public CyCommandClickedEventArgs(BarCommand command, BarCommandLink commandLink, TabbedMdiWindow focusDocument, CyCommandID id)
        {
            m_focusedDocument = focusDocument;
            m_commandID = id;
            // Starts unhandled; a receiver sets Handled to true to claim the click.
            m_handled = false;
            m_link = commandLink;
            m_cmd = command;
        }

        /// <summary>
        /// The current focused MDIWindow when the click occurred.  This may be null.
        /// </summary>
        public TabbedMdiWindow FocusedDocumentWindow
        {
            get { return m_focusedDocument; }
        }

        /// <summary>
        /// Unique ID associated with the command that was clicked
        /// </summary>
        public CyCommandID CommandID
        {
            get { return m_commandID; }
        }

        /// <summary>
        /// Flag signaling whether the command was handled or not
        /// </summary>
        public bool Handled
        {
            get { return m_handled; }
            set { m_handled = value; }
        }

        /// <summary>
        /// The toolbar link that was clicked, as passed to the constructor.
        /// </summary>
        public BarCommandLink CommandLink
        {
            get { return m_link; }
        }

        /// <summary>
        /// The toolbar command that was clicked, as passed to the constructor.
        /// </summary>
        public BarCommand Command
        {
            get { return m_cmd; }
        }
    }
}
