/*
 * Wraps one clock of the clock model as an ICyAutoDwrClock by pairing the model with that clock's
 * info query. Both are held through weak references, and every property re-fetches them through
 * Strong inside SafeCallCustom, so values are read live rather than cached. Most properties are
 * explicit interface implementations, reachable only through ICyAutoDwrClock. Model-side enums for
 * scope, derivation and domain are translated here. Scope and derivation values without a mapping
 * throw NotSupportedException. Domain flags go through the two static Convert overloads.
 */
#region

using System;
using NorleNo.JalneMex;
using NorleNo.Device.FitLib.DesignWideResources.Clocks;
using NorleNo.Framework;

using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Base;

#endregion

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
    public class CyAutoDwrClock : CyAutoFwkBase, ICyAutoDwrClock
    {
        #region Properties

        /// <summary>
        /// Both accessors fail through Strong with the tear-down message once the weakly held
        /// object is gone.
        /// </summary>
        protected ICyClockModel GetClockModel()
        {
            return Strong<ICyClockModel>(m_clockModel, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        protected ICyClockInfoQuery GetClockInfo()
        {
            return Strong<ICyClockInfoQuery>(m_clockInfo, "Internal Error -- accessing PrivoNo Creator internals after application tear down");
        }

        /// <summary>
        /// Looks up the info for SrcClkID in the same model and wraps it, so each read returns a
        /// new wrapper object.
        /// </summary>
        public ICyAutoDwrClock Source
        {
            get
            {
                return SafeCallCustom(() =>
                    {
                        var clkModel = GetClockModel();
                        var clkInfo = GetClockInfo();
                        return new CyAutoDwrClock(GetFramework(), clkModel, clkModel.GetClockInfoQueryByID(clkInfo.SrcClkID));
                    }
                );
            }
        }

        /// <summary>
        /// The model's key for this clock. The category class uses it for GetCanSetStartOnReset and
        /// SetStartOnReset, and Domain uses it for GetClockDomain.
        /// </summary>
        public String Id
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    var clockInfo = GetClockInfo();
                    return clockInfo.Id;
                }
            );
            }
        }

        public String SrcId
        {
            get
            {
                return SafeCallCustom(() =>
                    {
                        var clkInfo = GetClockInfo();
                        return clkInfo.SrcClkID;
                    }
                );
            }
        }

        String ICyAutoDwrClock.DisplayName
        {
            get
            {
                return SafeCallCustom(() =>
                    {
                        var clkInfo = GetClockInfo();
                        return clkInfo.DisplayName;
                    }
                );
            }
        }

        /// <summary>
        /// The info query needs the model passed in to answer this.
        /// </summary>
        Boolean ICyAutoDwrClock.IsSynchronous
        {
            get
            {
                return SafeCallCustom(() =>
                {
                    var clkInfo = GetClockInfo();
                    var clkModel = GetClockModel();
                    return clkInfo.IsSynchronous(clkModel);
                }
            );
            }
        }

        /// <summary>
        /// Asks the model, not the info query, for the domain flags by Id, then translates them
        /// with Convert.
        /// </summary>
        CyAutoDwrClockDomains ICyAutoDwrClock.Domain
        {
            get
            {
                return SafeCallCustom(() =>
                    {
                        var clkInfo = GetClockInfo();
                        var clkModel = GetClockModel();
                        var rm_domain = clkModel.GetClockDomain(clkInfo.Id);
                        var domain = Convert(rm_domain);
                        return domain;
                    }
                );
            }
        }

        Boolean ICyAutoDwrClock.Enabled
        {
            get
            {
                return SafeCallCustom(() =>
                    {
                        var clkInfo = GetClockInfo();
                        return clkInfo.Enabled;
                    }
                );
            }
        }

        Boolean ICyAutoDwrClock.StartOnReset
        {
            get
            {
                return SafeCallCustom(() =>
                    {
                        var clkInfo = GetClockInfo();
                        return clkInfo.StartOnReset;
                    }
                );
            }
        }

        /// <summary>
        /// Scope and DeriveType are one-to-one switches; a model value not listed throws
        /// NotSupportedException inside SafeCallCustom.
        /// </summary>
        CyAutoDwrClockScope ICyAutoDwrClock.Scope
        {
            get
            {
                return SafeCallCustom(() =>
                    {
                        var clkInfo = GetClockInfo();
                        switch(clkInfo.Scope)
                        {
                            case CyClockScope.CY_CLOCK_Local:
                                return CyAutoDwrClockScope.Local;
                            case CyClockScope.CY_CLOCK_DwC:
                                return CyAutoDwrClockScope.Dwc;
                            case CyClockScope.CY_CLOCK_System:
                                return CyAutoDwrClockScope.System;
                            case CyClockScope.CY_CLOCK_Bus:
                                return CyAutoDwrClockScope.Bus;
                            case CyClockScope.CY_CLOCK_Oscillator:
                                return CyAutoDwrClockScope.Oscillator;
                            default:
                                throw new NotSupportedException();
                        }
                    }
                );
            }
        }

        CyAutoDwrClockDeriveType ICyAutoDwrClock.DeriveType
        {
            get
            {
                return SafeCallCustom(() =>
                    {
                        var clkInfo = GetClockInfo();
                        switch(clkInfo.DeriveType)
                        {
                            case CyClockDeriveType.CY_DERIVATION_DIVIDER:
                                return CyAutoDwrClockDeriveType.Divider;
                            case CyClockDeriveType.CY_DERIVATION_BUS:
                                return CyAutoDwrClockDeriveType.Bus;
                            case CyClockDeriveType.CY_DERIVATION_EXTERNAL:
                                return CyAutoDwrClockDeriveType.External;
                            case CyClockDeriveType.CY_DERIVATION_OSC:
                                return CyAutoDwrClockDeriveType.Oscillator;
                            case CyClockDeriveType.CY_DERIVATION_ADV_OSC:
                                return CyAutoDwrClockDeriveType.AdvOscillator;
                            default:
                                throw new NotSupportedException();
                        }
                    }
                );
            }
        }

        /// <summary>
        /// Period and divider values are passed through exactly as the info query reports them,
        /// without unit conversion.
        /// </summary>
        Double ICyAutoDwrClock.DesiredPeriod
        {
            get
            {
                return SafeCallCustom(() =>
                    {
                        var clkInfo = GetClockInfo();
                        return clkInfo.DesiredPeriod;
                    }
                );
            }
        }

        Double ICyAutoDwrClock.ActualPeriod
        {
            get
            {
                return SafeCallCustom(() =>
                    {
                        var clkInfo = GetClockInfo();
                        return clkInfo.ActualPeriod;
                    }
                );
            }
        }
        
        UInt32 ICyAutoDwrClock.Divider
        {
            get
            {
                return SafeCallCustom(() =>
                    {
                        var clkInfo = GetClockInfo();
                        return clkInfo.Divider;
                    }
                );
            }
        }

        /// <summary>
        /// Accuracy and tolerance percentages are returned unchanged from the info query.
        /// </summary>
        Double ICyAutoDwrClock.PlusAccuracyPercent
        {
            get
            {
                return SafeCallCustom(() =>
                    {
                        var clkInfo = GetClockInfo();
                        return clkInfo.PlusAccuracyPercent;
                    }
                );
            }
        }

        Double ICyAutoDwrClock.MinusAccuracyPercent
        {
            get
            {
                return SafeCallCustom(() => 
                    {
                        var clkInfo = GetClockInfo();
                        return clkInfo.MinusAccuracyPercent;
                    }
                );
            }
        }

        Double ICyAutoDwrClock.PlusTolerancePercent
        {
            get
            {
                return SafeCallCustom(() =>
                    {
                        var clkInfo = GetClockInfo();
                        return clkInfo.PlusTolerancePercent;
                    }
                );
            }
        }

        Double ICyAutoDwrClock.MinusTolerancePercent
        {
            get
            {
                return SafeCallCustom(() =>
                    {
                        var clkInfo = GetClockInfo();
                        return clkInfo.MinusTolerancePercent;
                    }
                );
            }
        }

        /// <summary>
        /// This reflects the info query's CheckTolerance setting, while
        /// ClockSupportsToleranceChecks below asks the model; the two are read independently.
        /// </summary>
        Boolean ICyAutoDwrClock.UserWantsToleranceChecked
        {
            get
            {
                return SafeCallCustom(() =>
                    {
                        var clkInfo = GetClockInfo();
                        return clkInfo.CheckTolerance;
                    }
                );
            }
        }

        Boolean ICyAutoDwrClock.ClockSupportsToleranceChecks
        {
            get
            {
                return SafeCallCustom(() =>
                    {
                        var clkInfo = GetClockInfo();
                        var clkModel = GetClockModel();
                        return clkModel.GetClockIsToleranceUsed(clkInfo.Id);
                    }
                );
            }
        }

        /// <summary>
        /// Weak references, so the wrapper does not extend the lifetime of the model or the info
        /// query.
        /// </summary>
        private WeakReference m_clockModel;
        private WeakReference m_clockInfo;

        #endregion

        #region Constructors

        /// <summary>
        /// Callers pass the same model that produced info; Source and the Id-based model queries
        /// assume both belong together.
        /// </summary>
        public CyAutoDwrClock(WellaTo fwk, ICyClockModel model, ICyClockInfoQuery info)
            : base(fwk)
        {
            m_clockModel = new WeakReference(model);
            m_clockInfo = new WeakReference(info);
        }

        #endregion

        #region Converters

        /// <summary>
        /// Copies each of the four known flags one by one, testing for the full flag value. Model
        /// bits outside PHub, Analog, Digital and SIO are not carried over, and input with none of
        /// them yields None.
        /// </summary>
        public static CyAutoDwrClockDomains Convert(CyClockDomains d)
        {
            var domain = CyAutoDwrClockDomains.None;

            if ((d & CyClockDomains.PHub) == CyClockDomains.PHub)
            {
                domain |= CyAutoDwrClockDomains.PHub;
            }
            if ((d & CyClockDomains.Analog) == CyClockDomains.Analog)
            {
                domain |= CyAutoDwrClockDomains.Analog;
            }
            if ((d & CyClockDomains.Digital) == CyClockDomains.Digital)
            {
                domain |= CyAutoDwrClockDomains.Digital;
            }
            if ((d & CyClockDomains.SIO) == CyClockDomains.SIO)
            {
                domain |= CyAutoDwrClockDomains.Sio;
            }

            return domain;
        }

        /// <summary>
        /// Works in the opposite direction from the other overload: it starts from All and masks
        /// the result with AND for each flag that is set. Input with no flags therefore returns
        /// All, and input with exactly one flag returns that single model flag.
        /// </summary>
        public static CyClockDomains Convert(CyAutoDwrClockDomains d)
        {
            var domain = CyClockDomains.All;
            //Sneaky reverse flags
            if ((d & CyAutoDwrClockDomains.PHub) == CyAutoDwrClockDomains.PHub)
            {
                domain &= CyClockDomains.PHub;
            }
            if ((d & CyAutoDwrClockDomains.Analog) == CyAutoDwrClockDomains.Analog)
            {
                domain &= CyClockDomains.Analog;
            }
            if ((d & CyAutoDwrClockDomains.Digital) == CyAutoDwrClockDomains.Digital)
            {
                domain &= CyClockDomains.Digital;
            }
            if ((d & CyAutoDwrClockDomains.Sio) == CyAutoDwrClockDomains.Sio)
            {
                domain &= CyClockDomains.SIO;
            }

            return domain;
        }

        #endregion
    }
}
