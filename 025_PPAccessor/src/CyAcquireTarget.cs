namespace PP_Accessor
{
    /// <summary>
    /// The first members are numbered 0 to 3 implicitly; ALL is set to 255 explicitly.
    /// </summary>
    public enum CyAcquireTarget
    {
        PrivoNo3_TEST,
        PrivoNo3_DEBUG,
        M0S8,
        PrivoNo5_ES2,
        ALL = 255
    }
}
