/*
 * Models the clock settings of a device family as small value holders, one per clock block or
 * selector, with each block's choices as nested enums. Most blocks with an Enabled flag hide a
 * parameterless constructor that clears it behind a static factory, while their public
 * constructors leave Enabled true. Selector classes hold little more than one enum choice. No
 * class in this file refers to another, so a caller builds each piece separately and combines them
 * itself.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.JalneMex
{
    [Serializable]
    public class CyAutoDwrClockM0S8BleEcoInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// Has no initializer, so the disabled form relies on the false set by the private
        /// constructor, and the public constructor sets true itself.
        /// </summary>
        public readonly bool Enabled;
        public  readonly uint UndividedFrequencyMhz;
        /// <summary>
        /// Unlike the fields around it, this one is not readonly, so code holding the object can
        /// change the divider after construction.
        /// </summary>
        public uint Divider;
        //Fields that should go to trimming
        public readonly double PlusAccuracy;
        public readonly double MinusAccuracy;
        public readonly CyAutoDwrClockAccuracyUnit AccuracyUnit;
        public readonly uint CapacitanceTrimIn;
        public readonly uint CapacitanceTrimOut;

        private CyAutoDwrClockM0S8BleEcoInfo()
        {
            this.Enabled = false;
        }
        /// <summary>
        /// Every value, including the capacitance trims, is stored as given with no range check; a
        /// divider of 0 is accepted.
        /// </summary>
        public CyAutoDwrClockM0S8BleEcoInfo(uint undividedFrequencyMhz,
                                            uint divider,
                                            double plusAccuracy,
                                            double minusAccuracy,
                                            CyAutoDwrClockAccuracyUnit accuracyUnit,
                                            uint capacitanceTrimIn,
                                            uint capacitanceTrimOut)
        {
            this.Enabled = true;
            this.UndividedFrequencyMhz = undividedFrequencyMhz;
            this.Divider = divider;
            this.PlusAccuracy = plusAccuracy;
            this.MinusAccuracy = minusAccuracy;
            this.AccuracyUnit = accuracyUnit;
            this.CapacitanceTrimIn = capacitanceTrimIn;
            this.CapacitanceTrimOut = capacitanceTrimOut;
        }

        /// <summary>
        /// Gives Enabled false, with every number 0 and AccuracyUnit at its zero enum value.
        /// </summary>
        public static CyAutoDwrClockM0S8BleEcoInfo CreateDisabledCfg()
        {
            return new CyAutoDwrClockM0S8BleEcoInfo();
        }
    } // CyAutoDwrClockM0S8BleEcoInfo

    [Serializable]
    public class CyAutoDwrClockM0S8SrssEcoInfo : CyAutoMarshalByRefObject
    {
        public readonly bool Enabled;

        //DesiredFrequency
        public readonly double FrequencyInMHz;
        /// <summary>
        /// The accuracy values carry no scale of their own; their meaning depends on the
        /// AccuracyUnit stored beside them.
        /// </summary>
        public readonly double PlusAccuracy;
        public readonly double MinusAccuracy;
        public readonly CyAutoDwrClockAccuracyUnit AccuracyUnit;

        public readonly int DriveLevel;
        public readonly int Esr;
        public readonly int CLoad;

        private CyAutoDwrClockM0S8SrssEcoInfo()
        {
            this.Enabled = false;
        }
        /// <summary>
        /// Enabled is set true here; the drive level, ESR and load arguments are plain ints stored
        /// without checks, so negative values pass through.
        /// </summary>
        public CyAutoDwrClockM0S8SrssEcoInfo(double frequencyInMHz,
                                             double plusAccuracy,
                                             double minusAccuracy,
                                             CyAutoDwrClockAccuracyUnit accuracyUnit,
                                             int driveLevel, int esr, int cLoad)
        {
            this.Enabled = true;
            this.FrequencyInMHz = frequencyInMHz;
            this.PlusAccuracy = plusAccuracy;
            this.MinusAccuracy = minusAccuracy;
            this.AccuracyUnit = accuracyUnit;
            this.DriveLevel = driveLevel;
            this.Esr = esr;
            this.CLoad = cLoad;
        }

        /// <summary>
        /// Disabled form: FrequencyInMHz and the three ints stay 0.
        /// </summary>
        public static CyAutoDwrClockM0S8SrssEcoInfo CreateDisabledCfg()
        {
            return new CyAutoDwrClockM0S8SrssEcoInfo();
        }
    }

    [Serializable]
    public class CyAutoDwrClockM0S8ImoInfo : CyAutoMarshalByRefObject
    {

        public enum CyAutoDwrTrim
        {
            NONE,
            WCO,
            USB
        }

        public readonly bool Enabled = true;
        public readonly double FrequencyInMHz;
        public readonly CyAutoDwrTrim TrimmedWith;

        /// <summary>
        /// Disabled form: FrequencyInMHz is 0 and TrimmedWith is NONE, the first enum value,
        /// alongside Enabled false.
        /// </summary>
        private CyAutoDwrClockM0S8ImoInfo()
        {
            this.Enabled = false;
        }
        /// <summary>
        /// Leaves Enabled at its initializer true, so any IMO built with a frequency is enabled.
        /// </summary>
        public CyAutoDwrClockM0S8ImoInfo(double frequencyInMHz,
                                         CyAutoDwrTrim trimmedWith)
        {
            this.FrequencyInMHz = frequencyInMHz;
            this.TrimmedWith = trimmedWith;
        }

        public static CyAutoDwrClockM0S8ImoInfo CreateDisabledCfg()
        {
            return new CyAutoDwrClockM0S8ImoInfo();
        }
    }

    [Serializable]
    public class CyAutoDwrClockM0S8ExtClkInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// Both fields start at int.MaxValue, which the disabled form keeps; the public constructor
        /// overwrites them with the given port number and offset.
        /// </summary>
        public readonly int PortNumber = int.MaxValue;
        public readonly int PortOffest = int.MaxValue;

        /// <summary>
        /// Unlike most Enabled fields here, this one is writable, so it can be switched after
        /// construction; the public constructor leaves it true.
        /// </summary>
        public bool Enabled = true;
        public readonly double Frequency;
        public readonly CyAutoDwrClockFrequencyUnit FrequencyUnit = CyAutoDwrClockFrequencyUnit.MHz;
        //Fields that should go to trimming
        public readonly double PlusAccuracy;
        public readonly double MinusAccuracy;
        public readonly CyAutoDwrClockAccuracyUnit AccuracyUnit;

        /// <summary>
        /// Protected rather than private, so a derived class can also start from the disabled
        /// state, with both ports at int.MaxValue and Frequency 0.
        /// </summary>
        protected CyAutoDwrClockM0S8ExtClkInfo()
        {
            this.Enabled = false;
        }           

        /// <summary>
        /// Ports, frequency and accuracies are stored as given; Enabled keeps its true initializer.
        /// </summary>
        public CyAutoDwrClockM0S8ExtClkInfo(int portNumber,
                                            int portOffset,
                                            double frequency,
                                            CyAutoDwrClockFrequencyUnit frequencyUnit,
                                            double plusAccuracy,
                                            double minusAccuracy,
                                            CyAutoDwrClockAccuracyUnit accuracyUnit)
        {
            this.PortNumber = portNumber;
            this.PortOffest = portOffset;
            this.Frequency = frequency;
            this.FrequencyUnit = frequencyUnit;
            this.PlusAccuracy = plusAccuracy;
            this.MinusAccuracy = minusAccuracy;
            this.AccuracyUnit = accuracyUnit;
        }


        public static CyAutoDwrClockM0S8ExtClkInfo CreateDisabledCfg()
        {
            return new CyAutoDwrClockM0S8ExtClkInfo();
        }
    } // CyAutoDwrClockM0S8ExtClkInfo

    [Serializable]
    public class CyAutoDwrClockM0S8DigSigInfo : CyAutoMarshalByRefObject
    {
        public readonly bool Enabled = true;
        public readonly string SignalName;
        public readonly double Frequency;
        public readonly CyAutoDwrClockFrequencyUnit FrequencyUnit = CyAutoDwrClockFrequencyUnit.MHz;
        //Fields that should go to trimming
        public readonly double PlusAccuracyPercent;
        public readonly double MinusAccuracyPercent;
        public readonly CyAutoDwrClockAccuracyUnit AccuracyUnit;

        /// <summary>
        /// Disabled form: SignalName is null and all numbers are 0; the public constructor leaves
        /// Enabled true.
        /// </summary>
        private CyAutoDwrClockM0S8DigSigInfo()
        {
            this.Enabled = false;
        }

        public static CyAutoDwrClockM0S8DigSigInfo CreateDisabledCfg()
        {
            return new CyAutoDwrClockM0S8DigSigInfo();
        }

        public CyAutoDwrClockM0S8DigSigInfo(string signalName, double frequency, CyAutoDwrClockFrequencyUnit frequencyUnit,
            double plusAccuracyPercent, double minusAccuracyPercent, CyAutoDwrClockAccuracyUnit accuracyUnit)
        {
            // The signal name and accuracies are stored unchecked, so a null name passes through.
            this.SignalName = signalName;
            this.Frequency = frequency;
            this.FrequencyUnit = frequencyUnit;
            this.PlusAccuracyPercent = plusAccuracyPercent;
            this.MinusAccuracyPercent = minusAccuracyPercent;
            this.AccuracyUnit = accuracyUnit;
        }
    }

    [Serializable]
    public class CyAutoDwrClockM0S8PllDPllDirectSelInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// The values are set explicitly, so each name keeps its stored number, such as DIGSIG3 =
        /// 5, whatever the declaration order.
        /// </summary>
        public enum Source
        {
            ECO = 0,
            IMO = 1,
            EXTCLK = 2,
            DIGSIG1 = 3,
            DIGSIG2 = 4,
            DIGSIG3 = 5,
            DIGSIG4 = 6,
        };

        /// <summary>
        /// Public and writable, so the selection can be changed after construction.
        /// </summary>
        public CyAutoDwrClockM0S8PllDPllDirectSelInfo.Source SelSource;

        public CyAutoDwrClockM0S8PllDPllDirectSelInfo(CyAutoDwrClockM0S8PllDPllDirectSelInfo.Source src)
        {
            this.SelSource = src;
        }
    }

    public class CyAutoDwrClockM0S8PllInfo : CyAutoMarshalByRefObject
    {
        public readonly bool Enabled = true;
        public readonly double FrequencyInMHz;
        /// <summary>
        /// True when both P and Q are -1, which holds for the frequency constructor and also for
        /// the disabled form, whose FrequencyInMHz is 0.
        /// </summary>
        public bool DesiredFrequencySet { get { return this.P == -1 && this.Q == -1; } }
        public readonly int P = -1;
        public readonly int Q = -1;
        /// <summary>
        /// True only when neither value is -1: (3, 5) gives true, while (-1, 5) makes both this and
        /// DesiredFrequencySet false.
        /// </summary>
        public bool PQSet { get { return this.P != -1 && this.Q != -1; } }

        private CyAutoDwrClockM0S8PllInfo()
        {
            this.Enabled = false;
        }
        public CyAutoDwrClockM0S8PllInfo(double frequencyInMHz)
        {
            this.FrequencyInMHz = frequencyInMHz;
        }
        /// <summary>
        /// Leaves FrequencyInMHz at 0; Enabled stays true from its initializer.
        /// </summary>
        public CyAutoDwrClockM0S8PllInfo(int p, int q)
        {
            this.P = p;
            this.Q = q;
        }

        public static CyAutoDwrClockM0S8PllInfo CreateDisabledCfg()
        {
            return new CyAutoDwrClockM0S8PllInfo();
        }
    }

    [Serializable]
    public class CyAutoDwrClockM0S8HfClkInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// As with the direct-select source, each name keeps a fixed number, here 0 through 7.
        /// </summary>
        public enum Source
        {
            DirectSel = 0,
            PLL1Sel = 1,
            PLL1 = 2,
            PLL0Sel = 3,
            PLL0 = 4,
            DPLLSel = 5,
            ExtClk = 6,
            Eco = 7
        };

        public readonly CyAutoDwrClockM0S8HfClkInfo.Source HfClkSource;//NONAPI
        public readonly uint Divider;//NONAPI

        /// <summary>
        /// Both values are stored as given; a divider of 0 is not rejected.
        /// </summary>
        public CyAutoDwrClockM0S8HfClkInfo(CyAutoDwrClockM0S8HfClkInfo.Source hfClkSource, uint divider)
        {
            this.HfClkSource = hfClkSource;
            this.Divider = divider;
        }
    }

    [Serializable]
    public class CyAutoDwrClockM0S8SysClkInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// Silences code analysis rule CA1027, which asks for the Flags attribute on enums whose
        /// values look like bits. Here each value equals its name, so (int)_16 is 16, and 0 is
        /// INVALID.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags")]
        public enum Divider
        {
            INVALID = 0,

            _1 = 1, _2 = 2, _4 = 4, _8 = 8,
            _16 = 16, _32 = 32, _64 = 64, _128 = 128
        };

        public readonly CyAutoDwrClockM0S8SysClkInfo.Divider SysClkDivider;//NONAPI

        public CyAutoDwrClockM0S8SysClkInfo(CyAutoDwrClockM0S8SysClkInfo.Divider sysClkDivider)
        {
            this.SysClkDivider = sysClkDivider;
        }
    }
    
    [Serializable]
    public class CyAutoDwrClockM0S8IloInfo : CyAutoMarshalByRefObject
    {
        public readonly bool Enabled = true;
        /// <summary>
        /// Only the two factories can reach this constructor, so each object's on or off state is
        /// fixed when it is created.
        /// </summary>
        private CyAutoDwrClockM0S8IloInfo(bool enabled)
        {
            this.Enabled = enabled;
        }

        public static CyAutoDwrClockM0S8IloInfo CreateDisabledCfg()
        {
            return new CyAutoDwrClockM0S8IloInfo(false);
        }

        public static CyAutoDwrClockM0S8IloInfo CreateEnabledCfg()
        {
            return new CyAutoDwrClockM0S8IloInfo(true);
        }
    }

    [Serializable]
    public class CyAutoDwrClockM0S8LfClkInfo : CyAutoMarshalByRefObject
    {
        public enum Source
        {
            WCO,
            ILO
        };

        public readonly CyAutoDwrClockM0S8LfClkInfo.Source LfClkSource;//NONAPI

        public CyAutoDwrClockM0S8LfClkInfo(CyAutoDwrClockM0S8LfClkInfo.Source source)
        {
            // Stores the choice between WCO and ILO; WCO is value 0.
            this.LfClkSource = source;
        }
    }

    [Serializable]
    public class CyAutoDwrClockM0S8WcoInfo : CyAutoMarshalByRefObject
    {
        public readonly bool HighPower = true;
        public readonly bool Enabled = true;
        //Fields that should go to trimming
        public readonly double PlusAccuracy;
        public readonly double MinusAccuracy;
        public readonly CyAutoDwrClockAccuracyUnit AccuracyUnit;
        public readonly bool Bypass;

        /// <summary>
        /// Every field initializer here is overwritten, since this is the only constructor; bypass
        /// is optional and defaults to false.
        /// </summary>
        public CyAutoDwrClockM0S8WcoInfo(double plusAccuracy, double minusAccuracy, CyAutoDwrClockAccuracyUnit accuracyUnit, bool highPower, bool enabled, bool bypass = false)
        {
            this.PlusAccuracy = plusAccuracy;
            this.MinusAccuracy = minusAccuracy;
            this.AccuracyUnit = accuracyUnit;
            this.HighPower = highPower;
            this.Enabled = enabled;
            this.Bypass = bypass;
        }
    }

    [Serializable]
    public class CyAutoDwrClockM0S8WdtIsrInfo : CyAutoMarshalByRefObject
    {
        public readonly bool GenerateIsr;//NONAPI

        public CyAutoDwrClockM0S8WdtIsrInfo( bool generateIsr )
        {
            this.GenerateIsr = generateIsr;
        }
    }

    [Serializable]
    public class CyAutoDwrClockM0S8TimerSelInfo : CyAutoMarshalByRefObject
    {
        public enum Source
        {
            WCO,
            ILO
        };
        public CyAutoDwrClockM0S8TimerSelInfo.Source TimerSelSource;

        public CyAutoDwrClockM0S8TimerSelInfo(CyAutoDwrClockM0S8TimerSelInfo.Source src)
        {
            this.TimerSelSource = src;
        }
    }

    [Serializable]
    public class CyAutoDwrClockM0S8TimerInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// The values run from 0 to 3 in declaration order, so FREE_RUNNING_TIMER is the default.
        /// </summary>
        public enum WdtMode
        {
            FREE_RUNNING_TIMER,
            PERIODIC_TIMER,
            WATCHDOG,
            WATCHDOG_WITH_ISR
        };

        /// <summary>
        /// Writable and initialized true; the public constructor leaves it true, and only the
        /// private constructor clears it.
        /// </summary>
        public bool Enabled = true;
        public CyAutoDwrClockM0S8TimerInfo.WdtMode Mode;
        public uint DividerIdx;

        /// <summary>
        /// Leaves Enabled true; dividerIdx is stored as given with no range check.
        /// </summary>
        public CyAutoDwrClockM0S8TimerInfo(CyAutoDwrClockM0S8TimerInfo.WdtMode wdtMode, uint dividerIdx)
        {
            this.Mode = wdtMode;
            this.DividerIdx = dividerIdx;
        }

        /// <summary>
        /// This calls the private constructor and returns an instance with
        /// Enabled true.
        /// </summary>
        public static CyAutoDwrClockM0S8TimerInfo CreateEnabledCfg()
        {
            CyAutoDwrClockM0S8TimerInfo cfg = new CyAutoDwrClockM0S8TimerInfo();
            // The private constructor cleared Enabled, so this line restores it; Mode stays
            // FREE_RUNNING_TIMER and DividerIdx stays 0, their zero defaults.
            cfg.Enabled = true;
            return cfg;
        }
        private CyAutoDwrClockM0S8TimerInfo()
        {
            this.Enabled = false;
        }
    }

    [Serializable]
    public class CyAutoDwrClockM0S8RtcSelInfo : CyAutoMarshalByRefObject
    {
        public enum Source
        {
            NONE,
            Timer0,
            Timer1,
            Timer2
        };
        /// <summary>
        /// NONE is value 0, the enum's default; the field stays writable after construction.
        /// </summary>
        public CyAutoDwrClockM0S8RtcSelInfo.Source RtcSelSource;

        public CyAutoDwrClockM0S8RtcSelInfo(CyAutoDwrClockM0S8RtcSelInfo.Source src)
        {
            this.RtcSelSource = src;
        }
    }
}
