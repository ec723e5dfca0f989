using System;
using System.ComponentModel;

namespace NorleNo.Common.Base
{
	/// <summary>
	/// Forwards ISynchronizeInvoke calls to a wrapped synchronizer.
	/// </summary>
	public class CyThreadSynchronizer : ISynchronizeInvoke
	{
		private ISynchronizeInvoke m_synchronizer;

		public CyThreadSynchronizer(ISynchronizeInvoke synchronizer)
		{
			m_synchronizer = synchronizer;
		}

        /// <summary>
        /// Asynchronously invokes the given method with the given arg parameters, without waiting for the result.
        /// </summary>
		public void AsyncInvoke(Delegate method, params object[] args)
		{
			// The IAsyncResult is discarded, so the caller cannot wait on this call or collect its
			// result with EndInvoke.
			m_synchronizer.BeginInvoke(method, args);
		}

		public IAsyncResult BeginInvoke(Delegate method, object[] args)
		{
			return m_synchronizer.BeginInvoke(method, args);
		}
		
		public object EndInvoke(IAsyncResult result)
		{
			return m_synchronizer.EndInvoke(result);
		}

		public object Invoke(Delegate method, object[] args)
		{
			return m_synchronizer.Invoke(method, args);
		}

        /// <summary>
        /// True if synchronizer means that we are invoking a thread outside of the main GUI thread.
        /// </summary>
		public bool InvokeRequired
		{
			get
			{
				// With no wrapped synchronizer this reports false, so callers run the work
				// directly.
				return (null != m_synchronizer && m_synchronizer.InvokeRequired);
			}
		}

	}
}
