/*
 * Pairs a result code with a message; any code of zero or above counts as success. The
 * message-only constructor always gives code -1, so it always builds a failure.
 */
namespace PP_Accessor
{
    public class CyErrorCode
    {
        public readonly int Error = 0;
        public readonly string Message = "";

        public CyErrorCode(int error, string msg)
        {
            Error = error;
            Message = msg;
        }
        public CyErrorCode(string msg)
        {
            Error = -1;
            Message = msg;
        }

        public bool IsOk
        {
            get
            {
                // Positive codes also pass, which matches SUCCEEDED in PP_Accessor, as that also
                // tests for zero or above.
                return Error >= 0;
            }
        }
        public bool IsNotOk
        {
            get
            {
                return !IsOk;
            }
        }

        // Define standard error codes
        public static readonly CyErrorCode OK = new CyErrorCode(0, "Success");
        public static readonly CyErrorCode FAIL = new CyErrorCode(-1, "Failed");

    }
}
