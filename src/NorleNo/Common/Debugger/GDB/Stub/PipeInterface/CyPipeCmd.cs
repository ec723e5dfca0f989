using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger.GDB.Stub.PipeInterface
{
    /// <summary>
	/// Base class for command messages.
	/// </summary>
    public abstract class CyPipeCmd
    {
        #region Variables
        /// <summary>
		/// A call back for when the thread finished.
		/// </summary>
        protected CommandFinished m_cb;
        /// <summary>
        /// Set only by the string constructor; stays null for commands built from a callback.
        /// </summary>
        protected string m_cmdString;
        protected byte[] m_result;
#endregion

        #region Constructors
        protected CyPipeCmd(string cmd)
        {
            m_cmdString = cmd;
            // ResultData stays null until a subclass's ParseReply fills it.
            m_result = null;
        }

        protected CyPipeCmd(CommandFinished cb)
        {
            m_cb = cb;
            m_result = null;
        }
#endregion

        #region Callbacks
        public delegate void CommandFinished(CyPipeCmd cmd, CyErr err);
		#endregion

        #region Properties
		/// <summary>
		/// For user commands this returns the raw text
		/// of the command.
		/// </summary>
        public string CommandString
        {
            get { return m_cmdString; }
        }

        public byte[] ResultData
        {
            get { return m_result; }
        }
#endregion

        #region Methods
        /// <summary>
        /// Receives either the reply text or an error and must cope with both.
        /// </summary>
        public abstract void ParseReply(CyRsltOrErr<string> result);

        internal abstract void Execute(CyGdbRspInterface gdbIf, CyTargetInterface target);
        #endregion
    }

    /// <summary>
    /// Class to encapsulate the process of sending a command to modus to read back a piece of data and
    /// then processing the result.
    /// </summary>
    public abstract class CyPipeCmd<Tdata, Tclient> : CyPipeCmd
    {
        #region Variables
        /// <summary>
        /// Called with the parsed data and m_clientData when the reply has been handled.
        /// </summary>
        protected ReturnedDataReply<Tdata, Tclient> m_callback;
        /// <summary>
        /// Optional data provided by the client that is passed-in to the callback.
        /// </summary>
        protected Tclient m_clientData = default(Tclient);
#endregion

        #region Constructors
        protected CyPipeCmd(string cmd, ReturnedDataReply<Tdata, Tclient> cb, Tclient clientData)
            : base(cmd)
        {
            m_callback = cb;
            m_clientData = clientData;
        }

        /// <summary>
        /// The callback-only form leaves the command string, the typed callback and the client data
        /// unset.
        /// </summary>
        protected CyPipeCmd(CommandFinished cb) : base(cb) { }
#endregion
    }
}
