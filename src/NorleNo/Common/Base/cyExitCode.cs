/*
 * Process exit codes; 0 means success and value 1 is unused.
 */
namespace NorleNo.Common.Base
{
    public enum CyExitCode
    {
        SUCCEEDED = 0x00,
        MSG_MGR_ERRORS = 0x02,
        EXCEPTION_THROWN = 0x03,
        APP_ABORTED = 0x04,
        ASSERT = 0x05,
    }
}
