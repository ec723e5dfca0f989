/*
 * Declares shared types for a GDB debugger layer: a command-kind enum, callback delegates that
 * pass a CyErr with a caller tag and sometimes data, a target-request interface, and flags
 * selecting what ELF data to read.
 */
namespace NorleNo.Common.Debugger.GDB.MI
{
    enum CyGdbCommandType
    {
        BREAK,
        DATA_READ,
        DATA_WRITE,
        INTERRUPT,
        RUN,
        UNKNOWN
    }
    public delegate void NoReturnReply<Ttag>(NorleNo.Common.Base.CyErr err, Ttag client);
    public delegate void ReturnedDataReply<Tdata, Ttag>(NorleNo.Common.Base.CyErr err, Ttag client, Tdata data);
    public delegate void GetSourceLinesReply<Ttag>(NorleNo.Common.Base.CyErr err, Ttag client
        , NorleNo.Common.Base.CyDictionary<string, NorleNo.Common.Base.CyPair<ulong, int>[]> sourceLines);
}
namespace NorleNo.Common.Debugger.GDB.Stub
{
    public interface ICyTargetRequest
    {
        CyTargetRequestFinished CB
        {
            get;
        }
        /// <summary>
        /// Run receives the target by ref and hands result bytes back through data alongside its
        /// CyErr.
        /// </summary>
        NorleNo.Common.Base.CyErr Run(ref NorleNo.Common.Debugger.Extensions.Debugger.ICySupportedTarget target
            , out byte[] data);
    }
    public delegate void CyTargetRequestFinished(byte[] data, NorleNo.Common.Base.CyErr err);
    public delegate void CyTargetRequestFinished2<T>(byte[] data, NorleNo.Common.Base.CyErr err, T tag);
}
namespace NorleNo.Common.Debugger.GDB.Stub.PipeInterface
{
    /// <summary>
    /// Same signature as the MI ReturnedDataReply, but a separate delegate type, so instances of
    /// one can't be assigned to the other.
    /// </summary>
    public delegate void ReturnedDataReply<Tdata, Ttag>(NorleNo.Common.Base.CyErr err, Ttag client, Tdata data);
}
namespace NorleNo.Common.Debugger.GDB.Tools
{
    /// <summary>
    /// Values combine as bits, e.g. SECTIONS | SYMBOLS gives 0x03; DEBUG_DATA shares SYMBOLS' bit
    /// 0x02, so they can't be told apart.
    /// </summary>
    [System.Flags]
    public enum CyReadElfDatas
    {
        SECTIONS = 0x01,
        SYMBOLS = 0x02,
        // Symbols together with the line table.
        DEBUG_DATA = SYMBOLS,
    }
}
