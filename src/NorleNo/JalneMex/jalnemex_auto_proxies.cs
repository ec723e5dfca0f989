/*
 * Declares the shared data and contract types for an automation API. It covers clock requests,
 * schematic terminals, new project and symbol items, debugger values, call-stack frames, register
 * access kinds, and interfaces for the debugger, design-wide analog resources and the graphical
 * editor. The info classes are filled only by their constructors and then stay fixed, so the
 * constructor a caller picks decides which case an object describes. Most interface operations
 * return CyAutoErr and hand results back through out parameters. TRACE is defined here because
 * Trace.Assert is conditional on that symbol; without it, the frequency asserts in the clock
 * constructors would be compiled out.
 */
#define TRACE

namespace NorleNo.JalneMex {
    /// <summary>
    /// Describes one clock request, and the constructor chosen selects the case. The cases are an
    /// auto clock given by frequency with or without tolerance, a clock named by a source plus a
    /// frequency, a clock named by a source plus a divider, and an existing pin or signal. As a
    /// MarshalByRefObject, an instance crossing an AppDomain boundary reaches the other side as a
    /// proxy rather than as a copy.
    /// </summary>
    [System.Serializable]
    public class CyAutoDwrClockM0S8DesignWideInfo : System.MarshalByRefObject {
        /// <summary>
        /// Set only by the two constructors that take a source clock; every other constructor
        /// leaves it null, and IsAuto treats null as an automatic clock.
        /// </summary>
        public readonly ICyAutoDwrClock SourceClock;
        /// <summary>
        /// Keeps its default of Pin (value 0) unless the existing-source constructor sets it.
        /// </summary>
        public readonly CyAutoDwrClockM0S8DesignWideInfo.ExistingType ExistingSource;
        public readonly string ExistingName;
        /// <summary>
        /// Filled, with its counterpart and unit, only by the existing-source constructor; the
        /// value is stored as given, with no range check.
        /// </summary>
        public readonly double ExistingPlusAccuracy;
        public readonly double ExistingMinusAccuracy;
        public readonly CyAutoDwrClockAccuracyUnit ExistingAccuracyUnit;
        /// <summary>
        /// Zero means that no divider was requested. For example, a source with divider 4 makes
        /// IsNamedDivider true, while the same source with divider 0 makes IsNamedFrequency true.
        /// </summary>
        public readonly uint DesiredDivider;
        public readonly double DesiredFrequency;
        /// <summary>
        /// True only from the tolerance constructor; every other constructor leaves both tolerances
        /// at 0.
        /// </summary>
        public readonly bool IsToleranceUsed;
        public readonly double PlusTolerance;
        public readonly double MinusTolerance;
        /// <summary>
        /// True only when the FractionalDivider argument equals Enabled; an existing source never
        /// sets it.
        /// </summary>
        public readonly bool UseFractionalDivider;

        /// <summary>
        /// Decided solely by whether SourceClock is null. This includes the existing-source
        /// constructor, which also leaves SourceClock null.
        /// </summary>
        public bool IsAuto {
            get {
                return SourceClock == null;
            }
        }

        /// <summary>
        /// Exactly one of IsNamedDivider and IsNamedFrequency is true for a clock with a source,
        /// and both are false for an auto clock; the divider value alone decides between them.
        /// </summary>
        public bool IsNamedDivider {
            get {
                bool isNamed = !IsAuto;
                return isNamed && DesiredDivider != 0u;
            }
        }

        public bool IsNamedFrequency {
            get {
                bool isNamed = !IsAuto;
                return isNamed && DesiredDivider == 0u;
            }
        }

        /// <summary>
        /// The initializer runs before each constructor body, so the divider and existing-source
        /// constructors keep MHz. For an existing source, that means its stored frequency is read
        /// in MHz.
        /// </summary>
        public readonly CyAutoDwrClockFrequencyUnit DesiredUnit = CyAutoDwrClockFrequencyUnit.MHz;

        public CyAutoDwrClockM0S8DesignWideInfo(double desiredFrequency, CyAutoDwrClockFrequencyUnit desiredUnit, double plusTolerance, double minusTolerance, CyAutoDwrClockM0S8DesignWideInfo.FractionalDivider useFractionalDivider) {
            // Requires a strictly positive frequency for an auto request; the named-frequency
            // constructor below stores its frequency without this check.
            System.Diagnostics.Trace.Assert(desiredFrequency > 0d);
            DesiredFrequency = desiredFrequency;
            DesiredUnit = desiredUnit;
            UseFractionalDivider = useFractionalDivider == CyAutoDwrClockM0S8DesignWideInfo.FractionalDivider.Enabled;
            // Set only here, which is why this overload is the one to use when PlusTolerance and
            // MinusTolerance should matter.
            IsToleranceUsed = true;
            PlusTolerance = plusTolerance;
            MinusTolerance = minusTolerance;
        }

        public CyAutoDwrClockM0S8DesignWideInfo(double desiredFrequency, CyAutoDwrClockFrequencyUnit desiredUnit, CyAutoDwrClockM0S8DesignWideInfo.FractionalDivider useFractionalDivider) {
            System.Diagnostics.Trace.Assert(desiredFrequency > 0d);
            DesiredFrequency = desiredFrequency;
            DesiredUnit = desiredUnit;
            UseFractionalDivider = useFractionalDivider == CyAutoDwrClockM0S8DesignWideInfo.FractionalDivider.Enabled;
        }

        /// <summary>
        /// Names a source clock and a target frequency; DesiredDivider stays 0, so IsNamedFrequency
        /// is true.
        /// </summary>
        public CyAutoDwrClockM0S8DesignWideInfo(ICyAutoDwrClockM0S8HfClk srcClock, double desiredFrequency, CyAutoDwrClockFrequencyUnit desiredUnit, CyAutoDwrClockM0S8DesignWideInfo.FractionalDivider useFractionalDivider) {
            SourceClock = srcClock;
            DesiredFrequency = desiredFrequency;
            DesiredUnit = desiredUnit;
            UseFractionalDivider = useFractionalDivider == CyAutoDwrClockM0S8DesignWideInfo.FractionalDivider.Enabled;
        }

        /// <summary>
        /// Names a source clock and a divider. DesiredFrequency stays 0 and DesiredUnit stays MHz,
        /// so the frequency comes only from the source and the divider.
        /// </summary>
        public CyAutoDwrClockM0S8DesignWideInfo(ICyAutoDwrClockM0S8HfClk srcClock, uint desiredDivider, CyAutoDwrClockM0S8DesignWideInfo.FractionalDivider useFractionalDivider) {
            SourceClock = srcClock;
            DesiredDivider = desiredDivider;
            UseFractionalDivider = useFractionalDivider == CyAutoDwrClockM0S8DesignWideInfo.FractionalDivider.Enabled;
        }

        /// <summary>
        /// Describes a clock that already exists as a pin or a signal. The frequency argument is
        /// stored in DesiredFrequency. UseFractionalDivider stays false because no
        /// FractionalDivider value is passed.
        /// </summary>
        public CyAutoDwrClockM0S8DesignWideInfo(CyAutoDwrClockM0S8DesignWideInfo.ExistingType existingSource, string pinOrSignalName, double frequency, double plusAccuracy, double minusAccuracy, CyAutoDwrClockAccuracyUnit accuracyUnit) {
            // SourceClock stays null, so IsAuto is true and both IsNamed checks are false.
            // IsToleranceUsed stays false, and the accuracies are stored as given.
            ExistingSource = existingSource;
            ExistingName = pinOrSignalName;
            DesiredFrequency = frequency;
            ExistingPlusAccuracy = plusAccuracy;
            ExistingMinusAccuracy = minusAccuracy;
            ExistingAccuracyUnit = accuracyUnit;
        }

        /// <summary>
        /// Tells whether ExistingName refers to a pin or to a signal.
        /// </summary>
        public enum ExistingType {
            Pin = 0,
            Signal = 1,
        }

        /// <summary>
        /// Enabled is the zero value, so default(FractionalDivider) means enabled. Only an exact
        /// match with Enabled turns the divider on; Disabled or any other cast value turns it off.
        /// </summary>
        public enum FractionalDivider {
            Enabled = 0,
            Disabled = 1,
        }
    }

    /// <summary>
    /// Describes one terminal to create, either a single terminal or an indexed range, with its
    /// direction and kind. The constructor with indexes is the only way to make IsScalar false.
    /// </summary>
    [System.Serializable]
    public class CyAutoGdeTermInfo : System.MarshalByRefObject {
        public readonly string BaseName;
        public readonly int LeftIndex;
        public readonly int RightIndex;
        public readonly CyAutoGdeTermDir Direction;
        public readonly CyAutoGdeTermType Type;
        /// <summary>
        /// The initializer makes the three-argument constructor scalar; in that case LeftIndex and
        /// RightIndex stay 0.
        /// </summary>
        public readonly bool IsScalar = true;

        public CyAutoGdeTermInfo(string baseName, CyAutoGdeTermDir direction, CyAutoGdeTermType type) {
            BaseName = baseName;
            Direction = direction;
            Type = type;
        }

        /// <summary>
        /// The indexes are stored in the order given and never checked, so both left 7 with right 0
        /// and left 0 with right 7 are accepted.
        /// </summary>
        public CyAutoGdeTermInfo(string baseName, int leftIndex, int rightIndex, CyAutoGdeTermDir direction, CyAutoGdeTermType type) {
            BaseName = baseName;
            IsScalar = false;
            LeftIndex = leftIndex;
            RightIndex = rightIndex;
            Direction = direction;
            Type = type;
        }
    }

    /// <summary>
    /// Abstract base for new design project requests; it adds a part number to the data the base
    /// type keeps.
    /// </summary>
    [System.Serializable]
    public abstract class CyAutoPmNewBaseDsnPrjInfo : CyAutoPmNewPrjInfo {
        /// <summary>
        /// Set once in the constructor; the private setter keeps callers from changing it later.
        /// </summary>
        public string PartNumber {
            get;
            private set;
        }

        /// <summary>
        /// The base constructor takes its arguments in a different order: wksName, prjName,
        /// location, tplVariety, addToCurrentWks.
        /// </summary>
        protected CyAutoPmNewBaseDsnPrjInfo(string prjName, string location, string tplName, CyAutoPmNewPrjTemplateVariety tplVariety, bool addToCurrentWks, string wksName, string partNumber)
            : base(wksName, prjName, location, tplVariety, addToCurrentWks) {
            PartNumber = partNumber;
        }
    }

    /// <summary>
    /// Requests a new empty symbol item whose file name is derived from the component name.
    /// HasFixedName reports that this name is fixed.
    /// </summary>
    public class CyAutoPmNewEmptySymInfo : CyAutoPmNewComponentItemInfo {
        /// <summary>
        /// Path.ChangeExtension accepts the extension with or without its leading dot.
        /// </summary>
        private const string EXT = ".cysym";

        /// <summary>
        /// The file name replaces any text after the last dot: "Counter" becomes "Counter.cysym",
        /// and "Counter.v1" also becomes "Counter.cysym".
        /// </summary>
        public CyAutoPmNewEmptySymInfo(string componentName)
            : base(componentName, System.IO.Path.ChangeExtension(componentName, EXT), null, null, null, null, CyAutoPmTplType.Symbol) {
        }

        /// <summary>
        /// Same as the single-argument form, except that srcCanonicalName goes into the sixth base
        /// argument, which the other overload leaves null.
        /// </summary>
        public CyAutoPmNewEmptySymInfo(string componentName, string srcCanonicalName)
            : base(componentName, System.IO.Path.ChangeExtension(componentName, EXT), null, null, null, srcCanonicalName, CyAutoPmTplType.Symbol) {
        }

        public override bool HasFixedName {
            get {
                return true;
            }
        }
    }

    /// <summary>
    /// Pairs a debugger type's display name with its base category; ToString returns the name, so
    /// lists and text show TypeName.
    /// </summary>
    public class CyAutoDbgVarType : System.MarshalByRefObject {
        public readonly string TypeName;
        public readonly CyAutoDbgVarType.CyAutoDbgBaseType TypeBase;

        public CyAutoDbgVarType(string typeName, CyAutoDbgVarType.CyAutoDbgBaseType typeBase) {
            TypeName = typeName;
            TypeBase = typeBase;
        }

        public override string ToString() {
            return TypeName;
        }

        /// <summary>
        /// Each value has two names, an upper-case one and a mixed-case alias. Enum.ToString may
        /// return either name for a shared value, so code should compare by value and not by name
        /// text.
        /// </summary>
        public enum CyAutoDbgBaseType {
            INTEGER = 0,
            UNSIGNED_INTEGER = 1,
            FLOAT = 2,
            STRING = 3,
            ARRAY = 4,
            STRUCT = 5,
            POINTER = 6,
            OTHER = 7,
            // Names other parts use for the same values.
            Integer = INTEGER,
            UnsignedInteger = UNSIGNED_INTEGER,
            Float = FLOAT,
            String = STRING,
            Array = ARRAY,
            Struct = STRUCT,
            Pointer = POINTER,
            Other = OTHER
        }
    }

    /// <summary>
    /// Carries the style and view that the string overloads of ICyAutoDbgMemoryMgr.GetData and
    /// SetData use to format memory. The private setters keep it fixed after construction.
    /// </summary>
    [System.Serializable]
    public class CyAutoDbgMemoryFormatInfo : System.MarshalByRefObject {
        public CyAutoDbgMemoryDataStyle DataStyle {
            get;
            private set;
        }

        public CyAutoDbgMemoryDataView DataView {
            get;
            private set;
        }

        public CyAutoDbgMemoryFormatInfo(CyAutoDbgMemoryDataStyle style, CyAutoDbgMemoryDataView view) {
            DataStyle = style;
            DataView = view;
        }
    }

    /// <summary>
    /// Describes one call-stack frame as returned in the list from
    /// ICyAutoDbgCallStackWindow.GetCallStack. Its values are set once in the constructor.
    /// </summary>
    [System.Serializable]
    public class CyAutoDbgCallStackInfo : System.MarshalByRefObject {
        public string FileName {
            get;
            private set;
        }

        public string FunctionName {
            get;
            private set;
        }

        public uint LineNumber {
            get;
            private set;
        }

        public ulong Address {
            get;
            private set;
        }

        public CyAutoDbgCallStackInfo(string fileName, string funcName, uint lineNum, ulong addr) {
            FileName = fileName;
            FunctionName = funcName;
            LineNumber = lineNum;
            Address = addr;
        }
    }

    /// <summary>
    /// Gives the access kind of a register field, read through ICyAutoDbgRegField.AccessType. Every
    /// alias in the second block equals one value from the first block, but not in numeric order:
    /// ReadWriteSetClr is RWCLR (5) and ReadWrite1Shadow is RCLRW (4).
    /// </summary>
    public enum CyAutoDbgRegAcessType {
        R = 0,
        W = 1,
        RW = 2,
        RCLR = 3,
        RCLRW = 4,
        RWCLR = 5,
        RWOCLR = 6,
        RWOSET = 7,
        RWZCLR = 8,
        // Names other parts use for the same values.
        Read = R,
        Write = W,
        ReadWrite = RW,
        ReadClr = RCLR,
        ReadWriteSetClr = RWCLR,
        ReadWriteW1Clr = RWOCLR,
        ReadWrite1Set = RWOSET,
        ReadWriteW1 = RWZCLR,
        ReadWrite1Shadow = RCLRW
    }

    /// <summary>
    /// A target manager holds this in TargetSelector; the delegate receives that manager and
    /// reports its outcome as a CyAutoErr.
    /// </summary>
    public delegate CyAutoErr CyAutoDbgTargetSelectorDelegate(ICyAutoDbgTargetMgr dbgTargetMgr);

    /// <summary>
    /// The values are powers of two, so they combine: DIGITAL | ANALOG is 3. Because NONE is 0,
    /// HasFlag(NONE) is true for every value, so test for NONE with equality.
    /// </summary>
    [System.Flags]
    public enum CyAutoDwrClockDomain {
        NONE = 0,
        DIGITAL = 1,
        ANALOG = 2,
        FIXED_FUNCTION = 4,
        UNKNOWN = 8,
    }

    public enum CyAutoDwrClockM0S8DirectSelSource {
        ExtClk = 0,
        Imo = 1,
    }

    public enum CyAutoDwrSystemSetting {
        ConfigurationMode = 0,
        ClearSram = 1,
        UnusedIo = 2,
        EnableFastBoot = 3,
        EnableReadAccelerator = 4,
        EnableInstructionCache = 5,
        EnableEcc = 6,
        StoreConfigurationInEcc = 7,
        HeapSize = 8,
        StackSize = 9,
        Vddd = 10,
        Vdda = 11,
        VariableVdda = 12,
        Vddio0 = 13,
        Vddio1 = 14,
        Vddio2 = 15,
        Vddio3 = 16,
        Temperature = 17,
        DebugProtect = 18,
        DebugPortSelect = 19,
        DebugUseOptionalXres = 20,
        BootloaderIoComponent = 21,
    }

    public enum CyAutoGdeAnnotationType {
        Point = 0,
        Box = 1,
    }

    public enum CyAutoGdeSelectionMode {
        Add = 0,
        Replace = 1,
        Remove = 2,
    }

    public enum CyAutoGdeShapeAlign {
        LEFT = 0,
        CENTER = 1,
        RIGHT = 2,
        TOP = 3,
        MIDDLE = 4,
        BOTTOM = 5,
    }

    /// <summary>
    /// Numbering starts at 1, so default(CyAutoGdeSystemBuilderColumn), which is 0, names no
    /// column.
    /// </summary>
    public enum CyAutoGdeSystemBuilderColumn {
        LeftExternal = 1,
        LeftInternal = 2,
        RightInternal = 3,
        RightExternal = 4,
    }

    public enum CyAutoGdeTermDir {
        Input = 0,
        Output = 1,
        InOut = 2,
        Never = 3,
    }

    public enum CyAutoGdeTermType {
        Analog = 0,
        Digital = 1,
        Annotation = 2,
        Undefined = 3,
    }

    public enum CyAutoGdeTermVariant {
        Symbol = 0,
        Inst = 1,
        Schematic = 2,
        Annotation = 3,
    }

    /// <summary>
    /// An address space is looked up by name through ICyAutoDbgMemoryMgr.GetAddrSpace and then
    /// passed back into its GetData and SetData calls.
    /// </summary>
    public interface ICyAutoDbgAddrSpace {
        string Name { get; }
        string Description { get; }
        ulong Address { get; }
        uint Size { get; }
    }

    /// <summary>
    /// Each Add method returns the new breakpoint through its out parameter, and that handle is
    /// what the Remove and Set methods take afterwards.
    /// </summary>
    public interface ICyAutoDbgBrkPtMgr {
        System.Collections.Generic.IEnumerable<ICyAutoDbgBrkpt> BreakPoints { get; }
        CyAutoErr AddAddressBrkPt(CyAutoDbgAddrBrkPtInfo info, out ICyAutoDbgBrkpt brkpt);
        CyAutoErr AddFileBrkPt(CyAutoDbgFileBrkPtInfo info, out ICyAutoDbgBrkpt brkpt);
        CyAutoErr AddFuncBrkPt(CyAutoDbgFuncBrkPtInfo info, out ICyAutoDbgBrkpt brkpt);
        CyAutoErr AddVarWatchPt(CyAutoDbgWatchPtInfo info, out ICyAutoDbgBrkpt watchPt);
        CyAutoErr ToggleBrkPt();
        CyAutoErr ToggleTempBrkPt();
        CyAutoErr DeleteAllBrkPts();
        CyAutoErr DisableAllBrkPts();
        CyAutoErr EnableAllBrkPts();
        CyAutoErr RemoveBrkPt(ICyAutoDbgBrkpt brkPt);
        CyAutoErr SetBrkPtState(ICyAutoDbgBrkpt brkPt, bool enable);
        CyAutoErr SetHitCountCondition(ICyAutoDbgBrkpt brkPt, uint condition);
        CyAutoErr SetBreakCondition(ICyAutoDbgBrkpt brkPt, string condition);
        CyAutoErr SetBrkPtType(ICyAutoDbgBrkpt brkPt, bool temporary);
    }

    public interface ICyAutoDbgBrkpt {
        string FileName { get; }
        uint LineNumber { get; }
        ulong Address { get; }
        bool IsEnabled { get; }
        uint HitCount { get; }
        uint HitCountCondition { get; }
        bool IsTemporary { get; }
        bool IsHardware { get; }
        string Condition { get; }
        bool IsTriggered { get; }
    }

    public interface ICyAutoDbgCallStackWindow {
        CyAutoErr GetCallStack(out System.Collections.Generic.List<CyAutoDbgCallStackInfo> info);
        CyAutoErr SwitchToStackFrame(uint frameIndex);
        CyAutoErr RunToStackFrame(uint frameIndex);
    }

    /// <summary>
    /// Targets are reached through channels: enumerate TargetManager.Channels, then each channel's
    /// Targets, and pass the target you pick to SelectTarget.
    /// </summary>
    public interface ICyAutoDbgChannel {
        System.Collections.Generic.IEnumerable<ICyAutoDbgTarget> Targets { get; }
        string Name { get; }
        string SerializeName { get; }
        CyAutoErr PortAcquire();
        CyAutoErr AcquireChannel();
        CyAutoErr UnAcquireChannel();
    }

    public interface ICyAutoDbgDisasmWindow : ICyAutoFwkReadOnlyTextDoc {
        CyAutoErr GotoAddress(ulong addr);
        CyAutoErr RunToInstruction();
        CyAutoErr GotoPC();
    }

    /// <summary>
    /// Memory can be read or written in two ways: as raw bytes with an explicit size, or as text
    /// shaped by a CyAutoDbgMemoryFormatInfo. Either way, first get an address space from a name in
    /// AddrSpaceNames.
    /// </summary>
    public interface ICyAutoDbgMemoryMgr {
        System.Collections.Generic.IEnumerable<string> AddrSpaceNames { get; }
        CyAutoErr GetAddrSpace(string name, out ICyAutoDbgAddrSpace addrSpace);
        CyAutoErr GetData(ICyAutoDbgAddrSpace addrSpace, ulong addr, uint size, out byte[] data);
        CyAutoErr GetData(ICyAutoDbgAddrSpace addrSpace, ulong addr, CyAutoDbgMemoryFormatInfo info, out string result);
        CyAutoErr SetData(ICyAutoDbgAddrSpace addrSpace, ulong addr, byte[] data);
        CyAutoErr SetData(ICyAutoDbgAddrSpace addrSpace, ulong addr, CyAutoDbgMemoryFormatInfo info, string data);
    }

    /// <summary>
    /// The breakpoint, window and target managers are reached through these properties. The file
    /// and line of the current position come back through out parameters of ShowCurrentLine.
    /// </summary>
    public interface ICyAutoDbgMgr {
        ICyAutoDbgBrkPtMgr BreakpointManager { get; }
        ICyAutoDbgWindowMgr WindowManager { get; }
        ICyAutoDbgTargetMgr TargetManager { get; }
        CyAutoDbgRunState RunState { get; }
        CyAutoErr Program();
        CyAutoErr WaitForProgram();
        CyAutoErr CancelProgram();
        CyAutoErr AttachToRunningTarget(CyAutoDbgAttachToTargetInfo info);
        CyAutoErr StartDebug();
        CyAutoErr StopDebug();
        CyAutoErr StartDebugWithoutProgram();
        CyAutoErr ShowCurrentLine(out string canonicalFileName, out int line);
        CyAutoErr RunToCursor();
        CyAutoErr SetNextInstruction();
        CyAutoErr HaltExecution();
        CyAutoErr ResumeExecution();
        CyAutoErr RebuildAndRun();
        CyAutoErr Reset();
        CyAutoErr StepInto();
        CyAutoErr StepOver();
        CyAutoErr StepOut();
        CyAutoErr GetStartAddrOfFunc(string funcName, out ulong addr);
        CyAutoErr GetStartLocOfFunc(string funcName, out string fileName, out uint lineNum);
    }

    /// <summary>
    /// A register's value comes as a byte array, and each field's value as a ulong; Offset and
    /// Length place the field within the register.
    /// </summary>
    public interface ICyAutoDbgReg {
        string Name { get; }
        ulong Address { get; }
        string Description { get; }
        CyAutoErr GetCurrentValue(out byte[] val);
        System.Collections.Generic.IEnumerable<ICyAutoDbgRegField> Fields { get; }
        CyAutoErr SetValue(byte[] val);
    }

    public interface ICyAutoDbgRegField {
        string Name { get; }
        uint Offset { get; }
        uint Length { get; }
        CyAutoDbgRegAcessType AccessType { get; }
        string Description { get; }
        CyAutoErr GetCurrentValue(out ulong val);
        CyAutoErr SetValue(ulong val);
    }

    public interface ICyAutoDbgRegWindow {
        System.Collections.Generic.IEnumerable<ICyAutoDbgReg> Registers { get; }
        CyAutoErr GetRegisterByName(string name, out ICyAutoDbgReg reg);
    }

    /// <summary>
    /// Protocols are set per channel: read the supported ones from GetSupportedProtocols, then pass
    /// one to SetActiveProtocol for the same channel.
    /// </summary>
    public interface ICyAutoDbgTargetMgr {
        System.Collections.Generic.IEnumerable<ICyAutoDbgChannel> Channels { get; }
        CyAutoDbgTargetSelectorDelegate TargetSelector { get; set; }
        ICyAutoDbgTarget SelectedTarget { get; }
        CyAutoErr SelectTarget(ICyAutoDbgTarget target);
        CyAutoErr ReleaseSelectedTarget();
        CyAutoErr GetTransportConfig(out string pathToXmlCfg);
        CyAutoErr SetTransportConfig(string pathToXmlCfg);
        CyAutoErr GetSupportedProtocols(ICyAutoDbgChannel channel, out System.Collections.Generic.IEnumerable<CyAutoDbgProtocol> protocolNames);
        CyAutoErr SetActiveProtocol(ICyAutoDbgChannel channel, CyAutoDbgProtocol protocolName);
    }

    public interface ICyAutoDbgVar {
        string NameExpression { get; }
        CyAutoDbgVarType VariableType { get; }
        ICyAutoDbgAddrSpace Address { get; }
        System.Collections.Generic.IEnumerable<string> Children { get; }
        int Size { get; }
        CyAutoErr GetCurrentValue(out string val);
        CyAutoErr GetCurrentValue(CyAutoDbgRadix radix, out string val);
    }

    /// <summary>
    /// Variable values are changed by passing a value expression as text; the watch window adds
    /// AddVar and RemoveVar on top of this.
    /// </summary>
    public interface ICyAutoDbgVarWindow {
        System.Collections.Generic.IEnumerable<ICyAutoDbgVar> Variables { get; }
        CyAutoErr SetValue(ICyAutoDbgVar varToChange, string valueExpr);
    }

    public interface ICyAutoDbgWatchWindow : ICyAutoDbgVarWindow {
        CyAutoErr AddVar(string nameExpr, out ICyAutoDbgVar @var);
        CyAutoErr RemoveVar(ICyAutoDbgVar localsInfo);
        CyAutoErr RemoveAllVars();
    }

    /// <summary>
    /// Watch windows are reached by number, bounded by WatchWindowCount; memory managers are also
    /// reached by number.
    /// </summary>
    public interface ICyAutoDbgWindowMgr {
        int WatchWindowCount { get; }
        CyAutoErr GetWatchWindow(int windowNum, out ICyAutoDbgWatchWindow watchWindow);
        CyAutoErr GetLocalsWindow(out ICyAutoDbgLocalsWindow localsWindow);
        CyAutoErr GetRegWindow(out ICyAutoDbgRegWindow regWindow);
        System.Collections.Generic.IEnumerable<string> ComponentToolWindowNames { get; }
        CyAutoErr GetComponentToolWindow(string windowName, out ICyAutoDbgCompToolWindow compWindow);
        CyAutoErr ActivateDisassemblyWindow(out ICyAutoDbgDisasmWindow disasmWindow);
        CyAutoErr GetMemoryMgr(int windowNum, out ICyAutoDbgMemoryMgr mgr);
        CyAutoErr GetCallStackWindow(out ICyAutoDbgCallStackWindow stackWindow);
    }

    /// <summary>
    /// Each GetValid method returns its locations as a list of untyped objects. The two properties
    /// expose fixed-function block locations and access points as untyped objects too.
    /// </summary>
    public interface ICyAutoDwrCategoryPrivoNo4AAnalog : ICyAutoDwrCategoryAnalog, ICyAutoDwrCategory {
        ICyAutoPrivoNo4AFfbLocations PrivoNo4AFfbLocations { get; }
        ICyAutoPrivoNo4AccessPoints PrivoNo4AccessPoints { get; }
        CyAutoErr GetValidLPCOMPLocations(out System.Collections.Generic.List<object> locations);
        CyAutoErr GetValidCSDLocations(out System.Collections.Generic.List<object> locations);
        CyAutoErr GetValidCSIDAC8Locations(out System.Collections.Generic.List<object> locations);
        CyAutoErr GetValidCSIDAC7Locations(out System.Collections.Generic.List<object> locations);
        CyAutoErr GetValidOALocations(out System.Collections.Generic.List<object> locations);
        CyAutoErr GetValidTEMPLocations(out System.Collections.Generic.List<object> locations);
        CyAutoErr GetValidSARADCLocations(out System.Collections.Generic.List<object> locations);
    }

    public interface ICyAutoGdeAnnotation : ICyAutoGdeBasicShape, ICyAutoGdeShape {
        CyAutoGdeAnnotationType Type { get; }
        string UserText { get; }
        string RenderedText { get; }
        System.Drawing.Font TextFont { get; }
        System.Drawing.StringFormat TextFormat { get; }
    }

    public interface ICyAutoGdeArc : ICyAutoGdeBasicShape, ICyAutoGdeShape {
        System.Drawing.PointF Center { get; }
        System.Drawing.SizeF Size { get; }
        float StartAngle { get; }
        float SweepAngle { get; }
    }

    public interface ICyAutoGdeBasicShape : ICyAutoGdeShape {
        System.Drawing.Pen Outline { get; }
        System.Drawing.Brush Fill { get; }
    }

    public interface ICyAutoGdeEllipse : ICyAutoGdeBasicShape, ICyAutoGdeShape {
        System.Drawing.SizeF Size { get; }
    }

    public interface ICyAutoGdeImage : ICyAutoGdeShape {
        string CanonicalPath { get; }
    }

    /// <summary>
    /// Holds the same base name, scalar flag and left and right indexes that CyAutoGdeTermInfo
    /// carries. MinIndex and MaxIndex are also exposed because the left index may be greater or
    /// smaller than the right one.
    /// </summary>
    public interface ICyAutoGdeName {
        string BaseName { get; }
        string CanonicalName { get; }
        bool IsScalar { get; }
        int LeftIndex { get; }
        int RightIndex { get; }
        int MinIndex { get; }
        int MaxIndex { get; }
    }

    public interface ICyAutoGdeParamDefs {
        int ParamDefCount { get; }
        System.Collections.Generic.IEnumerable<ICyAutoGdeParamDef> ParamDefs { get; }
        CyAutoErr AddParamDef(CyAutoGdeParamDefInfo info);
        CyAutoErr RemoveParamDef(ICyAutoGdeParamDef paramDef);
        CyAutoErr UpdateParamDef(ICyAutoGdeParamDef paramDef, CyAutoGdeParamDefInfo info);
    }

    public interface ICyAutoGdePolyLine : ICyAutoGdeBasicShape, ICyAutoGdeShape {
        System.Collections.Generic.IEnumerable<System.Drawing.PointF> Points { get; }
        uint SegmentCount { get; }
    }

    public interface ICyAutoGdeRect : ICyAutoGdeBasicShape, ICyAutoGdeShape {
        System.Drawing.SizeF Size { get; }
    }

    /// <summary>
    /// GetConnectedTerminals takes a name together with an index, so that for an indexed signal the
    /// terminals of a single position can be asked for.
    /// </summary>
    public interface ICyAutoGdeSignal {
        ICyAutoGdeName SignalName { get; }
        System.Collections.Generic.IEnumerable<ICyAutoGdeTerm> GetConnectedTerminals(ICyAutoGdeName name, int idx);
    }

    public interface ICyAutoGdeSystemBuilderResource {
        string Name { get; }
        string Value { get; }
        string ToolTip { get; }
        System.Collections.Generic.IEnumerable<string> ResourceLocations { get; }
    }

    /// <summary>
    /// Instances are placed and moved by row and column; the Selected methods act on the instance
    /// last chosen by SelectInstAt.
    /// </summary>
    public interface ICyAutoGdeSystemBuilderSheet : ICyAutoGdeSheet {
        CyAutoErr AddCatalogEntry(int row, CyAutoGdeSystemBuilderColumn column, ICyAutoGdeCatalogEntry entry);
        CyAutoErr FindFirstResource(string name, out ICyAutoGdeSystemBuilderResource resource);
        ICyAutoGdeInst SelectedInst { get; }
        CyAutoErr SelectInstAt(int row, CyAutoGdeSystemBuilderColumn column);
        CyAutoErr RemoveSelectedInst();
        CyAutoErr MoveSelectedInst(int row, CyAutoGdeSystemBuilderColumn column);
        CyAutoErr MoveSelectedInstToSchematic(string sheetName, System.Drawing.PointF location);
        CyAutoErr CutToClipboard();
        CyAutoErr CopyToClipboard();
        CyAutoErr PasteFromClipboard();
        CyAutoErr CopyAsImage();
    }

    public interface ICyAutoGdeWire : ICyAutoGdeShape {
        ICyAutoGdeName WireName { get; }
        System.Drawing.PointF Point1 { get; }
        System.Drawing.PointF Point2 { get; }
        ICyAutoGdeSignal Signal { get; }
    }

    /// <summary>
    /// Ports P0 to P3 each expose positions _0 to _7, while P4 exposes only _0 to _3; the remaining
    /// members are named terminals of analog blocks.
    /// </summary>
    public interface ICyAutoPrivoNo4AccessPoints {
        object P0_0 { get; }
        object P0_1 { get; }
        object P0_2 { get; }
        object P0_3 { get; }
        object P0_4 { get; }
        object P0_5 { get; }
        object P0_6 { get; }
        object P0_7 { get; }
        object P1_0 { get; }
        object P1_1 { get; }
        object P1_2 { get; }
        object P1_3 { get; }
        object P1_4 { get; }
        object P1_5 { get; }
        object P1_6 { get; }
        object P1_7 { get; }
        object P2_0 { get; }
        object P2_1 { get; }
        object P2_2 { get; }
        object P2_3 { get; }
        object P2_4 { get; }
        object P2_5 { get; }
        object P2_6 { get; }
        object P2_7 { get; }
        object P3_0 { get; }
        object P3_1 { get; }
        object P3_2 { get; }
        object P3_3 { get; }
        object P3_4 { get; }
        object P3_5 { get; }
        object P3_6 { get; }
        object P3_7 { get; }
        object P4_0 { get; }
        object P4_1 { get; }
        object P4_2 { get; }
        object P4_3 { get; }
        object LPCOMP1_vplus { get; }
        object LPCOMP1_vminus { get; }
        object LPCOMP0_vplus { get; }
        object LPCOMP0_vminus { get; }
        object CSIDAC0_iout { get; }
        object SARADC0_vplus { get; }
        object SARADC0_vminus { get; }
        object SARADC0_vref { get; }
        object SARADC0_ext_vref { get; }
        object SARMUX0_TEMP0_temp { get; }
        object SARMUX0_TEMP0_vssa_kelvin { get; }
        object CTB0_OA0_vplus { get; }
        object CTB0_OA0_vminus { get; }
        object CTB0_OA0_vout1 { get; }
        object CTB0_OA0_vout10 { get; }
        object CTB0_OA1_vplus { get; }
        object CTB0_OA1_vminus { get; }
        object CTB0_OA1_vout1 { get; }
        object CTB0_OA1_vout10 { get; }
        object CSD0_source { get; }
        object CSD0_shield { get; }
        object CSD0_cmod { get; }
        object CSD0_csh { get; }
        object CSIDAC1_iout { get; }
    }

    public interface ICyAutoPrivoNo4AFfbLocations {
        object LPCOMP0 { get; }
        object LPCOMP1 { get; }
        object CSD { get; }
        object CSIDAC8 { get; }
        object CSIDAC7 { get; }
        object OA0 { get; }
        object OA1 { get; }
        object TEMP { get; }
        object SARADC { get; }
    }

    /// <summary>
    /// Implemented by types that can produce a proxy of type Tproxy; the parameter has no
    /// constraint, so any proxy type is allowed.
    /// </summary>
    public interface ICyAutoProxied<Tproxy> {
        Tproxy CreateAutoProxy();
    }
}
