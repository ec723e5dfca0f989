/*
 * Builds SPICE netlist entries for parasitic elements: resistors, capacitors, voltage sources,
 * probes and subcircuit calls. Each instance is named with a per-kind sequence number from the
 * nested counter class, and most nodes get a "cy_" prefix. Subcircuit calls come back as finished
 * text padded into fixed-width columns by GetStatement. Resistor, capacitor, voltage and probe
 * entries come back as four-field CySelectiveSpiceData. All counters belong to one generator
 * instance, so names are unique only within that instance and their numbers follow call order.
 */
using System.Text;

namespace NorleNo.Common.Db.DeviceDb.Parasitics
{
    public class CyNetlistStatementGenerator
    {
        /// <summary>
        /// Ground node in SPICE syntax; capacitors and voltage sources use it directly as their
        /// second node, and GetResisterData leaves it unprefixed when it is given as n2.
        /// </summary>
        public const string GND = "0";
        private const string SMALL_RESISTANCE = "1e-6";
        /// <summary>
        /// Minimum widths, in order, of the six columns GetStatement lays out: instance name, two
        /// nodes, control node, subcircuit name and parameters.
        /// </summary>
        private readonly int[] columnWidths = new int[] { 12, 28, 28, 18, 6, 20 };

        private readonly CyAutoNumberGenerator m_numGenerator;

        public CyNetlistStatementGenerator()
        {
            m_numGenerator = new CyAutoNumberGenerator();
        }

        /// <summary>
        /// The two nodes get the "cy_" prefix, but ctrlNode is written as given. With paramR 2.5
        /// the last column is "PARAMS: r=2.5" for LTSPICE and "r=2.5" for NGSPICE; for any other
        /// tool it is empty.
        /// </summary>
        public string GetTalviFenSubcktCall(CySupportedSpiceTool tool, string node1, string node2, string ctrlNode, double paramR)
        {
            string talvifenName = string.Format("X{0}{1}", "talvifen", m_numGenerator.NextTalviFenNumber);
            string params_str = string.Empty;

            switch (tool)
            {
                case CySupportedSpiceTool.LTSPICE:
                    params_str = string.Format("{0}: r={1}", "PARAMS", paramR);
                    break;

                case CySupportedSpiceTool.NGSPICE:
                    params_str = string.Format("r={0}", paramR);
                    break;
            }

            return GetStatement(new string[]{
                talvifenName,
                GetNodePrintName(node1),
                GetNodePrintName(node2),
                ctrlNode,
                "talvifen",
                params_str});
        }

        public CySelectiveSpiceData GetResisterData(string n1, string n2, string rValue)
        {
            // Ground stays "0" so the resistor ties to the real ground node; any other n2, and n1
            // in every case, gets the "cy_" prefix.
            string newN2 = (n2 == GND) ? n2 : GetNodePrintName(n2);
            return new CySelectiveSpiceData(CreateResistorName(), GetNodePrintName(n1), newN2, rValue);
        }

        public CySelectiveSpiceData GetResisterData(string n1, string n2, double rValue)
        {
            // A resistance that rounds to zero is written as a small value instead of 0. Otherwise the value is
            // rounded to two decimals, e.g. 3.14159 becomes "3.14".
            string rStr = (System.Math.Round(rValue, 2) == 0d) ? SMALL_RESISTANCE : System.Math.Round(rValue, 2).ToString(System.Globalization.CultureInfo.InvariantCulture);
            return GetResisterData(n1, n2, rStr);
        }

        public CySelectiveSpiceData GetCapacitorData(string n1, double cValue)
        {
            // Rounded to two decimals and suffixed with "f", so 1.234 becomes "1.23f"; unlike
            // resistances, a value below 0.005 is written as "0f".
            cValue = System.Math.Round(cValue, 2);

            return new CySelectiveSpiceData(CreateCapacitorName(), GetNodePrintName(n1), GND, cValue.ToString(System.Globalization.CultureInfo.InvariantCulture) + "f");
        }

        public CySelectiveSpiceData GetVoltageData(string n1, string voltage)
        {
            return new CySelectiveSpiceData(CreateVoltageName(), GetNodePrintName(n1), GND, voltage);
        }

        public CySelectiveSpiceData GetCyProbeSubcktData(string termInstName, string termAdventName)
        {
            string probeName = string.Format("X{0}{1}", "cy_probe", m_numGenerator.NextCyProbeNumber);
            // The terminal instance name is used as given and only the second node is prefixed;
            // the fourth field holds the subcircuit name.
            return new CySelectiveSpiceData(probeName, termInstName, GetNodePrintName(termAdventName), "cy_probe");
        }

        public string GetCyOrSubcktCall(string node1, string node2, string ctrlNode)
        {
            string cyOrName = string.Format("X{0}{1}", "cy_or", m_numGenerator.NextCyOrNumber);
            // Like the talvifen call, but with five columns, no parameter string and an unprefixed
            // ctrlNode.
            return GetStatement(new string[] { 
                cyOrName,
                GetNodePrintName(node1),
                GetNodePrintName(node2),
                ctrlNode,
                "cy_or" });
        }
        /// <summary>
        /// Yields ctrl_or1, ctrl_or2 and so on from a counter separate from the cy_or instance
        /// counter, so the two numbers can differ.
        /// </summary>
        public string GetNextCyOrNodeName()
        {
            return string.Format("{0}{1}", "ctrl_or", m_numGenerator.NextCyCtrlOrNodeNumber);            
        }

        /// <summary>
        /// Pads each token with spaces to its column width, or with a single space when the token
        /// already fills the width, so short tokens line up and long ones stay separated. For
        /// example, "Xcy_or1" in the 12-wide first column gets 5 spaces; the last token is padded
        /// too, which leaves trailing spaces.
        /// </summary>
        public string GetStatement(string[] tokens)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < tokens.Length; i++)
            {
                builder.Append(tokens[i]);
                var colWidth = columnWidths[i];
                var tokenLength = tokens[i].Length;
                int iterations = (colWidth <= tokenLength) ? 1 : columnWidths[i] - tokenLength;
                for (int j = 0; j < iterations; j++)
                {
                    builder.Append(" ");
                }
            }
            return builder.ToString();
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
        /// Returns the name of the adventNode
        /// </summary>       
        public string GetNodePrintName(string nodeName)
        {
            return "cy_" + nodeName;
        }

        #region autonumber
        /// <summary>
        /// Every read of a Next property increments its counter first, so the first read returns 1
        /// and a read whose value is thrown away still uses up a number.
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

            #region Public Properties
            public int NextResistorNumber
            {
                get
                {
                    m_resNum = ++m_resNum;
                    return m_resNum;
                }
            }

            public int NextCapacitorNumber
            {
                get
                {
                    m_capNum = ++m_capNum;
                    return m_capNum;
                }
            }

            public int NextVoltageNumber
            {
                get
                {
                    m_voltNum = ++m_voltNum;
                    return m_voltNum;
                }
            }

            public int NextCyProbeNumber
            {
                get
                {
                    m_cyprobeNum = ++m_cyprobeNum;
                    return m_cyprobeNum;
                }
            }

            public int NextTalviFenNumber
            {
                get
                {
                    m_talvifenNum = ++m_talvifenNum;
                    return m_talvifenNum;
                }
            }

            public int NextCyOrNumber
            {
                get
                {
                    m_cyorNum = ++m_cyorNum;
                    return m_cyorNum;
                }
            }

            public int NextCyCtrlOrNodeNumber
            {
                get
                {                    
                    m_cyctrlOrNodeNum = ++m_cyctrlOrNodeNum;
                    return m_cyctrlOrNodeNum;
                }

            }
            #endregion
        }

        #endregion autonumber
    }
}
