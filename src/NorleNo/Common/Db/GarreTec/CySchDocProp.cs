/*
 * Holds a document property whose value is a list of placement path strings, edited with an editor
 * that receives this property and, through it, the macro. The macro reference is not archived, and
 * copies share it. The plain copy constructor used by Clone gives the copy its own list, while the
 * helper-based one sets only the macro and leaves the value to the base constructor.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The catalog placements of a schematic macro: a list of placement paths, edited in the
    /// property grid with the macro's placement dialog.
    /// </summary>
    [Guid("FF74EC56-F181-4B5E-A29E-107B0C0ECEA1")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CySchDocProp : CyDocProp<CyVector<string>>
    {
        [CyNonSerializable]
        private CySchMacro m_schMacro;

        protected CySchDocProp(CyArchiver ar)
            : base(ar)
        {
        }

        public CySchDocProp(string name, string description, bool readOnly, string category, CySchMacro schMacro)
            : base(name, description, new CyVector<string>(), readOnly, category)
        {
            m_schMacro = schMacro;
        }

        protected CySchDocProp(CySchDocProp src)
            : base(src)
        {
            // A new vector, so adding or removing paths on the clone leaves the source's list
            // unchanged.
            SetValueFromConstructor(new CyVector<string>(src.TypeSpecificValue));
            m_schMacro = src.m_schMacro;
        }

        protected CySchDocProp(CySchDocProp src, ICyCloneHelper helper)
            : base(src, helper)
        {
            m_schMacro = src.m_schMacro;
        }

        [CyClonerV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CySchDocProp Cloner(ICyCloneHelper helper)
        {
            return new CySchDocProp(this, helper);
        }

        public CySchMacro SchMacro
        {
            get { return m_schMacro; }
            set { m_schMacro = value; }
        }

        public override UITypeEditor TypeEditor
        {
            // A new editor on each read, given this property so it can reach SchMacro.
            get { return new CySchCatalogPlacementTypeEditor(this); }
        }

        public override ICyDocProp Clone()
        {
            return new CySchDocProp(this);
        }
    }
}
