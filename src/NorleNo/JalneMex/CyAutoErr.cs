using System;
using System.Diagnostics;

namespace NorleNo.JalneMex
{
    /// <summary>
    ///  CyAutoErr simply wraps a .Net exception to allow for the generation, wrapping
    ///  and capture of exceptions in a consistent manner.  The nicities here are that
    ///  the exception source, the exception message, and the exceptions stack trace are
    ///  captured and saved when the exception is created. This is as opposed to being
    ///  referenced when the exception was deeper in the call stack.
    /// </summary>
    /// <remarks>These exceptions are used to pass back errors from CyParserFrontend for automation runs.</remarks>
    [DebuggerDisplay("{ToString()}")]
    public class CyAutoErr : CyAutoMarshalByRefObject
    {
        const string OK_MSG = "Success!";
        const string UNKNOWN_FAILURE_MSG = "Unknown failure.";

        /// <summary>
        /// A common state for success. CyAutoErr must be created with either a message (string) and/or a .Net exception.
        /// </summary>
        public const int ID_OK = 0;
        /// <summary>
        /// A common state for failure. CyAutoErr must be created with either a message (string) and/or a .Net exception.
        /// </summary>
        public const int ID_FAIL = -1;
        /// <summary>
        /// The shared success instance; IsOk and IsNotOk compare against its ErrorId, so any error
        /// built with ID_OK counts as success as well.
        /// </summary>
        static CyAutoErr ERR_OK = new CyAutoErr(ID_OK, null, null, OK_MSG);

        /// <summary>
        /// Create an immutable object for providing feedback used by CyParserFrontend automation APIs.
        /// </summary>
        /// <param name="msg">The outpu message.</param>
        /// <returns>A CyAutoErr object.</returns>
        public CyAutoErr(string msg)
            : this(ID_FAIL, false, 2, null, msg, null)
        {
        }

        /// <summary>
        /// Create an immutable object for providing feedback used by CyParserFrontend automation APIs.
        /// </summary>
        /// <param name="errId">A user defined error ID that accompanys the message. Can be used if the client is displaying error messages.</param>
        /// <param name="msg">The outpu message.</param>
        /// <returns>A CyAutoErr object.</returns>
        public CyAutoErr(int errId, string msg)
            : this(errId, false, null, msg, null)
        {
        }

        /// <summary>
        /// Create an immutable object for providing feedback used by CyParserFrontend automation APIs.
        /// </summary>
        /// <param name="errId">A user defined error ID that accompanys the message. Can be used if the client is displaying error messages.</param>
        /// <param name="captureStack">Should the full-trace at the time of the error be captured.</param>
        /// <param name="msg">The outpu message.</param>
        /// <returns>A CyAutoErr object.</returns>
        public CyAutoErr(int errId, bool captureStack, string msg)
            : this(errId, captureStack, 2, null, msg, null)
        {
        }

        /// <summary>
        /// Create an immutable object for providing feedback used by CyParserFrontend automation APIs.
        /// </summary>
        /// <param name="fmt">The format string for the outpu message.</param>
        /// <param name="args">The arguements for the outpu message.</param>
        /// <returns>A CyAutoErr object.</returns>
        public CyAutoErr(string fmt, params object[] args)
            : this(ID_FAIL, false, 2, null, fmt, args)
        {
        }

        /// <summary>
        /// Create an immutable object for providing feedback used by CyParserFrontend automation APIs.
        /// </summary>
        /// <param name="errId">A user defined error ID that accompanys the message. Can be used if the client is displaying error messages.</param>
        /// <param name="fmt">The format string for the outpu message.</param>
        /// <param name="args">The arguements for the outpu message.</param>
        /// <returns>A CyAutoErr object.</returns>
        public CyAutoErr(int errId, string fmt, params object[] args)
            : this(errId, false, 2, null, fmt, args)
        {
        }

        /// <summary>
        /// Create an immutable object for providing feedback used by CyParserFrontend automation APIs.
        /// </summary>
        /// <param name="errId">A user defined error ID that accompanys the message. Can be used if the client is displaying error messages.</param>
        /// <param name="captureStack">Should the full-trace at the time of the error be captured.</param>
        /// <param name="fmt">The format string for the outpu message.</param>
        /// <param name="args">The arguements for the outpu message.</param>
        /// <returns>A CyAutoErr object.</returns>
        public CyAutoErr(int errId, bool captureStack, string fmt, params object[] args)
            : this(errId, captureStack, 2, null, fmt, args)
        {
        }

        /// <summary>
        /// Create an immutable object for providing feedback used by CyParserFrontend automation APIs.
        /// </summary>
        /// <param name="e">A .Net exception.</param>
        /// <returns>A CyAutoErr object.</returns>
        public CyAutoErr(System.Exception e)
            : this(ID_FAIL, false, 2, e, null, null)
        {
        }

        /// <summary>
        /// Create an immutable object for providing feedback used by CyParserFrontend automation APIs.
        /// </summary>
        /// <param name="errId">A user defined error ID that accompanys the message. Can be used if the client is displaying error messages.</param>
        /// <param name="e">A .Net exception.</param>
        /// <returns>A CyAutoErr object.</returns>
        public CyAutoErr(int errId, System.Exception e)
            : this(errId, false, 2, e, null, null)
        {
        }

        /// <summary>
        /// Create an immutable object for providing feedback used by CyParserFrontend automation APIs.
        /// </summary>
        /// <param name="errId">A user defined error ID that accompanys the message. Can be used if the client is displaying error messages.</param>
        /// <param name="captureStack">Should the full-trace at the time of the error be captured.</param>
        /// <param name="e">A .Net exception.</param>
        /// <returns>A CyAutoErr object.</returns>
        public CyAutoErr(int errId, bool captureStack, System.Exception e)
            : this(errId, captureStack, 2, e, null, null)
        {
        }

        /// <summary>
        /// Create an immutable object for providing feedback used by CyParserFrontend automation APIs.
        /// </summary>
        /// <param name="e">A .Net exception.</param>
        /// <param name="msg">Exception message.</param>
        /// <returns>A CyAutoErr object.</returns>
        public CyAutoErr(System.Exception e, string msg)
            : this(ID_FAIL, false, 2, e, msg, null)
        {
        }

        /// <summary>
        /// Create an immutable object for providing feedback used by CyParserFrontend automation APIs.
        /// </summary>
        /// <param name="errId">A user defined error ID that accompanys the message. Can be used if the client is displaying error messages.</param>
        /// <param name="e">A .Net exception.</param>
        /// <param name="msg">Exception message.</param>
        /// <returns>A CyAutoErr object.</returns>
        public CyAutoErr(int errId, System.Exception e, string msg)
            : this(ID_FAIL, false, 2, e, msg, null)
        {
            // The chained constructor passes ID_FAIL, so the caller's errId has to be written
            // again here or it would be lost.
            m_errId = errId;
        }

        /// <summary>
        /// Create an immutable object for providing feedback used by CyParserFrontend automation APIs.
        /// </summary>
        /// <param name="errId">A user defined error ID that accompanys the message. Can be used if the client is displaying error messages.</param>
        /// <param name="captureStack">Should the full-trace at the time of the error be captured.</param>
        /// <param name="e">A .Net exception.</param>
        /// <param name="msg">Exception message.</param>
        /// <returns>A CyAutoErr object.</returns>
        public CyAutoErr(int errId, bool captureStack, System.Exception e, string msg)
            : this(ID_FAIL, captureStack, 2, e, msg, null)
        {
            // As above, the chained call uses ID_FAIL, and this line restores the errId the caller
            // passed.
            m_errId = errId;
        }

        /// <summary>
        /// Create an immutable object for providing feedback used by CyParserFrontend automation APIs.
        /// </summary>
        /// <param name="e">A .Net exception.</param>
        /// <param name="fmt">The format string for the outpu message.</param>
        /// <param name="args">The arguements for the outpu message.</param>
        /// <returns>A CyAutoErr object.</returns>
        public CyAutoErr(System.Exception e, string fmt, params object[] args)
            : this(ID_FAIL, false, 2, e, fmt, args)
        {
        }

        /// <summary>
        /// Create an immutable object for providing feedback used by CyParserFrontend automation APIs.
        /// </summary>
        /// <param name="errId">A user defined error ID that accompanys the message. Can be used if the client is displaying error messages.</param>
        /// <param name="e">A .Net exception.</param>
        /// <param name="fmt">The format string for the outpu message.</param>
        /// <param name="args">The arguements for the outpu message.</param>
        /// <returns>A CyAutoErr object.</returns>
        public CyAutoErr(int errId, System.Exception e, string fmt, params object[] args)
            : this(errId, false, 2, e, fmt, args)
        {
        }

        /// <summary>
        /// Create an immutable object for providing feedback used by CyParserFrontend automation APIs.
        /// </summary>
        /// <param name="errId">A user defined error ID that accompanys the message. Can be used if the client is displaying error messages.</param>
        /// <param name="captureStack">Should the full-trace at the time of the error be captured.</param>
        /// <param name="e">A .Net exception.</param>
        /// <param name="fmt">The format string for the outpu message.</param>
        /// <param name="args">The arguements for the outpu message.</param>
        /// <returns>A CyAutoErr object.</returns>
        public CyAutoErr(int errId, bool captureStack, System.Exception e, string fmt, params object[] args)
            : this(errId, captureStack, 2, e, fmt, args)
        {
        }

        /// <summary>
        /// Common construction code.  Used internally.
        /// </summary>
        /// <param name="errId">A user defined error ID that accompanys the message. Can be used if the client is displaying error messages.</param>
        /// <param name="captureStack">Should the full-trace at the time of the error be captured.</param>
        /// <param name="stackFramesToSkip">When capturing the full-trace, how many stack frames can be skipped.</param>
        /// <param name="e">A .Net exception.</param>
        /// <param name="fmtOrMsg">Eiher the string format to the accompanying format parameter, or simply a message.</param>
        /// <param name="args">The arguements for the outpu message. Should be null if fmtOrMsg is simply a message.</param>
        protected CyAutoErr(int errId, bool captureStack, int stackFramesToSkip, System.Exception e, string fmtOrMsg, object[] args)
        {
            // Formatting happens only when args is given, so a plain message that contains braces
            // is never run through String.Format.
            if (args != null)
                fmtOrMsg = String.Format(fmtOrMsg, args);

            // With no message, the exception's message is used, and with neither the generic
            // failure text, so Message is never null on this path.
            if (fmtOrMsg == null)
            {
                if (e != null)
                    fmtOrMsg = e.Message;
                else
                    fmtOrMsg = UNKNOWN_FAILURE_MSG;
            }

            m_errId = errId;
            m_exception = e;
            m_msg = fmtOrMsg;

            if (captureStack)
            {
                // Skipping 2 frames drops this constructor and the public constructor that chained
                // to it, so the trace starts at the code that created the error.
                m_trace = new StackTrace(stackFramesToSkip /* skip 2 frames: 0=CyCompilerException.ctor, 1=caller.*/, true /* need stack frame info, ie. file names, line numbers */); ;
            }
        }

        /// <summary>
        /// Internal constructor.  Clients aren't allowed to create without message or exception.
        /// </summary>
        private CyAutoErr()
        {
        }

        /// <summary>
        /// Common construction code.  Used internally.
        /// </summary>
        /// <param name="errId">A user defined error ID that accompanys the message. Can be used if the client is displaying error messages.</param>
        /// <param name="stackTrace">The .Net stacktrace object to associate with the error.</param>
        /// <param name="e">A .Net exception.</param>
        /// <param name="msg">The outpu message.</param>
        /// <returns>A CyAutoErr object.</returns>
        protected CyAutoErr(int errId, StackTrace stackTrace, System.Exception e, string msg)
        {
            // No checking or working around, simply assign
            m_errId = errId;
            // Values are stored as given, so msg may be null here.
            m_trace = stackTrace;
            m_exception = e;
            m_msg = msg;
        }

        /// <summary>
        /// The stack trace of the error. Could be null depending on <c>captureStack</c> parameter passed in to constructors.
        /// </summary>
        public StackTrace StackTrace { get { return m_trace; } }
        /// <summary>
        /// Does this object have a stack trace. Can be used if the Stack trace was not captured and a value for StackTrace property might be null.
        /// </summary>
        public bool HasStackTrace { get { return m_trace != null; } }

        /// <summary>
        /// The exception used to create this error or null.
        /// </summary>
        public System.Exception WrappedException { get { return m_exception; } }
        /// <summary>
        /// If <c>WrappedException</c> is null.  Can be used if a parametrized constructor only specified a message.
        /// </summary>
        public bool HasWrappedException { get { return m_exception != null; } }

        /// <summary>
        /// A user defined error ID that can be used if the client is displaying error messages.
        /// </summary>
        public int ErrorId { get { return m_errId; } }

        /// <summary>
        /// Get the message.
        /// </summary>
        public string Message { get { return m_msg; } }

        /// <summary>
        /// String Conversion.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            // Only the exception's type name is shown, not its message or stack.
            string exception = HasWrappedException ? WrappedException.GetType().ToString() : "null";
            return String.Format("Msg={0} Exp={1} ErrId={2}", Message, exception, ErrorId);
        }

        /// <summary>
        /// Singlton for the OK.
        /// </summary>
        public static CyAutoErr Ok { get { return ERR_OK; } }
        /// <summary>
        /// Singlton for the OK.
        /// </summary>
        public static CyAutoErr OK { get { return Ok; } }

        /// <summary>
        /// Is This Ok?
        /// </summary>
        public bool IsOk { get { return m_errId == ERR_OK.ErrorId; } }
        /// <summary>
        /// Is This Ok?
        /// </summary>
        public bool IsOK { get { return IsOk; } }
        /// <summary>
        /// Is This Not Ok?
        /// </summary>
        public bool IsNotOk { get { return m_errId != ERR_OK.ErrorId; } }
        /// <summary>
        /// Is This Not Ok?
        /// </summary>
        public bool IsNotOK { get { return IsNotOk; } }

        /// <summary>
        /// Test for equality.
        /// </summary>
        /// <param name="obj">Object to test equality to.</param>
        /// <returns>Wether the two are equal.</returns>
        public override bool Equals(object obj)
        {
            // The type test also rejects null, and it fails when obj is a base type of this, so
            // a.Equals(b) and b.Equals(a) can differ across subclasses.
            if (!this.GetType().IsInstanceOfType(obj))
                return false;

            CyAutoErr a = this;
            CyAutoErr b = (CyAutoErr)obj;

            // Object references same
            if (Object.ReferenceEquals(b, null))
                return false;

            // Work down a list of properties as they _should_ be equal for equality
            if (a.m_errId == b.m_errId)
            {
                if (a.m_msg == b.m_msg)
                {
                    // Exceptions and traces are compared by their string forms, with null treated
                    // as empty, so two different exception objects with the same text compare
                    // equal.
                    string aExceptionString = a.m_exception == null ? "" : a.m_exception.ToString();
                    string bExceptionString = b.m_exception == null ? "" : b.m_exception.ToString();
                    if (aExceptionString == bExceptionString)
                    {
                        string aTraceString = a.m_trace == null ? "" : a.m_trace.ToString();
                        string bTraceString = b.m_trace == null ? "" : b.m_trace.ToString();
                        return aTraceString == bTraceString;
                    }
                }
            }
            return false; // okay, something was wrong
        }

        /// <summary>
        /// Hashing.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            string exceptionString = m_exception == null ? "" : m_exception.ToString();
            string traceString = m_trace == null ? "" : m_trace.ToString();
            // m_msg may be null for objects made through CreateFromCyErr, so null hashes as 0.
            return m_errId.GetHashCode() ^ exceptionString.GetHashCode() ^ (m_msg == null ? 0 : m_msg.GetHashCode()) ^ traceString.GetHashCode();
        }

        /// <summary>
        /// Test equality between two objects.
        /// </summary>
        /// <param name="a">Object 1.</param>
        /// <param name="b">Objpect 2.</param>
        /// <returns>Are the objects equal.</returns>
        public static bool operator ==(CyAutoErr a, CyAutoErr b)
        {
            // If both are null, or both are same instance, return true.
            if (Object.ReferenceEquals(a, null))
            {
                if (Object.ReferenceEquals(b, null))
                    return true;

                // A null left side equals only a null right side.
                return false; // no listeds 
            }

            // equals on a will work only for comparing with a CyAutoErr, b is okay with null
            return a.Equals(b);
        }

        /// <summary>
        /// Test inequality between two objects.
        /// </summary>
        /// <param name="a">Object 1.</param>
        /// <param name="b">Object 2.</param>
        /// <returns>Are the objects different?</returns>
        public static bool operator !=(CyAutoErr a, CyAutoErr b)
        {
            // If both are null, or both are same instance, return true.
            if (Object.ReferenceEquals(a, null))
            {
                // Mirrors operator ==: two nulls are equal, so they are not different.
                if (Object.ReferenceEquals(b, null))
                    return false;

                return true; // if b isn't null its different
            }

            // equals on a will work only for comparing with a CyAutoErr, b is okay with null
            return !a.Equals(b);
        }

        /// <summary>
        /// Creates a CyAutoErr based on the properties of an existing CyErr.
        /// </summary>
        /// <param name="errId">The ErrID.</param>
        /// <param name="stackTrace">The .Net stackTrace to attach to the </param>
        /// <param name="exception">Additional exception object, not likely to be used.</param>
        /// <param name="msg">The message.</param>
        /// <returns>CyAutoErr</returns>
        public static CyAutoErr CreateFromCyErr(int errId, System.Diagnostics.StackTrace stackTrace, Exception exception, string msg)
        {
            // Wraps a CyErr's fields without filling in a default message, unlike the public
            // constructors.
            return new CyAutoErr(errId, stackTrace, exception, msg);
        }

        // Private Member Variables
        private Exception m_exception;
        private string m_msg;
        private StackTrace m_trace;
        /// <summary>
        /// Starts at ID_FAIL so the private default constructor never produces an object that reads
        /// as OK.
        /// </summary>
        private int m_errId = ID_FAIL; // Initialize errId to genneral fail so that all uses of private ctors pre-initialize to a state that should be changed.
    }

    /// <summary>
    /// Contains the message that needs to be displayed in the status bar as a result of the progress of the Automation 
    /// plug-in.
    /// </summary>
    public class CyAutoStsBarInfo
    {
        /// <summary>
        /// Message to the client
        /// </summary>
        public string Message { get; protected set; }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="msg">Message contained in the object.`</param>
        public CyAutoStsBarInfo(string msg)
        {
            // The message is stored as given; a null message is not replaced.
            Message = msg;
        }
    }
}
