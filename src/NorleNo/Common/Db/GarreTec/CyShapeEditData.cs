/*
 * Tracks a symbol's shapes while the symbol is being edited. Non-terminal cartons are kept in a
 * list and indexed by each of their tags. Terminals are keyed by their carton. The shape names of
 * both kinds go into one set that decides whether a generated name is free. The add and remove
 * methods update these structures together. ExportAllShapesSortedByZorder returns every shape in
 * z-order and then resets all tracking to empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using NorleNo.Common.Base;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec
{
    public class CyShapeEditData : ICyHdlNameProvider
    {
        #region Constructors

        /// <summary>
        /// sharedMaster must not be null, because InitData reads its ShapeNameCounter.
        /// </summary>
        public CyShapeEditData(CySymbol sharedMaster)
        {
            m_sharedMaster = sharedMaster;
            InitData();
        }

        private void InitData()
        {
            // Replaces every collection with a new empty one and reloads the counter from the
            // master. Export calls this too, so afterwards the object tracks nothing.
            m_nonTerminalCartons = new List<CyCarton>();
            m_tagToCarton = new Dictionary<string, List<CyCarton>>();

            m_cartonToTerminal = new Dictionary<CyCarton, CyInstTerminal>();

            m_usedShapeNames = new HashSet<string>();

            m_shapeNameCounter = m_sharedMaster.ShapeNameCounter;
        }
        #endregion

        #region Methods
        /// <summary>
        /// A carton with no tags is only listed and named. Adding the same carton twice lists and
        /// indexes it twice, while the name set keeps one entry, so one removal leaves it listed
        /// but its name free.
        /// </summary>
        public void AddNonTerminal(CyCarton carton)
        {
            m_nonTerminalCartons.Add(carton);

            m_usedShapeNames.Add(carton.ShapeName);

            List<CyCarton> cartons;
            foreach (string tag in carton.ShapeTags)
            {
                if (!m_tagToCarton.TryGetValue(tag, out cartons))
                {
                    m_tagToCarton[tag] = cartons = new List<CyCarton>();
                }
                cartons.Add(carton);
            }
        }

        public void ClearAllNonTerminals()
        {
            // Drops each carton's name and its tag entries; tag keys stay in the index, possibly
            // with empty lists.
            foreach (var carton in m_nonTerminalCartons)
            {
                m_usedShapeNames.Remove(carton.ShapeName);

                foreach (var tag in carton.ShapeTags)
                {
                    List<CyCarton> cartons;
                    if (m_tagToCarton.TryGetValue(tag, out cartons))
                    {
                        cartons.Remove(carton);
                    }
                }
            }
            m_nonTerminalCartons.Clear();
        }

        public bool RemoveNonTerminal(CyCarton carton)
        {
            // The name is removed even when the carton was not tracked; the return value reflects
            // only the list removal.
            m_usedShapeNames.Remove(carton.ShapeName);

            List<CyCarton> cartons;
            foreach (string tag in carton.ShapeTags)
            {
                if (m_tagToCarton.TryGetValue(tag, out cartons))
                {
                    cartons.Remove(carton);
                }                
            }

            return m_nonTerminalCartons.Remove(carton);
        }

        public bool RemoveAllWithTag(string tag)
        {
            bool removedAny = false;
            List<CyCarton> cartons;
            if (m_tagToCarton.TryGetValue(tag, out cartons))
            {
                // Copies the list because RemoveNonTerminal removes from this same list, and
                // changing a List<T> while enumerating it throws InvalidOperationException.
                var items = new List<CyCarton>(cartons);
                foreach (CyCarton carton in items)
                {
                    removedAny |= RemoveNonTerminal(carton);
                }
            }
            // Always leaves an empty list under the tag, creating the key even when the tag was
            // not indexed before.
            m_tagToCarton[tag] = new List<CyCarton>();
            return removedAny;
        }

        /// <summary>
        /// Lazy: a carton tagged with two of the requested tags is yielded twice, and adding or
        /// removing cartons while enumerating throws because the live lists are read.
        /// </summary>
        public IEnumerable<CyCarton> GetAllCartonsWithTags(IEnumerable<string> tags)
        {
            foreach (var tag in tags)
            {
                List<CyCarton> cartons;
                if (m_tagToCarton.TryGetValue(tag, out cartons))
                {
                    foreach (var carton in cartons)
                    {
                        yield return carton;
                    }
                }
            }
        }
        #endregion

        #region Properties

        public IEnumerable<CyCarton> BasicShapes
        {
            get
            {
                return m_nonTerminalCartons;
            }
        }

        public void AddTerminal(CyInstTerminal terminal)
        {
            // Dictionary.Add throws ArgumentException if the carton already maps to a terminal, so
            // each carton holds at most one terminal.
            m_cartonToTerminal.Add(terminal.Carton, terminal);

            m_usedShapeNames.Add(terminal.Carton.ShapeName);
        }

        public void ClearAllTerminals()
        {
            var cartonCollection = new List<CyCarton>(m_cartonToTerminal.Keys);
            // Frees every terminal's shape name before the map is emptied, so those names become
            // available to GetAvailableShapeName.
            foreach (CyInstTerminal terminal in m_cartonToTerminal.Values)
            {
                m_usedShapeNames.Remove(terminal.Carton.ShapeName);
            }

            m_cartonToTerminal.Clear();
        }

        public bool RemoveTerminal(CyInstTerminal term)
        {
            // As with RemoveNonTerminal, the name is freed even when the terminal was not tracked.
            m_usedShapeNames.Remove(term.Carton.ShapeName);

            return m_cartonToTerminal.Remove(term.Carton);
        }

        public int TerminalCount
        {
            get
            {
                return m_cartonToTerminal.Count;
            }
        }

        public IEnumerable<string> TerminalCanonicalNames
        {
            get
            {
                foreach (CyInstTerminal term in Terminals)
                {
                    yield return term.CanonicalName;
                }
            }
        }

        public IEnumerable<string> TerminalBaseNames
        {
            get
            {
                foreach (CyInstTerminal term in Terminals)
                {
                    yield return term.BaseName;
                }
            }
        }

        /// <summary>
        /// Linear scan over all terminals, comparing base names with ordinal ==.
        /// </summary>
        private bool TerminalBaseNameExists(string name)
        {
            foreach (string n in TerminalBaseNames)
            {
                if (n == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first terminal whose canonical name matches exactly, or null; order follows
        /// the dictionary's value order.
        /// </summary>
        public CyInstTerminal GetTerminal(string termName)
        {
            foreach (CyInstTerminal term in Terminals)
            {
                if (term.CanonicalName == termName)
                {
                    return term;
                }
            }
            return null;
        }

        public IEnumerable<CyInstTerminal> Terminals
        {
            get
            {
                return m_cartonToTerminal.Values;
            }
        }
        #endregion

        #region ICyShapeEditData Members

        /// <summary>
        /// Checks name against param def set and terminals
        /// </summary>
        /// <param name="canonicalBaseName"></param>
        /// <returns></returns>
        CyErr ICyHdlNameProvider.IsInUseHdlName(string canonicalBaseName)
        {
            // Terminal base names are checked first; the master's parameter definition set is
            // consulted only when no terminal uses the name.
            CyErr err = CyErr.Ok;
            if (TerminalBaseNameExists(canonicalBaseName))
            {
                err = new CyErr("The name '{0}' is already in use as a terminal name.", canonicalBaseName);
            }
            else
            {
                err = m_sharedMaster.ParamDefSet.IsInUseHdlNameInParamDefSet(canonicalBaseName);
            }
            return err;
        }

        public CyShape[] ExportAllShapesSortedByZorder()
        {
            // SortedList keys must be unique, so Add throws ArgumentException if two exported
            // shapes share a z-order.
            SortedList<double, CyShape> shapes = new SortedList<double, CyShape>();

            foreach (var sym in BasicShapes)
            {
                shapes.Add(sym.GdeShape.Shape.Zorder, sym.GdeShape.Shape);
            }

            foreach (var term in Terminals)
            {
                CyAttachedAnnotation tmp = term.TermShape.Annotation;
                shapes.Add(term.TermShape.Zorder, term.TermShape);
                if (tmp != null)
                {
                    tmp.DetachBoss();
                    // Z-orders are integers, so the half step sorts an annotation right after its
                    // terminal: a terminal at 3 gives the key 3.5, which falls between 3 and 4.
                    shapes.Add(term.TermShape.Zorder + 0.5, tmp);
                }
            }

            // Resets all tracking after the shapes are collected, so a second call returns an
            // empty array.
            InitData();

            return shapes.Values.ToArray();
        }

        /// <summary>
        /// Adds one to every tracked z-order, annotations included, which keeps relative order and
        /// frees z-order 0 below them.
        /// </summary>
        public void IncAllZorders()
        {
            int newZ;
            foreach (CyCarton carton in BasicShapes)
            {
                newZ = carton.GdeShape.Shape.Zorder + 1;
                carton.GdeShape.Shape.pvt_SetZorder(newZ);
            }

            foreach (CyInstTerminal term in Terminals)
            {
                CyAnnotation tmp = term.TermShape.Annotation;

                newZ = term.TermShape.Zorder + 1;
                term.TermShape.pvt_SetZorder(newZ);

                if (tmp != null)
                {
                    newZ = tmp.Zorder + 1;
                    tmp.pvt_SetZorder(newZ);
                }
            }
        }

        public int LargestZorder
        {
            get
            {
                // Starts at -1 so an empty symbol yields -1 and max + 1 is 0; cartons at 2 and 5
                // with a terminal at 4 and its annotation at 6 give 6.
                int max = -1;
                foreach (CyCarton carton in BasicShapes)
                {
                    max = Math.Max(carton.GdeShape.Shape.Zorder, max);
                }
                CyAnnotation ann;
                foreach (CyInstTerminal term in m_cartonToTerminal.Values)
                {
                    ann = term.TermShape.Annotation;

                    max = Math.Max(term.TermShape.Zorder, max);

                    if (ann != null)
                    {
                        max = Math.Max(ann.Zorder, max);
                    }
                }
                return max;
            }
        }

        /// <summary>
        /// Builds a new shape name that is guaranteed to be unique to this Symbol
        /// </summary>
        /// <returns>The new shape name</returns>
        public string GetAvailableShapeName()
        {
            // Candidates start with "Shape_" and are accepted only when IsAvailableShapeName says
            // so; the search starts from the stored counter.
            Tuple<string, int> res = CySsModel.GetAvailableShapeName("Shape_", m_shapeNameCounter, IsAvailableShapeName);
            string sname = res.Item1;
            int cnt = res.Item2;
            if (string.IsNullOrEmpty(sname))
            {
                m_shapeNameCounter = cnt;
            }
            return sname;
        }

        private bool IsAvailableShapeName(string shapeName)
        {
            // A name is free when no tracked carton or terminal uses it.
            return !m_usedShapeNames.Contains(shapeName);
        }

        #endregion

        #region Fields
        private CySymbol m_sharedMaster;
        private List<CyCarton> m_nonTerminalCartons;
        private Dictionary<string, List<CyCarton>> m_tagToCarton;

        private Dictionary<CyCarton, CyInstTerminal> m_cartonToTerminal;

        private HashSet<string> m_usedShapeNames;
        private int m_shapeNameCounter;

        #endregion
    }
}
