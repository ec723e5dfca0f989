namespace NorleNo.Common.Debugger.Extensions.Debugger
{
    /// <summary>
    /// What a target saved when it parked the core in an infinite loop; handed back unchanged to
    /// leave the loop.
    /// </summary>
    public interface ICyInfiniteLoopCtxt
    {
    }
}
