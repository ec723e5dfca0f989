/*
 * Models one device package pin and the pads attached to it, plus static helpers for pin-mapping
 * fixed-function connections and for naming I/O capability flags. A pin is built with an empty,
 * mutable pad list that callers fill, then Freeze wraps that list read-only and freezes each pad
 * in turn. The two GetAdditionalTermsForFunction overloads form a forward and a reverse mapping
 * between a fixed-function signal name and the terminal alias names derived from it.
 * GetPrettyCapabilityNames walks a capability bit set and turns each set bit into a display label
 * through GetOneCapabilityName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// The debugger shows only the pin name for each instance.
    /// </summary>
    [DebuggerDisplay("{Name}")]
    public class CyPin
    {
        public readonly string ID;
        public readonly int Number;
        public readonly string Name;
        public readonly CyPinLocation Side;

        //
        // v2:1:0 contains an undocumented NoConnect.AG35.
        // v2:3:4 is supposed to contain two NoConnect's (PR056 and PR057). It won't, unless we magically pull them out of the air.
        // We need the capability to inject NoConnect's, but not into the Device DB.
        //
        internal static CyPin CreateNoConnect(string id, int number, CyPinLocation side)
        {
            // The name is always NO_CONNECT_NAME and no pads are added, so the resulting pin
            // reports IsNCPin as true.
            return new CyPin(id, number, NO_CONNECT_NAME, side);
        }

        //
        // Constructs a Pin.
        //
        public CyPin(string id, int number, string name, CyPinLocation side)
        {
            ID = id;
            Number = number;
            Name = name;
            // Starts as a growable list so pads can be added before Freeze replaces it with a
            // read-only wrapper.
            Pads = new List<CyPad>();
            Side = side;
        }

        public string GetIOTypeDisplayText()
        {
            // Collects each pad's own text and skips null or empty results, so pads "A", "" and
            // "B" give "A, B"; a pin with no pads gives an empty string.
            var texts = new List<string>();
            foreach (var pad in Pads)
            {
                string text = pad.GetIOTypeDisplayText();
                if (!String.IsNullOrEmpty(text))
                    texts.Add(text);
            }
            string val = String.Join(", ", texts);
            return val;
        }

        public bool IsNCPin
        {
            get
            {
                // No-connect status comes only from having zero pads, not from the pin's name.
                return Pads.Count == 0;
            }
        }

        //
        //	Makes the pin read-only.
        //
        public void Freeze()
        {
            // The read-only collection wraps the existing list, so any later Add through Pads
            // throws; each pad is then frozen as well.
            Pads = new ReadOnlyCollection<CyPad>(Pads);
            foreach (CyPad pad in Pads)
            {
                pad.Freeze();
            }
        }

        public IList<CyPad> Pads { get; private set; }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// One extra terminal name produced for a fixed-function signal, with the wire index it
        /// applies to and an optional resource key; a WireIdx of -1 is used for aliases that are
        /// not tied to one wire.
        /// </summary>
        public class FFBTermAlias
        {
            public readonly string Name;
            public readonly int WireIdx;
            public readonly string Resource;
            public FFBTermAlias(string name, int wireIdx, string resource)
            {
                Name = name; WireIdx = wireIdx; Resource = resource;
            }
        }
        /// <summary>
        /// Expands one fixed-function signal into alias terminals, keyed on the FFB and Signal
        /// strings; any combination not listed yields nothing. For example, SCB "spi_miso" on wire
        /// 2 yields "miso_m" and "miso_s", both on wire 2.
        /// </summary>
        public static IEnumerable<FFBTermAlias> GetAdditionalTermsForFunction(CyFixedFunction ff)
        {
            var wire = ff.Wire;
            if (ff.FFB == "TCPWM" && ff.Signal == "tr_in")
            {
                // Apply the wire against all signals
                string[] all_sigs = new string[] { "start", "reload", "stop", "count", "capture" };
                foreach (string sig in all_sigs)
                {
                    yield return new FFBTermAlias(sig, wire, null);
                }
            }
            if (ff.FFB == "SCB")
            {
                switch (ff.Signal)
                {
                    case "spi_mosi":
                    case "spi_miso":
                        // Takes the text after the first underscore, so "spi_mosi" becomes "mosi"
                        // and the aliases become "mosi_m" and "mosi_s".
                        var dir = ff.Signal.Substring(ff.Signal.IndexOf('_') + 1);
                        yield return new FFBTermAlias(dir+"_m", wire, null);
                        yield return new FFBTermAlias(dir+"_s", wire, null);
                        break;
                    case "spi_ssel":
                    case "spi_select":
                        // All pins
                        var resource = ff.Signal + "_" + ff.Wire;
                        for (int i = 0; i < 4; ++i)
                        {
                            // Add all the slave selects.  Only the one matching wire will enable
                            yield return new FFBTermAlias("select_m", i, resource);
                        }
                        // The slave-side select is emitted only for wire 0, with wire index -1.
                        if (ff.Wire == 0)
                            yield return new FFBTermAlias("select_s", -1, resource);
                        break;
                    case "spi_clk":
                        yield return new FFBTermAlias("sclk_m", wire, null);
                        yield return new FFBTermAlias("sclk_s", wire, null);
                        break;
                }
            }
            if (ff.FFB == "SSC")
            {
                switch (ff.Signal)
                {
                    case "spi_ssel":
                        yield return new FFBTermAlias("csel", wire, null);
                        break;
                    case "i2c_scl":
                    case "spi_sclk":
                        yield return new FFBTermAlias("scli", wire, null);
                        yield return new FFBTermAlias("sclo", wire, null);
                        break;
                    case "i2c_sda":
                    case "spi_mosi":
                    case "spi_miso":
                        yield return new FFBTermAlias("sdai", wire, null);
                        yield return new FFBTermAlias("sdao", wire, null);
                        break;
                }
            }
            if (ff.FFB == "SmartIO")
            {
                if (ff.Signal == "io")
                {
                    // This needs to be added to all pins
                    yield return new FFBTermAlias("data" + wire + "_i", -1, null);
                    yield return new FFBTermAlias("data" + wire + "_o", -1, null);
                    yield return new FFBTermAlias("gpio" + wire + "_i", -1, null);
                    yield return new FFBTermAlias("gpio" + wire + "_o", -1, null);
                }
            }
        }

        /// <summary>
        /// Reverse of the overload above: given an alias signal, returns the fixed-function signal
        /// names it came from, such as TCPWM "count" giving "tr_in" or SCB "mosi_s" giving
        /// "spi_mosi".
        /// </summary>
        public static IEnumerable<string> GetAdditionalTermsForFunction(string ffb, string signal)
        {
            if (ffb == "TCPWM")
            {
                if (signal == "start" || signal == "reload" || signal == "stop" || signal == "count" || signal == "capture")
                {
                    yield return "tr_in";
                    yield break;
                }
            }
            if (ffb == "SCB")
            {
                switch (signal)
                {
                    case "mosi_m":
                    case "mosi_s":
                    case "miso_m":
                    case "miso_s":
                        // Keeps the text before the first underscore and prefixes "spi_", so
                        // "miso_m" becomes "spi_miso".
                        yield return "spi_" + signal.Substring(0, signal.IndexOf('_'));
                        break;
                    case "select_m":
                    case "select_s":
                        // Both select spellings are returned because the forward mapping accepts
                        // either "spi_ssel" or "spi_select".
                        yield return "spi_select";
                        yield return "spi_ssel";
                        break;
                    case "sclk_m":
                    case "sclk_s":
                        yield return "spi_clk";
                        break;
                    // Any other SCB signal ends the sequence with no result.
                    default:
                        yield break;
                }
            }
            if (ffb == "SmartIO")
            {
                // The null check is needed here because StartsWith is called on the signal; any
                // name beginning "data" or "gpio" maps back to "io".
                if (signal != null && (signal.StartsWith("data") || signal.StartsWith("gpio")))
                    yield return "io";
            }
        }
        //
        //	Amended capability list for additional pins that NorleNo Desw folks need to properly pin map direct (FFB) connections.
        //
        public static CyIOCapabilitys FFBDirectCapabilities
        {
            get
            {
                // Bitwise union of the capability flags that are added for pins used in direct FFB
                // connections.
                return CyIOCapabilitys.DAC_HI_OUT | CyIOCapabilitys.ABUF_POS | CyIOCapabilitys.ABUF_OUT | CyIOCapabilitys.ABUF_NEG | CyIOCapabilitys.I2CWKUP_SDA | CyIOCapabilitys.I2CWKUP_SCL | CyIOCapabilitys.USB_D_PLUS | CyIOCapabilitys.USB_D_MINUS | CyIOCapabilitys.EXTSYNC | CyIOCapabilitys.EXTREJECT | CyIOCapabilitys.EXTCLK;
            }
        }

        /// <summary>
        /// Returns labels in ascending bit order; bits with no label or an empty label are left
        /// out, and an input of zero gives an empty array.
        /// </summary>
        public static string[] GetPrettyCapabilityNames(CyIOCapabilitys capabilities)
        {
            var res = new List<string>();
            for (int i = 0; i < 64; i++)
            {
                // Builds a single-bit mask for each of the 64 positions; the ulong cast keeps bit
                // 63 valid for the flag type.
                var testCap = (CyIOCapabilitys)(ulong)(1L << i);
                if ((capabilities & (testCap)) != 0)
                {
                    var name = GetOneCapabilityName(testCap);
                    if (name.Length > 0)
                        res.Add(name);
                }
            }
            return res.ToArray();
        }

        static string GetOneCapabilityName(CyIOCapabilitys cap)
        {
            // Maps one flag to its display label; a flag without a case here falls back to the
            // enum's own ToString text.
            switch (cap)
            {
                case CyIOCapabilitys.GPIO: return "GPIO";
                case CyIOCapabilitys.SIO: return "SIO";
                case CyIOCapabilitys.OVTIO: return "OVTIO";
                case CyIOCapabilitys.DAC_HI_OUT: return "IDAC:HI";
                case CyIOCapabilitys.ABUF_POS: return "OpAmp+";
                case CyIOCapabilitys.ABUF_OUT: return "OpAmp:out";
                case CyIOCapabilitys.ABUF_NEG: return "OpAmp-";
                case CyIOCapabilitys.XRES: return "XRES";
                case CyIOCapabilitys.SWD: return "SWD";
                case CyIOCapabilitys.JTAG_NTRST: return "JTAG:nTRST";
                case CyIOCapabilitys.I2CWKUP_SDA: return "I2C:SDA";
                case CyIOCapabilitys.I2CWKUP_SCL: return "I2C:SCL";
                case CyIOCapabilitys.EXT_VREF: return "DSM:ExtVref";
                case CyIOCapabilitys.USB_D_PLUS: return "USB:D+";
                case CyIOCapabilitys.USB_D_MINUS: return "USB:D-";
                case CyIOCapabilitys.SWO: return "SWD:SWV";
                case CyIOCapabilitys.JTAG: return "JTAG";
                case CyIOCapabilitys.ECO_MHZ_XO: return "XTAL:Xo";
                case CyIOCapabilitys.ECO_MHZ_XI: return "XTAL:Xi";
                case CyIOCapabilitys.ECO_32KHZ_XO: return "XTAL_32kHz:Xo";
                case CyIOCapabilitys.ECO_32KHZ_XI: return "XTAL_32kHz:Xi";
                case CyIOCapabilitys.DSM_EXT_PIN_ONE: return "DSM:ExtPin1";
                case CyIOCapabilitys.DSM_EXT_PIN_TWO: return "DSM:ExtPin2";
                case CyIOCapabilitys.SAR_EXT_PIN: return "SAR:ExtPin";
                case CyIOCapabilitys.TRACE: return "Trace";
                case CyIOCapabilitys.EXTCLK: return "EXTCLK";
            case CyIOCapabilitys.EXTREJECT: return "EXTREJECT";
            case CyIOCapabilitys.EXTSYNC: return "EXTSYNC";
                default: return cap.ToString();
            }
        }
        /// <summary>
        /// Name given to every pin made by CreateNoConnect.
        /// </summary>
        internal const string NO_CONNECT_NAME = "n/c";
    }
}
