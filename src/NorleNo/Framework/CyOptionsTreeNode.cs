using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NorleNo.Framework
{
    /// <summary>
    /// A node of a <see cref="CyOptionsControl"/>
    /// </summary>
    public class CyOptionsTreeNode : TreeNode
    {
        [NonSerialized]
        private ICyOptionsControl m_control;

        /// <summary>
        /// Called when this node has cause it's associated control to signal it's dirty
        /// </summary>
        public event EventHandler Dirty
        {
            // Adding a handler swaps in a combined delegate with compare-and-swap, retrying until
            // no other thread changed the field in between, so two concurrent subscriptions cannot
            // drop each other.
            add
            {
                EventHandler eventCopy = this.ev;
                EventHandler eventCopy2;
                do
                {
                    eventCopy2 = eventCopy;
                    EventHandler value2 = (EventHandler)Delegate.Combine(eventCopy2, value);
                    eventCopy = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.ev, value2, eventCopy2);
                }
                while (eventCopy != eventCopy2);
            }
            // Removing mirrors the add loop, so a removal racing with an add keeps both changes.
            remove
            {
                EventHandler eventCopy = this.ev;
                EventHandler eventCopy2;
                do
                {
                    eventCopy2 = eventCopy;
                    EventHandler evt = (EventHandler)Delegate.Remove(eventCopy2, value);
                    eventCopy = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.ev, evt, eventCopy2);
                }
                while (eventCopy != eventCopy2);
            }
        }

        private EventHandler ev;

        /// <summary>
        /// The <see cref="ICyOptionsControl"/> associated with this node.
        /// This may be null.
        /// </summary>
		public ICyOptionsControl OptionsControl
        {
            get { return m_control; }
			// Moving the subscription here means a node never stays subscribed to a control it no
			// longer holds. Setting the same control again does nothing, so its handler is never
			// attached twice.
			internal set 
            {
				if( value != m_control )
				{
					if( m_control != null )
						m_control.Dirty -= HandleDirty;
					
					m_control = value;

					if( m_control != null )
						m_control.Dirty += HandleDirty;
				}
            }
        }

		/// <summary>
		/// Contains the help information for this node
		/// </summary>
		public string Help
		{
			get;
			set;
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="text">Name of the node</param>
        /// <param name="help">Help</param>
		public CyOptionsTreeNode(string text, string help)
            : base(text)
		{
			Help = help;
		}

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="text">Name of the node</param>
        /// <param name="control">An <see cref="ICyOptionsControl"/> that will display a property view for this node</param>
        /// <param name="help">Help</param>
		public CyOptionsTreeNode(string text, ICyOptionsControl control, string help)
			: this(text, help)
        {
            // Going through the setter, not the field, is what subscribes this node to the
            // control's Dirty event.
            OptionsControl = control;
			Help = help;
        }

		/// <summary>
		/// Re-raises the control's Dirty event with this node as sender, so listeners learn which
		/// tree node changed. The handler is read into a local first so a concurrent unsubscribe
		/// cannot null it between the check and the call.
		/// </summary>
		private void HandleDirty(object sender, EventArgs e)
		{
			EventHandler handler = ev;
			if (handler != null)
				handler(this, e);
		}
    }
}
