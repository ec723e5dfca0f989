namespace NorleNo.Common.Debugger.FontColor {
    /// <summary>
    /// This is a utility class, which contains additional info for mapping a debugger element to
    /// a specific color. This can be modified to add more info required for the project setting
    /// specific for the debugger.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(CyFontColorTypeConverter))]
    public class CyFontColor {
        /// <summary>
        /// Foreground and background are stored apart from the font, so the converter writes the
        /// font as family, size and bold only; other styles such as italic are not kept.
        /// </summary>
        private System.Drawing.Color  m_fore ;
        private System.Drawing.Color  m_back ;
        private System.Drawing.Font   m_font ;

        public CyFontColor(System.Drawing.Color fore, System.Drawing.Color back, System.Drawing.Font font) {
            m_fore   = fore;
            m_back   = back;
            m_font   = font;
        }

        #region Parameters

        public System.Drawing.Color Foreground {
            get { return m_fore; }
            set { m_fore = value; }
        }

        public System.Drawing.Color Background {
            get { return m_back; }
            set { m_back = value; }
        }

        /// <summary>
        /// The font is stored as given, and the converter reads FontFamily, Size and Bold from it,
        /// so it must not be null when converting.
        /// </summary>
        public System.Drawing.Font FontType {
            get { return m_font; }
            set { m_font = value; }
        }

        #endregion

    }
}
