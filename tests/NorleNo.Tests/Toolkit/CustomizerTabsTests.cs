using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.TabStrip;
using AlviRex.NorleNo.cy_logic_gate_customizer;
using NorleNo.Common.Db.GarreTec;
using NorleNo.Common.ProjMgmt.Customizer;
using NorleNo.Common.ProjMgmt.Library;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;
using NorleNo.Gde.Schematic;
using NorleNo.Tests.Shell;
using NorleNo.Toolkit;
using NorleNo.Toolkit.TableView_v1;
using NorleNo.Toolkit.TerminalControl_v1;
using Xunit;

namespace NorleNo.Tests.Toolkit
{
    /// <summary>
    /// What a logic-gate component ships as its customizer library: the one class marked as its
    /// customizer. It opens the pin-mode tab of the toolkit and a default page, and writes the
    /// gate's Verilog.
    /// </summary>
    [CyCompDevCustomizer]
    public class XorGateCustomizer : ICyParamEditHook_v1, ICyVerilogCustomize_v1
    {
        public CyCompDevParamEditorMode GetEditorMode() { return CyCompDevParamEditorMode.COMPLETE; }
        public bool EditParamsOnDrop { get { return false; } }

        public DialogResult EditParams(ICyInstEdit_v1 edit, ICyTerminalQuery_v1 termQuery, ICyExpressMgr_v1 mgr)
        {
            ICyTabbedParamEditor editor = edit.CreateTabbedParamEditor();
            var pins = new CyTerminalControl_v1(edit);
            pins.Other = new[] { new CyTermControlRow_v1("en", "Enable", "Gates the output", new[] { CyTermMode_v1.Schematic, CyTermMode_v1.Unused }) };
            editor.AddCustomPage("Connections", pins, (e, p) => { }, "Connections");
            editor.AddDefaultPage("Basic", "Basic");
            return editor.ShowDialog();
        }

        public CyCustErr CustomizeVerilog(ICyInstQuery_v1 query, ICyTerminalQuery_v1 termQuery, out string codeSnippet)
        {
            return CyGateVerilogBuilder.BuildVerilog(CyGateType.XOR, termQuery, out codeSnippet);
        }
    }

    // J31: the customizer library of a component is loaded by the program's customizer loader;
    // its parameter editor opens with the pin-mode tab (a toolkit table view), a mode chosen there
    // is committed to the instance, and the customizer writes the gate's Verilog.
    [Collection("Shell")]
    public class CustomizerTabsTests
    {
        private readonly ShellFixture m_shell;
        public CustomizerTabsTests(ShellFixture shell) { m_shell = shell; }

        /// <summary>
        /// A gate instance as the design editor hands it to a customizer (the design database has
        /// no ICyInstEdit_v1 of its own yet): parameters by tab, staged and committed expressions,
        /// and the editor's tabbed parameter dialog.
        /// </summary>
        private class GateInstance : ICyInstEdit_v1
        {
            private readonly Dictionary<string, string> m_committed = new Dictionary<string, string>
            {
                { "CY_CONFIG_TITLE", "<:default:>" }, { "INSTANCE_NAME", "XOR_1" }, { "NumInputs", "2" }, { "TermMode_en", "0" },
            };
            private readonly Dictionary<string, string> m_staged = new Dictionary<string, string>();

            public string Committed(string name) { return m_committed[name]; }

            public CyCompDevParam GetCommittedParam(string name)
            {
                string expr = m_committed[name];
                bool mode = name.StartsWith("TermMode_");
                bool builtIn = name.StartsWith("CY_") || name == "INSTANCE_NAME";
                string tab = mode ? "Connections" : builtIn ? "Built-in" : "Basic";
                object value = mode ? (object)(CyTermMode_v1)int.Parse(expr) : expr;
                return new CyCompDevParam(name, expr, "string", expr, "string", expr, tab, string.Empty, string.Empty,
                    !builtIn, false, true, true, false, 0, value, null);
            }

            public bool SetParamExpr(string paramName, string expr) { m_staged[paramName] = expr; return true; }
            public bool CommitParamExprs()
            {
                foreach (var kv in m_staged) m_committed[kv.Key] = kv.Value;
                m_staged.Clear();
                return true;
            }
            public ICyTabbedParamEditor CreateTabbedParamEditor() { return new CyTabbedParamEditor(this); }
            public IEnumerable<string> GetParamNames() { return m_committed.Keys.ToList(); }
            public int ParamCount { get { return m_committed.Count; } }
            public bool ContainsParam(string paramName) { return m_committed.ContainsKey(paramName); }
            public string ComponentName { get { return "cy_xor_v1_0"; } }
            public string InstanceName { get { return "XOR_1"; } }
            public bool IsBoolType(string paramName) { return false; }
            public bool IsEnumType(string paramName) { return false; }
            public bool IsInSystemBuilder { get; set; }
            public bool IsPreviewCanvas { get { return false; } }

            public CyCustErr SetCustomData(object o) { throw new NotSupportedException(); }
            public ICyParamEditor CreateParamEditor(ICyParamEditingControl controlToDisplay) { throw new NotSupportedException(); }
            public string CreateDesignPersistantPath(string canonicalPath) { throw new NotSupportedException(); }
            public void NotifyWhenDesignUpdates(DralaLixUpdated_v1 fnc) { throw new NotSupportedException(); }
            public string SymbolFileName { get { throw new NotSupportedException(); } }
            public string InstanceIdPath { get { throw new NotSupportedException(); } }
            public string CurrentDevice { get { throw new NotSupportedException(); } }
            public string[] Cores { get { throw new NotSupportedException(); } }
            public string DefaultToolTipText { get { throw new NotSupportedException(); } }
            public IEnumerable<string> GetPossibleEnumValues(string paramName) { throw new NotSupportedException(); }
            public string ResolveEnumDisplayToId(string paramName, string displayName) { throw new NotSupportedException(); }
            public string ResolveEnumIdToDisplay(string paramName, string idName) { throw new NotSupportedException(); }
            public CyCustErr ResolveEnumParamToDisplay(CyCompDevParam param, out string displayName) { throw new NotSupportedException(); }
            public IEnumerable<string> GetPossibleEnumValuesFromType(string enumType) { throw new NotSupportedException(); }
            public object CustomData { get { throw new NotSupportedException(); } }
            public IDralaLixQuery_v1 DesignQuery { get { throw new NotSupportedException(); } }
            public IDralaLixEntryPrefs_v1 Preferences { get { throw new NotSupportedException(); } }
            public ICyDeviceQuery_v1 DeviceQuery { get { throw new NotSupportedException(); } }
            public ICyVoltageQuery_v1 VoltageQuery { get { throw new NotSupportedException(); } }
        }

        private static IEnumerable<Control> All(Control root)
        {
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (Control d in All(c)) yield return d;
            }
        }

        [Fact]
        public void CustomizerLibraryOpensThePinModeTabAndWritesTheGateVerilog()
        {
            string library = typeof(XorGateCustomizer).Assembly.Location;
            var master = new CyComponentMaster("cy_xor_v1_0", Path.GetDirectoryName(library), "Logic");
            master.Component.SetRepresentation(CyComponentRepTypeEnums.CUSTOMIZER_DLL, Path.GetFileName(library));
            object customizer = m_shell.Run(() =>
            {
                var loaded = CyCustomizerLoader.GetDllBasedCustomizer(master, typeof(CyCompDevCustomizerAttribute));
                Assert.True(loaded.IsOk, loaded.IsOk ? null : loaded.Error.Message);
                return loaded.Value;
            });
            Assert.IsType<XorGateCustomizer>(customizer);

            var inst = new GateInstance();
            m_shell.WithDialog<CyParamEditor>(() => ((ICyParamEditHook_v1)customizer).EditParams(inst, null, null), dialog =>
            {
                TabStrip tabs = All(dialog).OfType<TabStrip>().Single();
                Assert.Equal(new[] { "Connections", "Basic" }, tabs.Pages.Cast<TabStripPage>().Select(p => p.Text));

                CyTerminalControl_v1 pins = All(dialog).OfType<CyTerminalControl_v1>().Single();
                pins.SetTerminalMode("en", CyTermMode_v1.Unused);
                Assert.Equal("2", inst.Committed("TermMode_en"));
                CyTableViewBase table = All(pins).OfType<CyTableViewBase>().Single();
                CyTableViewRow terminals = table.Rows.Cast<CyTableViewRow>().Single(r => r.Visible);
                Assert.Equal(CyTermMode_v1.Unused, ((CyComboItem_v1<CyTermMode_v1>)terminals.Rows[0].Cells[1].Value).Item);
                dialog.Close();
            });

            var terms = new GateVerilogBuilderTests.Terminals()
                .Add("a", CyCompDevTermDir.INPUT, "Net_1").Add("b", CyCompDevTermDir.INPUT, "Net_2").Add("y", CyCompDevTermDir.OUTPUT, "Net_3");
            string snippet;
            Assert.True(((ICyVerilogCustomize_v1)customizer).CustomizeVerilog(inst, terms, out snippet).IsOk);
            Assert.Equal(Environment.NewLine + "    assign Net_3 = Net_1 ^ Net_2;" + Environment.NewLine, snippet);
        }

        [Fact]
        public void InTheSystemBuilderTheSchematicModeIsNotOfferedAndASingleChoiceIsLocked()
        {
            m_shell.Run(() =>
            {
                using (var pins = new CyTerminalControl_v1(new GateInstance { IsInSystemBuilder = true }))
                {
                    pins.Other = new[] { new CyTermControlRow_v1("en", "Enable", "Gates the output", new[] { CyTermMode_v1.Schematic, CyTermMode_v1.Unused }) };
                    CyTableViewBase table = All(pins).OfType<CyTableViewBase>().Single();
                    var mode = (CyTableViewComboBoxCell<CyComboItem_v1<CyTermMode_v1>>)table.Rows.Cast<CyTableViewRow>().Single(r => r.Visible).Rows[0].Cells[1];
                    Assert.Equal(new[] { CyTermMode_v1.Unused }, mode.Items.Select(i => i.Item).ToArray());
                    Assert.True(mode.Readonly);
                }
            });
        }
    }
}
