using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Lifetime;


namespace NorleNo.Common.Base {
	/// <summary>
	/// A remotable abstract class that you can establish a 'continuous',
	/// heavyweight event object to propagate messaging throughout the
	/// application.  Meant to be inherited from in each process.
	/// </summary>
	public abstract class AbstractServer : MarshalByRefObject {
		/// <summary>
		/// This is the main logic pathway of the abstract server, its
		/// the event way into the server itself, packing whatever string
		/// it is given into an event arg that implementers can use on
		/// the other end.
		/// </summary>
		/// <param name="what">String, possibly useful info.</param>
		/// <returns>Miscellaneous information string, ignore by default.</returns>
		public abstract string Submit(string what);
		/// <summary>
		/// Subscribers across processes receive this event through proxies, since the server
		/// derives from MarshalByRefObject.
		/// </summary>
		public abstract event RemoteEventHandler RemoteEvent;
	}
	/// <summary>
	/// Abstract RemoteEvent instance that accepts and parses messages from a server
	/// instance and implements its InternalCallback.
	/// </summary>
	public abstract class AbstractBroadcastedMessageEventSink:MarshalByRefObject {
		/// <summary>
		/// Here we use the callback to call the propert, app-specific callback
		/// in which other plugins and/or the shell will implement.
		/// </summary>
		/// <param name="str">Possibly useful string to broadcast.</param>
		protected abstract void InternalCallback(string str);

		/// <summary>
		/// Of course you don't and should implement this for you, its really the only
		/// logical one to implement anyway.
		/// </summary>
		/// <param name="str">Passed in from the server when the server decides to broadcast.  It's what it is.</param>
		public void RemoteEventCallback(string str) {
			// The sink is MarshalByRefObject, so a server in another process calls this method by
			// reference and the callback runs in the sink's own process; the public method is the
			// only entry point to the protected callback.
			InternalCallback(str);
		}
	}

	/// <summary>
	/// The server's event: the broadcast text goes to each sink's RemoteEventCallback.
	/// </summary>
	public delegate void RemoteEventHandler(string str);
}
