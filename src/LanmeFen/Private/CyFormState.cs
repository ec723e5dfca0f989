/*
 * Lists form states named for registration results, the never-register option, and web service
 * waiting or finished.
 */
namespace LanmeFen.Private
{
    internal enum CyFormState
    {
        DEFAULT,
        DEFAULT_ALREADY_REGISTERED,
        DEFAULT_ALLOW_NEVER_REGISTER,
        BAD_UNAME_PASS,
        NETWORK_OR_SERVER_FAIL,
        NEVER_REGISTER_ENABLE,
        NEVER_REGISTER_DISABLE,
        WEB_SERVICE_WAITING,
        WEB_SERVICE_FINISHED
    }
}
