using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using AlviRex.NorleNo.cy_logic_gate_customizer;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;

namespace Xor2_v1_0
{
    /// <summary>
    /// The customizer of the component: its configuration has a page telling the gate's function
    /// beside the default pages, and its Verilog is the gate's assign statement.
    /// </summary>
    public class CyCustomizer : ICyParamEditHook_v1, ICyVerilogCustomize_v1
    {
        public CyCompDevParamEditorMode GetEditorMode()
        {
            return CyCompDevParamEditorMode.COMPLETE;
        }

        public bool EditParamsOnDrop
        {
            get { return false; }
        }

        public DialogResult EditParams(ICyInstEdit_v1 edit, ICyTerminalQuery_v1 termQuery, ICyExpressMgr_v1 mgr)
        {
            ICyTabbedParamEditor editor = edit.CreateTabbedParamEditor();
            editor.AddCustomPage("Function", new CyFunctionPage(), null, "Function");
            editor.AddAllDefaultPages();
            return editor.ShowDialog();
        }

        public CyCustErr CustomizeVerilog(ICyInstQuery_v1 query, ICyTerminalQuery_v1 termQuery, out string codeSnippet)
        {
            return CyGateVerilogBuilder.BuildVerilog(CyGateType.XOR, termQuery, out codeSnippet);
        }
    }

    /// <summary>
    /// The page telling what the gate computes.
    /// </summary>
    public class CyFunctionPage : ICyParamEditingControl
    {
        private readonly Label m_label = new Label { Text = "y = a ^ b", Dock = DockStyle.Fill };

        public Control DisplayControl
        {
            get { return m_label; }
        }

        public IEnumerable<CyCustErr> GetErrors()
        {
            return new CyCustErr[0];
        }
    }
}
