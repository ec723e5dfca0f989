/*
 * Two immutable event-argument types: one reports a parameter-definition change as a new string
 * value, a change kind and a row index, the other reports a removal by parameter name. Each type
 * sets its readonly fields once in the constructor and exposes them through get-only properties.
 */
using System;

namespace NorleNo.Gde.Symbol {
    public class CyParamDefChangedEventArgs : EventArgs {
        private readonly string m_newValue;
        private readonly CyParamDefChangeType m_changeType;
        private readonly int m_rowIndex;

        public string NewValue {
            get { return m_newValue; }
        }

        public CyParamDefChangeType ChangeType {
            get { return m_changeType; }
        }

        public int RowIndex {
            get { return m_rowIndex; }
        }

        /// <summary>
        /// No checks are made, so a null value or a negative row index is stored as given.
        /// </summary>
        public CyParamDefChangedEventArgs(string newValue, CyParamDefChangeType changeType, int rowIndex) {
            m_newValue = newValue;
            m_changeType = changeType;
            m_rowIndex = rowIndex;
        }
    }

    public class CyParamDefRemovedEventArgs : EventArgs {
        private readonly string m_paramName;

        public string ParamName {
            get { return m_paramName; }
        }

        public CyParamDefRemovedEventArgs(string paramName) {
            m_paramName = paramName;
        }
    }
}
