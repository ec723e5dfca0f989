/*
 * Stores a font-valued document property as family name, size and integer style, the parts the
 * archiver keeps. The Font object is built lazily on first read, because the cached Font is not
 * serialized. Setting a value goes through SetFont and raises the changing and changed events only
 * when the new font differs from the current one. Expressions see the font as its ToString text,
 * typed as a string.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// A font document property (terminal and wire fonts). The font is kept as family name, size
    /// and style, which the archiver stores; the Font object is made on first use.
    /// </summary>
    [Guid("59C1A4A6-0CE6-4116-8ED8-E4E667C37524")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyFontDocProp : CyDocProp
    {
        private string m_family;
        private float m_size;
        private int m_style;
        /// <summary>
        /// After loading or copying this is null, and TypeSpecificValue rebuilds it from the three
        /// fields above.
        /// </summary>
        [CyNonSerializable]
        private Font m_font;

        protected CyFontDocProp(CyArchiver ar)
            : base(ar)
        {
        }

        public CyFontDocProp(string name, string description, Font value, bool readOnly, string category)
            : base(name, description, readOnly, category)
        {
            SetFont(value);
        }

        /// <summary>
        /// m_font is not taken from the source, so each copy builds its own Font object on first
        /// read.
        /// </summary>
        protected CyFontDocProp(CyFontDocProp src)
            : base(src)
        {
            m_family = src.m_family;
            m_size = src.m_size;
            m_style = src.m_style;
        }

        protected CyFontDocProp(CyFontDocProp src, ICyCloneHelper helper)
            : base(src, helper)
        {
            m_family = src.m_family;
            m_size = src.m_size;
            m_style = src.m_style;
        }

        [CyClonerV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyFontDocProp Cloner(ICyCloneHelper helper)
        {
            return new CyFontDocProp(this, helper);
        }

        private void SetFont(Font font)
        {
            // A null font clears all three parts (size 0, style 0), so a later read returns null
            // because the family is null.
            m_family = font == null ? null : font.FontFamily.Name;
            m_size = font == null ? 0f : font.Size;
            m_style = font == null ? 0 : (int)font.Style;
            m_font = font;
        }

        public Font TypeSpecificValue
        {
            get
            {
                // For example, family "Arial", size 8 and style 1 rebuild as new Font("Arial", 8,
                // FontStyle.Bold).
                if (m_font == null && m_family != null)
                {
                    m_font = new Font(m_family, m_size, (FontStyle)m_style);
                }
                return m_font;
            }
            set
            {
                // The comparison reads the getter, so a font not yet built is rebuilt before it is
                // compared; an equal value raises no events.
                if (!Equals(value, TypeSpecificValue))
                {
                    OnPropertyChanging(System.EventArgs.Empty);
                    SetFont(value);
                    OnPropertyChanged(System.EventArgs.Empty);
                }
            }
        }

        public override object Value
        {
            get { return TypeSpecificValue; }
            set { TypeSpecificValue = (Font)value; }
        }

        public override UITypeEditor TypeEditor
        {
            get { return null; }
        }

        public override object ExpressionValue
        {
            // A null font gives an empty string, never null.
            get { return TypeSpecificValue == null ? string.Empty : TypeSpecificValue.ToString(); }
        }

        public override CyExprType GetExpressionType(CyExprTypeMgr mgr)
        {
            return mgr.StringType;
        }

        public override ICyDocProp Clone()
        {
            return new CyFontDocProp(this);
        }
    }
}
