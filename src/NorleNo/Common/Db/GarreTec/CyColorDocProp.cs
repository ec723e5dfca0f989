/*
 * Stores a color document property as one ARGB integer; the color is rebuilt from that integer on
 * read. TypeSpecificValue raises the changing and changed events only when the ARGB value differs.
 * Clone uses the plain copy constructor, the CyClonerV2 Cloner uses the helper-aware one, and the
 * archiver constructor serves deserialization. As an expression the property is the color's text,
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
    /// A color document property (canvas, grid, wire font colors). The color is kept as its ARGB
    /// value, which the archiver stores.
    /// </summary>
    [Guid("07106316-622E-48C8-95F4-0FD7E64FEDDB")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyColorDocProp : CyDocProp
    {
        private int m_argb;

        protected CyColorDocProp(CyArchiver ar)
            : base(ar)
        {
        }

        public CyColorDocProp(string name, string description, Color value, bool readOnly, string category)
            : base(name, description, readOnly, category)
        {
            m_argb = value.ToArgb();
        }

        protected CyColorDocProp(CyColorDocProp src)
            : base(src)
        {
            m_argb = src.m_argb;
        }

        protected CyColorDocProp(CyColorDocProp src, ICyCloneHelper helper)
            : base(src, helper)
        {
            m_argb = src.m_argb;
        }

        [CyClonerV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyColorDocProp Cloner(ICyCloneHelper helper)
        {
            return new CyColorDocProp(this, helper);
        }

        public Color TypeSpecificValue
        {
            // Color.FromArgb gives an unnamed color, so a color set as Red reads back with
            // IsNamedColor false.
            get { return Color.FromArgb(m_argb); }
            set
            {
                // Equal ARGB means no change, so Color.Red after FromArgb(255, 255, 0, 0) raises
                // no events even though the two Color values differ in name.
                if (value.ToArgb() != m_argb)
                {
                    OnPropertyChanging(System.EventArgs.Empty);
                    m_argb = value.ToArgb();
                    OnPropertyChanged(System.EventArgs.Empty);
                }
            }
        }

        public override object Value
        {
            get { return TypeSpecificValue; }
            // A value that is not a boxed Color makes the cast throw, and a null value fails on
            // unboxing.
            set { TypeSpecificValue = (Color)value; }
        }

        public override UITypeEditor TypeEditor
        {
            get { return null; }
        }

        public override object ExpressionValue
        {
            // Color.ToString gives text such as "Color [Red]" or "Color [A=255, R=1, G=2, B=3]",
            // which matches the string type returned below.
            get { return TypeSpecificValue.ToString(); }
        }

        public override CyExprType GetExpressionType(CyExprTypeMgr mgr)
        {
            return mgr.StringType;
        }

        public override ICyDocProp Clone()
        {
            return new CyColorDocProp(this);
        }
    }
}
