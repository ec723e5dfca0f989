/*
 * Declares shared contracts and enumerations for a schematic and UDB editing model. Drawing
 * preferences hand out one CyStyle or a CyStyle array for each kind of shape, built from a
 * CyArtSupplies argument. The nested Udb namespace holds enums for datapath, FSM and register
 * settings, interfaces that editors and name providers implement, and integer token codes and a
 * token-source interface for an HDL lexer. Many enums give extra alias names to existing values,
 * and several editable interfaces pair string setters with a PushComplete method. The only method
 * with a body, GetEnumDisplayName, hands its argument straight to CyBasic.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Read-only drawing settings for schematic shapes. Fonts, colors, sizes and flags are plain
    /// getters, and every style getter builds its result from the CyArtSupplies it is given, so a
    /// caller supplies that argument on each call.
    /// </summary>
    public interface ICyShapePreferences
    {
        // fonts and colors
        System.Drawing.Font WireFont { get; }
        System.Drawing.Color WireFontColor { get; }
        /// <summary>
        /// Returns an array rather than one style, so a caller can draw one shape with several
        /// layered styles.
        /// </summary>
        CyStyle[] GetAttachedAnnotationStyles(CyArtSupplies supplies);

        // sizes
        float WireDotSize { get; }

        /// <summary>
        /// Analog, annotation and digital signals each get three getters: arrays for buses and
        /// wires and a single style for the junction dot.
        /// </summary>
        CyStyle[] GetAnalogBusStyles(CyArtSupplies supplies);
        CyStyle GetAnalogDotStyle(CyArtSupplies supplies);
        CyStyle[] GetAnalogWireStyles(CyArtSupplies supplies);

        CyStyle[] GetAnnotationBusStyles(CyArtSupplies supplies);
        CyStyle[] GetAnnotationWireStyles(CyArtSupplies supplies);
        CyStyle GetAnnotationDotStyle(CyArtSupplies supplies);

        CyStyle[] GetDigitalBusStyles(CyArtSupplies supplies);
        CyStyle[] GetDigitalWireStyles(CyArtSupplies supplies);
        CyStyle GetDigitalDotStyle(CyArtSupplies supplies);

        /// <summary>
        /// WireSize and WireBusSize are separate so a bus line can be drawn at a different width
        /// from a single wire.
        /// </summary>
        float WireSize { get; }
        float WireBusSize { get; }


        // fonts
        CyStyle GetTerminalRectStyle(CyArtSupplies supplies);
        /// <summary>
        /// Takes the same CyArtSupplies argument as the rectangle style above it; both return one
        /// style, not an array.
        /// </summary>
        CyStyle GetTerminalXStyle(CyArtSupplies supplies);
        /// <summary>
        /// Symbol terminals are split by signal kind (analog, annotation, digital) and by wire or
        /// bus, which gives six array getters.
        /// </summary>
        CyStyle[] GetAnalogSymbolWireTerminalStyles(CyArtSupplies supplies);
        CyStyle[] GetAnnotationSymbolWireTerminalStyles(CyArtSupplies supplies);
        CyStyle[] GetDigitalSymbolWireTerminalStyles(CyArtSupplies supplies);
        CyStyle[] GetAnalogSymbolBusTerminalStyles(CyArtSupplies supplies);
        CyStyle[] GetAnnotationSymbolBusTerminalStyles(CyArtSupplies supplies);
        CyStyle[] GetDigitalSymbolBusTerminalStyles(CyArtSupplies supplies);
        System.Drawing.Font TerminalFont { get; }
        System.Drawing.Color TerminalFontColor { get; }

        /// <summary>
        /// The white and black arrow styles are separate getters, so a drawer picks one per
        /// terminal.
        /// </summary>
        CyStyle GetWhiteTerminalArrowStyle(CyArtSupplies supplies);
        CyStyle GetBlackTerminalArrowStyle(CyArtSupplies supplies);
        CyStyle[] GetAnalogSchematicTerminalStyles(CyArtSupplies supplies);
        CyStyle[] GetDigitalSchematicTerminalStyles(CyArtSupplies supplies);
        CyStyle[] GetAnnotationSchematicTerminalStyles(CyArtSupplies supplies);

        /// <summary>
        /// Page styles come back as an array, the same as every other multi-style getter here.
        /// </summary>
        CyStyle[] GetPageStyles(CyArtSupplies supplies);

        System.Drawing.Color CanvasBackColor { get; }
        /// <summary>
        /// A flag that, by its name, limits solder dots to wires; the interface only reports it and
        /// leaves the drawing to its users.
        /// </summary>
        bool OnlyShowSolderDotsOnWires { get; }
        System.Drawing.Color OwnerLineColor { get; }
        /// <summary>
        /// Grid visibility, the major and minor grid colors, and the lines-versus-dots choice are
        /// read as separate values.
        /// </summary>
        bool ShowGrid { get; }
        System.Drawing.Color MajorGridColor { get; }
        System.Drawing.Color MinorGridColor { get; }
        /// <summary>
        /// Only matters to a drawer when ShowGrid is true, because it chooses how a visible grid is
        /// drawn.
        /// </summary>
        bool ShowGridAsLines { get; }

        /// <summary>
        /// Sheet connector styles follow the same analog, annotation and digital split as the wire
        /// and terminal getters.
        /// </summary>
        CyStyle[] GetAnalogSheetConnStyles(CyArtSupplies supplies);
        CyStyle[] GetAnnotationSheetConnStyles(CyArtSupplies supplies);
        CyStyle[] GetDigitalSheetConnStyles(CyArtSupplies supplies);
    }

    /// <summary>
    /// Supplies a sequence of CySimpleEnumSet values; the caller enumerates it and may get an empty
    /// sequence.
    /// </summary>
    public interface ICyTempTypesProvider
    {
        IEnumerable<CySimpleEnumSet> GetTempTypes();
    }

    public interface ICySsModelLoader
    {
        /// <summary>
        /// Returns a CyErr rather than throwing, so a loader reports a fixup failure for each
        /// CySsModel through the return value.
        /// </summary>
        CyErr PerformFixup(CySsModel item);
    }

    /// <summary>
    /// The Guid attribute gives this interface a fixed COM interface identifier, so changing the
    /// string breaks any caller that binds by that identifier.
    /// </summary>
    [System.Runtime.InteropServices.Guid("22B0929F-9C7A-4eff-A1E1-FA96EAA965BA")]
    [CyTypeMapper]
    public interface ICyTextFashionConsultant
    {
        System.Drawing.Font GetFont();
        System.Drawing.Color GetFontColor();
    }

    namespace Udb
    {
        /// <summary>
        /// Internal to the assembly; the explicit values 0 and 1 keep the numbers stable even if
        /// the members are reordered.
        /// </summary>
        internal enum CyFixup
        {
            LoadingFresh = 0,
            Paste = 1,
        }

        public interface ICyUdbInOutVarUndoHelper
        {
            /// <summary>
            /// Read-only, so undo and redo code can read the index but cannot set it through this
            /// interface.
            /// </summary>
            int IndexForUndoRedo { get; }
        }

        /// <summary>
        /// No explicit values, so NONE is 0, ALU is 1, A0 is 2 and A1 is 3; reordering the members
        /// changes these numbers.
        /// </summary>
        public enum CyUdbFifoWriteSource
        {
            NONE,
            ALU,
            A0,
            A1
        }

        /// <summary>
        /// The explicit values fix North to 0 and West to 3 whatever order the members are written
        /// in.
        /// </summary>
        public enum CyUdbStartTransDirection
        {
            North = 0,
            South = 1,
            East = 2,
            West = 3,
        }

        /// <summary>
        /// Numbered implicitly from None = 0 to F1 = 6, so adding a member anywhere but the end
        /// shifts every later value.
        /// </summary>
        public enum CyUdbDatapathRegister
        {
            None,
            A0,
            A1,
            D0,
            D1,
            F0,
            F1
        }

        /// <summary>
        /// Each alias shares its value with an SRC_ name, so NOOP == SRC_NONE is true. When several
        /// names share a value, .NET Enum.ToString does not promise which of them it returns, so
        /// code should compare values, not the text.
        /// </summary>
        [CyTypeMapper]
        [System.Runtime.InteropServices.Guid("112C4EAF-378E-4233-9571-6706BA2E71EE")]
        public enum CyUdbA0WriteSource
        {
            SRC_NONE = 0,
            SRC__ALU = 1,
            SRC___D0 = 2,
            SRC___F0 = 3,
            // Other names in use.
            NOOP = SRC_NONE,
            /// <summary>
            /// ALU, D0 and F0 are the same numbers as SRC__ALU, SRC___D0 and SRC___F0; Enum.Parse
            /// accepts either spelling and gives the same value.
            /// </summary>
            ALU = SRC__ALU,
            D0 = SRC___D0,
            F0 = SRC___F0,
        }

        /// <summary>
        /// Follows the A0 enum with D1 and F1 in place of D0 and F0, and keeps the same 0 to 3
        /// numbering, so the two share values but not meanings.
        /// </summary>
        [CyTypeMapper]
        [System.Runtime.InteropServices.Guid("C3E06D12-D218-442f-AD61-9D3047FC947A")]
        public enum CyUdbA1WriteSource
        {
            SRC_NONE = 0,
            SRC__ALU = 1,
            SRC___D1 = 2,
            SRC___F1 = 3,
            // Other names in use.
            NOOP = SRC_NONE,
            ALU = SRC__ALU,
            D1 = SRC___D1,
            F1 = SRC___F1,
        }

        [CyTypeMapper]
        [System.Runtime.InteropServices.Guid("9E76A54B-12FD-498c-B445-66AD60EAC41C")]
        public enum CyUdbCmp1Input
        {
            /// <summary>
            /// Each name joins the two operands with an underscore; the Vs aliases below give the
            /// same four values.
            /// </summary>
            A1_D1 = 0,
            A1_A0 = 1,
            A0_D1 = 2,
            A0_A0 = 3,
            // Other names in use.
            A1VsD1 = A1_D1,
            A1VsA0 = A1_A0,
            A0VsD1 = A0_D1,
            A0VsA0 = A0_A0,
        }

        [CyTypeMapper]
        [System.Runtime.InteropServices.Guid("1AC41D04-0D3D-45f2-B284-BCA4E2AF882E")]
        public enum CyUdbCompareConfig
        {
            /// <summary>
            /// Only two values; CONFIGA and CONFIGB are alternative names for 0 and 1.
            /// </summary>
            CFGA = 0,
            CFGB = 1,
            // Other names in use.
            CONFIGA = CFGA,
            CONFIGB = CFGB,
        }

        [CyTypeMapper]
        [System.Runtime.InteropServices.Guid("A827251A-AD01-4df7-AA4C-8D77819C37F8")]
        public enum CyUdbControlMode
        {
            /// <summary>
            /// The values skip 2, so casting 2 to this enum gives a value with no name, and
            /// Enum.IsDefined returns false for it.
            /// </summary>
            Direct = 0,
            Sync = 1,
            Pulse = 3,
        }

        [System.Runtime.InteropServices.Guid("b3efbcca-4166-47fb-b30c-369a81836eb0")]
        [CyTypeMapper]
        public enum CyUdbDpFifoSyncMode
        {
            /// <summary>
            /// Each alias repeats the CyEnumDisplayName of the member it equals, so the same
            /// display text is attached whichever of the equal-valued names is looked up.
            /// </summary>
            [CyEnumDisplayName("No Sync")]
            NO_SYNC = 0,
            [CyEnumDisplayName("Single Sync")]
            SINGLE_SYNC = 1,
            [CyEnumDisplayName("Double Sync")]
            DOUBLE_SYNC = 2,
            // Other names in use.
            [CyEnumDisplayName("No Sync")]
            NoSync = NO_SYNC,
            [CyEnumDisplayName("No Sync")]
            NONE = NO_SYNC,
            [CyEnumDisplayName("Single Sync")]
            SingleSync = SINGLE_SYNC,
            [CyEnumDisplayName("Double Sync")]
            DoubleSync = DOUBLE_SYNC,
        }

        [System.Runtime.InteropServices.Guid("badb9176-e6f1-4d16-bf08-ad1f5c5cdf7b")]
        [CyTypeMapper]
        public enum CyUdbDpInputItem
        {
            /// <summary>
            /// Each member has a DescriptionAttribute from System.ComponentModel for help text and
            /// a CyEnumDisplayName for the label; the explicit values run from 0 to 12.
            /// </summary>
            [Description("This datapath inbput is not used. Datapath inputs can be used to control instruction selection, register loads, and shift in.")]
            [CyEnumDisplayName("None")]
            NONE = 0,
            /// <summary>
            /// The three address-select bits are values 1 to 3, not bit masks, so each input picks
            /// exactly one bit.
            /// </summary>
            [Description("Instruction address select, bit 0. System will use 1'b0 if value is not set.")]
            [CyEnumDisplayName("INSTR_ADDR[0]")]
            CS_ADDR_0 = 1,
            [Description("Instruction address select, bit 1. System will use 1'b0 if value is not set.")]
            [CyEnumDisplayName("INSTR_ADDR[1]")]
            CS_ADDR_1 = 2,
            [CyEnumDisplayName("INSTR_ADDR[2]")]
            [Description("Instruction address select, bit 2. System will use 1'b0 if value is not set.")]
            CS_ADDR_2 = 3,
            /// <summary>
            /// Values 4 to 11 name FIFO and data-register loads; the display name spells out the
            /// source and target of each load.
            /// </summary>
            [Description("Load data register 0 with the value from FIFO 0.")]
            [CyEnumDisplayName("Load D0 with F0")]
            D0_F0 = 4,
            [CyEnumDisplayName("Load D1 with F1")]
            [Description("Load data register 1 with the value from FIFO 1.")]
            D1_F1 = 5,
            [Description("Load FIFO 0 with the value of accumulator 0.")]
            [CyEnumDisplayName("Load F0 with A0")]
            F0_A0 = 6,
            [Description("Load FIFO 0 with the value of accumulator 1.")]
            [CyEnumDisplayName("Load F0 with A1")]
            F0_A1 = 7,
            [CyEnumDisplayName("Load F0 with ALUout")]
            [Description("Load FIFO 0 with the value of ALUout.")]
            F0_ALUout = 8,
            [Description("Load FIFO 1 with the value of accumulator 0.")]
            [CyEnumDisplayName("Load F1 with A0")]
            F1_A0 = 9,
            [CyEnumDisplayName("Load F1 with A1")]
            [Description("Load FIFO 1 with the value of accumulator 1.")]
            F1_A1 = 10,
            [Description("Load FIFO 1 with the value of ALUout.")]
            [CyEnumDisplayName("Load F1 with ALUout")]
            F1_ALUout = 11,
            /// <summary>
            /// SI is the highest base value, 12; every later member repeats an existing value.
            /// </summary>
            [CyEnumDisplayName("Shift In")]
            [Description("Shift in.")]
            SI = 12,
            // Other names in use.
            [CyEnumDisplayName("None")]
            Ground = NONE,
            /// <summary>
            /// Both Ground and Unconstrained equal NONE (0), so a parsed Ground or Unconstrained
            /// compares equal to NONE.
            /// </summary>
            [CyEnumDisplayName("None")]
            Unconstrained = NONE,
            /// <summary>
            /// The Src aliases equal the load members in the same order and carry matching display
            /// names.
            /// </summary>
            [CyEnumDisplayName("Load F0 with A0")]
            F0SrcA0 = F0_A0,
            [CyEnumDisplayName("Load F0 with A1")]
            F0SrcA1 = F0_A1,
            [CyEnumDisplayName("Load F0 with ALUout")]
            F0SrcF0 = F0_ALUout,
            [CyEnumDisplayName("Load F1 with A0")]
            F1SrcA0 = F1_A0,
            [CyEnumDisplayName("Load F1 with A1")]
            F1SrcA1 = F1_A1,
            [CyEnumDisplayName("Load F1 with ALUout")]
            F1SrcF1 = F1_ALUout,
        }

        [System.Runtime.InteropServices.Guid("5B0122E0-4502-4e6e-A170-91690896C997")]
        [CyTypeMapper]
        public enum CyUdbDpOutputItem
        {
            /// <summary>
            /// UNDEFINED is 0, which is also the default of an uninitialized field of this type.
            /// </summary>
            UNDEFINED = 0,
            CE0 = 1,
            CL0 = 2,
            Z0 = 3,
            FF0 = 4,
            CE1 = 5,
            CL1 = 6,
            Z1 = 7,
            FF1 = 8,
            OV_MSB = 9,
            CO_MSB = 10,
            CMSB = 11,
            SO = 12,
            F0_BUS_STAT = 13,
            F0_BLK_STAT = 14,
            F1_BUS_STAT = 15,
            F1_BLK_STAT = 16,
            // Other names in use.
            NONE = UNDEFINED,
            /// <summary>
            /// None, NONE, Nil and UNKNOWN all equal UNDEFINED, so all five names compare equal.
            /// </summary>
            None = UNDEFINED,
            Nil = UNDEFINED,
            UNKNOWN = UNDEFINED,
        }

        [System.Runtime.InteropServices.Guid("A668E683-108D-454c-A7EF-B61C5FE6C625")]
        [CyTypeMapper]
        public enum CyUdbFunction
        {
            /// <summary>
            /// Eight operations numbered 0 to 7, with the padded OP_ names as the base members.
            /// </summary>
            OP_PASS = 0,
            OP__INC = 1,
            OP__DEC = 2,
            OP__ADD = 3,
            OP__SUB = 4,
            OP__XOR = 5,
            OP__AND = 6,
            OP___OR = 7,
            // Other names in use.
            NOOP = OP_PASS,
            /// <summary>
            /// ADD1 equals OP__INC (1) and ADD2 equals OP__ADD (3); SUB1 and SUB2 follow the same
            /// pattern for decrement and subtract.
            /// </summary>
            ADD1 = OP__INC,
            ADD2 = OP__ADD,
            SUB1 = OP__DEC,
            SUB2 = OP__SUB,
            XOR = OP__XOR,
            AND = OP__AND,
            OR = OP___OR,
        }

        [CyTypeMapper]
        [System.Runtime.InteropServices.Guid("F544FF13-206A-4bed-B563-7DB9FAE5C2B1")]
        public enum CyUdbNameSrc
        {
            /// <summary>
            /// None is -1 and FsmStateReset (14) is declared before FsmAssign (13). .NET
            /// Enum.GetValues sorts by unsigned value, so it returns FsmAssign before FsmStateReset
            /// and lists None, read as 0xFFFFFFFF, after kIntermediateWire (102).
            /// </summary>
            None = -1,
            HwParam = 0,
            Variable = 1,
            Input = 2,
            Output = 3,
            Datapath = 4,
            Conditional = 5,
            Register = 6,
            Count7 = 7,
            Fsm = 8,
            CtrlReg = 9,
            StatusReg = 10,
            StatusIntReg = 11,
            FsmState = 12,
            FsmStateReset = 14,
            FsmAssign = 13,
            // Other names in use.
            kParam = HwParam,
            kGivenWire = Variable,
            kDigInput = Input,
            kDigOutput = Output,
            kDpInput = Datapath,
            FsmExpr = Conditional,
            // Kinds of wire the intellisense list sorts by; the model reports none of them.
            kInputWire = 100,
            kOutputWire = 101,
            kIntermediateWire = 102,
        }

        [System.Runtime.InteropServices.Guid("1BAFDC5A-1E49-4280-A5F3-24E65817E3C9")]
        [CyTypeMapper]
        public enum CyUdbShift
        {
            /// <summary>
            /// OP_PASS is 0 here as it is in CyUdbFunction, but the two are different types and
            /// need an explicit cast to compare.
            /// </summary>
            OP_PASS = 0,
            SEL_CFGA = 1,
            SEL_CFGB = 2,
        }

        [CyTypeMapper]
        [System.Runtime.InteropServices.Guid("0BDC40FC-815A-4292-91D0-FA1C89D09C04")]
        public enum CyUdbShiftDir
        {
            /// <summary>
            /// NONE has no CyEnumDisplayName, unlike the two shift directions, so any display name
            /// it gets does not come from that attribute.
            /// </summary>
            NONE = 0,
            [CyEnumDisplayName("Shift left")]
            OP___SL = 1,
            [CyEnumDisplayName("Shift right")]
            OP___SR = 2,
            // Other names in use.
            [CyEnumDisplayName("Shift left")]
            Left = OP___SL,
            [CyEnumDisplayName("Shift right")]
            Right = OP___SR,
        }

        [System.Runtime.InteropServices.Guid("8800B9A5-6411-4d56-B603-12890D9F9BFA")]
        [CyTypeMapper]
        public enum CyUdbShiftInSel
        {
            /// <summary>
            /// Only DEFSI and ROUTE, and the SI_ZERO_FILL alias of DEFSI, carry display names;
            /// REGIS (1) and CHAIN (3) have none.
            /// </summary>
            [CyEnumDisplayName("Default shift-in")]
            DEFSI = 0,
            REGIS = 1,
            [CyEnumDisplayName("Routed shift-in")]
            ROUTE = 2,
            CHAIN = 3,
            // Other names in use.
            [CyEnumDisplayName("Default shift-in")]
            SI_ZERO_FILL = DEFSI,
        }

        [CyTypeMapper]
        [System.Runtime.InteropServices.Guid("4B33F3A1-C224-4098-97ED-CB874968BF6F")]
        public enum CyUdbSignalType
        {
            /// <summary>
            /// Three kinds of signal with explicit values 0 to 2 and no aliases.
            /// </summary>
            REG = 0,
            WIRE = 1,
            LOCALPARAM = 2,
        }

        [CyTypeMapper]
        [System.Runtime.InteropServices.Guid("CA0374FF-2D20-48d5-8607-167857DC90C0")]
        public enum CyUdbSrcA
        {
            /// <summary>
            /// A0 is 0 here, but A0 is 2 in CyUdbSrcB, so casting one of these enums to the other
            /// by number changes the register: (CyUdbSrcB)CyUdbSrcA.A0 gives D0.
            /// </summary>
            A0 = 0,
            A1 = 1,
        }

        [System.Runtime.InteropServices.Guid("D6DB2257-82D9-4e4d-9CFD-A09B99E1085F")]
        [CyTypeMapper]
        public enum CyUdbSrcB
        {
            D0 = 0,
            D1 = 1,
            A0 = 2,
            A1 = 3,
        }

        [CyTypeMapper]
        [System.Runtime.InteropServices.Guid("3473adce-9787-47a4-b039-9de15431b9a9")]
        public enum CyUdbVariableType
        {
            /// <summary>
            /// Reg and Wire are aliases of Registered (0) and Combinatorial (1).
            /// </summary>
            Registered = 0,
            Combinatorial = 1,
            // Other names in use.
            Reg = Registered,
            Wire = Combinatorial,
        }

        /// <summary>The display name of a UDB setting, as CyBasic.GetEnumDisplayName gives it.</summary>
        public static class CyUdbEnumExtensions
        {
            /// <summary>
            /// An extension on System.Enum, so it works on any enum value, not just the UDB ones.
            /// The inner call names CyBasic explicitly, so it goes to that class's static method
            /// rather than back into this extension, and CyBasic alone decides the result and how a
            /// null argument is handled.
            /// </summary>
            public static string GetEnumDisplayName(this Enum value)
            {
                return CyBasic.GetEnumDisplayName(value);
            }
        }

        /// <summary>
        /// Each message has a {0} placeholder, so callers fill it with string.Format and the
        /// offending name or character.
        /// </summary>
        public static class CyUdbErrorMsgs
        {
            public const string NAME_IN_USE = "Name '{0}' is already in use.";
            public const string UNEXPECTED_CHAR_IN_VLOG_INT_LIT = "Unexpected character '{0}'.";
        }

        /// <summary>
        /// The root of the property-source interfaces; the combo-box, tooltip and width-limited
        /// integer contracts all extend it.
        /// </summary>
        public interface ICyPropertyDataSource
        {
            object GetValueForProperty();
        }

        /// <summary>
        /// Adds a list of options to the base value, so a combo box can show choices and the
        /// current selection from one source.
        /// </summary>
        public interface ICyComboBoxSource : ICyPropertyDataSource
        {
            List<object> GetOptionsForProperty();
        }

        public interface ICyPropertyToolTipSource : ICyPropertyDataSource
        {
            string GetToolTipForProperty();
        }

        /// <summary>
        /// Width and Value are uint, so a value needs no sign. GetByte returns the same interface,
        /// so a caller can pick out one byte and treat it as another limited integer.
        /// </summary>
        public interface ICyWidthRestrictedVerilogInt : ICyPropertyDataSource
        {
            uint Width { get; }
            uint Value { get; set; }
            uint RawValue { get; }
            string ToString(CyVerilogInt.CyFormat fmt);

            ICyWidthRestrictedVerilogInt GetByte(int num);
        }

        /// <summary>
        /// One method for each editable UDB item; the datapath gets separate entries for registers,
        /// conditions, inputs and a single instruction.
        /// </summary>
        public interface ICyUdbShapeEditor
        {
            void EditDatapathReg(CyUdbDatapath dp);
            void EditDatapathCond(CyUdbDatapath dp);
            void EditDatapathInputs(CyUdbDatapath dp);
            void EditDatapathInstr(CyUdbDatapath dp, CyUdbInstruction instr);
            void EditControlReg(CyUdbControlReg cr);
            void EditStatusReg(CyUdbStatusReg sr);
            void EditStatusIntReg(CyUdbStatusIntReg si);
            void EditCount7(CyUdbCount7 c7);
            void EditFsmState(CyUdbFsmState state);
            void EditFsmTransition(CyUdbFsmTransition transition);
        }

        /// <summary>
        /// Extends ICyDocLocCreator, which is declared later in this namespace; C# allows that.
        /// CreateLegalHdlNames takes the CyUdbModel, so naming can depend on the whole model.
        /// </summary>
        public interface ICyUdbNamedEntity : ICyDocLocCreator
        {
            void	CreateLegalHdlNames(CyUdbModel model);
            IEnumerable<CyUdbHdlName>	GetHdlNames();
            bool	IsSelected { get; }
        }

        public interface ICyUdbInstWireProvider : ICyUdbComponentItem, ICyUdbNamedEntity
        {
            /// <summary>
            /// Wires is keyed by string, so two wires cannot share a key, and each maps to a
            /// GarreTecName.
            /// </summary>
            Dictionary<string, GarreTecName> Wires { get; }
        }

        public interface ICyUdbComponentItem : ICyUdbNamedEntity
        {
            /// <summary>
            /// ComponentName can be set but InstName is read-only, so the instance name cannot be
            /// changed through this interface.
            /// </summary>
            string			ComponentName { get; set; }
            GarreTecName	InstName { get; }
            Dictionary<string,string>		Params { get; }
        }

        /// <summary>
        /// Initial values are held as expression strings rather than numbers, so their text is kept
        /// as the user entered it.
        /// </summary>
        public interface ICyUdbDpRegisters
        {
            string A0InitValueExpr { get; set; }
            string A1InitValueExpr { get; set; }
            string D0InitValueExpr { get; set; }
            string D1InitValueExpr { get; set; }

            void PushComplete();
        }

        /// <summary>
        /// Internal, so only code in this assembly can use it to reach the error checker.
        /// </summary>
        internal interface ICyUdbUnitTestCodeGen
        {
            CyUdbModelErrorChecker			ErrorChecker { get; }
        }

        internal interface ICyUdbUnitTestFsmState
        {
            /// <summary>
            /// Setters that take plain values, including a CyVerilogInt for the encoding and a
            /// string for the name.
            /// </summary>
            void SetIsStartState(bool state);
            void SetEncoding(CyVerilogInt val);
            void SetName(string name);
        }

        /// <summary>
        /// Takes a location and a message, so an error printer can report where the error occurred.
        /// </summary>
        public delegate void PrintErrorDelegate(location loc, string msg);

        /// <summary>
        /// The token source for a parser: token gives an int code, yyval the token's value as
        /// object, and yyloc its position.
        /// </summary>
        public interface yyInput
        {
            //  get next token
            int token();
            //  get semantic value
            object yyval();
            //  get position info
            location yyloc();
        }

        /// <summary>
        /// The token codes are sparse and not in numeric order; VL_MODULE_NAME (632) is listed
        /// after VL_UNDEFINED_NAME (672). Casting an int in a gap, such as 503, gives an unnamed
        /// value.
        /// </summary>
        public enum yytokentype
        {
                /// <summary>
                /// EOF is 0, which is also the default value of this enum.
                /// </summary>
                EOF = 0,

                VL_IDENTIFIER = 501,
                VL_ESC_IDENTIFIER = 502,
                VL_INTEGER_NUM = 507,
                VL_BIT_STRING = 509,

                VL_MODULE = 514,
                VL_MACROMODULE = 515,
                VL_ENDMODULE = 516,

                VL_SIGNAL_NAME = 617,
                VL_VARIABLE_NAME = 618,
                VL_CONSTANT_NAME = 619,
                /// <summary>
                /// The port, generic and function names (669 to 671) are numbered above the
                /// reduction operators listed after them.
                /// </summary>
                VL_PORT_NAME = 669,
                VL_GENERIC_NAME = 670,
                VL_FUNCTION_NAME = 671,
        
                VL_BIT_NOT = 620,
                VL_BIT_RED_AND = 621,
                VL_BIT_RED_OR = 622,
                VL_BIT_RED_XOR = 623,
                VL_BIT_RED_XNOR = 624,
                VL_RED_NOR = 625,
                VL_RED_NAND = 626,
                VL_UNDEFINED_NAME = 672,
        
                VL_MODULE_NAME = 632,

                VL_LOGICAL_NOT = 640,
                VL_LOGICAL_EQUAL = 641,
                VL_LOGICAL_NOT_EQUAL = 642,
                VL_CASE_EQUAL = 643,
                VL_CASE_NOT_EQUAL = 644,
                VL_LOGICAL_AND = 645,
                VL_LOGICAL_OR = 646,

                VL_LT = 647,
                VL_LEFT_ARROW = 648,
                VL_GT = 649,
                VL_GREATER_THAN_OR_EQUALS = 650,
                VL_RIGHT_SHIFT = 651,
                VL_LEFT_SHIFT = 652,
                VL_UNARY = 664,
        
                VL_TASK_NAME = 675,

                VL_ATTRIBUTE_NAME = 677,   
                VL_TYPE_NAME = 678,   
                VL_SUBTYPE_NAME = 679,   
                VL_ENUMERATION_LITERAL = 680,   

                VL_LABEL_NAME = 694,   

                /* single character tokens */
                LBRACKET = 696,
                /// <summary>
                /// The single-character tokens run without gaps from 696 to 710, followed by ERROR
                /// at 711.
                /// </summary>
                RBRACKET = 697,

                COLON = 698,
                PLUS = 699,
                MINUS = 700,
                STAR = 701,
                FSLASH = 702,
                PERCENT = 703,
                QUESTION = 704,
                EQUALS = 705,
                LBRACE = 706,
                RBRACE = 707,
                LPAREN = 708,
                RPAREN = 709,
                COMMA = 710,

                ERROR = 711, /* returned on a lexical error */

                /// <summary>
                /// VL_LOWEST_PREC, 712, is the largest value in the enum.
                /// </summary>
                VL_LOWEST_PREC = 712
        };
        /// <summary>
        /// Specifies what action to take after the TokenNodeProcessor
        /// performs the indicated action.
        /// </summary>
        public enum CyProcessHdlNameAction
        {
            Continue,
            Abort,
            NextEntity,
            // Other names in use.
            kContinue = Continue,
            /// <summary>
            /// kContinue, kAbort and kNextEntity equal the three base values 0, 1 and 2.
            /// </summary>
            kAbort = Abort,
            kNextEntity = NextEntity,
        }

        /// <summary>
        /// Adds a filter check and an in-use check to ICyHdlNameProvider; the in-use check returns
        /// a CyErr and takes a flag for whether a new name is being looked for.
        /// </summary>
        public interface ICyHdlNameExtraProvider : ICyHdlNameProvider
        {
            bool IsNameFiltered(string canonicalName);

            CyErr IsInUseHdlName(string canonicalBaseName, bool lookingForNewName);
        }

        /// <summary>
        /// Declares a CreateDocLocs with the same signature as ICyDocLocCreator without extending
        /// it, so a class that implements both can satisfy both with one method.
        /// </summary>
        public interface ICyUdbExpr
        {
            String Expression { get; }

            IEnumerable<CyDocLoc> CreateDocLocs();
        }

        /// <summary>
        /// Needed by FSM State to access transition expressions.
        /// </summary>
        public interface ICyUdbFsmGraphEdge
        {
            /// <summary>
            /// Edges point to end states and states point to outbound edges, so the two interfaces
            /// form a graph; a walker that does not track visited nodes will loop forever on a
            /// cycle.
            /// </summary>
            IEnumerable<ICyUdbFsmGraphNode> EndStates { get; }
        }

        /// <summary>
        /// Needed by FSM States to access their neighbor states.
        /// </summary>
        public interface ICyUdbFsmGraphNode
        {
            IEnumerable<ICyUdbFsmGraphEdge> OutboundTransitions { get; }
        }

        public interface ICyUdbSignalDecl
        {
            /// <summary>
            /// A sequence of declared signals; callers enumerate it and make no assumption about
            /// its count.
            /// </summary>
            IEnumerable<CyUdbDeclaredSignal> WireDecls { get; }
        }

        /// <summary>
        /// Names are read back as GarreTecName but set through string methods, so setting and
        /// reading a name use different types.
        /// </summary>
        public interface ICyUdbFsmState
        {
            GarreTecName StateName { get; }
            string UniqueId { get; set; }
            void SetStateName(string name);
            bool IsStartState { get; set; }
            GarreTecName UserMachineName { get; }
            void SetUserMachineName(string name);
            GarreTecName DerivedMachineName { get; }
            void SetDerivedMachineName(string name);
            CyUdbExpr ResetCondition { get; set; }
            IEnumerable<CyUdbNamedExpr> Expressions { get; }
            int ExpressionCount { get; }
            void SetExpressions(IEnumerable<CyUdbNamedExpr> exprs);
            string EncodingExpr { get; set; }
            /// <summary>
            /// The order of transition IDs is read as a sequence and replaced as a whole through
            /// SetOutboundTransitionOrder.
            /// </summary>
            IEnumerable<string> OutboundTransitionIdsInOrder { get; }
            void SetOutboundTransitionOrder(IEnumerable<string> outboundTransitionsInOrder);
            bool ShowAssignments { get; set; }
            void PushComplete();
        }

        /// <summary>
        /// Each setting is typed by one of the UDB enums above, so an instruction only holds named
        /// values unless one is cast from an int.
        /// </summary>
        public interface ICyUdbInstruction
        {
            string Comment { get; set; }
            CyUdbSrcA SrcA { get; set; }
            CyUdbSrcB SrcB { get; set; }
            CyUdbCompareConfig CompareConfig { get; set; }
            CyUdbA0WriteSource A0WriteSource { get; set; }
            CyUdbA1WriteSource A1WriteSource { get; set; }
            CyUdbFunction Function { get; set; }
            CyUdbDatapath Datapath { get; }
            CyUdbShift Shift { get; set; }
            String Address { get; set; }
            void PushComplete();
        }

        /// <summary>
        /// The transition condition and its named expressions sit on one object; ExpressionCount is
        /// read separately from the Expressions sequence.
        /// </summary>
        public interface ICyUdbTransition
        {
            CyUdbExpr Transition { get; set; }
            int ExpressionCount { get; }
            IEnumerable<CyUdbNamedExpr> Expressions { get; }
            void SetExpressions(IEnumerable<CyUdbNamedExpr> exprs);
            void PushComplete();
        }

        /// <summary>
        /// Generic over the bit type; SetAllBits takes the bits and a count together, so the whole
        /// set is replaced at once.
        /// </summary>
        public interface ICyUdbCtrlStatReg<T>
        {
            GarreTecName InstName { get; }

            void SetInstName(string name);

            int BitCount { get; }
            IEnumerable<T> Bits { get; }
            void SetAllBits(IEnumerable<T> bits, int count);

            void PushComplete();
        }

        /// <summary>
        /// The reset, enable, load and period are strings, and the TC alias, like the instance
        /// name, is read as GarreTecName but set with a string.
        /// </summary>
        public interface ICyUdbCount7
        {
            GarreTecName InstName { get; }
            void SetInstName(string name);
            String ResetExpression { get; set; }
            String EnableExpression { get; set; }
            String LoadExpression { get; set; }
            String PeriodValueExpr { get; set; }
            GarreTecName TcAlias { get; }
            void SetTcAlias(string tcAlias);
            void PushComplete();
        }

        public interface ICyUdbNamedExpr : ICyUdbExpr
        {
            /// <summary>
            /// Adds a name to ICyUdbExpr, read as GarreTecName and set with a string.
            /// </summary>
            GarreTecName Name { get; }
            void SetName(string name);
        }

        public interface ICyDocLocCreator
        {
            /// <returns>
            ///     A collection of CyDocLocs containing information about the location in an HDL file
            ///     associated with each CyUdbDocLocProvider owned (directly or indirectly) by this
            ///     object. (UDB, FSM, etc).
            /// </returns>
            IEnumerable<CyDocLoc> CreateDocLocs();
        }

        public interface ICyUdbDatapathSubShape
        {
            /// <summary>
            /// Gives the command text for one row, chosen by an int index.
            /// </summary>
            String GetConfigureCommandText(int row);
        }

        /// <summary>
        /// Closes the generic register interface over CyUdbStatusIntBit and adds an interrupt
        /// alias, read and set the same way as the instance name.
        /// </summary>
        public interface ICyUdbStatusIntReg : ICyUdbCtrlStatReg<CyUdbStatusIntBit>
        {
            GarreTecName InterruptAlias { get; }
            void SetInterruptAlias(string name);
        }
    }
}
