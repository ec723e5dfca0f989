/*
 * Answers a component customizer's questions about an instance's terminals. Each query looks up
 * the terminal by canonical name on the instance, then reads either the terminal's own name or the
 * full name of the signal segment it is connected to. A missing terminal gives a neutral result:
 * null strings, zero widths and indexes, NEVER or UNDEFINED enums, false for IsTermScalar, and
 * true for GetHasNoDrivers. The clock queries return empty lists or null, and the two pin flags
 * return false. Preferences are read from the application's settings on each call.
 */
using System.Collections.Generic;
using NorleNo.Common.Base;
using NorleNo.Common.Db.GarreTec.Properties;
using NorleNo.Extensions.Common;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// The terminals of an instance as its component's customizer sees them: names, directions,
    /// types, widths and the signals they are connected to.
    /// </summary>
    public class CyInstTerminalQuery : ICyTerminalQuery_v1
    {
        /// <summary>
        /// Every lookup goes through this instance at call time, so results follow the instance's
        /// current terminals.
        /// </summary>
        private readonly CyInst m_inst;

        public CyInstTerminalQuery(CyInst inst)
        {
            m_inst = inst;
        }

        private CyInstTerminal Term(string canonicalName)
        {
            return m_inst.GetTerminal(canonicalName);
        }

        private GarreTecName Name(string canonicalName)
        {
            CyInstTerminal term = Term(canonicalName);
            return term == null ? null : term.FullName;
        }

        private GarreTecName SigSegName(string canonicalName)
        {
            CyInstTerminal term = Term(canonicalName);
            // A missing terminal and a terminal with no signal segment both give null, so the
            // SigSeg methods below treat the two cases the same.
            return term == null || term.SigSeg == null ? null : term.SigSeg.FullName;
        }

        public int TerminalCount
        {
            get { return m_inst.TerminalCount; }
        }

        public IEnumerable<string> GetTerminalNames()
        {
            var names = new List<string>();
            // A new list is built on each call, in the order of m_inst.Terminals.
            foreach (CyInstTerminal term in m_inst.Terminals) names.Add(term.CanonicalName);
            return names;
        }

        public bool DoesTermExist(string canonicalName)
        {
            return Term(canonicalName) != null;
        }

        public CyCompDevTermDir GetTermDirection(string canonicalName)
        {
            CyInstTerminal term = Term(canonicalName);
            // NEVER covers both a missing terminal and any direction other than the three mapped
            // below.
            if (term == null) return CyCompDevTermDir.NEVER;
            switch (term.Direction)
            {
                case CyTermDir.INPUT: return CyCompDevTermDir.INPUT;
                case CyTermDir.OUTPUT: return CyCompDevTermDir.OUTPUT;
                case CyTermDir.INOUT: return CyCompDevTermDir.INOUT;
                default: return CyCompDevTermDir.NEVER;
            }
        }

        public CyCompDevTermType GetTermType(string canonicalName)
        {
            CyInstTerminal term = Term(canonicalName);
            // UNDEFINED covers both a missing terminal and any type other than the three mapped
            // below.
            if (term == null) return CyCompDevTermType.UNDEFINED;
            switch (term.TermType)
            {
                case CyTermType.ANALOG: return CyCompDevTermType.ANALOG;
                case CyTermType.DIGITAL: return CyCompDevTermType.DIGITAL;
                case CyTermType.ANNOTATION: return CyCompDevTermType.ANNOTATION;
                default: return CyCompDevTermType.UNDEFINED;
            }
        }

        public string GetTermBaseName(string canonicalName)
        {
            CyInstTerminal term = Term(canonicalName);
            return term == null ? null : term.BaseName;
        }

        public string GetTermName(string baseName)
        {
            // This is the reverse of GetTermBaseName: it maps a base name to a canonical name
            // through the instance's base-name lookup.
            CyInstTerminal term = m_inst.GetTerminalByBaseName(baseName);
            return term == null ? null : term.CanonicalName;
        }

        public string GetTermDefaultVlogExpr(string canonicalName)
        {
            CyInstTerminal term = Term(canonicalName);
            return term == null ? null : term.DefaultVlogValue;
        }

        public string GetTermSigSegName(string canonicalName)
        {
            GarreTecName name = SigSegName(canonicalName);
            return name == null ? null : name.CanonicalName;
        }

        public string GetTermSigSegScalarName(string canonicalName)
        {
            GarreTecName name = SigSegName(canonicalName);
            // A segment that is not scalar gives null here, while GetTermSigSegName still returns
            // its name.
            return name == null || !name.IsScalar ? null : name.CanonicalName;
        }

        public string GetTermSigSegBaseName(string canonicalName)
        {
            GarreTecName name = SigSegName(canonicalName);
            return name == null ? null : name.BaseName;
        }

        public int GetTermSigSegWidth(string canonicalName)
        {
            GarreTecName name = SigSegName(canonicalName);
            // A width of 0 means the terminal is missing or not connected to a segment.
            return name == null ? 0 : name.Width;
        }

        public bool GetHasNoDrivers(string canonicalName)
        {
            CyInstTerminal term = Term(canonicalName);
            // A missing terminal or one with no segment counts as having no drivers.
            return term == null || term.SigSeg == null || term.SigSeg.HasNoDrivers();
        }

        public bool IsTermScalar(string canonicalName)
        {
            // Unlike the SigSeg methods, this and the index getters below read the terminal's own
            // name.
            GarreTecName name = Name(canonicalName);
            return name != null && name.IsScalar;
        }

        /// <summary>
        /// These getters return 0 both for a missing terminal and for a real index of 0;
        /// DoesTermExist tells the two apart.
        /// </summary>
        public int GetTermLeftIdx(string canonicalName) { GarreTecName n = Name(canonicalName); return n == null ? 0 : n.LeftIndex; }
        public int GetTermRightIdx(string canonicalName) { GarreTecName n = Name(canonicalName); return n == null ? 0 : n.RightIndex; }
        public int GetTermMinIdx(string canonicalName) { GarreTecName n = Name(canonicalName); return n == null ? 0 : n.MinIndex; }
        public int GetTermMaxIdx(string canonicalName) { GarreTecName n = Name(canonicalName); return n == null ? 0 : n.MaxIndex; }
        public int GetTermWidth(string canonicalName) { GarreTecName n = Name(canonicalName); return n == null ? 0 : n.Width; }

        /// <summary>
        /// The symbols here store neither flag (must connect, buried pin), so no terminal has
        /// them.
        /// </summary>
        public bool GetMustConnectIfVisible(string canonicalName)
        {
            return false;
        }

        public bool GetIsBurriedPin(string canonicalName)
        {
            return false;
        }

        /// <summary>
        /// Clock data comes from the design-wide clock resources, which this query does not reach:
        /// no clock is known for the terminal.
        /// </summary>
        public List<CyClockData> GetClockData(string baseName, int ix)
        {
            // Each clock query returns a new empty list, and GetSourceClockData returns null.
            return new List<CyClockData>();
        }

        public List<CyClockData> GetClockData(string instPath, string baseName, int ix)
        {
            return new List<CyClockData>();
        }

        public List<string> GetClockIds(string termName, int ix)
        {
            return new List<string>();
        }

        public CyClockData GetSourceClockData(CyClockData clkData)
        {
            return null;
        }

        public IDralaLixEntryPrefs_v1 Preferences
        {
            // The settings object is requested from the application on every read.
            get { return CyApp.AquireSettings<GarreTecSettings>(); }
        }
    }
}
