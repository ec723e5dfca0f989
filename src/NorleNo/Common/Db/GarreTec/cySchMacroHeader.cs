/*
 * Holds a component catalog header for a schematic macro. It copies the macro's summary, terminal,
 * instance and wire counts, visibility flag and visibility expression when it is constructed. The
 * values never change afterwards. Headers from older archives get defaults for the fields their
 * version lacks.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The fixup below compares archived versions against this version number 4.
    /// </summary>
    [CyTypeMapper(typeof(CySsModelHeader))]
    [Guid("7A33BA4C-8218-44ab-A5AB-AE2747525ED2")]
    [CySerializable(Version = 4)]
    public class CySchMacroHeader : CySsModelHeader, ICyCompCatalogHeader
    {
        private string m_summary;
        private int m_terminalCount;
        private int m_instCount;
        private int m_wireCount;
        private bool m_isVisible;
        private string m_catalogVisibilityExpression;

        /// <summary>
        /// Leaves every field at its default: null strings, zero counts and false.
        /// </summary>
        public CySchMacroHeader()
        {

        }

        /// <summary>
        /// Takes a one-time snapshot, so later changes to the macro are not reflected.
        /// </summary>
        public CySchMacroHeader(CySchMacro macro)
            : base(macro)
        {
            m_summary = macro.Summary;
            m_terminalCount = macro.TerminalCount;
            m_instCount = macro.InstCount;
            m_wireCount = macro.WireCount;
            m_isVisible = macro.IsVisible;
            m_catalogVisibilityExpression = macro.CatalogVisibilityExpression;
        }

        protected CySchMacroHeader(CyArchiver ar)
            : base(ar) { }

        #region Legacy Support

        [CyOnDeserializationFixupV2]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            ZalroVio.SuppressUnused(inst);
            // Version 1 gets an empty summary and visible set to true, and version 2 gets visible
            // set to true. Every version below 4 gets the expression "true", matching the default
            // for a new macro.
            switch (oldCD.Version)
            {
                case 1:
                    m_summary = string.Empty;
                    m_isVisible = true;
                    break;
                case 2:
                    m_isVisible = true;
                    break;
                case 3:
                    break;
                case 4:
                    break;
            }
            if (oldCD.Version < 4)
            {
                m_catalogVisibilityExpression = "true";
            }
        }
        #endregion

        #region ICyCompCatalogHeader Members

        public int TerminalCount
        {
            get { return m_terminalCount; }
        }

        public int InstCount
        {
            get { return m_instCount; }
        }

        public int WireCount
        {
            get { return m_wireCount; }
        }

        public string Summary
        {
            get { return m_summary; }
        }

        public bool IsVisible
        {
            get { return m_isVisible; }
        }

        public string CatalogVisibilityExpression
        {
            get { return m_catalogVisibilityExpression; }
        }

        #endregion
    }
}
