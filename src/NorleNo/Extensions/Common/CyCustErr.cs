using System;
using System.Linq;
using System.Diagnostics;

namespace NorleNo.Extensions.Common
{
    ///<summary>Customizer Error class.</summary>
    [DebuggerDisplay("Message = {Message}")]
    public class CyCustErr
    {
        /// <summary>
        /// Each public constructor adds one frame on top of the protected one, so skipping two
        /// frames starts the captured trace at the code that called the public constructor.
        /// </summary>
        private const int STACK_FRAMES_TO_SKIP = 2;
        /// <summary>Error id signifying success.</summary>
        public const int ID_OK = 0;
        /// <summary>Error id signifying a generic failure.</summary>
        public const int ID_FAIL = -1;

        private Exception m_exception;
        private string m_msg;
        private StackTrace m_trace;

        /// <summary>CyCustErr was introduced to CD 2.3</summary>
        /// <introduced version="2.3" />
        public CyCustErr(string msg) 
            : this(ID_FAIL, false, STACK_FRAMES_TO_SKIP, null, msg, null)
        { }
        /// <summary>CyCustErr was introduced to CD 2.3</summary>
        /// <introduced version="2.3" />
        public CyCustErr(int errId, string msg) 
            : this(errId, false, STACK_FRAMES_TO_SKIP, null, msg, null)
        { }
        /// <summary>CyCustErr was introduced to CD 2.3</summary>
        /// <introduced version="2.3" />
        public CyCustErr(int errId, bool captureStack, string msg) 
            : this(errId, captureStack, STACK_FRAMES_TO_SKIP, null, msg, null)
        { }

        /// <summary>CyCustErr was introduced to CD 2.3</summary>
        /// <introduced version="2.3" />
        public CyCustErr(string fmt, params object[] args) : this(ID_FAIL, false, STACK_FRAMES_TO_SKIP, null, fmt, args) { }
        /// <summary>CyCustErr was introduced to CD 2.3</summary>
        /// <introduced version="2.3" />
        public CyCustErr(int errId, string fmt, params object[] args)
            : this(errId, false, STACK_FRAMES_TO_SKIP, null, fmt, args)
        { }
        /// <summary>CyCustErr was introduced to CD 2.3</summary>
        /// <introduced version="2.3" />
        public CyCustErr(int errId, bool captureStack, string fmt, params object[] args)
            : this(errId, captureStack, STACK_FRAMES_TO_SKIP, null, fmt, args)
        { }

        /// <summary>CyCustErr was introduced to CD 2.3</summary>
        /// <introduced version="2.3" />
        public CyCustErr(Exception e) : this(ID_FAIL, false, STACK_FRAMES_TO_SKIP, e, null, null) { }
        /// <summary>CyCustErr was introduced to CD 2.3</summary>
        /// <introduced version="2.3" />
        public CyCustErr(int errId, Exception e) 
            : this(errId, false, STACK_FRAMES_TO_SKIP, e, null, null)
        { }
        /// <summary>CyCustErr was introduced to CD 2.3</summary>
        /// <introduced version="2.3" />
        public CyCustErr(int errId, bool captureStack, Exception e) 
            : this(errId, captureStack, STACK_FRAMES_TO_SKIP, e, null, null)
        { }

        /// <summary>CyCustErr was introduced to CD 2.3</summary>
        /// <introduced version="2.3" />
        public CyCustErr(Exception e, string msg) 
            : this(ID_FAIL, false, STACK_FRAMES_TO_SKIP, e, msg, null) 
        { }
        /// <summary>CyCustErr was introduced to CD 2.3</summary>
        /// <introduced version="2.3" />
        public CyCustErr(int errId, Exception e, string msg) 
            : this(errId, false, STACK_FRAMES_TO_SKIP, e, msg, null)
        {
            // Repeats the id already set by the chained constructor, so the value stays errId.
            m_errId = errId;
        }
        /// <summary>CyCustErr was introduced to CD 2.3</summary>
        /// <introduced version="2.3" />
        public CyCustErr(int errId, bool captureStack, Exception e, string msg) 
            : this(ID_FAIL, captureStack, STACK_FRAMES_TO_SKIP, e, msg, null)
        {
            // The chained call passes ID_FAIL, so this assignment is what makes ErrorId equal
            // errId.
            m_errId = errId;
        }

        /// <summary>CyCustErr was introduced to CD 2.3</summary>
        /// <introduced version="2.3" />
        public CyCustErr(Exception e, string fmt, params object[] args) 
            : this(ID_FAIL, false, STACK_FRAMES_TO_SKIP, e, fmt, args) 
        { }
        /// <summary>CyCustErr was introduced to CD 2.3</summary>
        /// <introduced version="2.3" />
        public CyCustErr(int errId, Exception e, string fmt, params object[] args) 
            : this(errId, false, STACK_FRAMES_TO_SKIP, e, fmt, args) 
        { }
        /// <summary>CyCustErr was introduced to CD 2.3</summary>
        /// <introduced version="2.3" />
        public CyCustErr(int errId, bool captureStack, Exception e, string fmt, params object[] args)
            : this(errId, captureStack, STACK_FRAMES_TO_SKIP, e, fmt, args) 
        { }

        // id is positive number will signify an error, see constants defined below
        private int m_errId = ID_FAIL;
        //
        // This constructor is protected because if the constructor is public the StackTrace
        // will always be the constructor and always have the same line number. The public constructors hide
        // the detail by specifying how many stack frames should be skipped. The skipping identifies the stack trace
        // to where the public constructor was called from.
        //
        // Strictly speaking one could create a second public constructor with CallerFilePathAttribute, MemberNameAttribute
        // and CallerLineNumberAttribute, but the other public constructors wouldn't use this feature and would have
        // the identical line number used in the stack trace.
        //
        // see http://www.codeproject.com/KB/cs/debug_exception_handling_fn.aspx for more detail
        //
        protected CyCustErr(int errId, bool captureStack, int stackFramesToSkip, Exception e, string fmtOrMsg, object[] args) {
            // Formatting happens only when args is non-null, so a message holding braces passed
            // without args is kept as is instead of being read as a format string.
            if (args != null) fmtOrMsg = String.Format(fmtOrMsg, args);
            // Message is never null from this constructor: it falls back to the exception's
            // message, then to the generic failure text.
            if (fmtOrMsg == null) {
                if (e != null) fmtOrMsg = e.Message;
                else fmtOrMsg = m_unknownFailureMsg;
            }
            m_errId = errId;
            m_exception = e;
            m_msg = fmtOrMsg;
            // The trace is built here, inside the protected constructor, so the skip count only
            // lines up for public constructors that chain straight to it; a constructor that adds
            // another chained call needs a larger count.
            if (captureStack) m_trace = new StackTrace(stackFramesToSkip, true);
        }
        /// <summary>
        /// Keeps msg as given, even null, with none of the fallbacks of the other constructor; the
        /// Ok instance is built through this one.
        /// </summary>
        protected CyCustErr(int errId, StackTrace stackTrace, Exception e, string msg) {
            m_errId = errId;
            m_trace = stackTrace;
            m_exception = e;
            m_msg = msg;
        }

        /// <summary>Create a CyCustErr from a CyErr.</summary>
        /// <returns>new CyCustErr</returns>
        public static CyCustErr CreateFromCyErr(int errId, StackTrace stackTrace, Exception e, string msg) {
            // The public constructor fills in a message and error id first; every field is then
            // overwritten, so the result holds exactly the given values, msg may be null and no
            // trace of this call is captured.
            CyCustErr err = new CyCustErr("");
            err.m_errId = errId;
            err.m_exception = e;
            err.m_msg = msg;
            err.m_trace = stackTrace;
            return err;
        }

        private const string m_unknownFailureMsg = "Generic Failure";
        const string m_okMsg = "Success!";

        ///<summary>A readonly property holding the stack trace of the failure.
        /// Null if stack was not captured.</summary>
        public StackTrace StackTrace { get { return m_trace; } }
        /// <summary>A readonly property indicating is a stack trace was captured.</summary>
        public bool HasStackTrace { get { return m_trace != null; } }
        ///<summary>A readonly property holding the underlying exception (if any) causing the failure.
        /// Will be non-null if this exception results from a wrapped exception contained in the CyErr.</summary>
        public Exception WrappedException { get { return m_exception; } }
        /// <summary>A readonly property indicating is a wrapped exception was captured.</summary>
        public bool HasWrappedException { get { return m_exception != null; } }

        ///<summary>A readonly property holding the token uniquely identifying the failure (positive implies error; negative warning (error codes only specified by system)</summary>
        public int ErrorId { get { return m_errId; } }
        ///<summary>A readonly property holding a string describing the failure in which you may wish to present to the user.</summary>
        public string Message { get { return m_msg; } }
        // Return the message of this exception.
        /// <summary>The Message was introduced to CD 2.3</summary>
        /// <introduced version="2.3" />
        public override string ToString() { return m_msg; }

        /// <summary>
        /// One shared instance; it has no trace or exception, so any other error with ID_OK, the
        /// same message and no trace or exception compares equal to it.
        /// </summary>
        private static readonly CyCustErr s_ok = new CyCustErr(ID_OK, null, null, m_okMsg);
        ///<summary>Shortcut to return an instance representing a successxful result.</summary>
        /// <introduced version="2.3" />
        public static CyCustErr Ok { get { return s_ok; } }
        ///<summary>Shortcut for Ok</summary>
        /// <introduced version="2.3" />
        public static CyCustErr OK { get { return Ok; } }
        ///<summary>Shortcut to indicate success.</summary>
        /// <introduced version="2.3" />
        public bool IsOk { get { return m_errId == ID_OK; } }
        // shortcut
        ///<summary>IsOK is a shortcut for IsOk</summary>
        /// <introduced version="2.3" />
        public bool IsOK { get { return IsOk; } }
        ///<summary>IsNotOk is a true when success is not indicated.</summary>
        /// <introduced version="2.3" />
        public bool IsNotOk { get { return !IsOk; } }
        ///<summary>IsNotOK is a shortcut for IsNotOk</summary>
        /// <introduced version="2.3" />
        public bool IsNotOK { get { return IsNotOk; } }



        /// <summary>
        /// Two errors are equal when id, message, exception text and trace text all match; a
        /// missing exception or trace counts as an empty string, so a null and an empty value
        /// compare equal.
        /// </summary>
        public override bool Equals(object obj) {
            if (object.ReferenceEquals(this, obj)) return true;
            if (object.ReferenceEquals(obj, null)) return false;
            // Accepts obj only when it is exactly this object's type, so the answer is the same
            // whichever side Equals is called on.
            if (this.GetType() != obj.GetType()) return false;
            CyCustErr that = (CyCustErr)obj;
            string myExceptionAsStr = (m_exception == null) ? "" : m_exception.ToString();
            string thatExceptionAsStr = (that.m_exception == null) ? "" : that.m_exception.ToString();
            string myTraceAsStr = (m_trace == null) ? "" : m_trace.ToString();
            string thatTraceAsStr = (that.m_trace == null) ? "" : that.m_trace.ToString();
            return m_errId == that.m_errId && myExceptionAsStr == thatExceptionAsStr && 
                m_msg == that.m_msg && myTraceAsStr == thatTraceAsStr;
        }

        /// <summary>
        /// Combines the same four values that Equals compares, with null treated the same way, so
        /// equal objects always produce the same hash code.
        /// </summary>
        public override int GetHashCode() {
            string exceptionStr = (m_exception == null) ? "" : m_exception.ToString();
            string traceStr = (m_trace == null) ? "" : m_trace.ToString();
            string msgStr = m_msg ?? "";
            return m_errId.GetHashCode() ^ exceptionStr.GetHashCode() ^ msgStr.GetHashCode() ^ traceStr.GetHashCode();
        }

        /// <summary>op== was introduced to CD 2.2</summary>
        /// <introduced version="2.2" />
        public static bool operator ==(CyCustErr a, CyCustErr b) {
            // Checks for null by reference before calling Equals, so two null operands are equal
            // and a null left operand never causes a NullReferenceException.
            if (object.ReferenceEquals(a, null)) {
                if (object.ReferenceEquals(b, null)) return true;
                return false;
            }
            return a.Equals(b);
        }

        /// <summary>op!= was introduced to CD 2.2</summary>
        /// <introduced version="2.2" />
        public static bool operator !=(CyCustErr a, CyCustErr b) {
            // Mirrors operator ==, returning its inverse for every combination of null and
            // non-null operands.
            if (object.ReferenceEquals(a, null)) {
                if (object.ReferenceEquals(b, null)) return false;
                return true;
            }
            return !a.Equals(b);
        }
    }
}
