/*
 * Holds one status bit: an output expression created under CyUdbNameSrc.Register and a sticky
 * flag, both fixed once constructed.
 */
#pragma warning disable 1591
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;
using NorleNo.Common.ProjMgmt.Library;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    [Guid("FC34D710-B7B4-45d7-809A-6C16B12AED0B")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyUdbStatusBit
    {
        private readonly CyUdbExpr m_output;
        private readonly bool m_isSticky;

        protected CyUdbStatusBit(CyArchiver ar)
        {
            // Silence "unused" warning.
            ZalroVio.SuppressUnused(ar);
        }

        public CyUdbStatusBit(ICyDocLocCreator host, string expr, bool isSticky)
        {
            m_output = new CyUdbExpr(host, expr, CyUdbNameSrc.Register);
            m_isSticky = isSticky;
        }

        /// <summary>
        /// Builds the expression again for newHost, so the copy's expression belongs to its new
        /// owner rather than to the source's host.
        /// </summary>
        public CyUdbStatusBit(CyUdbStatusBit src, ICyDocLocCreator newHost)
        {
            m_output = new CyUdbExpr(src.m_output, newHost);
            m_isSticky = src.m_isSticky;
        }

        public CyUdbExpr Output
        {
            get { return m_output; }
        }

        public bool IsSticky
        {
            get { return m_isSticky; }
        }
    }
}
#pragma warning restore 1591
