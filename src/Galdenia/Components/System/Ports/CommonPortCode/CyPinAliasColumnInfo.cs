/*
 * Describes the alias column of a pin grid. It builds a text box column headed "Alias" once, in
 * the constructor, and exposes it through the base class's overridable properties. Its fixed
 * constructor values are handed on to CyPinColumnInfo.
 */
using System;
using System.Windows.Forms;
using NorleNo.Extensions.Gde;
using NorleNo.Common.Base.Controls;

namespace Galdenia.Components.System.Ports.CommonPortCode
{
    public class CyPinAliasColumnInfo : CyPinColumnInfo
    {
        /// <summary>
        /// Created once and returned by Column each time, and ColumnName reads its Name, so the two
        /// stay in step.
        /// </summary>
        private readonly CyDGVEnhancedTextBoxColumn m_column;
        //******************************************
        // Constructor
        //******************************************
        public CyPinAliasColumnInfo(ICyInstEdit_v1 edit)
            : base(edit, "PinAliases", 1, String.Empty)
        {
            m_column = new CyDGVEnhancedTextBoxColumn();
            m_column.HeaderText = "Alias";
            m_column.Name = "PinAliasColumn";
            // Automatic sort mode lets the grid sort rows by alias when this header is clicked.
            m_column.SortMode = DataGridViewColumnSortMode.Automatic;
        }

        //******************************************
        // Properties
        //******************************************
        public override DataGridViewColumn Column
        {
            get
            {
                return m_column;
            }
        }

        public override String ColumnName
        {
            get
            {
                return m_column.Name;
            }
        }

        public override Boolean AddExpressionWrapper
        {
            get
            {
                return false;
            }
        }
    }
}
