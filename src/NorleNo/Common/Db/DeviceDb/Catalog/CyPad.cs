/*
 * Models one physical pad of a device: its number, optional port and pin, pad type, supply name,
 * the fixed-function connections it can carry and a set of capability flags. A pad starts with an
 * empty, writable FixedFunctions list and no capabilities. PopulateCapabilities derives flags from
 * the pad type, the name and each fixed function. Freeze then makes the list read-only and turns
 * EnableIOCapability and DisableIOCapability into no-ops. Lookup methods match fixed functions by
 * block, instance, signal (optionally through CyPin synonym terms) and wire. GetDisplayFeatures
 * turns them into display strings with contiguous instances merged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using NorleNo.Common.Base;

// ReSharper disable once CheckNamespace
namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    public class CyPad : IEquatable<CyPad>, IComparable<CyPad>
    {
        /// <summary>
        /// Pad number. It is the only field used for equality and hashing, and it is the last
        /// tiebreak in CompareTo.
        /// </summary>
        public readonly int Number;
        public readonly string IOSupply;
        public readonly string Name;
        /// <summary>
        /// Port and PortPin hold NOT_A_PORT_PIN (-1) on pads that are not port pins. IsPortPin
        /// needs both to be set.
        /// </summary>
        public readonly int Port;
        public readonly int PortPin;
        /// <summary>
        /// Pad type. It drives the Is... type properties and the base flags set in
        /// PopulateCapabilities.
        /// </summary>
        public readonly CyPadType Function;
        /// <summary>
        /// Set by Freeze. Only EnableIOCapability and DisableIOCapability check it.
        /// </summary>
        private bool m_frozen;

        /// <summary>
        /// A writable List until Freeze replaces it with a ReadOnlyCollection. After that, Add or
        /// Remove through this property throws NotSupportedException.
        /// </summary>
        public IList<CyFixedFunction> FixedFunctions { get; private set; }

        /// <summary>
        /// Bit flags, starting at NONE. They change only through EnableIOCapability,
        /// DisableIOCapability and PopulateCapabilities.
        /// </summary>
        public CyIOCapabilitys IOCapabilities { get; private set; }

        public CyPad(int number, int port, int portPin, string name, CyPadType function, string ioSupply)
        {
            Number = number;
            Port = port;
            PortPin = portPin;
            Name = name;
            Function = function;
            FixedFunctions = new List <CyFixedFunction>();
            IOCapabilities = CyIOCapabilitys.NONE;
            IOSupply = ioSupply;
        }

        /// <summary>
        /// HasIoCapability needs every bit of the flag it is given. The properties that accept
        /// either of two flags therefore make two calls joined with ||.
        /// </summary>
        public bool IsTrace { get { return HasIoCapability(CyIOCapabilitys.TRACE); } }
        public bool IsJtag4 { get { return HasIoCapability(CyIOCapabilitys.JTAG); } }
        /// <summary>
        /// True with JTAG_NTRST alone, while IsJtag4 needs the JTAG bit itself.
        /// </summary>
        public bool IsJtag5 { get { return HasIoCapability(CyIOCapabilitys.JTAG) || HasIoCapability(CyIOCapabilitys.JTAG_NTRST); } }
        public bool IsSwd { get { return HasIoCapability(CyIOCapabilitys.SWD); } }
        public bool IsSwv { get { return HasIoCapability(CyIOCapabilitys.SWO); } }
        public bool IsMhzXtal { get { return HasIoCapability(CyIOCapabilitys.ECO_MHZ_XI) || HasIoCapability(CyIOCapabilitys.ECO_MHZ_XO); } }
        public bool IsKhzXtal { get { return HasIoCapability(CyIOCapabilitys.ECO_32KHZ_XI) || HasIoCapability(CyIOCapabilitys.ECO_32KHZ_XO); } }
        /// <summary>
        /// The optional XRES has to be a port pin. The dedicated XRES is instead a DEDICATED pad
        /// whose name starts with XRES.
        /// </summary>
        public bool IsOptionalXres { get { return IsPortPin && HasIoCapability(CyIOCapabilitys.XRES); } }
        public bool IsDedicatedXres { get { return IsDedicatedPad && Name.StartsWith("XRES"); } }

        /// <summary>
        /// Example: port 2, pin 5 gives "P2[5]".
        /// </summary>
        public static string MakeIOName(int portNum, int pinNum)
        {
            return "P" + portNum + "[" + pinNum + "]";
        }

        internal void Freeze()
        {
            // ReadOnlyCollection wraps the existing list instead of copying it, so the same
            // entries stay visible.
            FixedFunctions = new ReadOnlyCollection<CyFixedFunction>(FixedFunctions);
            m_frozen = true;
        }

        /// <summary>
        /// Get pad name.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Pads that are not port pins return an empty array. Strings are collected in a HashSet,
        /// so duplicates collapse and the order of the array is not specified.
        /// </summary>
        public string[] GetDisplayFeatures(bool includeGpioType, ICyDcDevice dev)
        {
            var displayFeatures = new HashSet<string>();
            if (IsPortPin)
            {
                if (includeGpioType)
                {
                    string gpioInfo = GetIOTypeDisplayText();
                    if (!string.IsNullOrEmpty(gpioInfo))
                    {
                        displayFeatures.Add(gpioInfo);
                    }
                }

                // On devices using driver-style APIs, FM devices excepted, functions are shown
                // under the names from the device's SignalNameMap instead of their catalog names.
                bool usesDriverStyleApis = CyDcUtils.UsesDriverStyleApis(dev) && !CyDcUtils.IsFM(dev);
                IEnumerable<CyFixedFunction> functions = usesDriverStyleApis
                    ? MapToSasNames(FixedFunctions, dev)
                    : FixedFunctions;
                // Runs are merged after mapping, so mapped names with contiguous instances also
                // collapse into one entry.
                foreach (var tmp in CollapseFixedFunctions(functions))
                {
                    var func = tmp.Item1;
                    int startIdx = tmp.Item2;
                    int endIdx = tmp.Item3;

                    // LCD functions are never listed as features, even though PopulateCapabilities
                    // uses them.
                    if (func.FFB != "LCD")
                    {
                        // The run's first and last instances replace the function's own Inst, so
                        // instances 0, 1 and 2 of one signal display once as FFB[0:2].signal.
                        displayFeatures.Add(CyFixedFunction.GenerateDisplayString(func.FFB, func.Signal, func.Wire,
                            startIdx, func.IsSingleInst, endIdx));
                    }
                }
            }

            return displayFeatures.ToArray();
        }

        /// <summary>
        /// Lazily looks up each function by its ToString text, for example "UDB[1].out". A hit
        /// builds a new function from the tuple's block, instance, signal and wire, and AltID,
        /// Resource and the display flag are not carried over. A miss yields the function
        /// unchanged.
        /// </summary>
        static IEnumerable<CyFixedFunction> MapToSasNames (IEnumerable<CyFixedFunction> funcs, ICyDcDevice dev)
        {
            var sigMap = dev.DeviceParams.SignalNameMap;
            foreach (var ff in funcs)
            {
                var mappedFunc = ff;
                string funcName = ff.ToString();
                Tuple<string, int, string, int> sasName;
                if (sigMap.TryGetValue(funcName, out sasName))
                {
                    // If the mapped instance is -1, the new function is single-instance, and its
                    // display string then leaves out the index.
                    mappedFunc = new CyFixedFunction(sasName.Item1, sasName.Item2, sasName.Item3, sasName.Item4);
                }

                yield return mappedFunc;
            }
        }

        /// <summary>
        /// Groups functions with the same FFB, Signal and Wire and yields each contiguous run of
        /// instances as (function, first, last). Example: instances 0, 1, 2 and 5 give runs 0–2 and
        /// 5–5. Keys exist only for functions that were added, so every group has at least one
        /// entry and ffList[0] is valid. All entries in a group share FFB, Signal and Wire, so any
        /// of them supplies those fields for display.
        /// </summary>
        IEnumerable<Tuple<CyFixedFunction, int, int>> CollapseFixedFunctions(IEnumerable<CyFixedFunction> functions)
        {
            // Create a map of each FFB/Signal/Wire to a list of matching entries
            var matchingFunctions = new Dictionary<Tuple<string, string, int>, List<CyFixedFunction>>();
            foreach (var func in functions)
            {
                var key = Tuple.Create(func.FFB, func.Signal, func.Wire);
                matchingFunctions.AddToList(key, func);
            }
            foreach (var kvp in matchingFunctions)
            {
                var ffList = kvp.Value;
                // Sorting by Inst lets a single forward pass find the runs. The order in which
                // groups come out of the dictionary is not specified.
                ffList.Sort((a, b) => a.Inst.CompareTo(b.Inst));

                // For this FFB/Signal/Wire, walk through all instances, attempting to find contiguous ranges (eg: UDB[0], UDB[1], UDB[2] all get output from the same SPI signal)
                int startIdx = ffList[0].Inst;
                int endIdx = startIdx;
                foreach (var currFunc in ffList.Skip(1))
                {
                    int thisFuncInst = currFunc.Inst;
                    // A single-instance entry never extends a run.
                    if (thisFuncInst == endIdx + 1 && !currFunc.IsSingleInst)
                    {
                        // monotonically increasing - same range
                        endIdx = thisFuncInst;
                        continue;
                    }
                    // A gap closes the current run. With 0, 1, 2 and 5, reaching 5 yields 0–2 and
                    // starts a new run at 5.
                    yield return Tuple.Create(currFunc, startIdx, endIdx);
                    endIdx = startIdx = thisFuncInst;
                }

                // The last open run is yielded after the loop. A group with a single entry
                // therefore gives a run from its Inst to itself.
                yield return Tuple.Create(ffList[0], startIdx, endIdx);
            }
        }

        /// <summary>
        /// Returns the pad type name for port pins outside the GPIO family, such as SIO or USBIO.
        /// It does the same for OVTIO, even though IsGPIO counts OVTIO as GPIO. Otherwise it
        /// returns an empty string.
        /// </summary>
        public string GetIOTypeDisplayText()
        {
            string gpioInfo = string.Empty;
            if (IsPortPin)
            {
                if (!IsGPIO || IsOVTIO)
                {
                    gpioInfo = Function.ToString();
                }
            }
            return gpioInfo;
        }

        public bool IsGPIO
        {
            // Covers every GPIO variant plus OVTIO and HSIO. SIO, USBIO and SENSEIO are not GPIO
            // here.
            get { return Function == CyPadType.GPIO || Function == CyPadType.GPIO_V1P2 || Function == CyPadType.GPIO_V1P2_I2C || IsGPIOHV || IsGPIO5V || IsGPIO5VSMC || IsOVTIO || IsHSIO; }
        }

        public bool IsSIO
        {
            get { return Function == CyPadType.SIO; }
        }

        public bool IsUSBIO
        {
            get { return Function == CyPadType.USBIO; }
        }

        public bool IsOVTIO
        {
            get { return Function == CyPadType.OVTIO; }
        }

        private bool IsGPIOHV
        {
            get { return Function == CyPadType.GPIO_HV; }
        }

        private bool IsGPIO5V
        {
            // Includes GPIO_5V_SMC as well as GPIO_5V.
            get { return Function == CyPadType.GPIO_5V || IsGPIO5VSMC; }
        }
        private bool IsGPIO5VSMC
        {
            get { return Function == CyPadType.GPIO_5V_SMC; }
        }

        public bool IsHSIO
        {
            get { return Function == CyPadType.HSIO; }
        }

        public bool IsSenseIO
        {
            get { return Function == CyPadType.SENSEIO; }
        }

        public bool IsPowerPad
        {
            get { return Function == CyPadType.PWR || Function == CyPadType.GND; }
        }

        public bool IsDedicatedPad
        {
            get { return Function == CyPadType.DEDICATED && !IsGPIO; }
        }

        public bool IsIoPinPad
        {
            // Unlike IsGPIO, this includes SIO and USBIO and leaves out GPIO_HV, GPIO_5V,
            // GPIO_5V_SMC and HSIO.
            get { return Function == CyPadType.GPIO || Function == CyPadType.OVTIO || Function == CyPadType.SIO || Function == CyPadType.USBIO || Function == CyPadType.GPIO_V1P2 || Function == CyPadType.GPIO_V1P2_I2C; }
        }

        public bool IsPortPin
        {
            get { return Port != NOT_A_PORT_PIN && PortPin != NOT_A_PORT_PIN; }
        }

        public const int NOT_A_PORT_PIN = -1;

        public bool HasIoCapability(CyIOCapabilitys capability)
        {
            // True only when every bit of capability is set in IOCapabilities.
            return (IOCapabilities & capability) == capability;
        }

        public bool HasRequiredFunctions(string ffb, string signal)
        {
            // An index of -1 matches any instance.
            return HasRequiredFunctions(ffb, signal, -1);
        }

        /// <summary>
        /// Wire is ignored here. Besides an exact signal match, a pad function also counts if its
        /// signal equals any synonym CyPin lists for the requested block and signal.
        /// </summary>
        public bool HasRequiredFunctions(string ffb, string signal, int index)
        {
            foreach (var curr in FixedFunctions)
            {
                if (curr.FFB == ffb && (index < 0 || curr.Inst == index))
                {
                    if (curr.Signal == signal)
                    {
                        return true;
                    }

                    foreach (var synonym in CyPin.GetAdditionalTermsForFunction(ffb, signal))
                    {
                        if (synonym == curr.Signal)
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Stricter overload. Synonyms count only when checkAdditonalTermsForFunction is set. The
        /// function's Wire must equal wire unless isPermutable is true. A negative index still
        /// matches any instance.
        /// </summary>
        public bool HasRequiredFunctions(string ffb, string signal, int index, int wire, bool isPermutable = false, bool checkAdditonalTermsForFunction = false)
        {
            bool signalMatches = false;
            foreach (CyFixedFunction curr in FixedFunctions)
            {
                if (curr.FFB == ffb && (index < 0 || curr.Inst == index))
                {
                    if (curr.Signal == signal)
                    {
                        signalMatches = true;
                    }
                    else if (checkAdditonalTermsForFunction)
                    {
                        foreach (var synonym in CyPin.GetAdditionalTermsForFunction(ffb, signal))
                        {
                            if (synonym == curr.Signal)
                            {
                                signalMatches = true;
                                break;
                            }
                        }
                    }

                    if (signalMatches && (isPermutable || curr.Wire == wire))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void EnableIOCapability(CyIOCapabilitys capability)
        {
            // Silently ignored after Freeze. DisableIOCapability behaves the same way.
            if (!m_frozen)
            {
                IOCapabilities |= capability;
            }
        }

        internal void DisableIOCapability(CyIOCapabilitys capability)
        {
            if (!m_frozen)
            {
                IOCapabilities &= ~capability;
            }
        }

        /// <summary>
        /// Only adds bits: the flags built here are ORed into IOCapabilities at the end, so bits
        /// set earlier are kept. It reads FixedFunctions, so it gives complete flags only once that
        /// list is filled.
        /// </summary>
        internal void PopulateCapabilities(ICyDcDevice dev)
        {
            var caps = CyIOCapabilitys.NONE;
            // Every port pin on a P35 device gets both LCD bits, whatever its fixed functions.
            if (IsPortPin && CyDcUtils.IsP35(dev))
            {
                caps |= CyIOCapabilitys.LCD_COM | CyIOCapabilitys.LCD_SEG;
            }
            // Matching is by substring. A name containing XTAL32O gets ECO_32KHZ_XO, and only
            // otherwise does XTAL32I give ECO_32KHZ_XI.
            if (Name.Contains("XTAL32O"))
            {
                caps |= CyIOCapabilitys.ECO_32KHZ_XO;
            }
            else if (Name.Contains("XTAL32I"))
            {
                caps |= CyIOCapabilitys.ECO_32KHZ_XI;
            }

            // The pad type sets the base flags. PWR, GND, DEDICATED and any unlisted type add
            // nothing here.
            switch (Function)
            {
                case CyPadType.GPIO:
                case CyPadType.GPIO_HV:
                case CyPadType.GPIO_V1P2:
                case CyPadType.GPIO_V1P2_I2C:
                    caps |= CyIOCapabilitys.DIGITAL | CyIOCapabilitys.ANALOG | CyIOCapabilitys.ROUTABLE |
                            CyIOCapabilitys.GPIO | CyIOCapabilitys.PORT_INTERRUPT;
                    break;
                case CyPadType.OVTIO:
                    caps |= CyIOCapabilitys.DIGITAL | CyIOCapabilitys.ANALOG | CyIOCapabilitys.ROUTABLE |
                            CyIOCapabilitys.GPIO | CyIOCapabilitys.OVTIO | CyIOCapabilitys.PORT_INTERRUPT |
                            CyIOCapabilitys.HOTSWAP;
                    break;
                case CyPadType.SIO:
                    caps |= CyIOCapabilitys.DIGITAL | CyIOCapabilitys.ROUTABLE | CyIOCapabilitys.SIO |
                            CyIOCapabilitys.PORT_INTERRUPT | CyIOCapabilitys.HOTSWAP;
                    // SIO pads gain ANALOG only on M0S8 devices.
                    if (CyDcUtils.IsM0S8(dev))
                    {
                        caps |= CyIOCapabilitys.ANALOG;
                    }
                    break;
                case CyPadType.SENSEIO:
                    caps |= CyIOCapabilitys.TRUETOUCH;
                    break;
                case CyPadType.USBIO:
                    caps |= CyIOCapabilitys.DIGITAL | CyIOCapabilitys.ROUTABLE | CyIOCapabilitys.PORT_INTERRUPT;
                    break;
                case CyPadType.PWR:
                    break;
                case CyPadType.GND:
                    break;
                case CyPadType.DEDICATED:
                    break;
            }

            // Each fixed function then adds flags by block name and signal. Unknown blocks and
            // unlisted signals add nothing.
            foreach (CyFixedFunction ff in FixedFunctions)
            {
                switch (ff.FFB)
                {
                    case "LCD":
                        switch (ff.Signal)
                        {
                            case "com":
                                caps |= CyIOCapabilitys.LCD_COM;
                                break;
                            case "seg":
                                caps |= CyIOCapabilitys.LCD_SEG;
                                break;
                        }
                        break;
                    case "I2C":
                        // Any I2C signal other than scl is taken as SDA.
                        caps |= ff.Signal == "scl" ? CyIOCapabilitys.I2CWKUP_SCL : CyIOCapabilitys.I2CWKUP_SDA;
                        break;
                    case "USB":
                        {
                            // Only the D+ and D- signal names add flags. The vbus and vddusb names
                            // match a branch that adds nothing.
                            if (ff.Signal == "dp" || ff.Signal == "usb_dp_pad")
                            {
                                caps |= CyIOCapabilitys.USB_D_PLUS;
                            }
                            else if (ff.Signal == "dm" || ff.Signal == "usb_dm_pad")
                            {
                                caps |= CyIOCapabilitys.USB_D_MINUS;
                            }
                            else if (ff.Signal == "vbus_valid" || ff.Signal == "vbus_det"
                                     || ff.Signal == "vddusb_res" || ff.Signal == "vddusbr")
                            {
                                // Ignore
                            }
                            break;
                        }
                    case "XTAL":
                        // Any XTAL signal other than X0 is taken as the input. XTAL_32kHz follows
                        // the same rule.
                        caps |= ff.Signal == "X0" ? CyIOCapabilitys.ECO_MHZ_XO : CyIOCapabilitys.ECO_MHZ_XI;
                        break;
                    case "XTAL_32kHz":
                        caps |= ff.Signal == "X0" ? CyIOCapabilitys.ECO_32KHZ_XO : CyIOCapabilitys.ECO_32KHZ_XI;
                        break;
                    case "BLE":
                    case "WCO":
                        if (ff.Signal == "wco_out")
                        {
                            caps |= CyIOCapabilitys.ECO_32KHZ_XO;
                        }
                        else if (ff.Signal == "wco_in")
                        {
                            caps |= CyIOCapabilitys.ECO_32KHZ_XI;
                        }
                        break;
                    case "VIDAC":
                        caps |= CyIOCapabilitys.DAC_HI_OUT;
                        break;
                    case "DSM":
                        caps |= CyIOCapabilitys.EXT_VREF;
                        // Every DSM function adds EXT_VREF. The signal ext_pin_1 selects pin one,
                        // and any other signal selects pin two.
                        caps |= ff.Signal == "ext_pin_1" ? CyIOCapabilitys.DSM_EXT_PIN_ONE : CyIOCapabilitys.DSM_EXT_PIN_TWO;
                        break;
                    case "SAR":
                    case "SARADC":
                        if (ff.Signal == "ext_pin" || ff.Signal == "ext_vref")
                        {
                            caps |= CyIOCapabilitys.SAR_EXT_PIN;
                        }
                        break;
                    case "OA":
                    case "OpAmp":
                        if (ff.Signal == "vplus" || ff.Signal == "vplus_alt")
                        {
                            caps |= CyIOCapabilitys.ABUF_POS;
                        }
                        else if (ff.Signal == "vminus")
                        {
                            caps |= CyIOCapabilitys.ABUF_NEG;
                        }
                        else if (ff.Signal == "vout" || ff.Signal == "vout10" || ff.Signal == "out_10x")
                        {
                            caps |= CyIOCapabilitys.ABUF_OUT;
                        }
                        else if (ff.Signal == "ctb_dsi_comp")
                        {
                            // ignore
                        }
                        break;
                    case "TRACE":
                        caps |= CyIOCapabilitys.TRACE;
                        break;
                    case "XRES":
                        caps |= CyIOCapabilitys.XRES;
                        break;
                    case "JTAG":
                        caps |= ff.Signal == "ntrst" ? CyIOCapabilitys.JTAG_NTRST : CyIOCapabilitys.JTAG;
                        break;
                    case "SWD":
                        caps |= ff.Signal == "swv" ? CyIOCapabilitys.SWO : CyIOCapabilitys.SWD;
                        break;
                    case "CPUSS":
                        // fault and ptm signals leave the case before any other prefix check.
                        if (ff.Signal.StartsWith("fault") || ff.Signal.StartsWith("ptm"))
                        {
                            break;
                        }
                        else if (ff.Signal.StartsWith("trace_"))
                        {
                            caps |= CyIOCapabilitys.TRACE;
                        }
                        else if (ff.Signal.StartsWith("swd_"))
                        {
                            caps |= CyIOCapabilitys.SWD;
                        }
                        else if (ff.Signal.StartsWith("swj_"))
                        {
                            // The SWD/SWO test and the JTAG test are separate, so one swj_ signal
                            // containing both _swdio and _tms sets both SWD and JTAG.
                            if (ff.Signal.Contains("_swdio") || ff.Signal.Contains("_swclk"))
                            {
                                caps |= CyIOCapabilitys.SWD;
                            }
                            else if (ff.Signal.Contains("_swo"))
                            {
                                caps |= CyIOCapabilitys.SWO;
                            }
                            if (ff.Signal.Contains("_tdi") || ff.Signal.Contains("_tdo") || ff.Signal.Contains("_tms") || ff.Signal.Contains("_tclk"))
                            {
                                caps |= CyIOCapabilitys.JTAG;
                            }
                            else if (ff.Signal.Contains("_trstn"))
                            {
                                caps |= CyIOCapabilitys.JTAG_NTRST;
                            }
                        }
                        break;
                    case "TSS4":
                        // Any TSS4 signal other than extsync becomes EXTCLK.
                        caps |= ff.Signal == "extsync" ? CyIOCapabilitys.EXTSYNC : CyIOCapabilitys.EXTCLK;
                        break;
                    case "SRSS":
                        // Several SRSS signals match branches that add nothing, so they end up the
                        // same as unlisted signals.
                        if (ff.Signal == "wakeup")
                        {
                            caps |= CyIOCapabilitys.WAKEUP;
                        }
                        else if (ff.Signal == "ext_clk")
                        {
                            caps |= CyIOCapabilitys.EXTCLK;
                        }
                        else if (ff.Signal == "ext_vref")
                        {
                            // Do nothing.
                        }
                        else if (ff.Signal == "wco_out")
                        {
                            caps |= CyIOCapabilitys.ECO_32KHZ_XO;
                        }
                        else if (ff.Signal == "wco_in")
                        {
                            caps |= CyIOCapabilitys.ECO_32KHZ_XI;
                        }
                        else if (ff.Signal == "eco_out")
                        {
                            caps |= CyIOCapabilitys.ECO_MHZ_XO;
                        }
                        else if (ff.Signal == "eco_in")
                        {
                            caps |= CyIOCapabilitys.ECO_MHZ_XI;
                        }
                        else if (ff.Signal == "ext_clk_lf" ||
                                 ff.Signal.StartsWith("pad_") ||
                                 ff.Signal.StartsWith("adft") ||
                                 ff.Signal.StartsWith("ddft") ||
                                 ff.Signal.StartsWith("scan_") ||
                                 ff.Signal.StartsWith("lxbuck") ||
                                 ff.Signal.StartsWith("xres_n") ||
                                 ff.Signal.StartsWith("pmic_wakeup_") ||
                                 ff.Signal.StartsWith("hibernate_wakeup") ||
                                 ff.Signal.StartsWith("swd_"))
                        {
                            // Do nothing.
                        }
                        break;
                    case "CSD":
                        if (ff.Signal == "csh")
                        {
                            caps |= CyIOCapabilitys.CSD_SHIELD_TANK;
                        }
                        else if (ff.Signal == "cmod")
                        {
                            caps |= CyIOCapabilitys.CSD_CMOD;
                        }
                        break;
                    case "EXCO":
                    case "LNFE":
                        if (ff.Signal == "eco_out")
                        {
                            caps |= CyIOCapabilitys.ECO_MHZ_XO;
                        }
                        else if (ff.Signal == "eco_in")
                        {
                            caps |= CyIOCapabilitys.ECO_MHZ_XI;
                        }
                        break;
                }
            }

            IOCapabilities |= caps;
        }

        /// <summary>
        /// Returns the first function on this pad with the given block, in list order, or null.
        /// </summary>
        public CyFixedFunction GetFFBFromPad(string ffbType)
        {
            foreach (CyFixedFunction ff in FixedFunctions)
            {
                if (ffbType == ff.FFB)
                    return ff;
            }
            return null;
        }

        public CyFixedFunction GetFFBFromPad(string ffbType, string signal, bool includeAdditional = true, int ffbInst = -1)
        {
            // Returns the first match of the filtered sequence, or null when nothing matches.
            return GetAllFFBsFromPad(ffbType, signal, includeAdditional, ffbInst).FirstOrDefault();
        }

        /// <summary>
        /// A lazy filter over FixedFunctions. A negative ffbInst or signalIdx matches any instance
        /// or wire. Synonyms come from CyPin for each pad function and are compared by Name with
        /// the requested signal. The lookup therefore starts from the pad's function, not from the
        /// requested signal as in HasRequiredFunctions.
        /// </summary>
        public IEnumerable<CyFixedFunction> GetAllFFBsFromPad(string ffbType, string signal, bool includeAdditional = true, int ffbInst = -1, int signalIdx = -1)
        {
            foreach (CyFixedFunction func in FixedFunctions)
            {
                // && binds tighter than ||, so an entry is skipped on a block mismatch, or when an
                // instance is given and differs.
                if (ffbType != func.FFB || ffbInst >= 0 && ffbInst != func.Inst)
                {
                    continue;
                }

                bool signalMatches = signal == func.Signal;
                if (includeAdditional && !signalMatches)
                {
                    foreach (var syn in CyPin.GetAdditionalTermsForFunction(func))
                    {
                        if (signal == syn.Name)
                        {
                            signalMatches = true;
                            break;
                        }
                    }
                }

                if (!signalMatches || (signalIdx >= 0 && signalIdx != func.Wire))
                {
                    continue;
                }

                yield return func;
            }
        }

        #region IEquatable implementation.
        public override bool Equals(object obj)
        {
            // Null or any object that is not a CyPad compares unequal.
            return Equals(obj as CyPad);
        }
        public bool Equals(CyPad other)
        {
            // Only Number counts, and name, port and functions are ignored, which keeps Equals
            // consistent with GetHashCode.
            return (other != null) && (other.Number == Number);
        }
        public override int GetHashCode()
        {
            return Number.GetHashCode();
        }
        #endregion

        #region IComparable implementation.
        public int CompareTo(CyPad other)
        {
            // A null other sorts before this pad.
            if (other == null)
                return 1;

            // When only one of the two pads is a port pin, the port pin sorts first.
            if (IsPortPin != other.IsPortPin)
                return IsPortPin ? -1 : 1;
            // Port pins are ordered by port, then pin, so P0[7] comes before P1[0]. Ties, and pads
            // that are not port pins, fall through to Number.
            if (IsPortPin && other.IsPortPin)
            {
                int c = Port.CompareTo(other.Port);
                if (c != 0)
                    return c;

                c = PortPin.CompareTo(other.PortPin);
                if (c != 0)
                    return c;
            }

            return Number.CompareTo(other.Number);
        }
        #endregion
    }
}
