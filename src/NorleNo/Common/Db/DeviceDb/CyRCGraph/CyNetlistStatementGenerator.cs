/*
 * Builds text for a SPICE netlist: resistors, capacitors, voltage sources, probe and switch-like
 * subcircuit entries. Each element gets a numbered instance name from its own counter, held for
 * the lifetime of the generator. Subcircuit calls come back as padded fixed-width strings from
 * GetStatement. Resistor, capacitor, voltage and probe entries come back as four-column
 * CySelectiveSpiceData for the caller to format. Node names get a "cy_" prefix, except ground and
 * the control or instance nodes passed straight through.
 */
using System;
using System.Text;
using System.Globalization;
using NorleNo.Common.Db.DeviceDb.Arch;

namespace NorleNo.Common.Db.DeviceDb.CyRCGraph
{
    /// <summary>
    /// The class generates User Spice statements, which will be added to the netlist file
    /// </summary>
    public class CyNetlistStatementGenerator
    {
        #region auto generator number class
        /// <summary>
        /// Keeps one counter per element kind, so resistor and capacitor numbering advance
        /// independently. Each property pre-increments, so the first name of each kind ends in 1,
        /// and every read consumes a number.
        /// </summary>
        private class CyAutoNumberGenerator
        {
            private int m_resNum;
            private int m_capNum;
            private int m_voltNum;
            private int m_cyprobeNum;
            private int m_talvifenNum;
            private int m_cyorNum;
            private int m_cyctrlOrNodeNum;

            public int NextResistorNumber { get { return ++m_resNum; } }
            public int NextCapacitorNumber { get { return ++m_capNum; } }
            public int NextVoltageNumber { get { return ++m_voltNum; } }
            public int NextCyProbeNumber { get { return ++m_cyprobeNum; } }
            public int NextTalviFenNumber { get { return ++m_talvifenNum; } }
            public int NextCyOrNumber { get { return ++m_cyorNum; } }
            public int NextCyCtrlOrNodeNumber { get { return ++m_cyctrlOrNodeNum; } }
        }
        #endregion

        private readonly CyAutoNumberGenerator m_numGenerator;
        /// <summary>
        /// In SPICE, node 0 is the ground reference.
        /// </summary>
        public const string GND = "0";
        /// <summary>
        /// Replaces a resistance that rounds to zero.
        /// </summary>
        private const string SMALL_RESISTANCE = "1e-6";
        /// <summary>
        /// These are the widths of the six columns GetStatement pads to. A token list longer than
        /// six would index past this array, and the talvifen call uses all six.
        /// </summary>
        private readonly int[] columnWidths = new int[] { 12, 28, 28, 18, 6, 20 };

        public CyNetlistStatementGenerator()
        {
            m_numGenerator = new CyAutoNumberGenerator();
        }

        /// <summary>
        /// Emits a talvifen subcircuit call with the next switch number, e.g. "Xcy_sw1". The
        /// resistance parameter is written as "PARAMS: r=..." for LTSPICE and "r=..." for NGSPICE;
        /// any other tool gets an empty parameter column.
        /// </summary>
        public string GetTalviFenSubcktCall(CySupportedSpiceTools tool, string node1, string node2, string ctrlNode, double paramR)
        {
            // This gives names such as Xtalvifen1, then Xtalvifen2.
            string name = string.Format("X{0}{1}", "talvifen", m_numGenerator.NextTalviFenNumber);
            string ex = string.Empty;
            switch (tool)
            {
                case CySupportedSpiceTools.LTSPICE:
                    ex = string.Format("{0}: r={1}", "PARAMS", paramR);
                    break;

                case CySupportedSpiceTools.NGSPICE:
                    ex = string.Format("r={0}", paramR);
                    break;
            }

            // The control node is written as given, without the "cy_" prefix that node1 and node2
            // receive.
            return GetStatement(new string[] { name, GetNodePrintName(node1), GetNodePrintName(node2), ctrlNode, "talvifen", ex });
        }

        public CySelectiveSpiceData GetResisterData(string n1, string n2, string rValue)
        {
            // Ground is kept as the literal "0" so the resistor ties to the reference node.
            // Passing it through GetNodePrintName would turn it into "cy_0".
            string secondCol = n2 == CyNetlistStatementGenerator.GND ? n2 : GetNodePrintName(n2);
            return new CySelectiveSpiceData(CreateResistorName(), GetNodePrintName(n1), secondCol, rValue);
        }

        public CySelectiveSpiceData GetResisterData(string n1, string n2, double rValue)
        {
            // Values are rounded to two decimals with invariant formatting, e.g.
            // 12.345 becomes "12.35".
            string r = Math.Round(rValue, 2) == 0 ? SMALL_RESISTANCE : Math.Round(rValue, 2).ToString(CultureInfo.InvariantCulture);
            // For example, 0.004 rounds to 0 and is written as "1e-6", which keeps the resistor
            // nonzero.
            return GetResisterData(n1, n2, r);
        }

        public CySelectiveSpiceData GetCapacitorData(string n1, double cValue)
        {
            // For example, 1.234 becomes "1.23f". A value that rounds to zero is written as "0f",
            // since no minimum is substituted here.
            cValue = Math.Round(cValue, 2);
            return new CySelectiveSpiceData(CreateCapacitorName(), GetNodePrintName(n1), "0", cValue.ToString(CultureInfo.InvariantCulture) + "f");
        }

        public CySelectiveSpiceData GetVoltageData(string n1, string voltage)
        {
            // The voltage text is passed through unchanged, and the source is connected from the
            // node to ground.
            return new CySelectiveSpiceData(CreateVoltageName(), GetNodePrintName(n1), "0", voltage);
        }

        public CySelectiveSpiceData GetCyProbeSubcktData(string termInstName, string termAdventName)
        {
            string name = string.Format("X{0}{1}", "cy_probe", m_numGenerator.NextCyProbeNumber);
            // The instance name goes in unprefixed while the other terminal name is prefixed. The
            // fourth column names the cy_probe subcircuit.
            return new CySelectiveSpiceData(name, termInstName, GetNodePrintName(termAdventName), "cy_probe");
        }

        public string GetCyOrSubcktCall(string node1, string node2, string ctrlNode)
        {
            string name = string.Format("X{0}{1}", "cy_or", m_numGenerator.NextCyOrNumber);
            return GetStatement(new string[] { name, GetNodePrintName(node1), GetNodePrintName(node2), ctrlNode, "cy_or" });
        }

        /// <summary>
        /// This uses a different counter from the cy_or instance names, so ctrl_or numbers and
        /// Xcy_or numbers need not match.
        /// </summary>
        public string GetNextCyOrNodeName()
        {
            return string.Format("ctrl_or{0}", m_numGenerator.NextCyCtrlOrNodeNumber);
        }


        /// <summary>
        /// Each token is padded with spaces to its column's width, and the last column is padded
        /// too, so the line ends in spaces. For example, "Xcy_or1" has 7 characters, so in the
        /// 12-wide first column it gets 5 spaces.
        /// </summary>
        public string GetStatement(string[] tokens)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < tokens.Length; i++)
            {
                sb.Append(tokens[i]);
                int width = columnWidths[i];
                int curLen = tokens[i].Length;
                // A token as long as or longer than its column still gets one space, so adjacent
                // columns never run together.
                int chars = width <= curLen ? 1 : columnWidths[i] - curLen;
                for (int j = 0; j < chars; j++)
                {
                    sb.Append(" ");
                }
            }
            return sb.ToString();
        }

        private string CreateResistorName()
        {
            return string.Format("Rcy_{0}", m_numGenerator.NextResistorNumber);
        }

        private string CreateCapacitorName()
        {
            return string.Format("Ccy_{0}", m_numGenerator.NextCapacitorNumber);
        }

        private string CreateVoltageName()
        {
            return string.Format("Vcy_{0}", m_numGenerator.NextVoltageNumber);
        }

        /// <summary>
        /// No check is made here, so callers that need ground must pass "0" around this method.
        /// </summary>
        public string GetNodePrintName(string nodeName)
        {
            return "cy_" + nodeName;
        }
    }
}
