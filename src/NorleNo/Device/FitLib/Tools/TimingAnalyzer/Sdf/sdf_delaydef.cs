/*
 * Lists the SDF delay-definition and timing-check kinds; ICySdfDelayDef reports its kind through
 * Type, so callers can branch without type tests.
 */
namespace NorleNo.Device.FitLib.Tools.TimingAnalyzer.Sdf
{
    using System;
    using NorleNo.Common.Base;
    using NorleNo.Common.Db;

    /// <summary>
    /// Values are implicit from 0, so IOPATH is the default.
    /// </summary>
    public enum CySdfDelayDefType
    {
        IOPATH,
        COND,
        CONDELSE,
        PORT,
        INTERCONNECT,
        DEVICE
    }

    public enum CySdfTimingCheckType
    {
        SETUP,
        HOLD,
        SETUPHOLD,
        RECOVERY,
        REMOVAL,
        RECREM,
        SKEW,
        WIDTH,
        PERIOD,
        NOCHANGE
    }

    public interface ICySdfDelayDef
    {
        CySdfDelayDefType Type { get; }
    }
}
