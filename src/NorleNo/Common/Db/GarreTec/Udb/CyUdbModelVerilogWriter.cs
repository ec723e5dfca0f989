using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.CodeDom.Compiler;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    // We use 3 spaces to indent verilog and 4 spaces to indent C#

    /// <summary>
    /// Class for writing verilog from a <see cref="CyUdbCgModel"/>.
    /// </summary>
    internal class CyUdbModelVerilogWriter
    {
        #region Constants

        internal const string ZERO = "1'b0";
        internal const string ONE = "1'b1";

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor of <see cref="CyUdbModelVerilogWriter"/>
        /// </summary>
        /// <param name="model">The <see cref="CyUdbModel"/>
        /// that corresponds to this code generator.</param>
        /// <param name="codeGen">The <see cref="CyUdbModelCodeGenerator"/>
        /// that has produced the <see cref="model"/>.</param>
        public CyUdbModelVerilogWriter(CyUdbModel model, CyUdbModelCodeGenerator codeGen)
        {
            m_udbModel = model;
            m_codeGen = codeGen;
            m_alreadyDeclaredSignals = new HashSet<string>();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Writes verilog for the FSMs contained in the <see cref="CyUdbModel"/>.
        /// </summary>
        /// <param name="dst">The generated verilog appends to this file.</param>
        /// <returns>
        /// Whether or not the operation was successful.
        /// </returns>
        internal bool WriteVerilogFsm(IndentedTextWriter dst)
        {
            var stateMachines = m_codeGen.StateMachines;

            foreach (CyUdbCgFsmState state in stateMachines.Keys)
            {
                GarreTecName currentStateVar = state.EffectiveMachineName;

                // FSM output word
                dst.WriteLine("/* ==================== State Machine: {0} ==================== */", currentStateVar);

                var stupidCopyStateName = m_udbModel.CreateAutoNameForCodegen(state.StateName + "_state_logic");
                dst.WriteLine("always @ (posedge clock)");
                dst.WriteLine("begin : {0}", stupidCopyStateName);
                dst.Indent++;

                string resetCond = state.ResetCondition.Expression;
                if (!string.IsNullOrEmpty(resetCond) && resetCond != ZERO)
                {
                    dst.WriteLine("if(({0}) == {1}) // Reset Condition", resetCond, ONE);
                    dst.WriteLine("begin");
                    dst.Indent++;
                    dst.WriteLine("{0} <= {1};", currentStateVar, state.StateName);
                    dst.Indent--;
                    dst.WriteLine("end");
                    dst.WriteLine("else");
                }

                dst.WriteLine("case({0})", currentStateVar);
                dst.Indent++;

                List<CyUdbCgFsmState> stateList = stateMachines[state];
                for (int state_i = 0; state_i < stateList.Count; state_i++)
                {
                    CyUdbCgFsmState fsmState = stateList[state_i];

                    // Print the state's register assignment statements.
                    dst.WriteLine(fsmState.StateName + " : ");
                    dst.WriteLine("begin");
                    dst.Indent++;
                    foreach (ICyUdbNamedExpr resetAssign in fsmState.Expressions)
                    {
                        dst.WriteLine("{0} <= ({1});", resetAssign.Name, CyUdbExpr.Interpolate(resetAssign, m_udbModel));
                    }

                    // Print the transition assignments statement.
                    List<CyUdbCgFsmTransition> outboundTransitions = stateList[state_i].OutboundTransitions;
                    if (outboundTransitions.Count > 0)
                    {
                        bool wroteIf = false;
                        for (int tr_i = 0; tr_i < outboundTransitions.Count; tr_i++)
                        {
                            CyUdbCgFsmTransition fsmTransition = outboundTransitions[tr_i];
                            CyUdbExpr fsmCondition = fsmTransition.Transition;
                            GarreTecName nextStateVar = null;
                            foreach (CyUdbCgFsmState endState in fsmTransition.EndStates)
                            {
                                nextStateVar = endState.StateName;
                                break;
                            }

                            // If condition != "", print the condition.
                            if (CyUdbExpr.Interpolate(fsmCondition, m_udbModel).Value != "")
                            {
                                if (wroteIf)
                                {
                                    dst.Write("else ");
                                }
                                dst.WriteLine("if (( {0} ) == {1})", CyUdbExpr.Interpolate(fsmCondition, m_udbModel), ONE);
                                wroteIf = true;
                                dst.WriteLine("begin");
                                dst.Indent++;
                                dst.WriteLine("{0} <= {1} ;", currentStateVar, nextStateVar);

                                // Print all transition asignments
                                foreach (ICyUdbNamedExpr assign in fsmTransition.Expressions)
                                {
                                    dst.WriteLine("{0} <= ({1}) ;", assign.Name, CyUdbExpr.Interpolate(assign, m_udbModel));
                                }
                                dst.Indent--;
                                dst.WriteLine("end");
                            }
                        }
                    }
                    dst.Indent--;
                    dst.WriteLine("end");
                } // end for state_i

                // Produce the DEFAULT case of the switch statement in verilog
                dst.WriteLine("default :");
                dst.WriteLine("begin");
                dst.Indent++;
                dst.WriteLine("{0} <= {1};", currentStateVar, state.StateName);
                dst.Indent--;
                dst.WriteLine("end");

                dst.Indent--;
                dst.WriteLine("endcase");
                dst.Indent--;
                dst.WriteLine("end");
                dst.WriteLine();
            } // end for states
            return true;
        }

        /// <summary>
        /// Write verilog for one or more "general" finite state machines.  A general state machine
        /// may self-transition on multiple clock cycles, whereas non-general state machines may only
        /// transition to themselves on a single clock cycle (that is, if they are in state A, they cannot
        /// still be in state A.)
        /// </summary>
        /// <param name="dst">The verilog appends to this writer.</param>
        /// <returns>See <see cref="WriteVerilogFsm"/>.</returns>
        internal bool WriteVerilogGeneralFsm(IndentedTextWriter dst)
        {
            // General state machines are written the same way as specific ones.
            return WriteVerilogFsm(dst);
        }

        public bool WriteVerilogComponentItemInsts(IndentedTextWriter dst, TextWriter header,
                                                    CySchematicNetLister netLister)
        {
            // Generate component items.
            header.WriteLine(
                "/* ==================== Include Component Definitions ==================== */");
            header.WriteLine();
            foreach (CyInst inst in m_udbModel.GetComponentInstances(m_codeGen.GetAllEntities(),
                                                                      m_codeGen.BindContext))
            {
                m_codeGen.Host.InsertInst(inst);
                NorleNo.Common.Base.CyErr err = netLister.GenerateModule(header, inst);
                if (err.IsNotOk)
                    return false;
                dst.WriteLine("/* ==================== {0} ==================== */", inst.GetUserGivenName());
                err = netLister.GenerateVerilogForInst(dst, inst);
                if (err.IsNotOk)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Generates the verilog. 
        /// </summary>
        /// <param name="dst">Where the verilog logic is written to.</param>
        /// <param name="header">The header of the verilog that will have all the module declarations
        /// included instances of - already defined items in the UDB</param>
        /// <param name="moduleName">Name of the UDB module.</param>
        /// <param name="netLister">The net lister.</param>
        /// <returns>False if the state machines could not be written.</returns>
        public bool WriteVerilogUdbModule(IndentedTextWriter dst, TextWriter header, string moduleName,
                                  CySchematicNetLister netLister)
        {
            WriteVerilogHeader(header);

            WriteVerilogInputsOutputs(dst, moduleName);
            WriteVerilogParameters(dst);
            WriteVerilogRegistersAndWires(dst);

            // Datapath instances.
            foreach (CyUdbCgDatapath datapath in m_codeGen.Datapaths)
            {
                WriteVerilogDatapathInstance(datapath, dst);
            }

            if (!WriteVerilogGeneralFsm(dst))
            {
                return false;
            }

            if (!WriteVerilogComponentItemInsts(dst, header, netLister))
            {
                return false;
            }

            WriteVerilogTrailer(dst);
            return true;
        }

        private void GenerateDatapathInitConfig(TextWriter dst, string param, uint count, char endChar, Func<int, string> getter)
        {
            // Parameter suffixes run 'a', 'b', 'c'... by byte index, so byte 0 gets "_a". This is
            // only meaningful while count stays within the alphabet.
            char letter = 'a';
            for (var i = 0; i < count; ++i)
            {
                dst.Write(".{0}_{1}( {2} )", param, letter, getter(i));
                if (i < count - 1)
                {
                    dst.Write(", ");
                }
                letter++;
            }
            // A comma separates every pair of entries, so only the caller-supplied endChar closes
            // the group. A ',' lets the next group follow, and a ')' ends the parameter list.
            dst.WriteLine(endChar.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Writes a verilog instantiation of the datapath block.
        /// <param name="dp">The <see cref="CyUdbCgDatapath"/> that has the
        /// datapath configuration and kind, whether it is basic, OA, UM, combo
        /// or counter datapath.</param>
        /// <param name="dst">Generated verilog is written to this writer.</param>
        /// </summary>
        internal void WriteVerilogDatapathInstance(CyUdbCgDatapath dp, IndentedTextWriter dst)
        {
            // ~ Gives a header for the instance of this datapath
            dst.WriteLine(
                "/* ==================== {0} (Width: {1}) Instantiation ==================== */",
                dp.InstName, dp.Width);

            // Write datapath configuration parameter(s)

            List<GarreTecName> configNames;
            WriteVerilogDatapathConfigurationParameter(dp, dst, out configNames);

            dst.WriteLine("cy_privono3_dp{0} #(", dp.Width);

            // Init: A0_init, A1_init, D0_init, D1_init and Cy_dpconfig
            dst.Indent++;

            // Integer division, so a 16-bit datapath gives 2 and one entry per byte in every init
            // group. A width below 8 gives 0, and then each group writes only its end character.
            uint byteWidth = dp.Width / 8;

            // Cy_dpconfig, d0_init, d1_init, a0_init, a1_init
            GenerateDatapathInitConfig(dst, "cy_dpconfig", byteWidth, ',', (i) => configNames[i].CanonicalName);
            // Each init group takes its bytes in index order starting at byte 0. With GetByte as
            // the source, "_a" carries byte 0.
            GenerateDatapathInitConfig(dst, "d0_init", byteWidth, ',', (i) => dp.D0InitValue.GetByte(i).ToString(CyVerilogInt.CyFormat.Bin));
            GenerateDatapathInitConfig(dst, "d1_init", byteWidth, ',', (i) => dp.D1InitValue.GetByte(i).ToString(CyVerilogInt.CyFormat.Bin));
            GenerateDatapathInitConfig(dst, "a0_init", byteWidth, ',', (i) => dp.A0InitValue.GetByte(i).ToString(CyVerilogInt.CyFormat.Bin));
            // The ')' here closes the #( parameter list opened above, so the instance name can
            // follow directly.
            GenerateDatapathInitConfig(dst, "a1_init", byteWidth, ')', (i) => dp.A1InitValue.GetByte(i).ToString(CyVerilogInt.CyFormat.Bin));                       // The last one, no comma, just paren to begin instance

            dst.WriteLine("{0}(", dp.InstName);
            dst.Indent++;
            foreach (var uutToWire in dp.InputWireNames)
            {
                // Port names are the lower-cased enum names. The enum member names must therefore
                // match the datapath primitive's port names.
                string uutInput = uutToWire.Key.ToString().ToLower();
                GarreTecName wireInput = uutToWire.Value;
                // Every input port line ends with a comma, because output ports always follow in
                // the same port list.
                dst.WriteLine(string.Format(".{0}( {1} ),", uutInput, wireInput));
            }

            int count = 0;
            foreach (KeyValuePair<CyUdbDpOutputItem, List<GarreTecName>> uutToWires in dp.OutputWireNames)
            {
                CyUdbDpOutputItem uutOutput = uutToWires.Key;
                List<GarreTecName> wire = uutToWires.Value;
                // NONE is skipped, but it still counts toward OutputWireNames.Count below. If NONE
                // were a key, the last real port would keep a trailing comma.
                if (uutOutput == CyUdbDpOutputItem.NONE)
                    continue;

                string uutOut = uutOutput.ToString().ToLower();

                // No wires connected to the dp output   
                string wireOut;
                if (wire == null)
                {
                    // An output left null by PopulateDatapathWireNames is written as an empty
                    // connection, ".port(  )".
                    wireOut = string.Empty;
                }
                else
                {
                    // The wire list is stored with byte 0 first. Verilog concatenation puts its
                    // most significant element first, so the list is reversed. For example, [w0,
                    // w1] becomes "{ w1, w0 }".
                    var revWires = new string[wire.Count];
                    for (int i = 0; i < wire.Count; ++i)
                    {
                        revWires[i] = wire[wire.Count - 1 - i].CanonicalName;
                    }
                    wireOut = string.Join(", ", revWires);

                    // A single wire is written without braces. Only multi-byte outputs need
                    // concatenation.
                    if (wire.Count > 1)
                    {
                        wireOut = String.Format("{{ {0} }}", wireOut);
                    }
                }

                dst.Write(".{0}( {1} )", uutOut, wireOut);

                // The comma rule depends on the dictionary's enumeration order matching the order
                // of count, which is incremented only for entries that are written.
                if (count < dp.OutputWireNames.Count - 1)
                {
                    dst.Write(", ");
                }
                dst.WriteLine();
                ++count;
            }
            dst.Indent--;
            dst.WriteLine(");");
            dst.Indent--;
            dst.WriteLine();
        }

        #endregion

        #region Private methods

        private static string FormatDecl(string type, GarreTecName name)
        {
            // The slice suffix, such as a bit range, goes before the base name, giving "input wire
            // [3:0] name" instead of "input wire name".
            string sliceSuffix = name.Suffix;
            if (!String.IsNullOrEmpty(sliceSuffix))
            {
                sliceSuffix += " ";
            }
            return type + " " + sliceSuffix + name.BaseName;
        }

        /// <summary>
        /// Writes the Verilog input and output declarations.
        /// </summary>
        /// <param name="dst">Generated verilog text is written 
        /// to this writer.</param>
        /// <param name="moduleName">Name for module.</param>
        internal void WriteVerilogInputsOutputs(IndentedTextWriter dst, string moduleName)
        {
            // Auto/Assign a name for the UDB, we need one!
            if (moduleName == null || String.IsNullOrEmpty(moduleName))
            {
                moduleName = m_udbModel.CreateAutoNameForCodegen("udbComponent").CanonicalName;
            }

            dst.WriteLine("module " + moduleName + " (");
            dst.Indent++;

            var declarations = new List<string>();
            // Format: INPUT/OUTPUT WIRE <sliceSuffix><portBaseName>
            foreach (CyUdbCgInput input in m_codeGen.Inputs)
            {
                // Port names are recorded here so that WriteVerilogRegistersAndWires skips
                // redeclaring them as reg or wire. This method must therefore run before that one.
                m_alreadyDeclaredSignals.Add(input.Name.BaseName);
                declarations.Add(FormatDecl("input wire", input.Name));
            }
            foreach (CyUdbCgOutput output in m_codeGen.Outputs)
            {
                m_alreadyDeclaredSignals.Add(output.Name.BaseName);
                declarations.Add(FormatDecl("output wire", output.Name));
            }

            // A comma goes after every port except the last, because Verilog rejects a trailing
            // comma in the port list.
            for (int i = 0; i < declarations.Count; i++)
            {
                dst.Write(declarations[i]);
                if (i < declarations.Count - 1)
                {
                    dst.WriteLine(", ");
                }
                else
                {
                    dst.WriteLine();
                }
            }
            dst.Indent--;
            dst.WriteLine(");");
            dst.WriteLine();
        }

        /// <summary>
        /// Writes the Verilog parameter declarations.
        /// </summary>
        /// <param name="dst">Generated verilog text is written 
        /// to this writer.</param>
        public void WriteVerilogParameters(IndentedTextWriter dst)
        {
            // Parameters are indented one level deeper than the module header, and the indent is
            // restored on exit whatever the number of parameters.
            dst.Indent++;
            var hwParamDefs = m_udbModel.GetHwParamDefs();
            bool haveParams = false;
            foreach (CyParamDef param in hwParamDefs)
            {
                haveParams = true;
                string paramName = param.CanonicalName;
                String paramVal = CyParam.GetVerilogValue(param, m_codeGen.BindContext.AggTypeMgr);
                dst.WriteLine("parameter {0} = {1};", paramName, paramVal);   // Use defaults for value at this point.
            }
            // A blank separator line is written only when at least one parameter was written.
            if (haveParams)
            {
                dst.WriteLine();
            }
            dst.Indent--;
        }

        /// <summary>
        /// Writes the Verilog register and wire declarations.
        /// </summary>
        /// <param name="dst">Generated verilog text is written 
        /// to this writer.</param>
        internal void WriteVerilogRegistersAndWires(IndentedTextWriter dst)
        {
            dst.WriteLine("/* ==================== Wire and Register Declarations ==================== */");

            // These actually have unique wire names, so they don't do any harm to call before we write out the wire declarations
            GenerateUniqueWireNames();

            // Support for ==> wire myWire1, myWire2, myWire3; <== type of declarations.
            // The keys are the wire names, mapped to the number of bits needed for the declaration.
            var declNameCounts = new Dictionary<string, int>();
            // Keeps track of the varaible types for declarations.
            var declTypes = new Dictionary<string, CyUdbSignalType>();
            // List of non-localparam signals with an assignment, written after the declarations.
            var wireAssignments = new List<CyUdbDeclaredSignal>();

            // All entities that have a wire should be iterated over and asked for their wire names
            IEnumerable<ICyUdbSignalDecl> signalDecls = CyUdbModel.FilterForType<ICyUdbSignalDecl>(m_codeGen.GetAllEntities());
            foreach (var sign in signalDecls)
            {
                foreach (var signal in sign.WireDecls)
                {
                    string declString;
                    string declName = signal.Name.BaseName;
                    // signal.Assignment may be null.

                    // All localparams should be declared now.
                    if (signal.SignalType == CyUdbSignalType.LOCALPARAM)
                    {
                        declString = FormatDecl(signal.SignalType.ToString().ToLower(), signal.Name);
                        dst.WriteLine(string.Format("{0} = {1};", declString, signal.Assignment));
                        continue;
                    }

                    // Keep track of the maximum names.
                    int currentSize;
                    if (!declNameCounts.TryGetValue(declName, out currentSize))
                    {
                        currentSize = 0;
                    }

                    // This is a bit funky to follow... 
                    // Index numbers are zero based, so add 1.
                    int prospectiveMaxIndex = signal.Name.MaxIndex + 1;

                    // Populate new value.
                    declNameCounts[declName] = Math.Max(currentSize, prospectiveMaxIndex);

                    // Deal with a signal name maybe being declared with conflicting wire types, use a REG *only* for safety.
                    CyUdbSignalType prospectiveType;
                    // When one name is declared with two different signal types, it falls back to
                    // REG. A third declaration that matches the latest stored type overwrites it
                    // again.
                    if (declTypes.TryGetValue(declName, out prospectiveType) &&
                        (prospectiveType != signal.SignalType))
                    {
                        declTypes[declName] = CyUdbSignalType.REG;
                    }
                    else
                    {
                        declTypes[declName] = signal.SignalType;
                    }

                    // The LOCALPARAM check is always true here, because localparams took the
                    // continue above.
                    if (!String.IsNullOrEmpty(signal.Assignment) && (signal.SignalType != CyUdbSignalType.LOCALPARAM))
                    {
                        wireAssignments.Add(signal);
                    }
                }
            }

            // Final list of declarations to print out.
            foreach (var pair in declNameCounts)
            {
                string name = pair.Key;
                int count = pair.Value;
                // Ports and names written by an earlier call are not declared again. Adding the
                // name makes every later call skip it as well.
                if (m_alreadyDeclaredSignals.Contains(name))
                {
                    continue;
                }
                m_alreadyDeclaredSignals.Add(name);
                // This is going to be reg or wire since Localparams are handled and already forgotten
                // at this point since they needed to already be declared.
                var signalType = declTypes[name];
                dst.Write(signalType.ToString().ToLowerInvariant());
                dst.Write(" ");
                // A one-bit signal gets no range. A count of 4 writes "[3:0]".
                if (count > 1)
                {
                    dst.Write(" [{0}:0] ", count - 1);
                }
                dst.Write(name);
                dst.WriteLine(";");
            }

            dst.WriteLine();

            dst.WriteLine("/* ==================== Assignment of Combinatorial Variables ==================== */");

            // Print the assignments for the WIRE/etc (non-register) variables and figure out what registers need to exist.
            ISet<CyUdbDeclaredSignal> registerVariableAssignments = new HashSet<CyUdbDeclaredSignal>();
            foreach (CyUdbDeclaredSignal wireElem in wireAssignments)
            {
                // The merged type decides the assignment form. A name demoted to REG, even one
                // declared as a wire, gets a clocked "<=" assignment instead of a continuous
                // "assign".
                var assignType = declTypes[wireElem.Name.BaseName];
                if (assignType == CyUdbSignalType.WIRE)
                {
                    dst.Write("assign ");
                    dst.WriteLine("{0} = ({1});", wireElem.Name, wireElem.Assignment);
                }
                else
                {
                    registerVariableAssignments.Add(wireElem);
                }
            }

            // Print the assignments for the registered variables, such as statuses used immediately and need to be registered.
            if (registerVariableAssignments.Count > 0)
            {
                dst.WriteLine();
                dst.WriteLine("/* ==================== Assignment of Registered Variables ==================== */");
                dst.WriteLine("always @ (posedge clock)");
                dst.WriteLine("begin : {0}", m_udbModel.CreateAutoNameForCodegen("register_assignments"));
                dst.Indent++;
                foreach (CyUdbDeclaredSignal regElem in registerVariableAssignments)
                {
                    dst.WriteLine("{0} <= ({1});", regElem.Name, regElem.Assignment);
                }
                dst.Indent--;
                dst.WriteLine("end");
            }

            // Add a new line.
            dst.WriteLine();
        }

        /// <summary>
        /// This method iterates over the UDB entities that do not use CyUdbModel.GenWire()
        /// in order to populate WireName fields before the UDB entities that do are
        /// asked for their names for outputs.
        /// </summary>
        private void GenerateUniqueWireNames()
        {
            // Status register bits have unique names normally
            foreach (CyUdbCgStatusReg status in m_codeGen.StatusRegs)
            {
                // Status bit i is named "<inst>_status<i>". CreateAutoNameForCodegen is relied on
                // to keep the result unique across the model.
                for (int i = 0; i < status.BitCount; i++)
                {
                    CyUdbCgStatusBit bit = status.GetStatusBit(i);
                    bit.WireName = m_udbModel.CreateAutoNameForCodegen(status.InstName + "_status" + i);
                }
            }
            // Status<int> register bits have unique names normally
            foreach (CyUdbCgStatusIntReg status in m_codeGen.StatusIntRegs)
            {
                for (var i = 0; i < status.BitCount; i++)
                {
                    CyUdbCgStatusBit bit = status.GetStatusBit(i);
                    bit.WireName = m_udbModel.CreateAutoNameForCodegen(status.InstName + "_status" + i.ToString(CultureInfo.InvariantCulture));
                }
            }

            // Count7s have input wires that have to connect to datapath output
            // wires so they need to be pre-created. Count7s do not contain any
            // other UDB primitives.
            foreach (CyUdbCgCount7 count7 in m_codeGen.Count7s)
            {
                count7.EnWireName = m_udbModel.CreateAutoNameForCodegen(count7.InstName + "_en");
                count7.LoadWireName = m_udbModel.CreateAutoNameForCodegen(count7.InstName + "_load");
                count7.ResetWireName = m_udbModel.CreateAutoNameForCodegen(count7.InstName + "_reset");
                // The count wire is created with 7, unlike the other Count7 wires that are created
                // with one argument.
                count7.CountWireName = m_udbModel.CreateAutoNameForCodegen(count7.InstName + "_count", 7);
            }

            // Datapaths have inputs that connect to outputs of other datapaths
            // , so we need to pre-create their wire names so outputs are not
            // associated with inputs
            PopulateDatapathWireNames();
        }

        /// <summary>
        /// Create the wires the datapath people and populate the dictionaries inside of the datapath
        /// objects for printing later.  Delegated to a method for testability.
        /// </summary>
        internal void PopulateDatapathWireNames()
        {
            foreach (CyUdbCgDatapath datapath in m_codeGen.Datapaths)
            {
                // Generate and assign the wire names for the datapath inputs/CLK/select vector.
                // Don't need to generate CLOCK wire, just use CLOCK output of UDB.
                foreach (CyUdbDatapath.CyDatapathInput dpInput in Enum.GetValues(typeof(CyUdbDatapath.CyDatapathInput)))
                {
                    string lower = dpInput.ToString().ToLower();
                    GarreTecName wireName = m_udbModel.CreateAutoNameForCodegen(datapath.InstName + "_" + lower);
                    datapath.InputWireNames[dpInput] = wireName;
                }

                // All datapaths require a clock
                datapath.InputWireNames[CyUdbDatapath.CyDatapathInput.CLK] = CyUdbModel.CLOCK_NAME;

                // The select wire names must be unique.
                datapath.InputWireNames[CyUdbDatapath.CyDatapathInput.CS_ADDR] =
                    new GarreTecName(m_udbModel.CreateAutoNameForCodegen(datapath.InstName + "_select"));

                // First, null fill all of the dp output mappings and configurations so we will notice if
                // some muxed output condition combining issue occured.
                foreach (CyUdbDpOutputItem lookupOutput in Enum.GetValues(typeof(CyUdbDpOutputItem)))
                {
                    if (lookupOutput == CyUdbDpOutputItem.NONE)
                        continue;

                    // Set to null initially, the writer would first post a problem with the
                    // output connections!
                    datapath.OutputWireNames[lookupOutput] = null;
                }

                // Generate and assign the wire names for the out U1 dp outputs
                // Proper dp output wire names are 0 .. N, where N = bits / 8
                // Special dp output wire names are only single (smaller than a byte)
                // and are populated based off of condition wire names.
                foreach (CyUdbDpOutput output in datapath.Conditions)
                {
                    GarreTecName outName = output.OutputName;
                    CyUdbDpOutputItem outItem = output.DpOutput;

                    if (outItem == CyUdbDpOutputItem.NONE)
                        continue;

                    // A later condition on the same output replaces the list from an earlier one.
                    datapath.OutputWireNames[outItem] = new List<GarreTecName>();
                    int outIndex = datapath.GetIndexForOutput(outItem);
                    uint maxIndex = datapath.Width / 8;
                    // There is one wire per byte. The condition's own name sits at the index
                    // reported by GetIndexForOutput, and the others get "<inst>_<output>_<i+1>".
                    // For example, a 24-bit datapath with outIndex 2 gives [x_1, x_2, outName].
                    for (int i = 0; i < maxIndex; ++i)
                    {
                        if (i == outIndex)
                        {
                            datapath.OutputWireNames[outItem].Add(outName);
                        }
                        else
                        {
                            string baseName = outItem.ToString().ToLower() + "_" +
                                              (i + 1);
                            GarreTecName wireName = m_udbModel.CreateAutoNameForCodegen(datapath.InstName + "_" + baseName);
                            datapath.OutputWireNames[outItem].Add(wireName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the Verilog datapath block configuration parameters to the <see cref="dst"/> TextWriter.
        /// </summary>
        /// <param name="datapath">The datapath for which the configuration is written.</param>
        /// <param name="dst">Generated verilog text is written 
        /// to this writer.</param>
        /// <param name="configNames">Populated with names of the configuration parameters for the datapath in
        /// verilog.</param>
        internal void WriteVerilogDatapathConfigurationParameter(CyUdbCgDatapath datapath, IndentedTextWriter dst,
                                                                 out List<GarreTecName> configNames)
        {
            configNames = new List<GarreTecName>();
            // Write one init parameter for every byte in the datapath (Width).  Index 0 references the LSB.
            uint byteWidth = datapath.Width / 8;
            // One configuration parameter is written per byte, and byte 0 is the least
            // significant. Each parameter repeats the full instruction list followed by that
            // byte's mask and control words.
            for (int i = 0; i < byteWidth; i++)
            {
                GarreTecName configName = m_udbModel.CreateAutoNameForCodegen(datapath.InstName + "_dpconfig" + i.ToString(CultureInfo.InvariantCulture));
                configNames.Add(configName);
                dst.WriteLine("parameter " + configName + " = ");
                dst.WriteLine("{");
                dst.Indent++;

                // Write out the DP instructions.
                WriteDPInstructions(datapath, dst);

                // Write amask, then 8 bits of 0s for CFG9.
                string amask = datapath.Amask.GetByte(i).ToString(CyVerilogInt.CyFormat.Hex);
                dst.Write(amask);
                dst.WriteLine(", 8'h00, /* CFG9 */");

                // Write the cmask enables
                string cmask0 = datapath.Cmask0.GetByte(i).ToString(CyVerilogInt.CyFormat.Hex);
                string cmask1 = datapath.Cmask1.GetByte(i).ToString(CyVerilogInt.CyFormat.Hex);
                dst.WriteLine("{0}, {1}, /* CFG11-10 */", cmask1, cmask0);

                // Write SCCTL 6..0, lowest byte is sccr0 (SCCTL[6]).
                bool chained = i != 0;
                // With a single byte, chained is false and lastByte is true on the same pass.
                bool lastByte = (i == (byteWidth - 1));
                // SC register 6 must be written before SC register 7, because together they form
                // the CFG13-12 and CFG15-14 words in order.
                WriteScReg6(datapath, dst, chained, lastByte);
                WriteScReg7(datapath, dst, chained, lastByte);

                // Shift_out MUX select.  Can end up as MSB or LSB.
                //16: CY_SCCTL1_OUT_MUX_AND_ZERO ~ 0
                dst.Write("3'b000, ");

                // Write value of f0sync_mode
                dst.Write(datapath.FifoSyncMode != CyUdbDpFifoSyncMode.NONE ?
                          "`SC_FIFO_SYNC__ADD, " : "`SC_FIFO_SYNC_NONE, ");

                //10-9: CY_SCCTL_FIFO1_MUX_DYN_OF / CY_SCCTL_FIFO1_MUX__ALU|BUS ~ 2'b00
                dst.Write("2'b000, ");

                //8: CY_SCCTL_FIFO1_MUX_DYN_OF
                dst.Write("`SC_FIFO1_DYN_OF, ");

                //7: CY_SCCTL_FIFO0_MUX_DYN_OF
                dst.Write("`SC_FIFO0_DYN_OF, ");

                //6: CY_SCCTL_INT_FIFO1_INVERT_CLOCK
                dst.Write(datapath.F1InvertClock ? "`SC_FIFO_CLK1_NEG, " : "`SC_FIFO_CLK1_POS, ");

                //5: CY_SCCTL_INT_FIFO0_INVERT_CLOCK
                dst.Write(datapath.F0InvertClock ? "`SC_FIFO_CLK0_NEG, " : "`SC_FIFO_CLK0_POS, ");

                //4: CY_SCCTL_FIFO_SYNC_MODE ~ FAST/SYN
                dst.Write(datapath.FifoFast ? "`SC_FIFO_CLK_BUS, " : "`SC_FIFO_CLK__DP, ");

                //3: CY_SCCTL_FIFO_CAP_MODE ~ Capturing on Level/Edge
                dst.Write(datapath.FifoCap ? "`SC_FIFO_CAP_FX, " : "`SC_FIFO_CAP_AX, ");

                //2: CY_SCCTL_FIFO_SYNC_MODE ~ FAST/SYN
                dst.Write(datapath.FifoEdge ? "`SC_FIFO__EDGE, " : "`SC_FIFO_LEVEL, ");

                //1: CY_SCCTL_FIFO_SYNC_MODE ~ FAST/SYN
                dst.Write(datapath.FifoSyncMode == CyUdbDpFifoSyncMode.DOUBLE_SYNC ? "`SC_FIFO_ASYNC, " : "`SC_FIFO__SYNC, ");

                //0: CY_SCCTL_CRC_MODE ~ Enable/Disable CRC Mode 
                dst.Write("`SC_EXTCRC_DSBL, ");

                //16-17: CY_SCCTL_WRK16CAT_MODE ~ Use/Don't use aux carry chaining
                dst.WriteLine("`SC_WRK16CAT_DSBL /* CFG17-16 */");

                // Closing brace for array initializer (C#'ism LiterralArray)
                dst.Indent--;
                dst.WriteLine("};");
            }
        }

        /// <summary>
        /// SCCTL Register 7 Writer.
        /// </summary>
        /// <param name="datapath">The <see cref="CyUdbCgDatapath"/> which
        /// indicates which datapath configuration to look up into.</param>
        /// <param name="dst">Generated verilog is appended to this writer.</param>
        /// <param name="chained">Is the Datapath chained?</param>
        /// <param name="last">Is this the last chunk?</param>
        private static void WriteScReg7(CyUdbCgDatapath datapath, IndentedTextWriter dst, bool chained, bool last)
        {
            // 28: CY_SCCTL1_A0_SOURCE_MUX ~ Select between A0_BUS or A0_ACC
            dst.Write("`SC_A0_SRC_ACC, ");

            // 27: CY_SCCTL1_A1_SOURCE_MUX ~ Select between A1_BUS or A1_MSB
            dst.Write(datapath.ShiftOutIsLeft ? "`SC_SHIFT_SL, " : "`SC_SHIFT_SR, ");

            // 26: CY_SCCTL1_ALUOUT_MUX ~ To STATUS_REG or SHIFTOUT
            dst.Write("{0}, ", ZERO);

            // 25: CY_SCCTL1_SHIFT_RIGHT_MUX ~ Select between SHIFT_MSB or A0_ACC
            if (datapath.RightShiftIsArithmetic && last != false)
            {
                dst.Write("`SC_SR_SRC_MSB, ");
            }
            else
            {
                dst.Write("`SC_SR_SRC_REG, ");
            }

            if (datapath.F1UsedAsOutput)
            {
                //24-23: CY_SCCTL1_FIFO1_DATA_SRC_MUX ~ Read From FIFO(0..2)
                CyUdbFifoWriteSource wtsrc = datapath.F1WriteTriggerSrc;
                if (wtsrc == CyUdbFifoWriteSource.A0)
                {
                    dst.Write("`SC_FIFO1__A0, ");
                }
                else if (wtsrc == CyUdbFifoWriteSource.A1)
                {
                    dst.Write("`SC_FIFO1__A1, ");
                }
                else
                {
                    dst.Write("`SC_FIFO1_ALU, ");
                }
            }
            else
            {
                //24-23: CY_SCCTL1_FIFO1_DATA_SRC_MUX ~ Read From FIFO(0..2)
                dst.Write("`SC_FIFO1_BUS, ");
            }

            if (datapath.F0UsedAsOutput)
            {
                //22-21: CY_SCCTL1_FIFO0_DATA_SRC_MUX ~ Read From FIFO(0..2)
                CyUdbFifoWriteSource writeSrc = datapath.F0WriteTriggerSrc;
                if (writeSrc == CyUdbFifoWriteSource.A0)
                {
                    dst.Write("`SC_FIFO0__A0, ");
                }
                else if (writeSrc == CyUdbFifoWriteSource.A1)
                {
                    dst.Write("`SC_FIFO0__A1, ");
                }
                else
                {
                    dst.Write("`SC_FIFO0_ALU, ");
                }
            }
            else
            {
                //22-21: CY_SCCTL1_FIFO0_DATA_SRC_MUX ~ Read From FIFO(0..2)
                dst.Write("`SC_FIFO0_BUS, ");
            }

            //19: CY_SCCTL1_MSB_ENABLE ~ MSB Direction control
            if (last)
            {
                dst.Write("`SC_MSB_ENBL, `SC_MSB_BIT{0}, ", datapath.MsbOffset);
            }
            else
            {
                dst.Write("`SC_MSB_DSBL, `SC_MSB_BIT0, ");
            }

            // 2-0: Flag Enables (Disabled)
            string cnfg = chained ? "CHNED" : "NOCHN";
            dst.WriteLine("`SC_MSB_{0}, `SC_FB_{0}, `SC_CMP1_{0}, `SC_CMP0_{0}, /* CFG15-14 */", cnfg);
        }

        /// <summary>
        /// SCCTL Register 6 Writer.
        /// </summary>
        /// <param name="datapath">The <see cref="CyUdbCgDatapath"/> which
        /// indicates which datapath configuration to look up into.</param>
        /// <param name="dst">Generated verilog is appended to this writer.</param>
        /// <param name="chained">Is the Datapath chained?</param>
        /// <param name="last">Is this the last chunk?</param>
        private static void WriteScReg6(CyUdbCgDatapath datapath, IndentedTextWriter dst, bool chained, bool last)
        {
            // 31: CY_SCCTL0_NEXT_CMPB_MASK ~ Enable/Disable NEXT_CMPA_MASK_REG
            dst.Write("`SC_CMPB_{0}, ", datapath.CompSelConfigB);

            // 30: CY_SCCTL0_NEXT_CMPA_MASK ~ Enable/Disable NEXT_CMPA_MASK_REG
            dst.Write("`SC_CMPA_{0}, ", datapath.CompSelConfigA);

            // 29: CY_SCCTL0_CI_B ~ Chain in from MSB

            // 28: CY_SCCTL0_CI_A ~ Chain in from MSB
            //
            // 29,28:
            // CY_SCCTL0_CI_A{CY_SCCTL0_CI_B} ~ Arithmetic ~ Chain in from MSB ~ FROM_ALU or FROM_ALU.
            string config = chained ? "CHAIN" : "ARITH";
            dst.Write("`SC_CI_B_{0}, `SC_CI_A_{0}, ", config);

            // 27 :CY_SCCTL0_NEXT_CMP1_MASK ~ Enabled or Disabled mask.
            dst.Write(datapath.Cmask1Enabled ? "`SC_C1_MASK_ENBL, " : "`SC_C1_MASK_DSBL, ");

            // 26 :CY_SCCTL0_CMP0_MASK ~ Enabled or Disabled mask.
            dst.Write(datapath.Cmask0Enabled ? "`SC_C0_MASK_ENBL, " : "`SC_C0_MASK_DSBL, ");

            // 25 :CY_SCCTL0_A_Mask ~ Enabled or Disabled mask.
            dst.Write(datapath.AmaskEnabled ? "`SC_A_MASK_ENBL, " : "`SC_A_MASK_DSBL, ");

            // 24 :CY_SCCTL0_DEFSI ~ Enabled or Disabled mask.
            dst.Write(datapath.DefaultShiftInIs0 ? "`SC_DEF_SI_0, " : "`SC_DEF_SI_1, ");

            // 23,22:CY_SCCTL0_SI_B|A~ Selects Shift-In ~ Case Analysis - Case I (CY_SC_SHIFT_SL).
            var siSelB = GetSiSelVal(datapath.ShiftCfgB, chained, last);
            var siSelA = GetSiSelVal(datapath.ShiftCfgA, chained, last);
            dst.Write("`SC_SI_B_{0}, `SC_SI_A_{1}, ", siSelB, siSelA);
            dst.WriteLine("/* CFG13-12 */");
        }

        /// <summary>
        /// Helper method that returns the one of {Chained, A or B configuration} that
        /// is written to the shift-in (SI) bits (22-23) of SCCTL reg1 (ctl7, SCReg7, etc)
        /// </summary>
        /// <param name="cfg">Shift configurations</param>
        /// <param name="chained">Is the datapath chained?</param>
        /// <param name="last">Is this the last chunk?</param>
        /// <returns>
        /// <see cref="CyUdbShiftInSel.A" />, <see cref="CyUdbShiftInSel.B" /> or <see cref="CyUdbShiftInSel.CHAIN" />
        /// based on the conditions under which A, B or Chain are chosen.
        /// </returns>
        private static CyUdbShiftInSel GetSiSelVal(CyUdbShiftCfg cfg, bool chained, bool last)
        {
            // Only the unchained byte 0 takes the configured shift-in for a left shift. Only the
            // top byte takes it for a right shift. Every other byte takes shift-in from the chain.
            // A single-byte datapath satisfies both cases.
            bool isOA = !chained;
            if ((cfg.Direction == CyUdbShiftDir.OP___SL && isOA) ||
                (cfg.Direction == CyUdbShiftDir.OP___SR && last))
            {
                return cfg.SISel;
            }
            return CyUdbShiftInSel.CHAIN;
        }

        /// <summary>
        /// Write out the instructions given a datapath and a place to write them.
        /// </summary>
        /// <param name="datapath">The <see cref="CyUdbCgDatapath"/> which
        /// indicates which datapath configuration to look up into.</param>
        /// <param name="dst">Generated verilog text is written 
        /// to this writer.</param>
        private static void WriteDPInstructions(CyUdbCgDatapath datapath, IndentedTextWriter dst)
        {
            for (int i = 0; i < datapath.InstructionCount; i++)
            {
                CyUdbInstruction instr = datapath.GetInstruction(i);

                dst.Write("`CS_ALU_{0}, ", instr.Function);
                dst.Write("`CS_SRCA_{0}, ", instr.SrcA);
                dst.Write("`CS_SRCB_{0}, ", instr.SrcB);

                string shift;
                switch (instr.Shift)
                {
                    // The shift field resolves a config selection to that configuration's
                    // direction name. Any other value is written by its own enum name.
                    case CyUdbShift.SEL_CFGA:
                        {
                            shift = datapath.ShiftCfgA.Direction.ToString();
                            break;
                        }
                    case CyUdbShift.SEL_CFGB:
                        {
                            shift = datapath.ShiftCfgB.Direction.ToString();
                            break;
                        }
                    default:
                        {
                            shift = instr.Shift.ToString();
                            break;
                        }
                }
                dst.Write("`CS_SHFT_{0}, ", shift);

                dst.Write("`CS_A0_{0}, ", instr.A0WriteSource);
                dst.Write("`CS_A1_{0}, ", instr.A1WriteSource);

                // Requires more flexibility so disable XI type from expressing itself ~ disable/FIFO Feedback (required for correct N-Way loop operations);
                dst.Write("`CS_FEEDBACK_DSBL, ");

                // 14:
                dst.Write("`CS_CI_SEL_CFGA, ");

                // 13..12:
                string srcA;
                // The shift-in selector names the chosen configuration, and it defaults to
                // configuration A when the instruction does not select one.
                switch (instr.Shift)
                {
                    case CyUdbShift.SEL_CFGA:
                    case CyUdbShift.SEL_CFGB:
                        srcA = instr.Shift.ToString();
                        break;
                    default:
                        srcA = CyUdbShift.SEL_CFGA.ToString();
                        break;
                }
                dst.Write("`CS_SI_{0}, ", srcA);

                //8..11
                dst.Write("`CS_CMP_SEL_{0}, ", instr.CompareConfig);

                // Print out the comment.
                dst.WriteLine(" /*CFGRAM{0}: {1} */", i, instr.Comment);
            } // end for instructions
        }

        /// <summary>
        /// Writes a verilog footer.
        /// </summary>
        /// <param name="dst">Generated verilog text is written 
        /// to this writer.</param>
        internal void WriteVerilogTrailer(IndentedTextWriter dst)
        {
            dst.WriteLine("endmodule");
        }

        /// <summary>
        /// Attaches a header, if present.
        /// </summary>
        /// <param name="dst">Generated verilog text is written 
        /// to this writer.</param>
        internal void WriteVerilogHeader(TextWriter dst)
        {
            // This include directive is needed to compile the DP_* parameters.
            // Hopefully this goes in the file *after* generating all the configuration
            dst.WriteLine("`include \"galdenia.v\"");
        }

        #endregion

        #region Fields

        private readonly CyUdbModel m_udbModel;
        private readonly CyUdbModelCodeGenerator m_codeGen;
        private readonly ISet<string> m_alreadyDeclaredSignals;

        #endregion
    } // class CyUdbModelVerilogWriter
} // namespace NorleNo.Common.Db.GarreTec.Udb
