using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
  /// <summary>
  /// Represents "success" or an error condition. Supports explicit error code,
  /// error messaging, capturing exceptions and corresponding stack traces.
  /// 
  /// Once constructed, can't be changed. 
  /// 
  /// Intended to be used similar to error/status code. The exact construction
  /// is dependent on message system and only the runtime environment should care
  /// about it. 
  /// 
  /// For example, the runtime might be communicating across domains, and error
  /// would need to be serialized in a format that the other side understands, first.
  /// So the expected usage is for the runtime to wrap the serialized object
  /// into a CyErr containing the error.
  /// 
  /// Functions should return CyErr to indicate overall success/failure.
  /// </summary>
  [DebuggerDisplay("Message = {Message}")]
  public class CyErr
  {
    // Canned Responses
    static private CyErr m_ok = new CyErr(0, null, null, m_okMsg);
    /// <summary>
    /// The static field m_ok is initialised with this constant; a const is substituted at compile
    /// time, so the canned Ok instance gets "Success!" even though this declaration appears after
    /// it.
    /// </summary>
    private const string m_okMsg = "Success!";
    private const string m_unknownFailureMsg = "Unknown failure.";

    /// <summary>
    /// Common error code for success response.
    /// </summary>
    public const Int32 ID_OK = 0;

    /// <summary>
    /// Common error code to indicate error. <seealso cref="ErrorId">ErrorId</seealso>
    /// </summary>
    public const Int32 ID_FAIL = -1;

    /// <summary>
    /// These fields are assigned only in constructors, so an instance never changes after
    /// construction.
    /// </summary>
    private Exception m_exception;
    private string m_msg;
    /// <summary>
    /// Defaults to failure, so the private parameterless constructor yields an error, never
    /// success.
    /// </summary>
    private Int32 m_errId = ID_FAIL;
    private StackTrace m_trace;

    /// <summary>
    /// Private and unused here; only the protected constructors assign the message.
    /// </summary>
    CyErr()
    {
    }
    /// <summary>
    /// Creates an error instance with an error message, where <see cref="ErrorId">ErrorId</see>=-1. Stack trace is not captured.
    /// </summary>
    public CyErr( string msg )
      : this( ID_FAIL, false, 2, null, msg, null )
    {
    }
    /// <summary>
    /// Creates an error instance with an error message, where <see cref="ErrorId">ErrorId</see>=errId. Stack trace is not captured.
    /// </summary>
    public CyErr( Int32 errId, string msg )
      : this( errId, false, null, msg, null )
    {
    }
    /// <summary>
    /// Creates an error instance with an error message, where <see cref="ErrorId">ErrorId</see>=errId, and optionally captures the stack trace of the function invoking this constructor.
    /// </summary>
    public CyErr( Int32 errId, bool captureStack, string msg )
      : this( errId, captureStack, 2, null, msg, null )
    {
    }

    /// <summary>
    /// Creates an error instance with a formatted msg and default error Id, where <see cref="ErrorId">ErrorId</see>=-1 and stack trace is not captured.
    /// For example, string.Format will be called to format msg with args and msg 
    /// format has to conform to that expected by string.Format.
    /// </summary>
    public CyErr( string fmt, params object[] args )
      : this( ID_FAIL, false, 2, null, fmt, args )
    { }

    /// <summary>
    /// Creates an error instance with a formatted msg where <see cref="ErrorId">ErrorId</see>=errId, and stack trace is not captured.
    /// For example, string.Format will be called to format msg with args and msg 
    /// format has to conform to that expected by string.Format.
    /// </summary>
    public CyErr( Int32 errId, string fmt, params object[] args )
      : this( errId, false, 2, null, fmt, args )
    {
    }

    /// <summary>
    /// Creates an error instance with a formatted msg where <see cref="ErrorId">ErrorId</see>=errId, and optionally captures the stack trace of the function invoking this constructor.
    /// For example, string.Format will be called to format msg with args and msg 
    /// format has to conform to that expected by string.Format.
    /// </summary>
    public CyErr( Int32 errId, bool captureStack, string fmt, params object[] args )
      : this( errId, captureStack, 2, null, fmt, args )
    {
    }




    /// <summary>
    /// Creates an error instance with the message encapsulated in the given exception, where <see cref="ErrorId">ErrorId</see>=-1.
    /// Null is an invalid parameter (unlike the other overload constructors), as a valid exception is required.
    /// Stack trace is not captured, as it's already known in the given exception.
    /// </summary>
    public CyErr( Exception e )
      : this( ID_FAIL, false, 2, e, null, null )
    {
    }

    /// <summary>
    /// Creates an error instance with the message encapsulated in the given exception, where <see cref="ErrorId">ErrorId</see>=errId.
    /// Null is an invalid parameter (unlike the other overload constructors), as a valid exception is required.
    /// Stack trace is not captured, as it's already known in the given exception.
    /// </summary>
    public CyErr( Int32 errId, Exception e )
      : this( errId, false, 2, e, null, null )
    {
    }


    /// <summary>
    /// Creates an error instance with the message encapsulated in the given exception, where <see cref="ErrorId">ErrorId</see>=errId, and optionally captures the stack trace of the function invoking this constructor.
    /// A valid exception is required, but the message and stack trace may be overridden.
    /// </summary>
    public CyErr( Int32 errId, bool captureStack, Exception e )
      : this( errId, captureStack, 2, e, null, null )
    {
    }


    /// <summary>
    /// Creates an error instance with an explicit message, and capture in this 
    /// error instance the stack trace and message provided by the given exception c
    /// whose instance must not be null. 
    /// Typical usage is when propagating exceptions deep down execution path to the top
    /// before the runtime packages it for consumption outside the host process/appdomain.
    /// <see cref="ErrorId">ErrorId</see>=-1 and stack trace is not captured. 
    /// </summary>
    public CyErr( Exception e, string msg )
      : this( ID_FAIL, false, 2, e, msg, null )
    {
    }


    /// <summary>
    /// Creates an error instance with an explicit message, and capture in this 
    /// error instance the stack trace and message provided by the given exception c
    /// whose instance must not be null. Typical usage is when propagating exceptions
    /// deep down execution path to the top before the runtime packages it for consumption
    /// outside the host process/appdomain. <see cref="ErrorId">ErrorId</see>=errId and stack trace is not captured.
    /// </summary>
    public CyErr( Int32 errId, Exception e, string msg )
      : this( ID_FAIL, false, 2, e, msg, null )
    {
      // The chained constructor is passed ID_FAIL, so the requested id is put back here; without
      // this line ErrorId would always read -1.
      this.m_errId = errId;
    }

    /// <summary>
    /// Creates an error instance with an explicit message, and capture in this 
    /// error instance the stack trace and message provided by the given exception c
    /// whose instance must not be null. Typical usage is when propagating exceptions
    /// deep down execution path to the top before the runtime packages it for consumption
    /// outside the host process/appdomain. <seealso cref="ErrorId">ErrorId</seealso>=errId and optionally captures the
    /// stack trace of the function invoking this constructor (effectively overriding the saved stack trace).
    /// </summary>
    public CyErr( Int32 errId, bool captureStack, Exception e, string msg )
      : this( ID_FAIL, captureStack, 2, e, msg, null )
    {
      // The chained constructor is passed ID_FAIL here as well, so this line restores the caller's
      // id after the chain has run.
      this.m_errId = errId;
    }


    /// <summary>
    /// Creates an error instance with a formatted msg to override any exception message,
    /// and capture in this error instance the stack trace provided by the given exception e
    /// whose instance must not be null. 
    /// Typical usage is when propagating exceptions deep down execution path to the top
    /// before the runtime packages it for consumption outside the host process/appdomain.
    /// <see cref="ErrorId">ErrorId</see>=-1 and stack trace is not captured. For example, string.Format will be called to
    /// format msg with args and msg format has to conform to that expected by string.Format.
    /// </summary>
    public CyErr( Exception e, string fmt, params object[] args )
      : this( ID_FAIL, false, 2, e, fmt, args )
    {
    }


    /// <summary>
    /// Creates an error instance with a formatted msg to override any exception message,
    /// and capture in this error instance the stack trace provided by the given exception e
    /// whose instance must not be null. 
    /// Typical usage is when propagating exceptions deep down execution path to the top
    /// before the runtime packages it for consumption outside the host process/appdomain.
    /// <see cref="ErrorId">ErrorId</see>=errId and stack trace is not captured.
    /// For example, string.Format will be called to format msg with args and msg 
    /// format has to conform to that expected by string.Format
    /// </summary>
    public CyErr( Int32 errId, Exception e, string fmt, params object[] args )
      : this( errId, false, 2, e, fmt, args )
    {
    }


    /// <summary>
    /// Creates an error instance with a formatted msg to override any exception message,
    /// and capture in this error instance the stack trace provided by the given exception e
    /// whose instance must not be null. Typical usage is when propagating exceptions
    /// deep down execution path to the top before the runtime packages it for consumption
    /// outside the host process/appdomain. <see cref="ErrorId">ErrorId</see>=errId and, optionally captures the
    /// stack trace of the function invoking this constructor (overriding the saved stack trace).
    /// For example, string.Format will be called to format msg with args and msg 
    /// format has to conform to that expected by string.Format
    /// </summary>
    public CyErr( Int32 errId, bool captureStack, Exception e, string fmt, params object[] args )
      : this( errId, captureStack, 2, e, fmt, args )
    {
    }


    /// <summary>
    /// Every public overload ends here. stackFramesToSkip is 2 in those overloads so the captured
    /// trace can leave out the constructor frames and start near the caller.
    /// </summary>
    protected CyErr( Int32 errId, bool captureStack, Int32 stackFramesToSkip, Exception e, string fmtOrMsg, object[] args )
    {
      // The message is formatted only when args is non-null, so a plain message containing braces
      // is never passed to String.Format. A malformed format with args throws FormatException from
      // the constructor.
      if( args != null )
      {
        fmtOrMsg = String.Format( fmtOrMsg, args );
      }

      // Precedence for the message: an explicit or formatted message wins, then the exception's
      // Message, then the fixed "Unknown failure." text. Message is never null after this
      // constructor.
      if( fmtOrMsg == null )
      {
        if( e != null )
        {
          // Don't have other info, but msg... use the msg from exception
          fmtOrMsg = e.Message;
        }
        else
        {
          // Nothing, so use something.
          fmtOrMsg = m_unknownFailureMsg;
        }
      }

      m_errId = errId;
      m_exception = e;
      m_msg = fmtOrMsg;

      if( captureStack )
      {
        // The second argument asks for file and line information, which is present only when
        // symbols are available.
        m_trace = new StackTrace( stackFramesToSkip, true );
      }
    }

    
    /// <summary>
    /// Internal for now, only used by higher level api to make instance with info obtained through interop on opaque handle from remote invocation
    /// </summary>
    protected CyErr( Int32 errId, StackTrace stackTrace, Exception e, string msg )
    {
      // Unlike the other constructors, nothing here is defaulted: msg and stackTrace are stored as
      // given, so Message can be null.
      this.m_errId = errId;
      this.m_trace = stackTrace;
      this.m_exception = e;
      this.m_msg = msg;
    }

    /// <summary>
    /// StackTrace or null if not provided.
    /// </summary>
    public StackTrace StackTrace
    {
      get
      {
        return m_trace;
      }
    }

    /// <summary>
    /// true if there is a stacktrace. false otherwise.
    /// </summary>
    public bool HasStackTrace
    {
      get
      {
        return m_trace != null;
      }
    }

    /// <summary>
    /// Wrapped Exception or null if not provided.
    /// </summary>
    public Exception WrappedException
    {
      get
      {
        return m_exception;
      }
    }

    /// <summary>
    /// True if this instance exposes an exception being encapsulated, otherwise false.
    /// </summary>
    public bool HasWrappedException
    {
      get
      {
        return m_exception != null;
      }
    }

    /// <summary>
    /// Indicates success or application specific ID of error. 
    /// To check for successful operation, use the cannonical function <see cref="IsOk">OK</see>.
    /// 
    /// For errors, "failure", this holds the application specific error ID.
    /// </summary>
    public Int32 ErrorId
    {
      get
      {
        return m_errId;
      }
    }

    /// <summary>
    /// Detailed message that describes condition associated with this instance.
    /// </summary>
    public string Message
    {
      get
      {
        return m_msg;
      }
    }

    /// <summary>
    /// Return a string representation of this instance.
    /// </summary>
    public override string ToString()
    {
      return m_msg;
    }

    /// <summary>
    /// Canned response (instance) returned by functions by default to indicate success.
    /// </summary>
    public static CyErr Ok
    {
      get
      {
        return m_ok;
      }
    }

    /// <summary>
    /// True if this is an OK (ID_OK) object.
    /// </summary>
    public bool IsOk
    {
      get
      {
        // Success depends only on the id: an instance built with errId 0 and any message still
        // counts as OK.
        return m_errId == ID_OK;
      }
    }

    /// <summary>
    /// True if not OK (eg ID_FAIL, or non-zero error id)
    /// </summary>
    public bool IsNotOk
    {
      get
      {
        return m_errId != ID_OK;
      }
    }

    /// <summary>
    /// The same as <see cref="Ok"/>, <see cref="IsOk"/> and <see cref="IsNotOk"/>, under the
    /// spelling that part of the callers use.
    /// </summary>
    public static CyErr OK { get { return m_ok; } }
    public bool IsOK { get { return IsOk; } }
    public bool IsNotOK { get { return IsNotOk; } }

    /// <summary>
    /// Error ids of the control and attribute file checks.
    /// </summary>
    public enum ERRORS
    {
      E_FAIL = ID_FAIL,
      E_READFAIL = 1,
      E_BADCONTROLFILE = 2,
      E_BADATTRIBUTEFILE = 3,
    }
    public const Int32 E_CONTROLFILE_INVALIDATTRIB = 4;

    /// <summary>
    /// Overridden method.
    /// </summary>
    public override bool Equals(object obj)
    {
      // IsInstanceOfType is false for a null argument, so null returns false here. It also makes
      // equality asymmetric between a base instance and a subclass instance: base.Equals(sub) can
      // be true while sub.Equals(base) is false.
      if (!(this.GetType().IsInstanceOfType(obj))) // object passed is not the same or subclass
        return false;

      CyErr self = this;
      CyErr other = (CyErr) obj;
      if (object.ReferenceEquals(other, null))
        return false;

      // The wrapped exceptions may be of different instances
      // but have same properties, especially message, so we should rely upon that.
      // Same goes for stackTrace.
      // If they're not strings, then we must have reinterpreted the exception
      // in transit (eg across app domains) so same semantics can be preserved.
      if (self.m_errId == other.m_errId && self.m_msg == other.m_msg)
      {
        // Exceptions and traces are compared by their ToString text, not by reference. Two
        // separately created wrappers of equal-looking exceptions therefore compare equal, and a
        // missing value is treated like an empty string.
        string selfException = self.m_exception == null ? "" : self.m_exception.ToString();
        string otherException = other.m_exception == null ? "" : other.m_exception.ToString();

        if (selfException == otherException)
        {
          string selfStackTrace = self.m_trace == null ? "" : self.m_trace.ToString();
          string otherStackTrace = other.m_trace == null ? "" : other.m_trace.ToString();

          return selfStackTrace == otherStackTrace;
        }
      }

      return false;
    }

    /// <summary>
    /// Overridden method.
    /// </summary>
    public override int GetHashCode()
    {
      string selfException = this.m_exception == null ? "" : this.m_exception.ToString();
      string selfStackTrace = this.m_trace == null ? "" : this.m_trace.ToString();


      // A null message, possible only through the raw protected constructor or pvt_MakeErr, hashes
      // as an empty string. The hash uses the same string forms as Equals, so equal instances hash
      // alike.
      string selfMsg = this.m_msg == null ? "" : this.m_msg;
      return m_errId.GetHashCode() ^ selfException.GetHashCode() ^ selfMsg.GetHashCode() ^ selfStackTrace.GetHashCode();
    }

    /// <summary>
    /// An error is equal to another if the two errors match in 
    /// their internal state. 
    /// </summary>
    public static bool operator==( CyErr a, CyErr b )
    {
      // Checks for null by reference, because comparing with == here would call this operator
      // recursively.
      if (object.ReferenceEquals(a, null))
      {
        if (object.ReferenceEquals(b, null))
          return true;
        else
          return false;
      }

      return a.Equals(b);
    }


    /// <summary>
    /// An error is not equal to another if internal state doesn't 
    /// match. See operator==.
    /// </summary>
    public static bool operator!=( CyErr a, CyErr b )
    {
      if (object.ReferenceEquals(a, null))
      {
        if (object.ReferenceEquals(b, null))
          return false;
        else
          return true;
      }
      return !a.Equals(b);
    }

    /// <summary>
    /// Useful as text for logging, when InnerException was captured.
    /// Will be the exception's message, if exception was captured, or
    /// the stack trace, if captured, else empty (never null).
    /// </summary>
    public string LogText
    {
      get
      {
        // Order of choice: the full exception text, then the captured trace, then an empty string.
        if (this.HasWrappedException)
          return this.WrappedException.ToString();
        else if (this.HasStackTrace)
          return this.StackTrace.ToString();
        return string.Empty; // Not null
      }
    }

    /// <summary>
    /// Internal. Used to make new instance with other information propagated from around the runtime.
    /// </summary>
    static public CyErr pvt_MakeErr( int errId, StackTrace stackTrace, Exception exception, string msg )
    {
      // Goes through the constructor that stores its arguments as they are, without formatting,
      // message defaults or trace capture.
      return new CyErr( errId, stackTrace, exception, msg );
    }
  }
}
