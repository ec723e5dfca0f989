/*
 * Describes the clock settings of one device family, with one serializable value holder per clock
 * block and the block's choices as nested enums. Fields are read-only and set once in a
 * constructor. Blocks with an Enabled flag get their off state only from a static factory that
 * calls a private constructor, while their public constructors leave Enabled at its initializer
 * true. Master and bus clocks each have two constructors, one taking a frequency with its unit and
 * one taking a divider.
 */
using System;

namespace NorleNo.JalneMex
{
    [Serializable]
    public class CyAutoDwrClockP35Xtal32kHzInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// The initializer is always replaced, since the only constructor assigns the value passed
        /// by CreateDisabledCfg or CreateEnabledCfg.
        /// </summary>
        public readonly bool Enabled = true;
        private CyAutoDwrClockP35Xtal32kHzInfo(bool enabled)
        {
            this.Enabled = enabled;
        }

        public static CyAutoDwrClockP35Xtal32kHzInfo CreateDisabledCfg()
        {
            return new CyAutoDwrClockP35Xtal32kHzInfo(false);
        }

        public static CyAutoDwrClockP35Xtal32kHzInfo CreateEnabledCfg()
        {
            return new CyAutoDwrClockP35Xtal32kHzInfo(true);
        }
    } // CyAutoDwrClockP35Xtal32kHzInfo

    [Serializable]
    public class CyAutoDwrClockP35PllInfo : CyAutoMarshalByRefObject
    {
        public enum Source { Imo, DigSig, Xtal };

        public readonly CyAutoDwrClockP35PllInfo.Source PllSource;
        public readonly double Frequency;
        public readonly bool Enabled = true;
        public readonly CyAutoDwrClockFrequencyUnit FrequencyUnit = CyAutoDwrClockFrequencyUnit.MHz;

        /// <summary>
        /// Disabled form: besides Enabled false, PllSource stays Imo (the first enum value),
        /// Frequency stays 0 and FrequencyUnit stays MHz.
        /// </summary>
        private CyAutoDwrClockP35PllInfo()
        {
            this.Enabled = false;
        }
        /// <summary>
        /// Sets no Enabled value, so every PLL built here is enabled; a disabled one comes only
        /// from CreateDisabledCfg.
        /// </summary>
        public CyAutoDwrClockP35PllInfo(CyAutoDwrClockP35PllInfo.Source pllSource, double frequency,
            CyAutoDwrClockFrequencyUnit frequencyUnit)
        {
            this.PllSource = pllSource;
            this.Frequency = frequency;
            this.FrequencyUnit = frequencyUnit;
        }

        public static CyAutoDwrClockP35PllInfo CreateDisabledCfg()
        {
            return new CyAutoDwrClockP35PllInfo();
        }
    } // CyAutoDwrClockP35PllInfo

    [Serializable]
    public class CyAutoDwrClockP35MasterInfo : CyAutoMarshalByRefObject
    {
        public enum Source { DigSig, Imo, PllOut, Xtal };

        public readonly CyAutoDwrClockP35MasterInfo.Source MasterSource = CyAutoDwrClockP35MasterInfo.Source.Imo;
        public readonly double Frequency;
        public readonly uint Divider;
        public readonly CyAutoDwrClockFrequencyUnit FrequencyUnit = CyAutoDwrClockFrequencyUnit.MHz;

        /// <summary>
        /// Frequency form: Divider keeps its default 0.
        /// </summary>
        public CyAutoDwrClockP35MasterInfo(CyAutoDwrClockP35MasterInfo.Source masterSource,
            double frequency, CyAutoDwrClockFrequencyUnit frequencyUnit)
        {
            this.MasterSource = masterSource;
            this.Frequency = frequency;
            this.FrequencyUnit = frequencyUnit;
        }
        /// <summary>
        /// Divider form: Frequency stays 0 and FrequencyUnit keeps its MHz initializer, so with
        /// nonzero arguments the two forms differ by which of Frequency and Divider is nonzero.
        /// </summary>
        public CyAutoDwrClockP35MasterInfo(CyAutoDwrClockP35MasterInfo.Source masterSource, uint divider)
        {
            this.MasterSource = masterSource;
            this.Divider = divider;
        }
    } // CyAutoDwrClockP35MasterInfo

    [Serializable]
    public class CyAutoDwrClockP35IloInfo : CyAutoMarshalByRefObject
    {
        public enum Value { _1kHz, _33kHz, _100kHz };

        public readonly CyAutoDwrClockP35IloInfo.Value IloValue;
        public CyAutoDwrClockP35IloInfo(CyAutoDwrClockP35IloInfo.Value iloValue)
        {
            this.IloValue = iloValue;
        }
    } // CyAutoDwrClockP35IloInfo

    [Serializable]
    public class CyAutoDwrClockP35UsbInfo : CyAutoMarshalByRefObject
    {
        public enum Source { Imo1x, Imo2x, Pll, Signal };
        public enum DivideBy2 { Enabled, Disabled };

        public readonly bool Enabled = true;
        /// <summary>
        /// Imo2x is the default source, and the disabled object keeps it, so only Enabled marks
        /// that block as off.
        /// </summary>
        public readonly CyAutoDwrClockP35UsbInfo.Source UsbSource = CyAutoDwrClockP35UsbInfo.Source.Imo2x;
        public readonly string SourceSignalName;
        public readonly double SourceSignalFrequency;
        public readonly CyAutoDwrClockFrequencyUnit SourceSignalFrequencyUnit = CyAutoDwrClockFrequencyUnit.MHz;
        public readonly double SourceSignalPlusAccuracy;
        public readonly double SourceSignalMinusAccuracy;
        public readonly CyAutoDwrClockAccuracyUnit SourceSignalAccuracyUnit;
        public readonly bool DivideByTwo;

        private CyAutoDwrClockP35UsbInfo()
        {
            this.Enabled = false;
        }

        /// <summary>
        /// Non-signal form: the signal fields stay null, 0 or MHz, even if Signal is passed as the
        /// source; DivideBy2.Enabled becomes true and Disabled becomes false.
        /// </summary>
        public CyAutoDwrClockP35UsbInfo(CyAutoDwrClockP35UsbInfo.Source usbSouce, CyAutoDwrClockP35UsbInfo.DivideBy2 div2)
        {
            this.UsbSource = usbSouce;
            this.DivideByTwo = div2 == CyAutoDwrClockP35UsbInfo.DivideBy2.Enabled;
        }

        /// <summary>
        /// External-signal form: UsbSource is set to Signal and SourceSignalName names the signal.
        /// </summary>
        public CyAutoDwrClockP35UsbInfo(string sourceSignalName, double sourceSignalFrequency,
                        CyAutoDwrClockFrequencyUnit sourceSignalFrequencyUnit,
                        double sourceSignalPlusAccuracy, double sourceSignalMinusAccuracy,
                        CyAutoDwrClockAccuracyUnit sourceSignalAccuracyUnit, CyAutoDwrClockP35UsbInfo.DivideBy2 div2)
        {
            this.UsbSource = CyAutoDwrClockP35UsbInfo.Source.Signal;
            // The signal name and the accuracy values are stored as given, without checks, so null
            // or negative values pass through.
            this.SourceSignalName = sourceSignalName;
            this.SourceSignalFrequency = sourceSignalFrequency;
            this.SourceSignalFrequencyUnit = sourceSignalFrequencyUnit;
            this.SourceSignalPlusAccuracy = sourceSignalPlusAccuracy;
            this.SourceSignalMinusAccuracy = sourceSignalMinusAccuracy;
            this.SourceSignalAccuracyUnit = sourceSignalAccuracyUnit;
            this.DivideByTwo = div2 == CyAutoDwrClockP35UsbInfo.DivideBy2.Enabled;
        }

        /// <summary>
        /// This is the only way outside the class to reach the private constructor; the result has
        /// Enabled false and source Imo2x.
        /// </summary>
        public static CyAutoDwrClockP35UsbInfo CreatrDisabledCfg()
        {
            return new CyAutoDwrClockP35UsbInfo();
        }
    } // CyAutoDwrClockP35UsbInfo

    [Serializable]
    public class CyAutoDwrClockP35BusInfo : CyAutoMarshalByRefObject
    {
        public readonly double Frequency;
        public readonly uint Divider;
        public readonly CyAutoDwrClockFrequencyUnit FrequencyUnit = CyAutoDwrClockFrequencyUnit.MHz;

        /// <summary>
        /// Frequency form: Divider stays 0.
        /// </summary>
        public CyAutoDwrClockP35BusInfo(double frequency, CyAutoDwrClockFrequencyUnit frequencyUnit)
        {
            this.Frequency = frequency;
            this.FrequencyUnit = frequencyUnit;
        }
        /// <summary>
        /// Divider form: Frequency stays 0 with unit MHz; as with the master clock, each
        /// constructor sets only one of the two.
        /// </summary>
        public CyAutoDwrClockP35BusInfo(uint divider)
        {
            this.Divider = divider;
        }
    } // CyAutoDwrClockP35BusInfo
}
