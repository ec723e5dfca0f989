/*
 * Holds a document property whose value maps each placement path to a dictionary of formal
 * parameter names and default values. Both copy constructors deep-copy the two dictionary levels
 * through Copy, so edits to a copy's inner maps do not reach the source, while the symbol
 * reference is shared. Change events fire only when a different dictionary object is assigned;
 * edits made in place to the returned dictionary raise none. The expression value is the paths
 * joined by semicolons, typed as a string.
 */
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The catalog placements of a symbol: each placement path mapped to the formal parameters
    /// (name to default value) the component takes when placed from there.
    /// </summary>
    [Guid("C318950B-0D3A-4181-B5A3-2437CD272D56")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyPlacementDocProp : CyDocProp
    {
        private CyDictionary<string, CyDictionary<string, string>> m_value;
        /// <summary>
        /// Not archived; both copy constructors share this reference rather than copying the
        /// symbol.
        /// </summary>
        [CyNonSerializable]
        private CySymbol m_symbol;

        protected CyPlacementDocProp(CyArchiver ar)
            : base(ar)
        {
        }

        public CyPlacementDocProp(string name, string description, bool readOnly, string category, CySymbol symbol)
            : base(name, description, readOnly, category)
        {
            m_value = new CyDictionary<string, CyDictionary<string, string>>();
            m_symbol = symbol;
        }

        protected CyPlacementDocProp(CyPlacementDocProp src)
            : base(src)
        {
            m_value = Copy(src.m_value);
            m_symbol = src.m_symbol;
        }

        protected CyPlacementDocProp(CyPlacementDocProp src, ICyCloneHelper helper)
            : base(src, helper)
        {
            m_value = Copy(src.m_value);
            m_symbol = src.m_symbol;
        }

        [CyClonerV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private CyPlacementDocProp Cloner(ICyCloneHelper helper)
        {
            return new CyPlacementDocProp(this, helper);
        }

        /// <summary>
        /// A null source gives an empty map. Each inner dictionary is copied, so a copy's edits
        /// stay in the copy.
        /// </summary>
        private static CyDictionary<string, CyDictionary<string, string>> Copy(CyDictionary<string, CyDictionary<string, string>> src)
        {
            var copy = new CyDictionary<string, CyDictionary<string, string>>();
            if (src != null)
            {
                foreach (var kv in src)
                {
                    copy[kv.Key] = new CyDictionary<string, string>(kv.Value);
                }
            }
            return copy;
        }

        public CySymbol Symbol
        {
            get { return m_symbol; }
            set { m_symbol = value; }
        }

        public CyDictionary<string, CyDictionary<string, string>> TypeSpecificValue
        {
            get
            {
                // The archive constructor leaves the field unset, so an empty map is created on
                // first read instead of returning null.
                if (m_value == null)
                {
                    m_value = new CyDictionary<string, CyDictionary<string, string>>();
                }
                return m_value;
            }
            set
            {
                // Only a new dictionary object triggers the changing and changed events; assigning
                // the same instance again raises nothing.
                if (!ReferenceEquals(value, m_value))
                {
                    OnPropertyChanging(System.EventArgs.Empty);
                    m_value = value;
                    OnPropertyChanged(System.EventArgs.Empty);
                }
            }
        }

        public override object Value
        {
            get { return TypeSpecificValue; }
            set { TypeSpecificValue = (CyDictionary<string, CyDictionary<string, string>>)value; }
        }

        public override UITypeEditor TypeEditor
        {
            // Creates a new editor on each read.
            get { return new CyCatalogPlacementEditor(); }
        }

        public override object ExpressionValue
        {
            // Keys "A/B" and "C" give "A/B;C", in the order the dictionary enumerates its keys;
            // inner parameter values are left out.
            get { return string.Join(";", new System.Collections.Generic.List<string>(TypeSpecificValue.Keys).ToArray()); }
        }

        public override CyExprType GetExpressionType(CyExprTypeMgr mgr)
        {
            return mgr.StringType;
        }

        public override ICyDocProp Clone()
        {
            return new CyPlacementDocProp(this);
        }
    }
}
