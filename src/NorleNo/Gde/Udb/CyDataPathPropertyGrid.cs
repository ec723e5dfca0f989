/*
 * Builds a property table of editable rows for one selected UDB datapath and writes the user's
 * edits back to that datapath. Setting Datapath or calling RefreshData clears the table and
 * rebuilds it group by group, and each row is tagged with a key constant. Each row also gets a
 * default value, the datapath's current value and, for list rows, the set of choices. Before an
 * edit is committed, cell validation parses mask text as a Verilog literal and checks that a new
 * name is free in the model. Each accepted edit then records the datapath on the editor's undo
 * stack, writes the new value by key and refreshes the table's dynamic data.
 */
using System;
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db;
using GarreTec = NorleNo.Common.Db.GarreTec;

namespace NorleNo.Gde.Udb
{

    /// <summary>
    /// Property table bound to a single datapath. Editor must be assigned before any edit reaches
    /// OnPropertyChangedImpl, because that method dereferences m_editor.UndoStack without a null
    /// check.
    /// </summary>
    public class CyDatapathPropertyGrid : CyPropertyTable
    {

        #region Constants

        /// <summary>
        /// Row keys are used in four places: to create the row, to pick a check in
        /// m_table_CellValidating, and as the switch case in OnPropertyChangedImpl. Several keys,
        /// such as Name, Shift out and the mask keys, are also passed as the row's display name, so
        /// editing one of those strings changes the visible label as well.
        /// </summary>
        private const string KEY_NAME = "Name";
        private const string KEY_WIDTH = "Width";
        private const string KEY_SHIFT_OUT = "Shift out";
        private const string KEY_SHIFT_IN_DEFAULT = "Shift in default";
        private const string KEY_SHIFT_RIGHT_ARITHMETIC = "Right shift is arithmetic";
        private const string KEY_SHIFT_CFG_A_DIRECTION = "Shift Cfg A Direction";
        private const string KEY_SHIFT_CFG_A_IN_SRC = "Shift Cfg A Source";
        private const string KEY_SHIFT_CFG_B_DIRECTION = "Shift Cfg B Direction";
        private const string KEY_SHIFT_CFG_B_IN_SRC = "Shift Cfg B Source";
        private const string KEY_MSB_SEL = "MSB Selection";
        private const string KEY_COMP_CONFIGA = "Comp. Config A";
        private const string KEY_COMP_CONFIGB = "Comp. Config B";
        private const string KEY_AMASK = "amask";
        private const string KEY_CMASK0 = "cmask0";
        private const string KEY_CMASK1 = "cmask1";
        private const string KEY_FIFO_SYNC = "FIFO sync";
        private const string KEY_FIFO_CAP = "FIFO cap";
        private const string KEY_FIFO_EDGE = "FIFO edge";
        private const string KEY_FIFO_FAST = "FIFO fast";

        #endregion

        #region Member Variables

        /// <summary>
        /// Datapath shown and edited by the table. When it is null, RecreateRows adds no rows and
        /// validation does nothing.
        /// </summary>
        private GarreTec.Udb.CyUdbDatapath m_selectedPath;

        /// <summary>
        /// Document whose UndoStack receives a modify record before every property write.
        /// </summary>
        private Common.ValleRixDocument<GarreTec.Udb.CyUdbModel> m_editor;

        #endregion

        #region Constructors

        public CyDatapathPropertyGrid()
        {
            // The lambda reads m_selectedPath each time the event fires, so validation always uses
            // the datapath assigned most recently, without subscribing again.
            m_table.CellValidating += (sender, e) =>
            {
                m_table_CellValidating(e, m_selectedPath);
            };
        }

        /// <summary>
        /// Rows without a CyItemData tag, or calls with no datapath, pass unchecked. Only the three
        /// mask keys and Name are checked; every other key keeps err at CyErr.Ok and is accepted.
        /// On any error the message is reported and e.Cancel is set, so the edited value is never
        /// committed and OnPropertyChangedImpl is not reached for it.
        /// </summary>
        private static void m_table_CellValidating(CyTableViewCellValidatingEventArgs e, GarreTec.Udb.CyUdbDatapath dp)
        {
            var info = e.Info.Cell.OwningRow.Tag as CyItemData;
            if (info != null && dp != null)
            {
                CyErr err = CyErr.Ok;
                string valueToCheck = e.FormattedValue.ToString();

                if (info.Key == KEY_AMASK || info.Key == KEY_CMASK0 || info.Key == KEY_CMASK1)
                {
                    // Mask text is first expanded against the datapath's model, and the result
                    // must then parse as a Verilog literal such as the default "8'hFF". A parse
                    // failure becomes the validation error.
                    var interpolateResult = GarreTec.Udb.CyUdbExpr.Interpolate(valueToCheck, dp.UdbModel);
                    var createResult = GarreTec.Udb.CyVerilogInt.CreateFromVlogLiteral(interpolateResult);
                    if (createResult.IsNotOk)
                    {
                        err = createResult.Error;
                    }
                }
                else if (info.Key == KEY_NAME)
                {
                    // The helper filters out the datapath's own current name, so re-entering the
                    // unchanged name (compared case-insensitively) is not reported as already in
                    // use.
                    CyUdbPropTableDpNameHelper helper = new CyUdbPropTableDpNameHelper(dp);
                    err = dp.UdbModel.IsAvailableHdlName(new GarreTec.Udb.CyFilteredNameProvider(dp.UdbModel, helper), valueToCheck);
                }

                if (err.IsNotOk)
                {
                    GarreTec.sdb.InValidParameter(CyApp.GetCurrentApp().MessageManager, err.Message);
                    e.Cancel = true;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion

        #region Properties

        public Common.ValleRixDocument<GarreTec.Udb.CyUdbModel> Editor
        {
            get { return m_editor; }
            set { m_editor = value; }
        }

        /// <summary>
        /// Assigning a datapath immediately rebuilds every row from its values. Assigning null
        /// leaves the table empty.
        /// </summary>
        public GarreTec.Udb.CyUdbDatapath Datapath
        {
            get { return m_selectedPath; }
            set
            {
                m_selectedPath = value;
                RecreateRows();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds all rows from the current datapath state, for use when the datapath changed
        /// outside this table.
        /// </summary>
        public void RefreshData()
        {
            RecreateRows();
        }

        /// <summary>
        /// Bounds updates are suspended around the clear-and-add so the table does not lay itself
        /// out again for each added row. The Suspend and Resume calls must stay paired.
        /// </summary>
        private void RecreateRows()
        {
            SuspendBoundsUpdates();

            Clear();

            if (m_selectedPath != null)
            {
                AddDatapathProps();
            }

            ResumeBoundsUpdates();
        }


        /// <summary>
        /// The call order fixes the order in which groups and rows are added: misc, shift,
        /// comparator config, masks, then FIFOs.
        /// </summary>
        private void AddDatapathProps()
        {
            AddMiscRows();
            AddShiftRows();
            AddConfigCompRows();
            AddMaskRows();
            AddFifoRows();
        }


        /// <summary>
        /// Each mask row's helper reads the value and the tooltip through lambdas over
        /// m_selectedPath, so both are read from the datapath at call time, not captured at row
        /// creation. The enabled flag passed last corresponds to e.IsChecked, which
        /// OnPropertyChangedImpl writes back to the matching Enabled property.
        /// </summary>
        private void AddMaskRows()
        {
            AddText(KEY_AMASK,
                KEY_AMASK,
                "The mask value that is applied to the output of the datapath ALU block, if enabled.",
                "Masks",
                "8'hFF",
                new CyUdbDpPropertyTableMaskHelper(() => m_selectedPath.AmaskValue,
                                                        () => m_selectedPath.Amask.ToString()),
                true,
                m_selectedPath.AmaskEnabled);

            AddText(KEY_CMASK0,
                KEY_CMASK0,
                "The mask value that is applied to the input to the Compare 0 function, if enabled.",
                "Masks",
                 "8'hFF",
                 new CyUdbDpPropertyTableMaskHelper(() => m_selectedPath.Cmask0Value,
                                                        () => m_selectedPath.Cmask0.ToString()),
                 true,
                 m_selectedPath.Cmask0Enabled);

            AddText(KEY_CMASK1,
                KEY_CMASK1,
                "The mask value that is applied to the input to the Compare 1 function, if enabled.",
                "Masks",
                 "8'hFF",
                 new CyUdbDpPropertyTableMaskHelper(() => m_selectedPath.Cmask1Value,
                                                        () => m_selectedPath.Cmask1.ToString()),
                 true,
                 m_selectedPath.Cmask1Enabled);
        }


        /// <summary>
        /// Each enum value maps to exactly one combo item object, so the default, the current value
        /// and the option list all share the same instances. The default is A0VsD1 for Config A and
        /// A1VsD1 for Config B. A CompSelConfig value outside these four keys would make the
        /// dictionary lookup throw KeyNotFoundException.
        /// </summary>
        private void AddConfigCompRows()
        {
            // Add combo for comp config A and B, as well as all available inputs
            Dictionary<GarreTec.Udb.CyUdbCmp1Input, object> compConfigDict = new Dictionary<GarreTec.Udb.CyUdbCmp1Input, object>()
            {
                {GarreTec.Udb.CyUdbCmp1Input.A1VsD1  , new CyComboItem< GarreTec.Udb.CyUdbCmp1Input>(GarreTec.Udb.CyUdbCmp1Input.A1VsD1,  "A1 compare to D1") },
                {GarreTec.Udb.CyUdbCmp1Input.A1VsA0  , new CyComboItem< GarreTec.Udb.CyUdbCmp1Input>(GarreTec.Udb.CyUdbCmp1Input.A1VsA0,  "A1 compare to A0") },
                {GarreTec.Udb.CyUdbCmp1Input.A0VsD1  , new CyComboItem< GarreTec.Udb.CyUdbCmp1Input>(GarreTec.Udb.CyUdbCmp1Input.A0VsD1,  "A0 compare to D1") },
                {GarreTec.Udb.CyUdbCmp1Input.A0VsA0  , new CyComboItem< GarreTec.Udb.CyUdbCmp1Input>(GarreTec.Udb.CyUdbCmp1Input.A0VsA0,  "A0 compare to A0") },
            };

            AddList(KEY_COMP_CONFIGA,
                "Config A",
                "Selects a configuration for the comparator's inputs that can then be selected on a per instruction basis.",
                "Configurable comparator inputs",
                compConfigDict[GarreTec.Udb.CyUdbCmp1Input.A0VsD1],
                compConfigDict[m_selectedPath.CompSelConfigA],
                compConfigDict.Values);

            AddList(KEY_COMP_CONFIGB,
                "Config B",
                "Selects a configuration for the comparator's inputs that can then be selected on a per instruction basis.",
                "Configurable comparator inputs",
                compConfigDict[GarreTec.Udb.CyUdbCmp1Input.A1VsD1],
                compConfigDict[m_selectedPath.CompSelConfigB],
                compConfigDict.Values);
        }

        private void AddShiftRows()
        {
            // The key true means Left. The default is Left, and the current row value is the item
            // for ShiftOutIsLeft.
            Dictionary<bool, object> shiftOutDict = new Dictionary<bool, object>()
            {
                {true, new CyComboItem<bool>(true, "Left" )},
                {false, new CyComboItem<bool>(false, "Right")}
            };

            // Shift out config
            AddList(KEY_SHIFT_OUT,
                KEY_SHIFT_OUT,
                "Selects which shift out (either shift out left or shift out right) is routed to the datapath output multiplexer.",
                "Shift common configuration",
                shiftOutDict[true],
                shiftOutDict[m_selectedPath.ShiftOutIsLeft],
                shiftOutDict.Values);

            // Shift in default config
            var defaultShiftList = new List<object> { 0, 1 };
            // Choices are the boxed integers 0 and 1, and the default is 1. For example,
            // DefaultShiftInIs0 = true shows 0. Picking 1 makes OnPropertyChangedImpl set
            // DefaultShiftInIs0 to false.
            AddList(KEY_SHIFT_IN_DEFAULT,
                "Default shift in",
                "The shift-in value to use when 'default' has been selected for an instruction.",
                "Shift common configuration",
                defaultShiftList[1],
                m_selectedPath.DefaultShiftInIs0 ? defaultShiftList[0] : defaultShiftList[1],
                defaultShiftList);

            // Shift right is arithmetic
            Dictionary<bool, object> rightArithDict = new Dictionary<bool, object>()
            {
               { false, new CyComboItem<bool>(false, "Disabled") },
               { true, new CyComboItem<bool>(true, "Enabled") },
            };
            // The default and current values are passed as the display text "Disabled" or
            // "Enabled", matching the labels of the two combo items in the option list.
            AddList(KEY_SHIFT_RIGHT_ARITHMETIC,
                "Arithmetic right",
                "Enables arithmetic shift-in for right shift. Note that enabling this option prevents usage of the default shift-in for right shift configurations.",
                "Shift common configuration",
                "Disabled",
                m_selectedPath.RightShiftIsArithmetic ? "Enabled" : "Disabled",
                rightArithDict.Values);

            // Shift Cfg A
            var shiftCfgAList = new List<object> { new CyComboItem<GarreTec.Udb.CyUdbShiftDir>(GarreTec.Udb.CyUdbShiftDir.Left, CyBasic.GetEnumDisplayName(GarreTec.Udb.CyUdbShiftDir.Left)),
                                           new CyComboItem<GarreTec.Udb.CyUdbShiftDir>(GarreTec.Udb.CyUdbShiftDir.Right, CyBasic.GetEnumDisplayName(GarreTec.Udb.CyUdbShiftDir.Right))};

            // Options are Left then Right, each labelled by GetEnumDisplayName. The current value
            // is passed as the display name of ShiftCfgA.Direction, so it matches one option's
            // label text.
            AddList(KEY_SHIFT_CFG_A_DIRECTION,
                "Shift direction",
                "Should the datapath shift left or right when configuration B is selected by an instruction?",
                "Shift configuration A",
                1,
                CyBasic.GetEnumDisplayName(m_selectedPath.ShiftCfgA.Direction),
                shiftCfgAList);

            // The helper is built for configuration A. It supplies the current selection and the
            // option list, and it is also handed to the row. The row's default is the config's
            // SISel at the time the rows are built.
            var shiftAInSrc = new CyUdbDpPropertyTableShiftInHelper(m_selectedPath, m_selectedPath.ShiftCfgA);
            AddList(KEY_SHIFT_CFG_A_IN_SRC,
                "Shift in source",
                "Should the datapath use the Shift In input or the default shift value when shifting in a bit?",
                "Shift configuration A",
                m_selectedPath.ShiftCfgA.SISel,
                shiftAInSrc.GetValueForProperty(),
                shiftAInSrc.GetOptionsForProperty(), false, shiftAInSrc);


            // Shift Cfg B
            var shiftCfgBList = new List<object> { new CyComboItem<GarreTec.Udb.CyUdbShiftDir>(GarreTec.Udb.CyUdbShiftDir.Left, CyBasic.GetEnumDisplayName(GarreTec.Udb.CyUdbShiftDir.Left)),
                                           new CyComboItem<GarreTec.Udb.CyUdbShiftDir>(GarreTec.Udb.CyUdbShiftDir.Right, CyBasic.GetEnumDisplayName(GarreTec.Udb.CyUdbShiftDir.Right))};

            // Same layout as the configuration A direction row, but reading ShiftCfgB.Direction.
            AddList(KEY_SHIFT_CFG_B_DIRECTION,
                "Shift direction",
                "Should the datapath shift left or right when configuration B is selected by an instruction?",
                "Shift configuration B",
                1,
                CyBasic.GetEnumDisplayName(m_selectedPath.ShiftCfgB.Direction),
                shiftCfgBList);


            // Same as the A shift-in row, but bound to ShiftCfgB.
            var shiftBInSrc = new CyUdbDpPropertyTableShiftInHelper(m_selectedPath, m_selectedPath.ShiftCfgB);
            AddList(KEY_SHIFT_CFG_B_IN_SRC,
                "Shift in source",
                "Should the datapath use the Shift In input or the default shift value when shifting in a bit?",
                "Shift configuration B",
                m_selectedPath.ShiftCfgB.SISel,
                shiftBInSrc.GetValueForProperty(),
                shiftBInSrc.GetOptionsForProperty(), false, shiftBInSrc);
        }

        private void AddMiscRows()
        {
            // The name row defaults to an empty string and shows the canonical instance name.
            // Edits to it pass through the name availability check in m_table_CellValidating.
            AddText(KEY_NAME,
                KEY_NAME,
                "The name of the datapath.",
                "Misc",
                string.Empty,
                m_selectedPath.InstName.CanonicalName);

            // Widths are offered as boxed integers 8, 16, 24 and 32, with 8 as the default.
            // OnPropertyChangedImpl converts the choice through its string form, so 16 becomes
            // "16" and then 16u.
            AddList(KEY_WIDTH,
                "Width (bits)",
                "The width of the datapath.",
                "Misc",
                8,
                m_selectedPath.Width,
                    new List<object> { 8, 16, 24, 32 });

            // The MSB choices come from the datapath itself. The row is given an MSB helper bound
            // to the same datapath, and its default is 0.
            var msbList = m_selectedPath.GetMsbList();
            AddList(KEY_MSB_SEL,
                "MSB offset",
                "Select which bit is treated as the most significant. Use this when constructing a function whose width is not an even multiple of 8.",
                "Misc",
                0,
                m_selectedPath.MsbSel,
                msbList, false, new CyUdbDpPropertyTableMsbHelper(m_selectedPath));
        }

        private void AddFifoRows()
        {
            // Sync modes map one-to-one to combo items, and the default is SingleSync. The current
            // FifoSyncMode selects its shared item from this dictionary.
            Dictionary<GarreTec.Udb.CyUdbDpFifoSyncMode, object> fifoSyncDict = new Dictionary<GarreTec.Udb.CyUdbDpFifoSyncMode, object>()
            {
                {GarreTec.Udb.CyUdbDpFifoSyncMode.NoSync, new CyComboItem<GarreTec.Udb.CyUdbDpFifoSyncMode>(GarreTec.Udb.CyUdbDpFifoSyncMode.NoSync, "No Sync")},
                {GarreTec.Udb.CyUdbDpFifoSyncMode.SingleSync, new CyComboItem<GarreTec.Udb.CyUdbDpFifoSyncMode>(GarreTec.Udb.CyUdbDpFifoSyncMode.SingleSync, "Single Sync")},
                {GarreTec.Udb.CyUdbDpFifoSyncMode.DoubleSync, new CyComboItem<GarreTec.Udb.CyUdbDpFifoSyncMode>(GarreTec.Udb.CyUdbDpFifoSyncMode.DoubleSync, "Double Sync")}
            };

            AddList(KEY_FIFO_SYNC,
                    "FIFO Sync Mode",
                    "No Sync: FIFO's are generating asynchronous status and extra synchronization is provided for block status. Single Sync: FIFO's are generating synchronous status. Double Sync: an second synchronization is applied",
                    "FIFOs",
                    fifoSyncDict[GarreTec.Udb.CyUdbDpFifoSyncMode.SingleSync],
                    fifoSyncDict[m_selectedPath.FifoSyncMode],
                    fifoSyncDict.Values);

            // Capture mode keyed by bool: false is Off, which is also the default.
            Dictionary<bool, object> fifoCapDict = new Dictionary<bool, object>()
            {
                {false, new CyComboItem<bool>(false, "Off")},
                {true, new CyComboItem<bool>(true, "On")}
            };

            AddList(KEY_FIFO_CAP,
                    "Capture mode",
                    "Off: a read of A0 or A1 returns the value in the register directly. On: a read of A0 (or A1) triggers a capture into F0 (or F1).",
                    "FIFOs",
                    fifoCapDict[false],
                    fifoCapDict[m_selectedPath.FifoCap],
                    fifoCapDict.Values);

            // Edge mode keyed by bool: false is Level, which is also the default.
            Dictionary<bool, object> fifoEdgeDict = new Dictionary<bool, object>()
            {
                {false, new CyComboItem<bool>(false, "Level")},
                {true, new CyComboItem<bool>(true, "Edge")}
            };

            AddList(KEY_FIFO_EDGE,
                    "Edge mode",
                    "If Level, a FIFO write (output mode) is level sensitive. If Edge, a FIFO write (output mode) is edge sensitive.",
                    "FIFOs",
                    fifoEdgeDict[false],
                    fifoEdgeDict[m_selectedPath.FifoEdge],
                    fifoEdgeDict.Values);

            // Fast mode keyed by bool: false means the datapath clock and is the default, and true
            // means BUS_CLK.
            Dictionary<bool, object> fifoFastDict = new Dictionary<bool, object>()
            {
                {false, new CyComboItem<bool>(false, "Datapath clock")},
                {true, new CyComboItem<bool>(true, "BUS_CLK")}
            };

            AddList(KEY_FIFO_FAST,
                    "Fast mode",
                    "Controls the clocking source for a FIFO that is configured in output mode. By default the FIFO is clocked by the Datapath clock. In fast mode, the FIFO is clocked by the bus clock, which reduces capture latency. The use of this mode results in slightly high power consumption because the master and quadrant gating of bus clock must be enabled. This mode controls both FIFOs in the UDB, but it only applies to FIFOs that are configured in output mode.",
                    "FIFOs",
                    fifoFastDict[false],
                    fifoFastDict[m_selectedPath.FifoFast],
                    fifoFastDict.Values);
        }

        #endregion

        #region Event Handlers


        /// <summary>
        /// Runs after an edit has passed validation. The order matters: the datapath is pushed as a
        /// modification before any field is written, so undo restores the values as they were
        /// before the edit. The session scope is disposed right after the push. A key with no
        /// matching case still records an undo entry and still refreshes.
        /// </summary>
        protected override void OnPropertyChangedImpl(CyPropertyArgs e)
        {
            // The push happens inside a session scope created on the editor's undo stack, so
            // m_editor must be non-null here.
            using (Common.ValleRixSessionScope.Create(m_editor.UndoStack))
            {
                // Push this item (prior to changes) onto the undo stack as a modification
                m_editor.UndoStack.PushModify(m_selectedPath);
            }

            switch (e.Key)
            {
                case KEY_AMASK:
                    // Mask rows report both the text and the checkbox state, so each mask case
                    // writes the value and its enabled flag together.
                    m_selectedPath.AmaskValue = e.Value.ToString();
                    m_selectedPath.AmaskEnabled = e.IsChecked;
                    break;
                case KEY_CMASK0:
                    m_selectedPath.Cmask0Value = e.Value.ToString();
                    m_selectedPath.Cmask0Enabled = e.IsChecked;
                    break;
                case KEY_CMASK1:
                    m_selectedPath.Cmask1Value = e.Value.ToString();
                    m_selectedPath.Cmask1Enabled = e.IsChecked;
                    break;
                case KEY_COMP_CONFIGA:
                    m_selectedPath.CompSelConfigA = ((CyComboItem<GarreTec.Udb.CyUdbCmp1Input>)e.Value).Item;
                    break;
                case KEY_COMP_CONFIGB:
                    m_selectedPath.CompSelConfigB = ((CyComboItem<GarreTec.Udb.CyUdbCmp1Input>)e.Value).Item;
                    break;
                case KEY_MSB_SEL:
                    // Converting through the string handles a boxed integer or text equally. For
                    // example, 3 becomes "3" and then 3u.
                    m_selectedPath.MsbSel = Convert.ToUInt32(e.Value.ToString());
                    break;
                case KEY_FIFO_SYNC:
                    m_selectedPath.FifoSyncMode = ((CyComboItem<GarreTec.Udb.CyUdbDpFifoSyncMode>)e.Value).Item;
                    break;
                case KEY_FIFO_CAP:
                    m_selectedPath.FifoCap = ((CyComboItem<bool>)e.Value).Item;
                    break;
                case KEY_FIFO_EDGE:
                    m_selectedPath.FifoEdge = ((CyComboItem<bool>)e.Value).Item;
                    break;
                case KEY_FIFO_FAST:
                    m_selectedPath.FifoFast = ((CyComboItem<bool>)e.Value).Item;
                    break;
                case KEY_NAME:
                    // The name is applied through SetInstName rather than a property setter.
                    m_selectedPath.SetInstName(e.Value.ToString());
                    break;
                case KEY_SHIFT_OUT:
                    m_selectedPath.ShiftOutIsLeft = ((CyComboItem<bool>)e.Value).Item;
                    break;
                case KEY_SHIFT_IN_DEFAULT:
                    // The value is one of the boxed integers 0 or 1 from defaultShiftList. Zero
                    // sets DefaultShiftInIs0 to true, and any other number sets it to false.
                    int shiftInDefault = Convert.ToInt32(e.Value.ToString());
                    m_selectedPath.DefaultShiftInIs0 = (shiftInDefault == 0);
                    break;
                case KEY_SHIFT_RIGHT_ARITHMETIC:
                    m_selectedPath.RightShiftIsArithmetic = ((CyComboItem<bool>)e.Value).Item;
                    break;
                case KEY_SHIFT_CFG_A_IN_SRC:
                    // The selected item comes from the options given by
                    // CyUdbDpPropertyTableShiftInHelper. Its Item is written into the
                    // configuration's SISel.
                    m_selectedPath.ShiftCfgA.SISel = (e.Value as CyComboItem<GarreTec.Udb.CyUdbShiftInSel>).Item;
                    break;
                case KEY_SHIFT_CFG_B_IN_SRC:
                    m_selectedPath.ShiftCfgB.SISel = (e.Value as CyComboItem<GarreTec.Udb.CyUdbShiftInSel>).Item;
                    break;
                case KEY_SHIFT_CFG_A_DIRECTION:
                    m_selectedPath.ShiftCfgA.Direction = (e.Value as CyComboItem<GarreTec.Udb.CyUdbShiftDir>).Item;
                    break;
                case KEY_SHIFT_CFG_B_DIRECTION:
                    m_selectedPath.ShiftCfgB.Direction = (e.Value as CyComboItem<GarreTec.Udb.CyUdbShiftDir>).Item;
                    break;
                case KEY_WIDTH:
                    // Width is stored as UInt32 after converting through the string form, so the
                    // choice 24 becomes 24u.
                    m_selectedPath.Width = Convert.ToUInt32(e.Value.ToString());
                    break;
            }

            // Dynamic data is refreshed after the write so that rows reading live values, such as
            // the mask helpers, show the updated datapath. The base handler runs last.
            RefreshDynamicData();
            base.OnPropertyChangedImpl(e);
        }

        #endregion
    }

    /// <summary>
    /// Name helper for one datapath. It filters that datapath's own canonical name, and for in-use
    /// checks it delegates to CyUdbVldDlg, passing that name in a one-element array.
    /// </summary>
    internal class CyUdbPropTableDpNameHelper : GarreTec.Udb.ICyHdlNameExtraProvider, GarreTec.ICyHdlNameProvider
    {
        private NorleNo.Common.Db.GarreTec.Udb.CyUdbDatapath m_datapath;

        public CyUdbPropTableDpNameHelper(GarreTec.Udb.CyUdbDatapath dp)
        {
            m_datapath = dp;
        }

        #region ICyHdlNameProvider Members

        /// <summary>
        /// Explicit interface entry point that always passes lookingForNewName as false.
        /// </summary>
        CyErr GarreTec.ICyHdlNameProvider.IsInUseHdlName(string canonicalBaseName)
        {
            return IsInUseHdlName(canonicalBaseName, false);
        }

        #endregion

        #region ICyHdlNameExtraProvider Members

        public bool IsNameFiltered(string canonicalName)
        {
            // Ordinal, case-insensitive comparison, so "DP0" and "dp0" both count as the
            // datapath's own name and are filtered.
            return m_datapath.InstName.CanonicalName.Equals(canonicalName, StringComparison.OrdinalIgnoreCase);
        }

        public CyErr IsInUseHdlName(string canonicalBaseName, bool lookingForNewName)
        {
            return CyUdbVldDlg.IsInUseHdlName(canonicalBaseName, new string[] { m_datapath.InstName.CanonicalName }, lookingForNewName);
        }

        #endregion
    }


    /// <summary>
    /// Adapts two string delegates to the property data and tooltip interfaces. Each call invokes
    /// its delegate again, so the result reflects the current state of whatever object the delegate
    /// reads.
    /// </summary>
    internal class CyUdbDpPropertyTableMaskHelper : GarreTec.Udb.ICyPropertyDataSource, GarreTec.Udb.ICyPropertyToolTipSource
    {
        private Func<string> m_dataAccessor;
        private Func<string> m_tooltipAccessor;

        public CyUdbDpPropertyTableMaskHelper(Func<string> dataAccessor, Func<string> tooltipAccessor)
        {
            m_dataAccessor = dataAccessor;
            m_tooltipAccessor = tooltipAccessor;
        }

        #region ICyPropertyDataSource Members

        public object GetValueForProperty()
        {
            return m_dataAccessor();
        }

        public string GetToolTipForProperty()
        {
            return m_tooltipAccessor();
        }

        #endregion
    }
}
