namespace NorleNo.Common.Base
{
    public enum CyArchiveType
    {
        XML,
        GZIP_XML,
        BINARY,
        BINARY_V2,
    };

    ///<summary>
    /// The number to the right of the enum indicates the amount of info to
    /// display.
    /// </summary>
    public enum CyArchiveDbgLevel
    {
        None = 0,
        BasicStats = 1,
        AdvancedStats = 2,
        DbgTrace = 3,
    };

    /// <summary>
    /// The V2 delegates are hooks for the custom clone and serialization paths of the archiver.
    /// </summary>
    public delegate object DnyamicCloneDelegateV2(CyArchiver ar, object dst, object src);
    public delegate object DnyamicDeSerDelegateV2(CyArchiver ar, object obj, CyInstanceDesc inst);
    public delegate object DnyamicFastCloneDelegateV2(ICyCloneHelper ar, object src);
    public delegate void DnyamicSerDelegateV2(CyArchiver ar, object obj);
}
