/*
 * Holds the string constants used as keys. Because they are const fields, their values are
 * compiled into any code that uses them, so changing one means rebuilding every caller.
 */
namespace PP_Accessor
{
    /// Port status keys
    public class CyPortStatusKeys
    {
        public const string key_POWER = "POWER";
        public const string key_FREQUENCY = "FREQUENCY";
        public const string key_PROTOCOL = "PROTOCOL";
        public const string key_VOLTAGE_ADC = "VOLTAGE_ADC";
        public const string key_CONNECTOR = "CONNECTOR";
        public const string key_ACQUIRE_MODE = "ACQUIRE_MODE";
        public const string key_PINS = "PINS";
        public const string key_SHIFT_DIR = "SHIFT_DIR";
        public const string key_MODE = "MODE";

        /// <summary>
        /// This constant's name does not match its value: the value is VISUAL_IDENTIFY.
        /// </summary>
        public const string key_func_IDENTIFY = "VISUAL_IDENTIFY";
        public const string key_ACQUIRE_PROTOCOL = "ACQUIRE_PROTOCOL";
        public const string key_JTAG_CHAIN_CONFIG = "JTAG_CHAIN_CONFIG";
        public const string key_SILICON_ID_CHECK = "SILICON_ID_CHECK";
    }
}
