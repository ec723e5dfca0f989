/*
 * Lists the targets PortAcquire accepts; ALL is set to 255.
 */
namespace PP_Accessor
{
    public enum CyAcquireTarget
    {
        PRIVONO3_TEST,
        PRIVONO3_DEBUG,
        M0S8,
        PRIVONO5_ES2,
        ALL = 255
    }
}
