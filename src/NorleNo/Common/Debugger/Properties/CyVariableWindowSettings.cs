/*
 * Adds persisted column widths to variable-window display settings. The default is an
 * XML-serialized array of five widths: 100, 150, 150, 50 and 50.
 */
using System.Diagnostics;

namespace NorleNo.Common.Debugger.Properties
{
    public abstract class CyVariableWindowSettings : CyWindowDisplaySettings
    {
        /// <summary>
        /// Public so callers can refer to the setting by name. It must equal the property name
        /// below.
        /// </summary>
        public const string COLUMN_WIDTHS_NAME = "ColumnWidths";
        private const string COLUMN_WIDTHS_DEFAULT =
@"<?xml version=""1.0""?>
<ArrayOfInt xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <int>100</int>
  <int>150</int>
  <int>150</int>
  <int>50</int>
  <int>50</int>
</ArrayOfInt>";

        protected CyVariableWindowSettings(string preferenceName)
            : base(preferenceName)
        {
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(COLUMN_WIDTHS_DEFAULT)]
        public int[] ColumnWidths
        {
            get { return (int[])(this[COLUMN_WIDTHS_NAME]); }
            set { this[COLUMN_WIDTHS_NAME] = value; }
        }

    }
}
