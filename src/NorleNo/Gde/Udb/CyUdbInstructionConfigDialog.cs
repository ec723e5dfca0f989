/*
 * Provides a modal WinForms dialog for editing one UDB datapath instruction. It copies the
 * instruction's Function, SrcA, SrcB, Shift, A0/A1 write sources, compare setting and comment
 * between auto-properties and combo boxes. The constructor fills the fixed combos. The caller then
 * sets the properties and calls PushComplete once. PushComplete builds the compare combo and calls
 * UpdateControls, which selects the matching items and only then attaches the change handlers.
 * After that, each user edit goes through the guarded ValueChanged handler, which maps the
 * selections back into the properties through MapToFunctAndSrcb and refreshes the operand list,
 * the ALU text and the operand visibility.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.Db.GarreTec.Udb;
using NorleNo.Common.ProjMgmt.Model;

namespace NorleNo.Gde.Udb
{
    /// <summary>
    /// The instruction properties are plain auto-properties holding the edited values, and the
    /// HDL-name members return fixed answers. The interfaces mostly pass through to the form's own
    /// members.
    /// </summary>
    public class CyUdbInstructionConfigDialog : CyDialog, ICyUdbValidatingDialog, ICyHdlNameExtraProvider, ICyHdlNameProvider, ICyUdbInstruction
    {
        /// <summary>
        /// Fills every combo except the compare combo, which depends on the datapath's compare
        /// settings and is filled in PushComplete. No handlers are attached yet, so nothing added
        /// here writes into the properties.
        /// </summary>
        public CyUdbInstructionConfigDialog(CyUdbModel model, CyUdbDatapath dataPath)
        {
            InitializeComponent();

            AddHelp("GDE/UDB_Datapath.htm");

            // Both providers are exposed through the ICyUdbValidatingDialog properties, so helpers
            // that receive this dialog can reach them.
            ErrorProvider = new ErrorProvider(this);
            WarningProvider = CyUdbVldDlg.CreateWarningProvider(this);

            UdbModel = model;
            m_dataPath = dataPath;

            // Each lookup maps a value to the single item object that is also added to the combo.
            // UpdateControls can then select an item from a model value by handing that same
            // object to SelectedItem.
            m_functOptions = new Dictionary<CyOperator, CyComboItem<CyOperator>>
            {
                { CyOperator.NOOP,  new CyComboItem<CyOperator>(CyOperator.NOOP,  "No-op") },
                { CyOperator.PLUS,  new CyComboItem<CyOperator>(CyOperator.PLUS,  "+") },
                { CyOperator.MINUS, new CyComboItem<CyOperator>(CyOperator.MINUS, "-") },
                { CyOperator.XOR,   new CyComboItem<CyOperator>(CyOperator.XOR,   "^") },
                { CyOperator.AND,   new CyComboItem<CyOperator>(CyOperator.AND,   "&") },
                { CyOperator.OR,    new CyComboItem<CyOperator>(CyOperator.OR,    "|") },
            };
            foreach (var cyComboItem in m_functOptions.Values)
            {
                m_cmbFunction.Items.Add(cyComboItem);
            }

            // ONE is created here with the other operands, and this same instance is later
            // inserted and removed by UpdateScrbOptions, UpdateControls and ValueChanged.
            m_srcbOptions = new Dictionary<CyOperand, CyComboItem<CyOperand>>
            {
                { CyOperand.ONE,    new CyComboItem<CyOperand>(CyOperand.ONE,   "1") },
                { CyOperand.D0,     new CyComboItem<CyOperand>(CyOperand.D0,    "D0") },
                { CyOperand.D1,     new CyComboItem<CyOperand>(CyOperand.D1,    "D1") },
                { CyOperand.A0,     new CyComboItem<CyOperand>(CyOperand.A0,    "A0") },
                { CyOperand.A1,     new CyComboItem<CyOperand>(CyOperand.A1,    "A1") },
            };
            // The combo named SrcA lists CyOperand values, which map to the SrcB property; see
            // ValueChanged.
            foreach (var cyComboItem in m_srcbOptions.Values)
            {
                m_cmbSrcA.Items.Add(cyComboItem);
            }

            // Only A0 and A1 are offered for the SrcA property.
            m_srcaOptions = new Dictionary<CyUdbSrcA, CyComboItem<CyUdbSrcA>>
            {
                { CyUdbSrcA.A0, new CyComboItem<CyUdbSrcA>(CyUdbSrcA.A0, "A0") },
                { CyUdbSrcA.A1, new CyComboItem<CyUdbSrcA>(CyUdbSrcA.A1, "A1") },
            };
            // The combo named SrcB lists the SrcA values.
            foreach (var cyComboItem in m_srcaOptions.Values)
            {
                m_cmbSrcB.Items.Add(cyComboItem);
            }

            // The shift items come from every declared CyUdbShift value, with display text from
            // the datapath. m_shiftOptions therefore has a key for each declared value.
            m_shiftOptions = InitEnumComboboxItems<CyUdbShift>(m_cmbShift, m_dataPath.GetDisplayString);

            // The A0 write can take the ALU output, D0 or F0, or do nothing. The A1 combo below
            // mirrors this with D1 and F1.
            m_a0Options = new Dictionary<CyUdbA0WriteSource, CyComboItem<CyUdbA0WriteSource>>
            {
                { CyUdbA0WriteSource.NOOP,  new CyComboItem<CyUdbA0WriteSource>(CyUdbA0WriteSource.NOOP,  "No-op") },
                { CyUdbA0WriteSource.ALU,   new CyComboItem<CyUdbA0WriteSource>(CyUdbA0WriteSource.ALU,   "A0 = ALUout") },
                { CyUdbA0WriteSource.D0,    new CyComboItem<CyUdbA0WriteSource>(CyUdbA0WriteSource.D0,    "A0 = D0") },
                { CyUdbA0WriteSource.F0,    new CyComboItem<CyUdbA0WriteSource>(CyUdbA0WriteSource.F0,    "A0 = F0") },
            };
            foreach (var cyComboItem in m_a0Options.Values)
            {
                m_cmbA0Write.Items.Add(cyComboItem);
            }

            m_a1Options = new Dictionary<CyUdbA1WriteSource, CyComboItem<CyUdbA1WriteSource>>
            {
                { CyUdbA1WriteSource.NOOP,  new CyComboItem<CyUdbA1WriteSource>(CyUdbA1WriteSource.NOOP,  "No-op") },
                { CyUdbA1WriteSource.ALU,   new CyComboItem<CyUdbA1WriteSource>(CyUdbA1WriteSource.ALU,   "A1 = ALUout") },
                { CyUdbA1WriteSource.D1,    new CyComboItem<CyUdbA1WriteSource>(CyUdbA1WriteSource.D1,    "A1 = D1") },
                { CyUdbA1WriteSource.F1,    new CyComboItem<CyUdbA1WriteSource>(CyUdbA1WriteSource.F1,    "A1 = F1") },
            };
            foreach (var cyComboItem in m_a1Options.Values)
            {
                m_cmbA1Write.Items.Add(cyComboItem);
            }

            // Runs after every combo except the compare combo has been filled.
            CyUdbVldDlg.SetupValidatingDialog(this);
        }

        /// <summary>
        /// Only the A0 and A1 write combos use this handler. It checks the register write source
        /// against the datapath.
        /// </summary>
        private void ValidateRegisterWriteSrc(object sender, EventArgs e)
        {
            // For a sender that is not a ComboBox the cast yields null, and nothing is validated.
            var combo = sender as ComboBox;
            if (combo != null)
            {
                CyUdbVldDlg.ValidateDpInstruction(this, combo, m_dataPath);
            }
        }

        /// <summary>
        /// Reached only from Dispose when disposing is true.
        /// </summary>
        private void PerformDispose()
        {
            UnhookGuiEvents();
        }

        /// <summary>
        /// Called only from UpdateControls, after every combo holds the model's selection.
        /// </summary>
        private void HookUpGuiEvents()
        {
            m_cmbFunction.SelectedIndexChanged += ValueChanged;
            m_cmbSrcB.SelectedIndexChanged += ValueChanged;
            m_cmbSrcA.SelectedIndexChanged += ValueChanged;
            m_cmbShift.SelectedIndexChanged += ValueChanged;
            m_cmbA0Write.SelectedIndexChanged += ValueChanged;
            // The A0 and A1 write combos each get two handlers. Handlers run in the order they
            // were added, so ValueChanged stores the new source before ValidateRegisterWriteSrc
            // checks it.
            m_cmbA0Write.SelectedIndexChanged += ValidateRegisterWriteSrc;
            m_cmbA1Write.SelectedIndexChanged += ValueChanged;
            m_cmbA1Write.SelectedIndexChanged += ValidateRegisterWriteSrc;
            // The comment box writes back on Validated rather than on each keystroke, so the typed
            // text reaches Comment when focus leaves the box or when another hooked control
            // changes.
            m_txtComment.Validated += ValueChanged;
            m_cmbCompareCfg.SelectedIndexChanged += ValueChanged;

            // Both write sources are checked once at setup, because no selection change has
            // happened yet to trigger the check.
            CyUdbVldDlg.ValidateDpInstruction(this, m_cmbA0Write, m_dataPath);
            CyUdbVldDlg.ValidateDpInstruction(this, m_cmbA1Write, m_dataPath);
        }

        /// <summary>
        /// Removes exactly the handlers that HookUpGuiEvents added. Removing a handler that was
        /// never attached has no effect, so this also runs without effect if PushComplete never
        /// ran.
        /// </summary>
        private void UnhookGuiEvents()
        {
            m_cmbFunction.SelectedIndexChanged -= ValueChanged;
            m_cmbSrcB.SelectedIndexChanged -= ValueChanged;
            m_cmbSrcA.SelectedIndexChanged -= ValueChanged;
            m_cmbShift.SelectedIndexChanged -= ValueChanged;
            m_cmbA0Write.SelectedIndexChanged -= ValueChanged;
            m_cmbA0Write.SelectedIndexChanged -= ValidateRegisterWriteSrc;
            m_cmbA1Write.SelectedIndexChanged -= ValueChanged;
            m_cmbA1Write.SelectedIndexChanged -= ValidateRegisterWriteSrc;
            m_txtComment.Validated -= ValueChanged;
            m_cmbCompareCfg.SelectedIndexChanged -= ValueChanged;
        }

        /// <summary>
        /// Keeps the operand combo in step with the operator: ONE is present for + and -, and
        /// absent otherwise. Precondition: m_cmbFunction has a selection, because selectedOp.Item
        /// is read straight after the cast.
        /// </summary>
        private void UpdateScrbOptions()
        {
            var selectedOp = (CyComboItem<CyOperator>)m_cmbFunction.SelectedItem;
            // Only + and - offer the constant 1 as an operand, because ONE maps to ADD1/SUB1; for
            // every other function the ONE entry is taken out of the operand combo.
            if (selectedOp.Item == CyOperator.PLUS || selectedOp.Item == CyOperator.MINUS)
            {
                // The insert happens only when ONE is missing, so repeated calls never add it
                // twice.
                if (!m_cmbSrcA.Items.Contains(m_srcbOptions[CyOperand.ONE]))
                {
                    // Inserting at index 0 can shift or reset the current selection, so it is
                    // saved first and put back after the insert.
                    var selectedItem = m_cmbSrcA.SelectedItem;
                    m_cmbSrcA.Items.Insert(0, m_srcbOptions[CyOperand.ONE]);
                    m_cmbSrcA.SelectedItem = selectedItem;
                }
            }
            else
            {
                // Example: operator XOR with ONE selected. After the removal ONE is no longer in
                // the list, so the else branch below selects index 0, the first remaining operand,
                // and SrcB is set from it.
                var selectedItem = m_cmbSrcA.SelectedItem;
                m_cmbSrcA.Items.Remove(m_srcbOptions[CyOperand.ONE]);
                
                if (m_cmbSrcA.Items.Contains(selectedItem))
                {
                    m_cmbSrcA.SelectedItem = selectedItem;
                }
                else
                {
                    //ISSUE: we could not select the previously selected item, fallback to first option and configure UDB
                    m_cmbSrcA.SelectedIndex = 0;
                    // Setting SelectedIndex raises SelectedIndexChanged. When this runs inside
                    // ValueChanged, the m_inValueChanged guard makes that nested call return at
                    // once.
                    CyOperand newOp = ((CyComboItem<CyOperand>)m_cmbSrcA.SelectedItem).Item;
                    CyUdbFunction func;
                    CyUdbSrcB newSrcB;
                    MapToFunctAndSrcb(selectedOp.Item, newOp, out func, out newSrcB);
                    SrcB = newSrcB;
                }
            }
        }

        /// <summary>
        /// Entry point for every hooked control. Nested calls return immediately while the flag is
        /// set, and finally clears the flag even if ValueChanged throws, so later edits still reach
        /// the properties.
        /// </summary>
        private void ValueChanged(object sender, EventArgs e)
        {
            // Under Mono, the operand list changes made here (the entry 1 put in and taken out)
            // raise the change again without end: the call running already reads the result.
            if (m_inValueChanged) return;
            m_inValueChanged = true;
            try { ValueChanged(); }
            finally { m_inValueChanged = false; }
        }

        /// <summary>
        /// True only while one ValueChanged call is running; it is cleared in that call's finally
        /// block.
        /// </summary>
        private bool m_inValueChanged;

        /// <summary>
        /// Adds one item per enum value in declaration order, using the given display text, and
        /// returns the lookup used to select an item from a model value.
        /// </summary>
        private Dictionary<T, CyComboItem<T>> InitEnumComboboxItems<T>(ComboBox combobox, Func<T, string> getDisplayString)
        {
            var dict = new Dictionary<T, CyComboItem<T>>();

            // Enum.GetValues returns the values sorted by their underlying numbers.
            var arrayEnum = Enum.GetValues(typeof(T));

            foreach (T hwMode in arrayEnum)
            {
                dict[hwMode] = new CyComboItem<T>(hwMode, getDisplayString(hwMode));
                combobox.Items.Add(dict[hwMode]);
            }
            return dict;
        }

        /// <summary>
        /// Precondition: PushComplete has filled m_compareOptions and the properties already hold
        /// the instruction. This method reads the properties and selects the matching items; it
        /// does not write the properties itself.
        /// </summary>
        private void UpdateControls()
        {
            // ONE must be in the list before the model value is selected: ADD1/SUB1 map to ONE,
            // and selecting an item that is not in the combo would not select it.
            if (!m_cmbSrcA.Items.Contains(m_srcbOptions[CyOperand.ONE]))
            {
                var selectedItem = m_cmbSrcA.SelectedItem;
                m_cmbSrcA.Items.Insert(0, m_srcbOptions[CyOperand.ONE]);
                m_cmbSrcA.SelectedItem = selectedItem;
            }

            // One operator entry stands for two hardware functions, for example PLUS covers both
            // ADD1 and ADD2, so the operand combo decides which one is stored.
            CyOperator op = MapToOperator(Function);
            // Example: Function ADD1 gives PLUS here and ONE on the next step, so the combos show
            // "+" and "1". ADD2 with SrcB D1 shows "+" and "D1".
            m_cmbFunction.SelectedItem = m_functOptions[op];

            CyOperand cyOperand = MapToOperand(Function, SrcB);
            m_cmbSrcA.SelectedItem = m_srcbOptions[cyOperand];

            // Each property must hold a value that has a combo item. A value with no entry, such
            // as a SrcA other than A0 or A1, makes the dictionary indexer throw
            // KeyNotFoundException.
            m_cmbSrcB.SelectedItem = m_srcaOptions[SrcA];
            m_cmbShift.SelectedItem = m_shiftOptions[Shift];
            m_cmbA0Write.SelectedItem = m_a0Options[A0WriteSource];
            m_cmbA1Write.SelectedItem = m_a1Options[A1WriteSource];
            m_txtComment.Text = Comment;
            // The compare 0 label reflects whether cmask1 is enabled on the datapath; it is set
            // once here and not updated later.
            m_lblCmp0.Text = Datapath.Cmask1Enabled ? "(A0 && cmask0) compare to D0" : "A0 compare to D0";

            // Converts the model's compare setting into the dialog's two-entry CyCompare so the
            // matching item can be selected.
            CyCompare cyCompare;
            // Any compare value other than CONFIGA or CONFIGB is shown as Config B.
            switch (CompareConfig)
            {
                case CyUdbCompareConfig.CONFIGA:
                    cyCompare = CyCompare.CONFIG_A;
                    break;
                case CyUdbCompareConfig.CONFIGB:
                    cyCompare = CyCompare.CONFIG_B;
                    break;
                default:
                    cyCompare = CyCompare.CONFIG_B;
                    break;
            }
            // m_compareOptions is only filled in PushComplete, so UpdateControls must run after
            // it.
            m_cmbCompareCfg.SelectedItem = m_compareOptions[cyCompare];

            // UpdateUi can change the operand selection, for example by removing ONE, before the
            // change handlers are attached.
            UpdateUi();

            // Handlers are attached only after all combos are filled from the model, so the
            // initial selections do not write back into the properties. Calling this a second time
            // would attach every handler twice.
            HookUpGuiEvents();
        }

        /// <summary>
        /// UpdateScrbOptions runs first because it can change the operand selection and SrcB. The
        /// ALU text and the operand visibility are refreshed after it.
        /// </summary>
        private void UpdateUi()
        {
            UpdateScrbOptions();
            UpdateAluOutDisplay();
            UpdateSrcbVisibility();
        }

        /// <summary>
        /// Operator shown in the function combo. PLUS and MINUS each stand for two hardware
        /// functions, chosen later by the operand.
        /// </summary>
        enum CyOperator
        {
            NOOP,
            PLUS,
            MINUS,
            XOR,
            AND,
            OR,
        }

        /// <summary>
        /// Folds the two add and the two subtract encodings into PLUS and MINUS. Any value not
        /// listed is shown as NOOP.
        /// </summary>
        private static CyOperator MapToOperator(CyUdbFunction funct)
        {
            CyOperator op;
            switch (funct)
            {
                case CyUdbFunction.NOOP:
                    op = CyOperator.NOOP;
                    break;
                case CyUdbFunction.ADD1:
                case CyUdbFunction.ADD2:
                    op = CyOperator.PLUS;
                    break;
                case CyUdbFunction.SUB1:
                case CyUdbFunction.SUB2:
                    op = CyOperator.MINUS;
                    break;
                case CyUdbFunction.XOR:
                    op = CyOperator.XOR;
                    break;
                case CyUdbFunction.AND:
                    op = CyOperator.AND;
                    break;
                case CyUdbFunction.OR:
                    op = CyOperator.OR;
                    break;
                default:
                    op = CyOperator.NOOP;
                    break;
            }
            return op;
        }

        /// <summary>
        /// Operand shown in the combo named SrcA. ONE has no CyUdbSrcB counterpart and only selects
        /// ADD1 or SUB1.
        /// </summary>
        enum CyOperand
        {
            D0,
            D1,
            A0,
            A1,
            ONE
        }

        /// <summary>
        /// Example: SUB2 with SrcB A1 gives A1, while SUB1 with the same SrcB gives ONE.
        /// </summary>
        private static CyOperand MapToOperand(CyUdbFunction funct, CyUdbSrcB srcB)
        {
            CyOperand src;
            // ADD1 and SUB1 always use the constant 1 whatever SrcB holds, so SrcB is ignored for
            // them.
            if (funct == CyUdbFunction.SUB1 || funct == CyUdbFunction.ADD1)
            {
                src = CyOperand.ONE;
            }
            else
            {
                switch (srcB)
                {
                    case CyUdbSrcB.D0:
                        src = CyOperand.D0;
                        break;
                    case CyUdbSrcB.D1:
                        src = CyOperand.D1;
                        break;
                    case CyUdbSrcB.A0:
                        src = CyOperand.A0;
                        break;
                    case CyUdbSrcB.A1:
                        src = CyOperand.A1;
                        break;
                    // A SrcB value outside D0..A1 is shown as D0.
                    default:
                        src = CyOperand.D0;
                        break;
                }
            }
            return src;
        }

        /// <summary>
        /// This is the inverse of MapToOperator plus MapToOperand. The operand ONE gives ADD1 or
        /// SUB1 under + or -, and otherwise gives the two-operand function. For example, PLUS with
        /// D1 gives ADD2 and SrcB D1, and MINUS with ONE gives SUB1 and SrcB D0.
        /// </summary>
        private static void MapToFunctAndSrcb(CyOperator op, CyOperand src, out CyUdbFunction funct, out CyUdbSrcB srcB)
        {
            // For NOOP, XOR, AND and OR the operand does not affect the function; it only decides
            // SrcB.
            switch (op)
            {
                case CyOperator.NOOP:
                    funct = CyUdbFunction.NOOP;
                    break;
                case CyOperator.PLUS:
                    funct = (src == CyOperand.ONE) ? CyUdbFunction.ADD1 : CyUdbFunction.ADD2;
                    break;
                case CyOperator.MINUS:
                    funct = (src == CyOperand.ONE) ? CyUdbFunction.SUB1 : CyUdbFunction.SUB2;
                    break;
                case CyOperator.XOR:
                    funct = CyUdbFunction.XOR;
                    break;
                case CyOperator.AND:
                    funct = CyUdbFunction.AND;
                    break;
                case CyOperator.OR:
                    funct = CyUdbFunction.OR;
                    break;
                default:
                    funct = CyUdbFunction.NOOP;
                    break;
            }

            switch (src)
            {
                case CyOperand.D0:
                    srcB = CyUdbSrcB.D0;
                    break;
                case CyOperand.D1:
                    srcB = CyUdbSrcB.D1;
                    break;
                case CyOperand.A0:
                    srcB = CyUdbSrcB.A0;
                    break;
                case CyOperand.A1:
                    srcB = CyUdbSrcB.A1;
                    break;
                // ONE has no SrcB encoding. D0 is stored as a placeholder, and that value is
                // ignored while the function is ADD1 or SUB1.
                case CyOperand.ONE:
                    srcB = CyUdbSrcB.D0;
                    break;
                default:
                    srcB = CyUdbSrcB.D0;
                    break;
            }
        }

        /// <summary>
        /// Called only from the guarded event handler. Precondition: each combo has a selection,
        /// because every cast result is read with .Item straight away.
        /// </summary>
        private void ValueChanged()
        {
            // ONE is restored before reading the operand, because an earlier UpdateScrbOptions may
            // have removed it. UpdateUi at the end removes it again when the operator does not use
            // it.
            if (!m_cmbSrcA.Items.Contains(m_srcbOptions[CyOperand.ONE]))
            {
                var selectedItem = m_cmbSrcA.SelectedItem;
                m_cmbSrcA.Items.Insert(0, m_srcbOptions[CyOperand.ONE]);
                m_cmbSrcA.SelectedItem = selectedItem;
            }

            // The operand combo is named SrcA but holds CyOperand values and drives SrcB, while
            // m_cmbSrcB drives SrcA; the names are swapped on purpose to match the on-screen
            // layout.
            var op = ((CyComboItem<CyOperator>)m_cmbFunction.SelectedItem).Item;
            // Example: + with ONE gives ADD1 and SrcB D0. Switching the operator to XOR then
            // stores XOR with SrcB D0, after which UpdateUi removes ONE and selects the first
            // remaining operand.
            var src = ((CyComboItem<CyOperand>)m_cmbSrcA.SelectedItem).Item;
            CyUdbFunction func;
            CyUdbSrcB srcB;
            MapToFunctAndSrcb(op, src, out func, out srcB);
            Function = func;
            SrcB = srcB;

            // The combo named SrcB feeds the SrcA property.
            SrcA = ((CyComboItem<CyUdbSrcA>)m_cmbSrcB.SelectedItem).Item;
            Shift = ((CyComboItem<CyUdbShift>)m_cmbShift.SelectedItem).Item;
            A0WriteSource = ((CyComboItem<CyUdbA0WriteSource>)m_cmbA0Write.SelectedItem).Item;
            A1WriteSource = ((CyComboItem<CyUdbA1WriteSource>)m_cmbA1Write.SelectedItem).Item;
            // Any hooked change re-reads the text box, not only the box's own Validated event.
            Comment = m_txtComment.Text;

            // Any compare value other than CONFIG_B is stored as CONFIGA here, while the default
            // when loading is CONFIG_B.
            var cmp = ((CyComboItem<CyCompare>) m_cmbCompareCfg.SelectedItem).Item;
            switch (cmp)
            {
                case CyCompare.CONFIG_A:
                    CompareConfig = CyUdbCompareConfig.CONFIGA;
                    break;
                case CyCompare.CONFIG_B:
                    CompareConfig = CyUdbCompareConfig.CONFIGB;
                    break;
                default:
                    CompareConfig = CyUdbCompareConfig.CONFIGA;
                    break;
            }

            // This is called from the change handlers, and UpdateUi can change m_cmbSrcA, which
            // raises ValueChanged again. That call returns once the selection is steady.
            UpdateUi();
        }

        /// <summary>
        /// Reads Function, so it reflects whichever value was last stored or pushed in.
        /// </summary>
        private void UpdateSrcbVisibility()
        {
            // A no-op has no operand, so its combo is hidden. The stored SrcB is left as it is.
            m_cmbSrcA.Visible = !(Function == CyUdbFunction.NOOP);
        }

        /// <summary>
        /// Passes this dialog to CyUdbInstruction.GetAluOut and shows the returned expression.
        /// </summary>
        private void UpdateAluOutDisplay()
        {
            string s = CyUdbInstruction.GetAluOut(this);
            // A single ampersand in a Label text is read as a mnemonic prefix, so it is doubled to
            // show the ALU expression literally. For example, "A0 & D0" is written as "A0 && D0".
            s = s.Replace("&", "&&");
            m_lblAluOut.Text = s;
        }

        /// <summary>
        /// Two-entry view of the compare setting used by the compare combo; UpdateControls and
        /// ValueChanged convert to and from the model's enum.
        /// </summary>
        enum CyCompare
        {
            CONFIG_A,
            CONFIG_B,
        }

        #region ICyUdbValidatingDialog Members

        /// <summary>
        /// Both providers are set in the constructor, and ErrorProvider is bound to this form.
        /// </summary>
        public ErrorProvider ErrorProvider { get; set; }
        public ErrorProvider WarningProvider { get; set; }

        /// <summary>
        /// Exposes the designer-created OK button through the interface.
        /// </summary>
        public CyOkButton OkButton
        {
            get { return m_btnOk; }
        }

        public CyUdbModel UdbModel { get; set; }

        /// <summary>
        /// Explicit implementation, so the count is reachable only through an
        /// ICyUdbValidatingDialog reference. Nothing in this class reads or writes it.
        /// </summary>
        int ICyUdbValidatingDialog.PushCompleteCount { get; set; }

        #endregion

        #region ICyUdbInstruction Members

        /// <summary>
        /// These explicit members pass straight through to the form's own Controls, DialogResult
        /// and FormClosing, so code holding only the interface can use them.
        /// </summary>
        Control.ControlCollection ICyUdbValidatingDialog.Controls
        {
            get
            {
                return base.Controls;
            }
        }

        DialogResult ICyUdbValidatingDialog.DialogResult
        {
            get
            {
                return DialogResult;
            }
        }


        event FormClosingEventHandler ICyUdbValidatingDialog.FormClosing
        {
            add { this.FormClosing += value; }
            remove { this.FormClosing -= value; }
        }

        /// <summary>
        /// Always reports a name as not filtered.
        /// </summary>
        public bool IsNameFiltered(string canonicalName)
        {
            return (false);
        }

        /// <summary>
        /// Always returns CyErr.Ok, whatever the name or flag; the one-argument overload below does
        /// the same.
        /// </summary>
        public CyErr IsInUseHdlName(string canonicalBaseName, bool lookingForNewName)
        {
            return (CyErr.Ok);
        }

        /// <summary>
        /// Read from UdbModel on each access, so UdbModel must be set; the constructor sets it from
        /// its argument.
        /// </summary>
        public string FileName
        {
            get { return (UdbModel.FileName); }
        }

        public CyErr IsInUseHdlName(string canonicalBaseName)
        {
            return (CyErr.Ok);
        }

        /// <summary>
        /// Also read through UdbModel on each access.
        /// </summary>
        public ICyComponentManager Project
        {
            get { return (UdbModel.Project); }
        }

        /// <summary>
        /// Comment and the properties below are plain storage. Setting them does not touch the
        /// controls; only UpdateControls copies them to the screen.
        /// </summary>
        public string Comment
        {
            get;
            set;
        }

        public CyUdbSrcA SrcA
        {
            get;
            set;
        }

        public CyUdbSrcB SrcB
        {
            get;
            set;
        }

        public CyUdbCompareConfig CompareConfig
        {
            get;
            set;
        }

        public CyUdbA0WriteSource A0WriteSource
        {
            get;
            set;
        }

        public CyUdbA1WriteSource A1WriteSource
        {
            get;
            set;
        }

        public CyUdbFunction Function
        {
            get;
            set;
        }

        /// <summary>
        /// No control in this dialog shows this value, and this class neither reads nor writes it.
        /// </summary>
        public bool UseDefaultShiftIn
        {
            get;
            set;
        }

        /// <summary>
        /// Read-only and fixed by the constructor. It supplies the display strings and the cmask1
        /// and compare settings.
        /// </summary>
        public CyUdbDatapath Datapath
        {
            get { return m_dataPath; }
        }

        public CyUdbShift Shift
        {
            get;
            set;
        }

        /// <summary>
        /// Read only in PushComplete, where it is appended to the window title.
        /// </summary>
        public string Address
        {
            get;
            set;
        } 
        #endregion

        /// <summary>
        /// This is the entry point after the instruction values have been pushed into the
        /// properties. It must run only once, because each call appends the compare items, the
        /// address suffix and the event handlers again.
        /// </summary>
        public void PushComplete()
        {
            // The shared helper runs before the compare items are built and before any control
            // shows the pushed values.
            CyUdbVldDlg.PushComplete(this);

            // The compare texts depend on the datapath's current compare selection and its cmask1
            // setting, so they are built here rather than in the constructor.
            string cfgADisplay = CyUdbDatapath.GetDisplayString(Datapath.CompSelConfigA, Datapath.Cmask1Enabled);
            string cfgBDisplay = CyUdbDatapath.GetDisplayString(Datapath.CompSelConfigB, Datapath.Cmask1Enabled);

            m_compareOptions = new Dictionary<CyCompare, CyComboItem<CyCompare>>
                                   {
                                       {
                                           CyCompare.CONFIG_A,
                                           new CyComboItem<CyCompare>(CyCompare.CONFIG_A, "Config A: " + cfgADisplay)
                                           },
                                       {
                                           CyCompare.CONFIG_B,
                                           new CyComboItem<CyCompare>(CyCompare.CONFIG_B, "Config B: " + cfgBDisplay)
                                           }
                                   };
            foreach (CyComboItem<CyCompare> item in m_compareOptions.Values)
            {
                m_cmbCompareCfg.Items.Add(item);
            }
            // With the designer title, the result is "Configure Instruction (" followed by Address
            // and ")". A null Address concatenates as nothing.
            Text += " (" + Address + ")";

            // Must come after m_compareOptions is built, because UpdateControls selects from it
            // and then attaches the handlers.
            UpdateControls();
        }

        /// <summary>
        /// Handlers are detached before the components are disposed, so no selection event reaches
        /// this form while it is being torn down.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Detaching first means the later component disposal cannot raise ValueChanged or the
            // validation handler on a half-disposed form.
            if (disposing)
            {
                PerformDispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            label3 = new Label();
            m_cmbFunction = new ComboBox();
            m_cmbSrcA = new ComboBox();
            m_cmbSrcB = new ComboBox();
            m_lblAluOut = new Label();
            label7 = new Label();
            m_cmbShift = new ComboBox();
            m_btnCancel = new CyCancelButton();
            m_btnOk = new CyOkButton();
            groupBox3 = new GroupBox();
            m_txtComment = new TextBox();
            label6 = new Label();
            m_cmbA0Write = new ComboBox();
            m_cmbA1Write = new ComboBox();
            label4 = new Label();
            m_cmbCompareCfg = new ComboBox();
            groupBox1 = new GroupBox();
            groupBox2 = new GroupBox();
            groupBox4 = new GroupBox();
            label2 = new Label();
            label1 = new Label();
            m_lblCmp0 = new Label();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBox4.SuspendLayout();
            SuspendLayout();
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(7, 24);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(66, 17);
            label3.TabIndex = 0;
            label3.Text = "Function:";
            // 
            // m_cmbFunction
            // 
            m_cmbFunction.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cmbFunction.FormattingEnabled = true;
            m_cmbFunction.Location = new System.Drawing.Point(150, 21);
            m_cmbFunction.Name = "m_cmbFunction";
            m_cmbFunction.Size = new System.Drawing.Size(75, 24);
            m_cmbFunction.TabIndex = 2;
            // 
            // m_cmbSrcA
            // 
            m_cmbSrcA.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cmbSrcA.FormattingEnabled = true;
            m_cmbSrcA.Location = new System.Drawing.Point(231, 21);
            m_cmbSrcA.Name = "m_cmbSrcA";
            m_cmbSrcA.Size = new System.Drawing.Size(60, 24);
            m_cmbSrcA.TabIndex = 3;
            // 
            // m_cmbSrcB
            // 
            m_cmbSrcB.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cmbSrcB.FormattingEnabled = true;
            m_cmbSrcB.Location = new System.Drawing.Point(84, 21);
            m_cmbSrcB.Name = "m_cmbSrcB";
            m_cmbSrcB.Size = new System.Drawing.Size(60, 24);
            m_cmbSrcB.TabIndex = 1;
            // 
            // m_lblAluOut
            // 
            m_lblAluOut.AutoSize = true;
            m_lblAluOut.Location = new System.Drawing.Point(81, 81);
            m_lblAluOut.Name = "m_lblAluOut";
            m_lblAluOut.Size = new System.Drawing.Size(43, 17);
            m_lblAluOut.TabIndex = 7;
            m_lblAluOut.Text = "result";
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new System.Drawing.Point(7, 54);
            label7.Name = "label7";
            label7.Size = new System.Drawing.Size(40, 17);
            label7.TabIndex = 4;
            label7.Text = "Shift:";
            // 
            // m_cmbShift
            // 
            m_cmbShift.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cmbShift.FormattingEnabled = true;
            m_cmbShift.Location = new System.Drawing.Point(84, 51);
            m_cmbShift.Name = "m_cmbShift";
            m_cmbShift.Size = new System.Drawing.Size(207, 24);
            m_cmbShift.TabIndex = 5;
            // 
            // m_btnCancel
            // 
            m_btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            m_btnCancel.AutoSize = true;
            m_btnCancel.CausesValidation = false;
            m_btnCancel.DialogResult = DialogResult.Cancel;
            m_btnCancel.FlatStyle = FlatStyle.System;
            m_btnCancel.Location = new System.Drawing.Point(434, 280);
            m_btnCancel.Name = "m_btnCancel";
            m_btnCancel.Size = new System.Drawing.Size(100, 28);
            m_btnCancel.TabIndex = 7;
            m_btnCancel.Text = "Cancel";
            m_btnCancel.UseVisualStyleBackColor = true;
            // 
            // m_btnOk
            // 
            m_btnOk.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            m_btnOk.AutoSize = true;
            m_btnOk.DialogResult = DialogResult.OK;
            m_btnOk.FlatStyle = FlatStyle.System;
            m_btnOk.Location = new System.Drawing.Point(328, 280);
            m_btnOk.Name = "m_btnOk";
            m_btnOk.Size = new System.Drawing.Size(100, 28);
            m_btnOk.TabIndex = 6;
            m_btnOk.Text = "OK";
            m_btnOk.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            groupBox3.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                                                | System.Windows.Forms.AnchorStyles.Right)));
            groupBox3.Location = new System.Drawing.Point(12, 272);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new System.Drawing.Size(522, 2);
            groupBox3.TabIndex = 5;
            groupBox3.TabStop = false;
            // 
            // m_txtComment
            // 
            m_txtComment.Anchor = ((AnchorStyles)(((AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                                   | System.Windows.Forms.AnchorStyles.Right)));
            m_txtComment.ForeColor = SystemColors.WindowText;
            m_txtComment.Location = new System.Drawing.Point(89, 12);
            m_txtComment.Name = "m_txtComment";
            m_txtComment.Size = new System.Drawing.Size(445, 22);
            m_txtComment.TabIndex = 1;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new System.Drawing.Point(12, 15);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(71, 17);
            label6.TabIndex = 0;
            label6.Text = "Comment:";
            // 
            // m_cmbA0Write
            // 
            m_cmbA0Write.Anchor = ((AnchorStyles)(((AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                                   | System.Windows.Forms.AnchorStyles.Right)));
            m_cmbA0Write.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cmbA0Write.FormattingEnabled = true;
            m_cmbA0Write.Location = new System.Drawing.Point(20, 21);
            m_cmbA0Write.Name = "m_cmbA0Write";
            m_cmbA0Write.Size = new System.Drawing.Size(190, 24);
            m_cmbA0Write.TabIndex = 0;
            // 
            // m_cmbA1Write
            // 
            m_cmbA1Write.Anchor = ((AnchorStyles)(((AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                                   | System.Windows.Forms.AnchorStyles.Right)));
            m_cmbA1Write.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cmbA1Write.FormattingEnabled = true;
            m_cmbA1Write.Location = new System.Drawing.Point(20, 51);
            m_cmbA1Write.Name = "m_cmbA1Write";
            m_cmbA1Write.Size = new System.Drawing.Size(190, 24);
            m_cmbA1Write.TabIndex = 1;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new System.Drawing.Point(7, 81);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(67, 17);
            label4.TabIndex = 6;
            label4.Text = "ALU_out:";
            // 
            // m_cmbCompareCfg
            // 
            m_cmbCompareCfg.Anchor = ((AnchorStyles)(((AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                                      | System.Windows.Forms.AnchorStyles.Right)));
            m_cmbCompareCfg.DropDownStyle = ComboBoxStyle.DropDownList;
            m_cmbCompareCfg.FormattingEnabled = true;
            m_cmbCompareCfg.Location = new System.Drawing.Point(84, 45);
            m_cmbCompareCfg.Name = "m_cmbCompareCfg";
            m_cmbCompareCfg.Size = new System.Drawing.Size(427, 24);
            m_cmbCompareCfg.TabIndex = 3;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(label3);
            groupBox1.Controls.Add(m_lblAluOut);
            groupBox1.Controls.Add(m_cmbShift);
            groupBox1.Controls.Add(label4);
            groupBox1.Controls.Add(label7);
            groupBox1.Controls.Add(m_cmbSrcB);
            groupBox1.Controls.Add(m_cmbSrcA);
            groupBox1.Controls.Add(m_cmbFunction);
            groupBox1.Location = new System.Drawing.Point(12, 51);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(297, 124);
            groupBox1.TabIndex = 2;
            groupBox1.TabStop = false;
            groupBox1.Text = "ALU operation";
            // 
            // groupBox2
            // 
            groupBox2.Anchor = ((AnchorStyles)(((AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                                | System.Windows.Forms.AnchorStyles.Right)));
            groupBox2.Controls.Add(m_cmbA0Write);
            groupBox2.Controls.Add(m_cmbA1Write);
            groupBox2.Location = new System.Drawing.Point(315, 51);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(219, 124);
            groupBox2.TabIndex = 3;
            groupBox2.TabStop = false;
            groupBox2.Text = "Register writes";
            // 
            // groupBox4
            // 
            groupBox4.Anchor = ((AnchorStyles)(((AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                                | System.Windows.Forms.AnchorStyles.Right)));
            groupBox4.Controls.Add(label2);
            groupBox4.Controls.Add(label1);
            groupBox4.Controls.Add(m_lblCmp0);
            groupBox4.Controls.Add(m_cmbCompareCfg);
            groupBox4.Location = new System.Drawing.Point(12, 181);
            groupBox4.Name = "groupBox4";
            groupBox4.Size = new System.Drawing.Size(522, 85);
            groupBox4.TabIndex = 4;
            groupBox4.TabStop = false;
            groupBox4.Text = "Compare options";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(7, 48);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(66, 17);
            label2.TabIndex = 2;
            label2.Text = "Option 1:";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(7, 21);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(66, 17);
            label1.TabIndex = 0;
            label1.Text = "Option 0:";
            // 
            // m_lblCmp0
            // 
            m_lblCmp0.AutoSize = true;
            m_lblCmp0.Location = new System.Drawing.Point(81, 21);
            m_lblCmp0.Name = "m_lblCmp0";
            m_lblCmp0.Size = new System.Drawing.Size(204, 17);
            m_lblCmp0.TabIndex = 1;
            m_lblCmp0.Text = "(A0 && cmask0) compares to D0";
            // 
            // CyUdbInstructionConfigDialog
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(546, 320);
            Controls.Add(groupBox4);
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            Controls.Add(label6);
            Controls.Add(m_txtComment);
            Controls.Add(groupBox3);
            Controls.Add(m_btnOk);
            Controls.Add(m_btnCancel);
            MinimumSize = new System.Drawing.Size(564, 350);
            Name = "CyUdbInstructionConfigDialog";
            Text = "Configure Instruction";
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            groupBox2.ResumeLayout(false);
            groupBox4.ResumeLayout(false);
            groupBox4.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        /// <summary>
        /// Set once in the constructor and shared by the shift texts, the compare texts, the cmask1
        /// label and the write-source checks.
        /// </summary>
        private readonly CyUdbDatapath m_dataPath;

        private readonly Dictionary<CyOperator, CyComboItem<CyOperator>> m_functOptions;
        /// <summary>
        /// Feeds m_cmbSrcA. Its ONE entry is the instance that is inserted and removed at runtime.
        /// </summary>
        private readonly Dictionary<CyOperand, CyComboItem<CyOperand>> m_srcbOptions;
        private readonly Dictionary<CyUdbSrcA, CyComboItem<CyUdbSrcA>> m_srcaOptions;
        /// <summary>
        /// Has a key for every declared CyUdbShift value, filled by InitEnumComboboxItems.
        /// </summary>
        private readonly Dictionary<CyUdbShift, CyComboItem<CyUdbShift>> m_shiftOptions;
        private readonly Dictionary<CyUdbA0WriteSource, CyComboItem<CyUdbA0WriteSource>> m_a0Options;
        private readonly Dictionary<CyUdbA1WriteSource, CyComboItem<CyUdbA1WriteSource>> m_a1Options;
        /// <summary>
        /// Not readonly because PushComplete builds it rather than the constructor; it stays null
        /// until then.
        /// </summary>
        private Dictionary<CyCompare, CyComboItem<CyCompare>> m_compareOptions;

        private System.ComponentModel.IContainer components;
        private ComboBox m_cmbSrcA;
        private ComboBox m_cmbSrcB;
        private ComboBox m_cmbFunction;
        /// <summary>
        /// Its designer text is replaced on every UpdateUi.
        /// </summary>
        private Label m_lblAluOut;
        private Label label3;
        private Label label7;
        private ComboBox m_cmbShift;
        private CyCancelButton m_btnCancel;
        private CyOkButton m_btnOk;
        private GroupBox groupBox3;
        private TextBox m_txtComment;
        private Label label6;
        private ComboBox m_cmbA0Write;
        private ComboBox m_cmbA1Write;
        private Label label4;
        private ComboBox m_cmbCompareCfg;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox4;
        /// <summary>
        /// Its designer text is overwritten once in UpdateControls, based on whether cmask1 is
        /// enabled.
        /// </summary>
        private Label m_lblCmp0;
        private Label label2;
        private Label label1;
    }
}
