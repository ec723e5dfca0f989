/*
 * Pairs a replaceable CyFontColor with a readonly key, display name and EnablementOpts flags.
 * ToString returns the display name.
 */
using System;


namespace NorleNo.Framework.FontColor
{
    public class CyFontColorGroup
    {
        public readonly string Key, DisplayName;
        public readonly EnablementOpts Enablement;
        CyFontColor m_settings;
        public CyFontColor Settings
        {
            get { return m_settings; }
            set { m_settings = value; }
        }

        public CyFontColorGroup(String key, String name, EnablementOpts enablement,
            CyFontColor settings)
        {
            this.Key = key;
            this.DisplayName = name;
            this.Enablement = enablement;
            this.m_settings = settings;
        }

        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// Each option is its own bit, so options combine with |. ALL sets all five bits, giving
        /// 31, and NONE is 0.
        /// </summary>
        [Flags]
        public enum EnablementOpts
        {
            NONE = 0,
            SIZE = 1 << 0,
            BACK = 1 << 1,
            FORE = 1 << 2,
            FONT = 1 << 3,
            STYLE = 1 << 4,
            ALL = SIZE | FONT | FORE | BACK | STYLE
        }
    }
}
