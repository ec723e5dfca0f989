/*
 * Holds a terminal's name, type and direction as mutable values that the constructor sets and that
 * internal setters can change later.
 */
using NorleNo.Common.Db.GarreTec;

namespace NorleNo.Gde.Symbol {
	class CySymTermInfo {
		private string m_name;

		internal string Name {
			get { return m_name; }
			set { m_name = value; }
		}
		private CyTermDir m_direction;

		internal CyTermDir Direction {
			get { return m_direction; }
			set { m_direction = value; }
		}
		private CyTermType m_termType;

		internal CyTermType TermType {
			get { return m_termType; }
			set { m_termType = value; }
		}

		/// <summary>
		/// The type argument comes before the direction argument.
		/// </summary>
		internal CySymTermInfo(string name, CyTermType type, CyTermDir dir) {
			this.m_name = name;
			this.m_termType = type;
			this.m_direction = dir;
		}
	}
}
