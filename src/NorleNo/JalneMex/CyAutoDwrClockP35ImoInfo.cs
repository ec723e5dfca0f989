using System;


namespace NorleNo.JalneMex
{
    /// <summary>
    /// Class containing settings for configuring a high-frequency clock source.
    /// </summary>
    [Serializable]
    public class CyAutoDwrClockP35ImoInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// The frequency of the internal main oscillator (IMO).
        /// </summary>
        public readonly OscFreq InternalOscillatorFrequency;
        /// <summary>
        /// Frequency options of the internal main oscillator.
        /// </summary>
        public enum OscFreq
        {
            /// <summary>
            /// 3 MHz internal oscillator.
            /// </summary>
            _3MHz,
            /// <summary>
            /// 6 MHz internal oscillator.
            /// </summary>
            _6MHz,
            /// <summary>
            /// 12 MHz internal oscillator.
            /// </summary>
            _12MHz,
            /// <summary>
            /// 24 MHz internal oscillator.
            /// </summary>
            _24MHz,
            /// <summary>
            /// 48 MHz internal oscillator.
            /// </summary>
            _48MHz,
            /// <summary>
            /// 62.6 MHz internal oscillator.
            /// </summary>
            _62_6MHz
        }

        /// <summary>
        /// Selects what source to run the IMO off.
        /// </summary>
        public enum Source
        {
            /// <summary>
            /// Use the internal oscillator as source.
            /// </summary>
            InternalOscilator,
            /// <summary>
            /// Use an external xtal oscillator as the source.
            /// </summary>
            Xtal,
            /// <summary>
            /// Use an digital signal as a source.
            /// </summary>
            DigSig
        }
        /// <summary>
        /// The source for the IMO.
        /// </summary>
        public readonly Source ImoSource;
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="oscFreq">The frequency options to use.</param>
        public CyAutoDwrClockP35ImoInfo(OscFreq oscFreq)
        {
            // ImoSource keeps its default, the first member (InternalOscilator), when this
            // constructor is used.
            InternalOscillatorFrequency = oscFreq;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="src">The source options for the IMO.</param>
        public CyAutoDwrClockP35ImoInfo(Source src)
        {
            // InternalOscillatorFrequency keeps its default, _3MHz, which is the first enum
            // member.
            ImoSource = src;
        }
    }
    /// <summary>
    /// Class containing settings for a digital signal when selected as source.
    /// </summary>
    [Serializable]
    public class CyAutoDwrClockP35DigSigInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// Used only when source is set to Source.DigSig.
        /// </summary>
        public readonly string SignalName;
        /// <summary>
        /// The Frequency of the digital signal.
        /// </summary>
        public readonly double Frequency;
        /// <summary>
        /// The Plus accuracy of the digital signal.
        /// </summary>
        public readonly double PlusAccuracy;
        /// <summary>
        /// The Minus accuracy of the digital signal.
        /// </summary>
        public readonly double MinusAccuracy;
        /// <summary>
        /// Whether this clock is enabled or not.
        /// </summary>
        public readonly bool Enabled = true;
        /// <summary>
        /// The unit of Frequency.
        /// </summary>
        public readonly CyAutoDwrClockFrequencyUnit FrequencyUnit = CyAutoDwrClockFrequencyUnit.MHz;
        /// <summary>
        /// The unit of the Plus and Minus accuracy values - absolute or percent.
        /// </summary>
        public readonly CyAutoDwrClockAccuracyUnit AccuracyUnit;
        /// <summary>
        /// The default constructor, disables the object.
        /// </summary>
        private CyAutoDwrClockP35DigSigInfo()
        {
            // All other fields stay at their defaults, and the unit stays MHz.
            Enabled = false;
        }

        /// <summary>
        /// Used by CyP35Cap to provide for a default destormined object properties.
        /// </summary>
        /// <returns></returns>
        static public CyAutoDwrClockP35DigSigInfo CreateDisabledCfg()
        {
            // The only way to get a disabled configuration, because the default constructor is
            // private.
            return new CyAutoDwrClockP35DigSigInfo();
        }
        /// <summary>
        /// Constructor.  Digital signal source configuration.
        /// </summary>
        /// <param name="signalName">The name of the digital signal to source the clock from.</param>
        /// <param name="frequency">The frequency of the digital signal.</param>
        /// <param name="frequencyUnit">The unit of the frequency.</param>
        /// <param name="plusAccuracy">The plus accuracy of the digital signal.</param>
        /// <param name="minusAccuracy">The minus accuracy of the digital signal.</param>
        /// <param name="accuracyUnit">The unit of the plus and minus accuracy parameters.</param>
        public CyAutoDwrClockP35DigSigInfo(string signalName, double frequency, CyAutoDwrClockFrequencyUnit frequencyUnit, double plusAccuracy, double minusAccuracy, CyAutoDwrClockAccuracyUnit accuracyUnit)
        {
            // Values are stored unchecked, so no rule ties the accuracy values to their unit here.
            SignalName = signalName;
            Frequency = frequency;
            FrequencyUnit = frequencyUnit;
            PlusAccuracy = plusAccuracy;
            MinusAccuracy = minusAccuracy;
            AccuracyUnit = accuracyUnit;
        }
    }
}
