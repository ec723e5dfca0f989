/*
 * Wraps a design's clock model as automation objects and exposes lookup, enumeration, unit
 * conversion and start-on-reset control over it. The model is held only through a weak reference,
 * so every member first goes through GetClockModel, which hands the model to Strong together with
 * a tear-down error message. Lookups walk ClockIDs in model order, fetch each clock's info query
 * and wrap the first match in a new CyAutoDwrClock. Model access runs inside SafeCall or
 * SafeCallCustom, so failures surface through those helpers rather than directly to the caller.
 * Platform-specific behaviour is reached through the As* casts and the abstract system-clock
 * lookup.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;

using NorleNo.JalneMex;
using NorleNo.Device.FitLib.DesignWideResources.Clocks;
using NorleNo.Framework;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Base;
using System.Threading;

#endregion

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
    public abstract class CyAutoDwrCategoryClock : CyAutoFwkBase, ICyAutoDwrCategoryClock, ICyAutoDwrCategory
    {
        #region Const

        /// <summary>
        /// Twenty seconds; with the 100 ms polling step in WaitForElaborator this allows at most
        /// 200 polls.
        /// </summary>
        protected const int ELAB_TIMEOUT_MS = 20 * 1000;

        #endregion

        #region Abstract methods 

        public abstract CyAutoErr GetSystemClockByName(string clkName, out ICyAutoDwrClock clock);

        #endregion

        #region Protected methods

        /// <summary>
        /// Each call goes back through the weak reference, so callers should fetch the model inside
        /// their SafeCall lambda and not cache it.
        /// </summary>
        protected ICyClockModel GetClockModel()
        {
            return Strong<ICyClockModel>(m_clockModel, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        /// <summary>
        /// Maps the automation unit enum onto CyFrequency's byte unit codes; any enum value not
        /// listed throws NotSupportedException.
        /// </summary>
        protected byte ConvertFreqUnit( CyAutoDwrClockFrequencyUnit unit )
        {
            switch( unit )
            {
            case CyAutoDwrClockFrequencyUnit.Hz:
                return CyFrequency.FRQ_HZ;
            case CyAutoDwrClockFrequencyUnit.Khz:
                return CyFrequency.FRQ_KHZ;
            case CyAutoDwrClockFrequencyUnit.Mhz:
                return CyFrequency.FRQ_MHZ;
            default:
                throw new NotSupportedException(string.Format("Unsupported frequency unit: {0}.", unit.ToString()));
            }
        }

        /// <summary>
        /// Converts a period into a frequency value plus unit. CyFrequency.PeriodToFreq picks the
        /// unit; Hz, kHz and MHz map directly, and any other unit is re-expressed in MHz so the
        /// caller always receives one of the three automation units.
        /// </summary>
        protected void ConvertFreq( double period, out double value, out CyAutoDwrClockFrequencyUnit unit )
        {
            CyFrequency f = CyFrequency.PeriodToFreq(period);
            value = f.FreqValue;
            switch( f.Unit )
            {
            case CyFrequency.FRQ_HZ:
                unit = CyAutoDwrClockFrequencyUnit.Hz;
                break;
            case CyFrequency.FRQ_KHZ:
                unit = CyAutoDwrClockFrequencyUnit.Khz;
                break;
            case CyFrequency.FRQ_MHZ:
                unit = CyAutoDwrClockFrequencyUnit.Mhz;
                break;
            default:
                value = f.GetFrequencyIn(CyFrequency.FRQ_MHZ);
                unit = CyAutoDwrClockFrequencyUnit.Mhz;
                break;
            }
        }

        /// <summary>
        /// Only Percent and PartsPerMillion are mapped; any other value throws.
        /// </summary>
        protected CyUnit ConvertAccuracyUnit( CyAutoDwrClockAccuracyUnit unit )
        {
            switch( unit )
            {
            case CyAutoDwrClockAccuracyUnit.Percent:
                return CyUnit.Pct;
            case CyAutoDwrClockAccuracyUnit.PartsPerMillion:
                return CyUnit.PPM;
            default:
                throw new NotSupportedException(string.Format("Unsupported accuracy unit: {0}.", unit.ToString()));
            }
        }

        /// <summary>
        /// Does anything only when CyApp.Current.InvokeRequired is true; otherwise it returns false
        /// at once. It acquires one update token and then polls WaitForUpdate with a zero wait
        /// about every 100 ms until it succeeds or the budget runs out. For example, timeoutMs
        /// 20000 gives at most 200 polls. A zero or negative timeout skips polling and returns
        /// false.
        /// </summary>
        protected bool WaitForElaborator(int timeoutMs)
        {
            bool ret = false;
            if( CyApp.Current.InvokeRequired )
            {
                CyBGElaborator elab = CyBGElaborator.GetAppPlugin();
                object tok = SafeCallCustom(()=>
                    {
                        return elab.AcquireUpdateToken();
                    }
                );
                for( int tmo = timeoutMs; tmo > 0 && !ret; tmo -= 100 )
                {
                    if( SafeCallCustom(()=>
                        {
                            return elab.WaitForUpdate(tok, 0);
                        }
                    ) )
                    {
                        ret = true;
                    }
                    // Joining the current thread with a timeout simply blocks for about 100 ms.
                    // This still happens once after a successful poll, before the loop condition
                    // ends the loop.
                    Thread.CurrentThread.Join(100);
                }
            }
            return ret;
        }

        #endregion

        #region Internal private members

        /// <summary>
        /// Weak, so this wrapper does not keep the clock model alive after the application tears it
        /// down.
        /// </summary>
        private System.WeakReference m_clockModel;

        #endregion

        #region Constructors

        /// <summary>
        /// Create a new instance of a CyAutoDwrCategoryClock
        /// </summary>
        /// <param name="fwk">The WellaTo</param>
        /// <param name="model">A pointer to the clock model that can be worked on</param>
        protected CyAutoDwrCategoryClock(WellaTo fwk, ICyClockModel model) : base(fwk)
        {
            // Only a weak reference is stored; the caller or the application must keep the model
            // alive for as long as this object is used.
            m_clockModel = new System.WeakReference( model );
        }

        #endregion

        #region Properties

        /// <summary>
        /// Counts every clock ID in the model, of any scope.
        /// </summary>
        public int ClockCount
        {
            get
            {
                return SafeCallCustom( () =>
                    {
                        var clkModel = GetClockModel();
                        return clkModel.ClockIDs.Count();
                    }
                );
            }
        }

        /// <summary>
        /// Builds a fresh list on every read, with one new CyAutoDwrClock per ID in ClockIDs order.
        /// Results are therefore snapshots, and repeated reads return distinct wrapper objects.
        /// </summary>
        public IEnumerable<ICyAutoDwrClock> Clocks
        {
            get
            {
                return SafeCallCustom( () =>
                    {
                        var clkModel = GetClockModel();
                        var results = new List<ICyAutoDwrClock>();
                        foreach (var id in clkModel.ClockIDs)
                        {
                            var clockInfo = clkModel.GetClockInfoQueryByID(id);
                            var clock = new CyAutoDwrClock(GetFramework(), clkModel, clockInfo);
                            results.Add(clock);
                        }
                        return results;
                    }
                );
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns the first clock whose scope is Local and whose DisplayName equals clkName under
        /// ordinal string equality. When nothing matches, or the SafeCall fails, clock is null and
        /// the error is returned.
        /// </summary>
        public CyAutoErr GetLocalClockByName(string clkName, out ICyAutoDwrClock clock)
        {
            ICyAutoDwrClock _clock = null;
            var err = SafeCall(() => 
                {
                    var clkModel = GetClockModel();
                    foreach (var id in clkModel.ClockIDs)
                    {
                        var clockInfo = clkModel.GetClockInfoQueryByID(id);
                        if (clockInfo.Scope == CyClockScope.CY_CLOCK_Local && clockInfo.DisplayName == clkName)
                        {
                            _clock = new CyAutoDwrClock(GetFramework(), clkModel, clockInfo);
                            return CyAutoErr.OK;
                        }
                    }
                    return new CyAutoErr("Cannot find local clock: "+ clkName);
                }
            );
            clock = _clock;
            return err;
        }

        /// <summary>
        /// These three helpers differ only in the unit asked of GetFrequencyIn; the period is
        /// interpreted by CyFrequency.PeriodToFreq.
        /// </summary>
        public double PeriodToFrequencyInMHz(double period)
        {
            var f = CyFrequency.PeriodToFreq(period);
            return f.GetFrequencyIn( CyFrequency.FRQ_MHZ );
        }

        public double PeriodToFrequencyInKHz(double period)
        {
            var f = CyFrequency.PeriodToFreq(period);
            return f.GetFrequencyIn(CyFrequency.FRQ_KHZ);
        }

        public double PeriodToFrequencyInHz(double period)
        {
            var f = CyFrequency.PeriodToFreq(period);
            return f.GetFrequencyIn(CyFrequency.FRQ_HZ);
        }

        /// <summary>
        /// Compares only Scope and DisplayName, so two wrappers around different Ids with the same
        /// name and scope count as equivalent.
        /// </summary>
        public bool AreEquivalent(ICyAutoDwrClock clk1, ICyAutoDwrClock clk2)
        {
            return SafeCallCustom(() =>
                {
                    return clk1.Scope == clk2.Scope && clk1.DisplayName == clk2.DisplayName;
                }
            );
        }

        /// <summary>
        /// Same scan as GetLocalClockByName but for DwC scope; returns null when no clock matches.
        /// </summary>
        private ICyAutoDwrClock GetDwcBasedOnName(string name)
        {
            return SafeCallCustom(() =>
                {
                    var clkModel = GetClockModel();

                    foreach (var id in clkModel.ClockIDs)
                    {
                        var clockInfo = clkModel.GetClockInfoQueryByID(id);
                        if (clockInfo.Scope == CyClockScope.CY_CLOCK_DwC && clockInfo.DisplayName == name)
                        {
                            var clock = new CyAutoDwrClock(GetFramework(), clkModel, clockInfo);
                            return clock;
                        }
                    }

                    return null;
                }
            );
        }

        /// <summary>
        /// Reports the null from GetDwcBasedOnName as an error naming clkName, and leaves clock
        /// null.
        /// </summary>
        public CyAutoErr GetDesignWideClockByName(string clkName, out ICyAutoDwrClock clock)
        {
            clock = GetDwcBasedOnName(clkName);
            if (clock == null)
            {
                return new CyAutoErr("Unknown design wide clock: {0}.", clkName);
            }
            return CyAutoErr.Ok;
        }

        /// <summary>
        /// The As* properties return null when the concrete subclass does not implement that
        /// platform interface.
        /// </summary>
        public ICyAutoDwrCategoryClockP35 AsP35CategoryClock
        {
            get
            {
                return this as ICyAutoDwrCategoryClockP35;
            }
        }

        public ICyAutoDwrCategoryClockM0S8 AsM0S8CategoryClock
        {
            get
            {
                return this as ICyAutoDwrCategoryClockM0S8;
            }
        }

        public ICyAutoDwrCategoryClockMxS40 AsMxS40CategoryClock
        {
            get
            {
                return this as ICyAutoDwrCategoryClockMxS40;
            }
        }

        /// <summary>
        /// The clock must be a CyAutoDwrClock, because its Id is reached through a cast.
        /// canConfigure stays false if the call inside SafeCall fails.
        /// </summary>
        public CyAutoErr CanConfigureStartOnReset(ICyAutoDwrClock clock, out Boolean canConfigure)
        {
            Boolean _canConfigure = false;
            var err = SafeCall(() =>
                {
                    var clockid = (clock as CyAutoDwrClock).Id;
                    var model = GetClockModel();
                    _canConfigure = model.GetCanSetStartOnReset(clockid);
                    return CyAutoErr.Ok;
                }
            );
            canConfigure = _canConfigure;
            return err;
        }

        /// <summary>
        /// Checks GetCanSetStartOnReset before writing, so the model is never asked to change a
        /// clock that disallows it; such a clock returns an error instead.
        /// </summary>
        public CyAutoErr ConfigureStartOnReset(ICyAutoDwrClock clock, Boolean shouldStartOnReset)
        {
            var err = SafeCall(() =>
            {
                var clockid = (clock as CyAutoDwrClock).Id;
                var model = GetClockModel();
                if (!model.GetCanSetStartOnReset(clockid))
                {
                    return new CyAutoErr($"Not allowed to set SetOnRest for clock: {clock.DisplayName}");
                }
                model.SetStartOnReset(clockid, shouldStartOnReset);
                return CyAutoErr.Ok;
            }
            );
            return err;
        }

        #endregion
    }
}
