using System;


namespace NorleNo.JalneMex
{
    /// <summary>
    /// Contains the properties set by the designer for an external crystal Oscillator configuration on Privono3 and Privono4 A device.
    /// </summary>
    [Serializable]
    public class CyAutoDwrClockP35XtalInfo : CyAutoMarshalByRefObject
    {
        /// <summary>
        /// Is the specified crystal Oscillator enabled in the hardware or not.
        /// </summary>
        public readonly bool Enabled = true;
        /// <summary>
        /// The operating frequency required by the crystal Oscillator. Floating point.
        /// </summary>
        public readonly double Frequency;
        /// <summary>
        /// The frequency unit used to provide the operating frequency for the crystal Oscillator.
        /// </summary>
        public readonly CyAutoDwrClockFrequencyUnit FrequencyUnit;
        /// <summary>
        /// The PlusAccuracy percentage. Floating point.
        /// </summary>
        public readonly double PlusAccuracy;
        /// <summary>
        /// The MinusAccuracy percentage. Floating point.
        /// </summary>
        public readonly double MinusAccuracy;
        /// <summary>
        /// Should there be fault recovery for the crystal Oscillator.
        /// </summary>
        public readonly bool EnableFaultRecovery;
        /// <summary>
        /// The AccuracyUnit of the PlusAccuracy and MinusAccracy absolute parameters.
        /// </summary>
        public readonly CyAutoDwrClockAccuracyUnit AccuracyUnit;
        /// <summary>
        /// Should the crystal Oscillator config be halted if a fault is detected.
        /// </summary>
        public readonly bool HaltOnEcoStartupError;
        /// <summary>
        /// Should the crystal Oscillator use either a 1.2v or 2.5v depending on the operating frequency than regulated voltage.
        /// </summary>
        public readonly bool UseOscillatorVoltPumps;
        /// <summary>
        /// Should a custom timeout be used.
        /// </summary>
        public readonly System.Nullable<Boolean> UseCustomTimeout;
        /// <summary>
        /// The time taken by the system before the Crystal Oscillator is good to use.
        /// </summary>
        public readonly System.Nullable<UInt32> CustomTimeout;
        /// <summary>
        /// Should we be using an automatic gain control regulating the gain of the Oscillator.
        /// </summary>
        public readonly bool EnableAutomaticGainControl;
        /// <summary>
        /// Should we be using the reference system level settings or is there a custom requirement.
        /// </summary>
        public readonly System.Nullable<Boolean> UseCustomReferenceLevel;
        /// <summary>
        /// Should we be using the feedback mechanism to mainting a peak amplitude. 
        /// Only P4DS.
        /// </summary>
        public readonly System.Nullable<Byte> CustomReferenceFeedback;
        /// <summary>
        /// The voltage threshold limit for the on chip watchdog moitor for the crystal Oscillator.
        /// </summary>
        public readonly System.Nullable<Byte> CustomReferenceWatchdog;
        /// <summary>
        /// Enable to specify shunt and load capacitances.
        /// </summary>
        public readonly double ShuntCapacitance;
        /// <summary>
        /// Enable to specify shunt and load capacitances.
        /// </summary>
        public readonly double LoadCapacitance;
        /// <summary>
        /// Enable to specify shunt and load capacitances.
        /// </summary>
        public readonly System.Nullable<Boolean> UseCustomAmplifierGain;
        /// <summary>
        /// Enable to specify shunt and load capacitances.
        /// </summary>
        public readonly System.Nullable<Byte> CustomAmplifierGain;
        /// <summary>
        /// Default constructor.  Sets Enable = False.
        /// </summary>
        private CyAutoDwrClockP35XtalInfo()
        {
            // All other fields stay at their defaults; only the public constructor fills them.
            Enabled = false;
        }

        /// <summary>
        /// Helper method to create a disabled configuration.
        /// </summary>
        /// <returns>Returns a default object.</returns>
        static public CyAutoDwrClockP35XtalInfo CreateDisabledCfg()
        {
            // The private constructor makes this the only way to get a disabled crystal setup.
            return new CyAutoDwrClockP35XtalInfo();
        }
        /// <summary>
        /// Enum defining enablement of the Fault recovery.
        /// </summary>
        public enum FaultRecovery
        {
            /// <summary>
            /// Enable Faulr Recovery.
            /// </summary>
            Enabled,
            /// <summary>
            /// Disable Fault Recovery.
            /// </summary>
            Disabled
        }
        /// <summary>
        /// Enum defining enablement of the Automatic gain control.
        /// </summary>
        public enum AutoGain
        {
            /// <summary>
            /// Enable the Automatic Gain Control.
            /// </summary>
            Enabled,
            /// <summary>
            /// Disable the Automatic Gain Control.
            /// </summary>
            Disabled
        }
        /// <summary>
        /// Enum defining enablement of the Halt on error.
        /// </summary>
        public enum HaltOnXTAL
        {
            /// <summary>
            /// Enable the Halt on error mechanism for crystal OSC error.
            /// </summary>
            Enabled,
            /// <summary>
            /// Disable Halt on error.
            /// </summary>
            Disabled
        }
        /// <summary>
        /// Enum defining enablement of the Vpump on crystal Oscillators.
        /// </summary>
        public enum UseOscVoltPump
        {
            /// <summary>
            /// Enable the Vpumps.
            /// </summary>
            Enabled,
            /// <summary>
            /// Disable Vpumps.
            /// </summary>
            Disabled
        }

        /// <summary>
        /// Helper class to group Timeout settings.
        /// </summary>
        public class TimeoutOptions
        {
            /// <summary>
            /// Is Halting enabled.
            /// </summary>
            public readonly bool HaltOnStartupError;
            /// <summary>
            /// The  value is valid only if <c>UseCustomTimeout</c> is enabled.
            /// </summary>
            public readonly System.Nullable<uint> CustomTimeout;
            /// <summary>
            /// Should be custom timeout be used as opposed to the default.
            /// </summary>
            public readonly System.Nullable<Boolean> UseCustomTimeout;
            /// <summary>
            /// Construct with default timout settings.
            /// </summary>
            /// <param name="haltOnError">Whether or not to halt on XTAL error.</param>
            /// <returns></returns>
            static public TimeoutOptions Default(HaltOnXTAL haltOnError)
            {
                // Both custom fields stay null, meaning the default timeout is used.
                return new TimeoutOptions(haltOnError, null, null);
            }
            /// <summary>
            /// Construct with custom timout settings.
            /// </summary>
            /// <param name="timeout">Custom timeout value.</param>
            /// <param name="haltOnError">Whether or not to halt on XTAL error.</param>
            /// <returns></returns>
            static public TimeoutOptions Custom(UInt32 timeout, HaltOnXTAL haltOnError)
            {
                // UseCustomTimeout is set to true together with the value, so CustomTimeout is
                // meaningful only with this factory.
                return new TimeoutOptions(haltOnError, true, timeout);
            }
            private TimeoutOptions(HaltOnXTAL haltOnError, bool? useTimeout, UInt32? timeout)
            {
                // Any value other than Enabled, including values outside the enum, counts as
                // disabled.
                HaltOnStartupError = haltOnError == HaltOnXTAL.Enabled;
                CustomTimeout = timeout;
                UseCustomTimeout = useTimeout;       
            }
        }
        /// <summary>
        /// Defines settings for what watchdog and feedback levels (on P4DS) crystal Osc should be tweaked to use.
        /// </summary>
        public class ReferenceLevelOptions
        {
            /// <summary>
            /// The auto-gain enablement setting.
            /// </summary>
            public readonly bool EnableGainControl;
            /// <summary>
            /// The custom level enablement setting where one should pay attention afound the values of the next two members.
            /// </summary>
            public readonly System.Nullable<Boolean> UseCustomReferenceLevels;
            /// <summary>
            /// The custom watchdog voltage setting.
            /// </summary>
            public readonly Byte? CustomWatchdogLevel;
            /// <summary>
            /// The custom feedback voltage setting.
            /// </summary>
            public readonly Byte? CustomFeedbackLevel;
            /// <summary>
            /// Setting to default settings.
            /// </summary>
            /// <param name="enableGainControl">Enable or Disable the auto-gain control on theXTAL amplifier.</param>
            /// <returns></returns>
            static public ReferenceLevelOptions Default(AutoGain enableGainControl)
            {
                // All custom levels stay null; only the gain control setting is taken from the
                // caller.
                return new ReferenceLevelOptions(enableGainControl, null, null, null);
            }
            /// <summary>
            /// Create with specified watchdog settings.
            /// </summary>
            /// <param name="watchdog">The specific watchdog voltage parameter.</param>
            /// <returns>ReferenceLevelOptions based on the specific input arguments.</returns>
            static public ReferenceLevelOptions Custom(byte watchdog)
            {
                // The watchdog-only overload always turns automatic gain control off and leaves
                // the feedback level null.
                return new ReferenceLevelOptions(AutoGain.Disabled, true, watchdog, null);
            }
            /// <summary>
            /// Create with specified watchdog settings.
            /// </summary>
            /// <param name="watchdog">The specific watchdog voltage parameter.</param>
            /// <param name="feedback">The specific feedback voltage parameter.</param>
            /// <returns>ReferenceLevelOptions based on the specific input arguments.</returns>
            static public ReferenceLevelOptions Custom(byte watchdog, byte feedback)
            {
                // Giving a feedback level always turns automatic gain control on.
                return new ReferenceLevelOptions(AutoGain.Enabled, true, watchdog, feedback);
            }
            private ReferenceLevelOptions(AutoGain gainControl, Boolean? customRefLevels, Byte? wd, Byte? fb)
            {
                // Only AutoGain.Enabled turns gain control on.
                EnableGainControl = gainControl == AutoGain.Enabled;
                UseCustomReferenceLevels = customRefLevels;
                CustomWatchdogLevel = wd;
                CustomFeedbackLevel = fb;
            }
        }
        /// <summary>
        /// Configuration providing the ability to custom tweak the crystal Oscillator gain settings.
        /// </summary>
        public class AmplifierAdjustmentOptions
        {
            /// <summary>
            /// The ShuntCapacitance parameter to the XTAL. Not the same as Load Capacitance.
            /// </summary>
            public Double ShuntCapacitance;
            /// <summary>
            /// The Load Capacitance parameter.  Not the same as ShuntCapacitance
            /// </summary>
            public Double LoadCapacitance;
            /// <summary>
            /// Enable the oscillator circuit programmed with custom gain value specfied with the next parameter.
            /// </summary>
            public Boolean? UseCustomAmplifierGain;
            /// <summary>
            /// The custom amplifier gain parameter.
            /// </summary>
            public Byte? CustomAmplifierGain;
            /// <summary>
            /// Default amplifier settings.
            /// </summary>
            /// <returns>An AmplifierAdjustmentOptions object with default settings.</returns>
            static public AmplifierAdjustmentOptions Default()
            {
                // NaN marks the capacitances as not given, since 0 would be a real value; callers
                // should test with Double.IsNaN, because NaN never equals itself.
                return new AmplifierAdjustmentOptions(Double.NaN, Double.NaN, null, null);
            }
            /// <summary>
            /// Set custom shunt and load capacitance settings.
            /// </summary>
            /// <param name="shuntCapacitance">The shunt capacitance.</param>
            /// <param name="loadCapacitance">The load capacitance.</param>
            /// <returns>An AmplifierAdjustmentOptions object with custom settings.</returns>
            static public AmplifierAdjustmentOptions CustomCapacitance(Double shuntCapacitance, Double loadCapacitance)
            {
                // Custom capacitances leave the gain settings null.
                return new AmplifierAdjustmentOptions(shuntCapacitance, loadCapacitance, null, null);
            }
            /// <summary>
            /// Set a custom gain parameter.
            /// </summary>
            /// <param name="customAmplifierGain">The custom amplifier gain parameter.</param>
            /// <returns>An AmplifierAdjustmentOptions object with custom settings.</returns>
            static public AmplifierAdjustmentOptions CustomGain(Byte customAmplifierGain)
            {
                // The capacitances stay NaN, meaning not given.
                return new AmplifierAdjustmentOptions(Double.NaN, Double.NaN, true, customAmplifierGain);
            }
            /// <summary>
            /// Set a combination of Shunt and Load Capacitance and a custom gain parameter.
            /// </summary>
            /// <param name="shuntCapacitance">The Shunt capacitance parameter. Not the same as Load Capacitance.</param>
            /// <param name="loadCapacitance">The Load capacitance parameter. Not the same as Shunt Capacitance.</param>
            /// <param name="customAmplifierGain">The custom amplifier gain parameter.</param>
            /// <returns>An AmplifierAdjustmentOptions object with custom settings.</returns>
            static public AmplifierAdjustmentOptions Custom(Double shuntCapacitance, Double loadCapacitance, Byte customAmplifierGain)
            {
                // Sets both capacitances and the gain and marks the gain as custom.
                return new AmplifierAdjustmentOptions(shuntCapacitance, loadCapacitance, true, customAmplifierGain);
            }
            private AmplifierAdjustmentOptions(Double shunt, Double load, Boolean? useCustomGain, Byte? customGain)
            {
                // These fields are public and writable, so the values can change after the factory
                // returns.
                ShuntCapacitance = shunt;
                LoadCapacitance = load;
                UseCustomAmplifierGain = useCustomGain;
                CustomAmplifierGain = customGain;
            }
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="frequency">The Crystal Operating frequency. Floating point.</param>
        /// <param name="freqUnit">The unit for crystal Operating frequency.</param>
        /// <param name="plusAccuracy">The plus accuracy absolute value.</param>
        /// <param name="minusAccuracy">The minus accuracy absolute value.</param>
        /// <param name="accuracyUnit">The Accuracy parameters unit.</param>
        /// <param name="faultRecovery">The Fault recovery configuration enablement.</param>
        /// <param name="useOscVoltPumps">The voltage pump enablement.</param>
        /// <param name="timeoutOptions">The time-out configuration.</param>
        /// <param name="referenceLevelOptions">The voltage level control echopnitraion.</param>
        /// <param name="amplifierAdjustmentOptions">The varios amplifier adjustement settings.</param>
        public CyAutoDwrClockP35XtalInfo(
            double frequency, CyAutoDwrClockFrequencyUnit freqUnit,
            double plusAccuracy, double minusAccuracy, CyAutoDwrClockAccuracyUnit accuracyUnit,
            FaultRecovery faultRecovery,
            UseOscVoltPump useOscVoltPumps,
            TimeoutOptions timeoutOptions,
            ReferenceLevelOptions referenceLevelOptions,
            AmplifierAdjustmentOptions amplifierAdjustmentOptions)
        {
            // The option objects are read without null checks; passing null for any of them throws
            // NullReferenceException.
            Frequency = frequency;
            FrequencyUnit = freqUnit;
            PlusAccuracy = plusAccuracy;
            MinusAccuracy = minusAccuracy;
            AccuracyUnit = accuracyUnit;
            // Only the Enabled value maps to true, so any other value reads as disabled.
            EnableFaultRecovery = (faultRecovery == FaultRecovery.Enabled) ? true : false;
            UseOscillatorVoltPumps = (useOscVoltPumps == UseOscVoltPump.Enabled) ? true : false;
            // The nullable custom values are copied as they are, so null keeps meaning "use the
            // default".
            UseCustomTimeout = timeoutOptions.UseCustomTimeout;
            CustomTimeout = timeoutOptions.CustomTimeout;
            HaltOnEcoStartupError = timeoutOptions.HaltOnStartupError;
            EnableAutomaticGainControl = referenceLevelOptions.EnableGainControl;
            UseCustomReferenceLevel = referenceLevelOptions.UseCustomReferenceLevels;
            CustomReferenceWatchdog = referenceLevelOptions.CustomWatchdogLevel;
            CustomReferenceFeedback = referenceLevelOptions.CustomFeedbackLevel;
            // Capacitances are copied after the factory call, so later changes to the options
            // object do not reach this object.
            LoadCapacitance = amplifierAdjustmentOptions.LoadCapacitance;
            ShuntCapacitance = amplifierAdjustmentOptions.ShuntCapacitance;
            UseCustomAmplifierGain = amplifierAdjustmentOptions.UseCustomAmplifierGain;
            CustomAmplifierGain = amplifierAdjustmentOptions.CustomAmplifierGain;
        }
    }
}
