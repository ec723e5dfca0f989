using System;
using System.Windows.Forms;
using NorleNo.Extensions.Gde;

namespace Galdenia.Components.System.Ports.CommonPortCode
{
    /// <summary>
    /// One column of a port's pin table: the grid column shown and the instance parameter that
    /// stores the column's value for every pin.
    /// </summary>
    public abstract class CyPinColumnInfo
    {
        //******************************************
        // Constructor
        //******************************************
        protected CyPinColumnInfo(ICyInstEdit_v1 edit, String paramName, int displayIndex, String defaultValue)
        {
            Edit = edit;
            ParamName = paramName;
            DisplayIndex = displayIndex;
            DefaultValue = defaultValue;
        }

        //******************************************
        // Properties
        //******************************************
        public ICyInstEdit_v1 Edit { get; private set; }

        /// <summary>The parameter holding the values of all pins.</summary>
        public String ParamName { get; private set; }

        /// <summary>Where the column stands in the pin table.</summary>
        public int DisplayIndex { get; private set; }

        /// <summary>The value of a pin that has none set.</summary>
        public String DefaultValue { get; private set; }

        public abstract DataGridViewColumn Column { get; }

        public abstract String ColumnName { get; }

        /// <summary>True when a value is wrapped as an expression before it is stored.</summary>
        public virtual Boolean AddExpressionWrapper
        {
            get { return true; }
        }
    }
}
