/*
 * Holds one terminal's canonical name, direction, type, location, default Verilog value, rotation
 * and name-visibility flag. Only Type, CanonicalName and DefVerilogValue can change after
 * construction; the rest are read-only.
 */
using System;
using System.Drawing;
using System.ComponentModel.Design.Serialization;

namespace NorleNo.Common.Db.GarreTec
{
    public class CyExTerminalInfo
    {
        private CyTermDir m_direction;
        public CyTermType Type { get { return m_type; } set { m_type = value; } }
        private CyTermType m_type;
        public CyTermDir Direction { get { return m_direction; } }
        private PointF m_location;
        public string CanonicalName { get { return m_canonicalName; } set { m_canonicalName = value; } }
        private string m_canonicalName;
        public string DefVerilogValue { get { return m_defVerilogValue; } set { m_defVerilogValue = value; } }
        private string m_defVerilogValue;
        public PointF Location { get { return m_location; } }
        public float RotateBy { get { return m_rotateBy; } }
        private float m_rotateBy;
        public bool ShowTermName { get { return m_showTermName; } }
        private bool m_showTermName;

        /// <summary>
        /// Stores each argument directly in its field, without validation or defaults, so null
        /// names or values pass through unchanged.
        /// </summary>
        public CyExTerminalInfo(string canonicalName, CyTermDir direction, CyTermType type, PointF location, string defVerilogValue, float rotateBy, bool showTermName)
        {
            m_canonicalName = canonicalName;
            m_direction = direction;
            m_type = type;
            m_location = location;
            m_defVerilogValue = defVerilogValue;
            m_rotateBy = rotateBy;
            m_showTermName = showTermName;
        }
    }
}
