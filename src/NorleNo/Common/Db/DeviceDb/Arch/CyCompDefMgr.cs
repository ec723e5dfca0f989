using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// Represents a component definition manager. Holds a list of
    /// component definitions for a design.
    /// </summary>
    [System.Runtime.InteropServices.Guid("762785B1-D103-4701-BAE6-D5484BF754DC")]
    [CyTypeMapper]
    [CySerializable(Version = 1u)]
    public class CyCompDefMgr : IEnumerable<CyCompDef>
    {
        #region Constructors

        /// <summary>
        /// Serialization constructor.
        /// </summary>
        /// <param name="ar">Archive.</param>
        protected CyCompDefMgr(CyArchiver ar) { ZalroVio.SuppressUnused(ar); }

        /// <summary>
        /// Normal constructor.
        /// </summary>
        public CyCompDefMgr(DralaLix design)
        {
            // The implicit width name is interned once through the name manager and shared by all
            // definitions.
            m_implicitWidth = new CyName(design.NameMgr.FindName(IMPLICIT_WIDTH_NAME));
            m_tree = new CyRBTree<CyCompDef, string>();
            m_array = new CyVector<CyCompDef>();
        }

        internal const string IMPLICIT_WIDTH_NAME    = "CY__ImplicitWidth__";

        private CyName m_implicitWidth;

        #endregion
        
        #region Public Methods

        /// <summary>
        /// Locates a definition using the given name and returns
        /// it; if the definition does not exist, it returns null.
        /// </summary>
        /// <param name="name">Name of the comp def.</param>
        /// <returns>Comp def found using name or null if not found.</returns>
        public CyCompDef Locate(CyName name)
        {
            return Locate(name.Value);
        }


        /// <summary>
        /// Overload of Locate that operates on a raw string.
        /// </summary>
        /// <returns>Comp def found using name or null if not found.</returns>
        public CyCompDef Locate(string name)
        {
            // Returns null for unknown names rather than throwing.
            CyRBNode<CyCompDef, string> node = m_tree.LocateByKey(name);
            if (node != null)
                return node.Data;
            return null;
        }

        /// <summary>
        /// Returns comp def by id.
        /// (Formerly known as componentId function.)
        /// </summary>
        /// <returns>Comp def at the given id.</returns>
        public CyCompDef Locate(int compId)
        {
            // Ids are insertion positions in m_array, so id 0 is the first definition registered;
            // out-of-range ids are not checked here.
            return m_array[compId];
        }

        /// <summary>
        /// Asserts validity of this instance.
        /// </summary>
        public void AssertValid()
        {
            // The tree and the array are a pair of views into the
            // same list.
            Trace.Assert(m_tree.Count == m_array.Count);
        }

        /// <summary>
        /// Prints.
        /// </summary>
        /// <param name="dst">Output writer.</param>
        /// <param name="style">Print style.</param>
        public void Print(TextWriter dst, CyPrintStyle style)
        {
            CyPrintStyle.PrintHeader(dst, style, "Component Definitions");
            CyPrintStyleLevel level = style.Level;
            switch (level)
            {
                case CyPrintStyleLevel.SHORT:
                case CyPrintStyleLevel.VERBOSE:
                    {
                        // Tree enumeration lists definitions in name order, not registration
                        // order.
                        foreach (CyCompDef compDef in m_tree)
                        {
                            compDef.Print(dst, style);
                            dst.WriteLine();
                        }

                        dst.WriteLine();
                        CyPrintStyle.PrintIndent(dst, style);
                        dst.WriteLine("TotalItemCount(CompDefs) = " + this.ItemCount);
                    }
                    break;
                case CyPrintStyleLevel.MEDIUM:
                case CyPrintStyleLevel.TERSE:
                    {

                        CyPrintStyle.PrintIndent(dst, style);
                        dst.WriteLine("TotalItemCount(CompDefs) = " + this.ItemCount);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns total number of comp defs.
        /// </summary>
        public int ItemCount
        {
            get { return m_tree.Count; }
        }
        
        /// <summary>
        /// Returns name of implicit width parameter.
        /// 
        /// Implicit width parameters might appear on bus lines that are
        /// implicit and participate in signals where each signal should
        /// have the same width, e.g. carrying signals in a 'rep' family,
        /// or a block (or block-like) component for another family that
        /// is "parameterizeable".
        /// </summary>
        /// <returns>Returns the implicit width name.</returns>
        public CyName ImplicitWidth
        {
            get { return m_implicitWidth; }
        }

        #endregion

        #region IEnumerable
        public IEnumerator<CyCompDef> GetEnumerator()
        {
            // Yields definitions in name order through the tree.
            return (m_tree.GetEnumerator());
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region Internal Methods

        internal void pvt_Insert(CyCompDef cd)
        {
            // Tree and array must be updated together to keep AssertValid true.
            m_tree.Add(cd);
            m_array.Add(cd);
        }

        #endregion Internal Methods

        #region Private Members

        private CyRBTree<CyCompDef, string> m_tree;
        private CyVector<CyCompDef>        m_array;

        #endregion
    }
}
