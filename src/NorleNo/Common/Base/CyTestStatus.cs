namespace NorleNo.Common.Base
{
    /// <summary>
    ///  Status codes that indicate tests have been executed and their status.
    /// </summary>
    public enum CyTestStatus
    {
        PASS,
        FAIL_CHECK,
        FAIL_EXCEPTION,
        FAIL_TIMEOUT,
        FAIL_NO_EXCEPTION,
        FAIL_NO_TIMEOUT,
        FAIL_WRONG_EXCEPTION,
    }
}
