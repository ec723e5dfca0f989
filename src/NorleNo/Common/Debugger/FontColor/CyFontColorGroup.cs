/*
 * Describes one named group of font and color settings: a key, a display name, a bit mask of the
 * properties that may be edited, and a replaceable current CyFontColor value.
 */
using System;

namespace NorleNo.Common.Debugger.FontColor
{
    public class CyFontColorGroup
    {
        public const int NONE = 0;
        public const int SIZE = 1;
        public const int BACK = 2;
        public const int FORE = 4;
        public const int FONT = 8;
        public const int BOLD = 16;
        /// <summary>
        /// ALL equals 31. A mask of SIZE | BOLD is 17.
        /// </summary>
        public const int ALL = SIZE | BACK | FORE | FONT | BOLD;

        public readonly string Key;
        public readonly string DisplayName;
        /// <summary>
        /// Combine the flag constants above. Test one with, for example, (Enablement &amp; FORE) !=
        /// 0.
        /// </summary>
        public readonly int Enablement;

        private CyFontColor m_settings;

        public CyFontColorGroup(String key, String name, int enablement, CyFontColor settings)
        {
            this.Key = key;
            this.DisplayName = name;
            this.Enablement = enablement;
            m_settings = settings;
        }

        public CyFontColor Settings
        {
            get { return m_settings; }
            set { m_settings = value; }
        }

        public override String ToString()
        {
            return DisplayName;
        }
    }
}
