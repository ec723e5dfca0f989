using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.Common.Db.GarreTec;
using CyResourceEntryDict = NorleNo.Common.Base.CyDictionary<string, NorleNo.Common.Db.DeviceDb.Catalog.CyResourceEntry>;

namespace NorleNo.Device.FitLib.DesignWideResources.Clocks
{
    [DebuggerDisplay("{ToString()}")]
    public abstract class CyClockInfo : ICyClockInfoQuery, IComparable<ICyClockInfoQuery>
    {
        #region Constructor(s)
        protected CyClockInfo(string clkID, string name, string netlistName,
                              double plusAccuracyPercent, double minusAccuracyPercent,
                              CyClockInfoDefaults defaults,
                              string keyPlusAccuracy = CLK_KEY_PLUS_ACCURACY,
                              string keyMinusAccuracy = CLK_KEY_MINUS_ACCURACY)
        {
            m_id = clkID;
            m_actualPeriod = 0;

            // Taken from the defaults before the properties are built and never changed
            // afterwards, so derived types can compare the current StartOnReset against the
            // original default.
            m_defaultStartOnReset = defaults.StartOnReset;
            Waveform = defaults.Waveform;

            // The accuracy keys can be set per derived type, so two clock kinds can store their
            // accuracy under different names. They must be assigned before the accuracy properties
            // below are built, because those properties are created with these keys.
            CLK_KEY_PLUS_ACC = keyPlusAccuracy;
            CLK_KEY_MINUS_ACC = keyMinusAccuracy;

            //Config Props
            m_name = new CyClockInfoStringProperty(CLK_KEY_NAME, defaults.Name);
            // The property is created with the default first, and then the given name replaces its
            // value. The default is passed to the constructor separately from the value assigned
            // here.
            m_name.Value = name; //Override default with user assigned name

            m_netlistName = new CyClockInfoStringProperty(CLK_KEY_NETLIST_NAME, defaults.NetlistName);
            m_netlistName.Value = netlistName; //Override default with user assigned name

            m_plusAccuracyPercent = new CyClockInfoDoubleProperty(CLK_KEY_PLUS_ACC, plusAccuracyPercent);
            m_minusAccuracyPercent = new CyClockInfoDoubleProperty(CLK_KEY_MINUS_ACC, minusAccuracyPercent);

            m_enabled = new CyClockInfoBoolProperty(CLK_KEY_ENABLED, defaults.Enabled);
            m_startOnReset = new CyClockInfoBoolProperty(CLK_KEY_START_ON_RESET, defaults.StartOnReset);
            m_scope = new CyClockInfoScopeProperty(CLK_KEY_SCOPE, defaults.Scope);
            m_deriveType = new CyClockInfoDerivedTypeProperty(CLK_KEY_DERIVE_TYPE, defaults.DeriveType);
            m_divider = new CyClockInfoUIntProperty(CLK_KEY_DIVIDER, defaults.Divider);
            m_desiredFreq = new CyClockInfoDoubleProperty(CLK_KEY_DESIRED_FREQ, defaults.DesiredFreq);
            m_desiredUnit = new CyClockInfoByteProperty(CLK_KEY_DESIRED_UNIT, defaults.DesiredUnit);
            m_srcClkID = new CyClockInfoStringProperty(CLK_KEY_SRC_CLK_ID, defaults.SrcClkID);
            m_srcClkName = new CyClockInfoStringProperty(CLK_KEY_SRC_CLK_NAME, defaults.SrcClkName);
            m_plusTolerancePercent = new CyClockInfoDoubleProperty(CLK_KEY_PLUS_TOL, defaults.PlusTolerance);
            m_minusTolerancePercent = new CyClockInfoDoubleProperty(CLK_KEY_MINUS_TOL, defaults.MinusTolerance);
            m_checkTolerance = new CyClockInfoBoolProperty(CLK_KEY_CHECK_TOL, defaults.CheckTolerance);
        }

        protected CyClockInfo(string clkID, string name, string netlistName,
                              double plusAccuracyPercent, double minusAccuracyPercent,
                              CyResourceEntryDict config,
                              CyClockInfoDefaults defaults,
                              string keyPlusAccuracy = CLK_KEY_PLUS_ACCURACY,
                              string keyMinusAccuracy = CLK_KEY_MINUS_ACCURACY
            ) : this(clkID, name, netlistName,
                     plusAccuracyPercent, minusAccuracyPercent,
                     defaults,
                     keyPlusAccuracy, keyMinusAccuracy)
        {
            // Runs after the chained constructor has built every property with its default, so any
            // key missing from the stored config leaves that default in place.
            InitProperties(config);
        }

        /// <summary>
        /// Clone Constructor
        /// </summary>
        protected CyClockInfo(CyClockInfo src)
        {
            m_id = src.m_id;
            // The clone copies the solved actual period and waveform as well as the settings. A
            // copy made for the editor therefore keeps the last solution instead of starting
            // unsolved.
            m_actualPeriod = src.m_actualPeriod;
            m_defaultStartOnReset = src.m_defaultStartOnReset;

            //Waveform isn't an editor value, but a result that it could change. This would cause
            //getting modified by simple things such as copy (could happen due to a silent symbol replacement).
            //To be safe we are copying that value.
            Waveform = src.Waveform;

            //Config Props
            m_name = new CyClockInfoStringProperty(src.m_name);
            m_netlistName = new CyClockInfoStringProperty(src.m_netlistName);

            m_enabled = new CyClockInfoBoolProperty(src.m_enabled);
            m_startOnReset = new CyClockInfoBoolProperty(src.m_startOnReset);
            m_scope = new CyClockInfoScopeProperty(src.m_scope);
            m_deriveType = new CyClockInfoDerivedTypeProperty(src.m_deriveType);
            m_divider = new CyClockInfoUIntProperty(src.m_divider);
            m_desiredFreq = new CyClockInfoDoubleProperty(src.m_desiredFreq);
            m_desiredUnit = new CyClockInfoByteProperty(src.m_desiredUnit);
            m_srcClkID = new CyClockInfoStringProperty(src.m_srcClkID);
            m_srcClkName = new CyClockInfoStringProperty(src.m_srcClkName);
            m_plusTolerancePercent = new CyClockInfoDoubleProperty(src.m_plusTolerancePercent);
            m_minusTolerancePercent = new CyClockInfoDoubleProperty(src.m_minusTolerancePercent);
            m_checkTolerance = new CyClockInfoBoolProperty(src.m_checkTolerance);

            m_plusAccuracyPercent = new CyClockInfoDoubleProperty(src.m_plusAccuracyPercent);
            m_minusAccuracyPercent = new CyClockInfoDoubleProperty(src.m_minusAccuracyPercent);

            // The key names are copied so that the clone stores its accuracy under the same keys
            // as the source.
            CLK_KEY_PLUS_ACC = src.CLK_KEY_PLUS_ACC;
            CLK_KEY_MINUS_ACC = src.CLK_KEY_MINUS_ACC;
        }

        protected void InitProperties(CyResourceEntryDict config)
        {
            // Only the base properties are loaded here, even when a derived type reports more
            // through ConfigProperties. Those extra properties have to be loaded by the derived
            // type itself, or they keep their defaults after a reload.
            foreach (ICyClockInfoProperty prop in BaseConfigProperties)
            {
                prop.InitValueFromStoredValue(config);
            }
        }
        #endregion

        #region Properties and Members

        /// <summary>
        /// This const is to indicate what text is displayed in the tables when the user requests
        /// a clock whose accuracy cannot be determined due to there not being enough information
        /// available. This was previously shown as NaN.
        /// </summary>
        public const string UNKNOWN_ACCURACY_STR = "? %";

        // Important, these keys must be backwards compatible with old designs
        public const string CLK_KEY_NAME = "name";
        public const string CLK_KEY_NETLIST_NAME = "netlist_name";
        private const string CLK_KEY_ENABLED = "enabled";
        protected const string CLK_KEY_START_ON_RESET = "start_on_reset";
        private const string CLK_KEY_SCOPE = "scope";
        protected const string CLK_KEY_DERIVE_TYPE = "derive_type";
        protected const string CLK_KEY_DIVIDER = "divider";
        private const string CLK_KEY_DESIRED_FREQ = "desired_freq";
        private const string CLK_KEY_DESIRED_UNIT = "desired_unit";
        protected const string CLK_KEY_SRC_CLK_ID = "src_clk_id";
        protected const string CLK_KEY_SRC_CLK_NAME = "src_clk_name";
        private const string CLK_KEY_PLUS_TOL = "plus_tolerance";
        private const string CLK_KEY_MINUS_TOL = "minus_tolerance";
        private const string CLK_KEY_CHECK_TOL = "check_tolerance";
        private const string CLK_KEY_PLUS_ACCURACY = "plus_accuracy";
        private const string CLK_KEY_MINUS_ACCURACY = "minus_accuracy";

        protected readonly string CLK_KEY_PLUS_ACC;
        protected readonly string CLK_KEY_MINUS_ACC;

        private readonly string m_id;
        protected readonly bool m_defaultStartOnReset;
        protected Double m_actualPeriod;

        //Important: When you add to this, make sure do add it in CyClock::InitProperties.
        ///////////// Config Properties //////////////
        protected readonly CyClockInfoStringProperty m_name;
        protected readonly CyClockInfoStringProperty m_netlistName;
        protected readonly CyClockInfoStringProperty m_srcClkID;
        protected readonly CyClockInfoStringProperty m_srcClkName;
        protected readonly CyClockInfoBoolProperty m_enabled;
        protected readonly CyClockInfoBoolProperty m_startOnReset;
        protected readonly CyClockInfoScopeProperty m_scope;
        protected readonly CyClockInfoDerivedTypeProperty m_deriveType;
        protected readonly CyClockInfoDoubleProperty m_desiredFreq;
        protected readonly CyClockInfoByteProperty m_desiredUnit;
        protected readonly CyClockInfoUIntProperty m_divider;
        protected readonly CyClockInfoBoolProperty m_checkTolerance;
        protected readonly CyClockInfoDoubleProperty m_plusTolerancePercent;
        protected readonly CyClockInfoDoubleProperty m_minusTolerancePercent;
        protected readonly CyClockInfoDoubleProperty m_plusAccuracyPercent;
        protected readonly CyClockInfoDoubleProperty m_minusAccuracyPercent;

        #endregion

        #region Public API (Editor)
        public abstract bool DidDWREditorChange(CyClockInfo model);

        public abstract CyClockInfo CloneForEditor();
        #endregion

        #region Public API
        /// <summary>
        /// Solves the DRCs needed for this specific clock type. This is used while solving
        /// the models (search downward for this method) and also by the DRC Service
        /// </summary>
        public abstract void CheckDRCs(ICyClockModel model, CyElabInfo info);

        public string CreateAPIPrefixWithInstanceName()
        {
            return CreateClockAPIPrefix(DisplayName, Scope);
        }

        public virtual string GetSrcDisplayName(ICyClockModel model)
        {
            var name = DeriveType == CyClockDeriveType.Auto ? "Auto: " : string.Empty;
            // A source clock the model still knows is shown by its current name. Otherwise the
            // last stored name is used, so a removed source still shows something.
            var srcDisplayName = model.IsKnownClockID(SrcClkID) ? model.GetClockDisplayName(SrcClkID) : SrcClkName;
            name += srcDisplayName;

            return name;
        }

        public bool Enabled
        {
            get { return m_enabled.Value; }
            set { m_enabled.Value = value; }
        }

        public bool StartOnReset
        {
            get { return m_startOnReset.Value; }
            set { m_startOnReset.Value = value; }
        }

        public virtual bool ShowInDWR
        {
            get
            {
                return true;
            }
        }

        public CyClockScope Scope
        {
            get { return m_scope.Value; }
            protected set { m_scope.Value = value; }
        }


        /// <summary>
        /// How this clock is to be derived
        /// </summary>
        public CyClockDeriveType DeriveType
        {
            get
            {
                return m_deriveType.Value;
            }
            protected set
            {
                m_deriveType.Value = value;
            }
        }

        public double DesiredPeriod
        {
            // The period is always computed from the stored frequency and unit; no period is
            // stored. Setting the period converts it back to a frequency and a unit, so the unit
            // may change.
            get { return CyFrequency.FreqToPeriod(m_desiredFreq.Value, m_desiredUnit.Value); }
            protected set
            {
                double freq;
                byte unit;
                CyFrequency.PeriodToFreq(value, out freq, out unit);

                m_desiredFreq.Value = freq;
                m_desiredUnit.Value = unit;
            }
        }

        public CyFrequency DesiredFrequency
        {
            get { return new CyFrequency(m_desiredFreq.Value, m_desiredUnit.Value); }
            set
            {
                m_desiredFreq.Value = value.FreqValue;
                m_desiredUnit.Value = value.Unit;
            }
        }

        /// <summary>
        /// The actual period in nanoseconds
        /// </summary>
        public double ActualPeriod
        {
            get { return m_actualPeriod; }
            protected set { m_actualPeriod = value; }
        }

        public virtual uint Divider
        {
            get { return m_divider.Value; }
            protected set { m_divider.Value = value; }
        }

        /// <summary>
        /// The value of + accuracy for this clock.
        /// </summary>
        public double PlusAccuracyPercent
        {
            get { return m_plusAccuracyPercent.Value; }
            set { m_plusAccuracyPercent.Value = value; }
        }

        /// <summary>
        /// The value of - accuracy for this clock.
        /// </summary>
        public double MinusAccuracyPercent
        {
            get { return m_minusAccuracyPercent.Value; }
            set { m_minusAccuracyPercent.Value = value; }
        }

        /// <summary>
        /// The value of + tolerance for this clock.
        /// </summary>
        public double PlusTolerancePercent
        {
            get { return m_plusTolerancePercent.Value; }
            set { m_plusTolerancePercent.Value = value; }
        }

        /// <summary>
        /// The value of - tolerance for this clock.
        /// </summary>
        public double MinusTolerancePercent
        {
            get { return m_minusTolerancePercent.Value; }
            set { m_minusTolerancePercent.Value = value; }
        }

        public bool CheckTolerance
        {
            get { return m_checkTolerance.Value; }
            set { m_checkTolerance.Value = value; }
        }

        /// <summary>
        /// Whether this clocks uses Tolerance (isn't generated)
        /// </summary>
        public virtual bool UseTolerance
        {
            get { return false; }
        }

        public bool HasSrcClk
        {
            // A null or empty source ID both mean that there is no source clock; ClearSolution
            // stores the empty string.
            get { return !string.IsNullOrEmpty(SrcClkID); }
        }

        /// <summary>
        /// This is ID of the clock used to derive this clock from.
        /// If empty then IMO, is an unknown state and the user must
        /// set this before the system is valid (e.g. for a DerivedType != Auto).
        /// </summary>
        public string SrcClkID
        {
            get { return m_srcClkID.Value; }
            protected set { m_srcClkID.Value = value; }
        }

        public string SrcClkName
        {
            get { return m_srcClkName.Value; }
            protected set { m_srcClkName.Value = value; }
        }

        public string Id
        {
            get { return m_id; }
        }

        public string DisplayName
        {
            get { return m_name.Value; }
        }

        public string NetlistName
        {
            get { return m_netlistName.Value; }
        }

        public bool IsSynchronous(ICyClockModel model)
        {
            return model.IsSynchronous(Id);
        }

        /// <summary>
        /// Returns a FIT/CY dictionary of expressions for this clock
        /// </summary>
        public virtual Dictionary<string, string> GetAPIParamDict(ICyClockModel model)
        {
            var dict = GetCommonAPIParamDict(model, this);

            var dwr = new CyCompName(model.GetDesignWideClockCompName());

            // The fractional divider keys are added only when the design-wide clock component is
            // version 2 or newer. The phase-align keys need version 2.20 or newer, because they
            // sit inside the major-version check.
            if (dwr.Version.Major >= 2)
            {
                dict.Add("FractDividerDenominator", FractDividerDenominator.ToString());
                dict.Add("FractDividerNumerator", FractDividerNumerator.ToString());
                dict.Add("FractDividerUsed", CyExprTypeBool.GetBoolStr(FractDividerInUse));

                //Just handling fractions here, FIT/CY will handle the other parts for initialExpr or floatwarning
                dict.Add("pretty_divisor", FractDividerInUse ?
                    "(" + Divider.ToString() + " " + FractDividerNumerator + "/" + FractDividerDenominator + ")" :
                    Divider.ToString());

                if (dwr.Version.Major > 2 || dwr.Version.Minor >= 20)
                {
                    dict.Add("ph_align_clock_id", string.Empty);
                    dict.Add("ph_align_clock_name", string.Empty);
                }
            }

            return dict;
        }

        public CyClockWaveform Waveform
        {
            get;
            protected set;
        }

        public CyResourceEntryDict CreateConfigDict()
        {
            var config = new CyResourceEntryDict();

            // Uses the virtual ConfigProperties, so derived types that add properties also get
            // them saved. Saving and loading go through the same keys, so a key that is renamed
            // stops reading values stored in existing designs.
            foreach (ICyClockInfoProperty prop in ConfigProperties)
            {
                prop.StoreValue(config);
            }

            return config;
        }

        protected virtual IEnumerable<ICyClockInfoProperty> ConfigProperties
        {
            get { return BaseConfigProperties; }
        }

        /// <summary>
        /// The order of the list decides the order in which values are loaded and stored. Every
        /// config property field must appear here, or it is neither saved nor restored.
        /// </summary>
        private IEnumerable<ICyClockInfoProperty> BaseConfigProperties
        {
            get
            {
                yield return m_name;
                yield return m_netlistName;
                yield return m_enabled;
                yield return m_startOnReset;
                yield return m_scope;
                yield return m_deriveType;
                yield return m_divider;
                yield return m_desiredFreq;
                yield return m_desiredUnit;
                yield return m_srcClkID;
                yield return m_srcClkName;
                yield return m_plusTolerancePercent;
                yield return m_minusTolerancePercent;
                yield return m_checkTolerance;
                yield return m_plusAccuracyPercent;
                yield return m_minusAccuracyPercent;
            }
        }

        public virtual string GetToolTip()
        {
            return string.Empty;
        }

        int IComparable<ICyClockInfoQuery>.CompareTo(ICyClockInfoQuery other)
        {
            if (ReferenceEquals(other, null))
            {
                return 1;
            }

            // Clocks are ordered by desired period, shortest first, which means highest frequency
            // first. Clocks with equal periods are ordered by Id, ignoring case. A null compares
            // below every clock.
            if (DesiredPeriod < other.DesiredPeriod)
            {
                return -1;
            }
            if (DesiredPeriod > other.DesiredPeriod)
            {
                return 1;
            }
            return StringComparer.OrdinalIgnoreCase.Compare(Id, other.Id);
        }
        #endregion

        #region Public API (Model)

        /// <summary>
        /// Updates the last known displayed names when a model's clock may have been changed. Needed for things
        /// such as pretty name updating (for example the user inserts a Bus Clk health checker that renames it to "BusClkHC").
        /// </summary>
        public virtual void UpdateLastKnownNames(ICyClockModel model)
        {
            // The stored name changes only while the model still knows the source ID. For an
            // unknown ID the last known name is kept.
            if (model.IsKnownClockID(SrcClkID))
            {
                SrcClkName = model.GetClockDisplayName(SrcClkID);
            }
        }

        /// <summary>
        /// Whether a fractional divider is to be used when needed
        /// </summary>
        public virtual bool FractDividerInUse
        {
            get { return false; }
        }

        /// <summary>
        /// The numerator (upper part) of that fraction {32}/33ths
        /// </summary>
        public virtual uint FractDividerNumerator
        {
            get { return 0; }
        }

        /// <summary>
        /// The denominator (lower part) of that fraction 32/{33}ths
        /// </summary>
        public virtual uint FractDividerDenominator
        {
            get { return 0; }
        }

        /// <summary>
        /// Whether this clock can be used as a source to create
        /// a new derived local divider in the current system.
        /// Things that are not derived are not valid.
        /// </summary>
        public virtual bool IsValidNewDividedLocalClkSrc
        {
            // By default only design-wide clocks can serve as a source for a new or an existing
            // local divider.
            get { return Scope == CyClockScope.DesignWide; }
        }

        /// <summary>
        /// Whether this clock can be used as a source to create
        /// a new derived design wide clock divider from in the current system.
        /// Things that are not derived are not valid.
        /// </summary>
        public virtual bool IsValidNewDividedDesignWideClkSrc
        {
            get { return IsValidNewDividedLocalClkSrc; }
        }

        /// <summary>
        /// Whether this clock can be used as a source to change
        /// an existing derived local divider's source clock.
        /// Things that are not the right scope or derived are not valid.
        /// </summary>
        public virtual bool IsValidExistingLocalClkSrc
        {
            get { return Scope == CyClockScope.DesignWide; }
        }

        /// <summary>
        /// Whether this clock can be used as a source to change
        /// an existing derived design wide (DWR) clock's source clock.
        /// Things that are not the right scope or derived are not valid.
        /// </summary>
        public virtual bool IsValidExistingDesignWideClkSrc
        {
            get { return false; }
        }

        /// <summary>
        /// Whether this clock can be used as a source (for phase alignment)
        /// </summary>
        public virtual bool IsValidPhaseAlignClkSrc
        {
            get { return false; }
        }

        /// <summary>
        /// Sets the solution for this clock as determined by either an editor, file DRC Service or the solver
        /// </summary>
        public void SetSolution(string srcClkID, string srcClkName, uint divider, double actualPeriod, CyClockWaveform waveform = CyClockWaveform.UNKNOWN)
        {
            SrcClkID = srcClkID;
            SrcClkName = srcClkName;
            Divider = divider;
            ActualPeriod = actualPeriod;
            Waveform = waveform;
        }

        /// <summary>
        /// Clears the stored clock solution
        /// </summary>
        public void ClearSolution(CyClkSolutionParts partsToClear)
        {
            // Each requested part is cleared on its own. Clearing the source clears the ID and the
            // name together, so a name never outlives its ID here.
            if ((partsToClear & CyClkSolutionParts.Divider) == CyClkSolutionParts.Divider)
            {
                Divider = 0;
            }

            if ((partsToClear & CyClkSolutionParts.ActualPeriod) == CyClkSolutionParts.ActualPeriod)
            {
                ActualPeriod = 0;
            }

            if ((partsToClear & CyClkSolutionParts.SrcClk) == CyClkSolutionParts.SrcClk)
            {
                SrcClkID = string.Empty;
                SrcClkName = string.Empty;
            }

            if ((partsToClear & CyClkSolutionParts.Waveform) == CyClkSolutionParts.Waveform)
            {
                Waveform = CyClockWaveform.UNKNOWN;
            }
        }

        public abstract void ResetSolution();

        [Flags]
        public enum CyClkSolutionParts
        {
            None = 0x0,
            Divider = 0x1,
            ActualPeriod = 0x2,
            SrcClk = 0x4,
            Waveform = 0x8,

            /// <summary>
            /// All is the union of the four single parts, so a new part must also be added to All.
            /// </summary>
            All = 0xF
        };

        /// <summary>
        /// Whether this clock needs to be solved based on the current system state.
        /// A clock might need to be resolved when:
        /// 1) Source clk is changed
        /// 2) Divider is changed (not possible anymore, but may go through a renegotiation anyways.
        /// 3) Actual clk changes
        /// </summary>
        public virtual bool RequiresSolving
        {
            get
            {
                // By default every enabled clock is solved, and disabled clocks never are.
                return Enabled;
            }
        }

        public void Solve(ICyClockModel model)
        {
            // Accuracy is updated after the solve because it depends on the source clock the solve
            // selects. The names are refreshed last, for the same reason.
            PerformSolve(model);
            UpdateCalculatedAccuracy(model);
            UpdateLastKnownNames(model);
        }
        #endregion

        #region Protected members
        protected abstract void PerformSolve(ICyClockModel model);
        protected abstract void UpdateCalculatedAccuracy(ICyClockModel model);
        #endregion

        #region DRCs
        protected bool DRC_Enabled(ICyClockModel model)
        {
            // A disabled clock reports an error and returns true, so callers can stop any further
            // checks. Only the divider is cleared in this case; the other solution parts are kept.
            if (!Enabled)
            {
                SetError(model, ralrilor.DWR_Error_Enabled, CyClkSolutionParts.Divider);
                return true;
            }

            return false;
        }

        protected void SetError(ICyClockModel model, string msg)
        {
            // The two-argument form always clears only the actual period.
            SetError(model, msg, CyClkSolutionParts.ActualPeriod);
        }

        protected abstract void SetError(ICyClockModel model, string msg, CyClkSolutionParts partsToClear);
        #endregion

        #region Helpers
        /// <summary>
        /// System and design-wide clocks get a "Cy" prefix. Local and multi-device clocks get none,
        /// so their API prefix is the bare clock name.
        /// </summary>
        private static string GetPrefix(CyClockScope scope)
        {
            switch (scope)
            {
                case CyClockScope.System:
                case CyClockScope.DesignWide:
                    return "Cy";
                case CyClockScope.Local:
                case CyClockScope.MultipleDevices:
                    return string.Empty;
                default:
                    return "CY_UNKNOWN_CLK_";
            }
        }

        public static string CreateClockAPIPrefix(string clkName, CyClockScope scope)
        {
            string prefix = GetPrefix(scope);
            string name = clkName;
            // Spaces are replaced so that the prefix can be used as an identifier. No other
            // characters are changed. Example: "Bus Clk" at design-wide scope gives "CyBus_Clk".
            name = name.Replace(' ', '_');

            return prefix + name;
        }

        public static Dictionary<string, string> GetCommonAPIParamDict(ICyClockModel model, ICyClockInfoQuery query)
        {
            // The keys are compared ignoring case, so Add throws on a second key that differs from
            // an existing one only in case. Every key added below must be distinct in this sense.
            var dict = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            var compName = model.GetDesignWideClockCompName();
            var prefix = CreateClockAPIPrefix(query.DisplayName, query.Scope);

            dict.Add("CheckTolerance", CyExprTypeBool.GetBoolStr(query.CheckTolerance));

            dict.Add("CY_COMPONENT_NAME", compName);
            CyCompName name = new CyCompName(compName);
            CyVersion version = name.Version;
            dict.Add("CY_MAJOR_VERSION", version.Major.ToString());
            dict.Add("CY_MINOR_VERSION", version.Minor.ToString());
            dict.Add("CY_CONST_CONFIG", "true");

            // The desired frequency is recomputed from the period, so its unit comes from that
            // conversion and may differ from the stored desired unit.
            CyFrequency freq = CyFrequency.PeriodToFreq(query.DesiredPeriod);
            dict.Add(CLK_KEY_DESIRED_FREQ, freq.FreqValue.ToString());
            dict.Add("desired_freq_unit", freq.Unit.ToString());
            dict.Add("pretty_desired_freq", freq.FreqValue.ToString());
            dict.Add("pretty_unit", freq.Unit.ToString());


            dict.Add("CY_CONTROL_FILE", "");
            dict.Add("CY_DATASHEET_FILE", "");
            dict.Add("CY_COMMENT", "");
            dict.Add("CY_CONFIG_TITLE", "");
            dict.Add("CY_API_CALLBACK_HEADER_INCLUDE", "");

            var pdlInfo = model.GetDesignWideClockPDLInfo();
            dict.Add("CY_PDL_DRIVER_NAME", pdlInfo.Item1);
            dict.Add("CY_PDL_DRIVER_REQ_VERSION", pdlInfo.Item2.AsNumber);
            dict.Add("CY_PDL_DRIVER_VARIANT", string.Empty);
            dict.Add("CY_PDL_DRIVER_SUBGROUP", string.Empty);

            dict.Add("EVREREN_NAME", query.NetlistName);
            dict.Add("CY_REMOVE", "false");
            dict.Add("CY_INSTANCE_SHORT_NAME", prefix);
            dict.Add("divisor", query.Divider.ToString());
            dict.Add("INSTANCE_NAME", prefix);
            dict.Add(CLK_KEY_MINUS_TOL, query.MinusTolerancePercent.ToString());
            dict.Add(CLK_KEY_PLUS_TOL, query.PlusTolerancePercent.ToString());
            dict.Add("source_clock_id", query.SrcClkID);
            dict.Add("source_clock_name", query.SrcClkName);

            // helper bools to minimize implementation of logic in C modules
            dict.Add("SyncWithBusClk", CyExprTypeBool.GetBoolStr(query.IsSynchronous(model)));
            dict.Add("is_direct", CyExprTypeBool.GetBoolStr(query.DeriveType == CyClockDeriveType.Direct));
            dict.Add("is_divider", CyExprTypeBool.GetBoolStr(query.DeriveType == CyClockDeriveType.Divider));
            // Auto clocks are reported to the generated code as frequency-only clocks.
            dict.Add("is_freq", CyExprTypeBool.GetBoolStr(query.DeriveType == CyClockDeriveType.FrequencyOnly || query.DeriveType == CyClockDeriveType.Auto));

            //Digital clock domain is disabled for FitLib by default, we will let C code or newer FitLibCsharp specifically enable it.
            dict.Add("EnableDigitalDomainOutput", "false");

            // Input clock sources generate API params to benefit from cycfg_clocks.* files, however the 
            // design wide resource generates the appropriate clock source APIs.
            //
            // DDS/FF have no need for API params (is_direct is true). Other special source supressions 
            // can be added in the future.
            dict.Add("CY_SUPPRESS_API_GEN", CyExprTypeBool.GetBoolStr(query.DeriveType == CyClockDeriveType.Direct || query.DeriveType == CyClockDeriveType.Fixed));

            dict.Add("CY_VERSION", CyApp.GetCurrentApp().AppMarketingProductNameWithVersion);

            return dict;
        }

        public static bool DoesSignalExist(string displayName, CyElabInfo info)
        {
            // The display name is parsed as an access-root name so that any bus index range in it
            // (for example "clk[3:0]") becomes MinIndex and MaxIndex and can be compared against
            // the signal's range.
            var name = new GarreTecName(displayName, GarreTecNameType.AccessRoot);

            //This searches everything, not just design object, but its okay since this is just error checking
            foreach (CySignal signal in info.Design.ElabRoot.Signals)
            {
                // Base names are compared with ordinal, case-sensitive string equality, so names
                // that differ only in case never match.
                if (signal.BaseName == name.BaseName)
                {
                    // The first signal whose base name matches decides the result: if the
                    // requested index range does not fit inside that signal's range, the loop
                    // stops and the method returns false without looking at any later signal with
                    // the same base name.
                    if (signal.FullNetName.MinIndex > name.MinIndex ||
                        name.MaxIndex > signal.FullNetName.MaxIndex)
                    {
                        break;
                    }
                    return true;
                }
            }

            return false;
        }

        protected static void SetAccuracyBasedOnRefClk(CyClockInfo info, ICyClockModel model)
        {
            var src = model.GetClockInfoQueryByID(info.SrcClkID);

            // Without a source clock, both accuracy values are set to zero. Otherwise the source
            // clock's accuracy is copied unchanged.
            if (src == null) //if there isn't a reference clock, there is nothing to relate 'Accuracy' to
            {
                info.MinusAccuracyPercent = info.PlusAccuracyPercent = 0;
            }
            else
            {
                info.PlusAccuracyPercent = src.PlusAccuracyPercent;
                info.MinusAccuracyPercent = src.MinusAccuracyPercent;
            }
        }

        public static string GetAccuracyStr(ICyClockInfoQuery clk, string displayFormat = "0.###")
        {
            return CyPercentTextBoxHelper.GetPercentRangeDisplay(clk.MinusAccuracyPercent, clk.PlusAccuracyPercent, displayFormat) + "%";
        }

        public static string GetFreqAccuracyStr(ICyClockInfoQuery clk, string freqFormat = "0.###", string accFormat = "0.###")
        {
            var freq = GetAccuracyStr(clk, accFormat);
            // The actual period is shown as a frequency followed by the accuracy range, such as
            // "24 MHz -1 to +1%". A period of zero means the clock has not been solved.
            var actual = CyFrequency.PeriodToFreq(clk.ActualPeriod);

            return String.Format("{0} {1}", actual.ToString(freqFormat), freq);
        }

        #endregion //Helpers
    }
}
