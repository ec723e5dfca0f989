/*
 * A CyUdbExpr that also carries a name, so it can act as a named expression. Copying it to a new
 * host keeps the name. Renaming builds the new name from the old one through
 * GarreTecName.CreateWithNewBaseName.
 */
namespace NorleNo.Common.Db.GarreTec.Udb {
    using NorleNo.Common.Base;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.InteropServices;
    
    [Guid("2693C362-1A95-4f0f-A0EE-AB579BA947DB"), CyTypeMapper, CySerializable(Version = 1)]
    public class CyUdbNamedExpr : CyUdbExpr, ICyUdbNamedExpr {

        protected CyUdbNamedExpr(CyArchiver ar) : base(ar)
        {
        }

        public CyUdbNamedExpr(ICyDocLocCreator host, string name, string expression, CyUdbNameSrc src)
            : base(host, expression, src) {
            // Uses GarreTecName's default name type, unlike in/out/vars, which build NETNAME names.
            this.m_name = new GarreTecName(name);
        }

        /// <summary>
        /// Both the expression data and the name come from src; only the host changes.
        /// </summary>
        public CyUdbNamedExpr(CyUdbNamedExpr src, ICyDocLocCreator newHost)
            : base(src, newHost) {
            this.m_name = src.m_name;
        }

        public GarreTecName Name { get { return this.m_name; } }
        public void SetName(string name) { this.m_name = GarreTecName.CreateWithNewBaseName(this.m_name, name); }

        GarreTecName m_name;
    }

}
