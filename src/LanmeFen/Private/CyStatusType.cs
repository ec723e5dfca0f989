namespace LanmeFen.Private
{
    using System.Windows.Forms;
    using System.Management;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Outcome of an account check; network or server failure is kept apart from an invalid
    /// account.
    /// </summary>
    public enum CyStatusType
    {
        ACCOUNT_VALID,
        ACCOUNT_INVALID,
        NO_NETWORK_OR_SERVER_FAIL,
        UNKNOWN,
        // Names the registration callers use for the same results.
        OK = ACCOUNT_VALID,
        AUTH_FAILED = ACCOUNT_INVALID,
        NET_FAILED = NO_NETWORK_OR_SERVER_FAIL
    }
}
