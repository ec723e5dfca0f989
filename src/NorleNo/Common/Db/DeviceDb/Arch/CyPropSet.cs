/*
 * Keeps a set of CyProp objects in a CyRBTree and looks them up by their name as a string. Insert
 * updates an existing property or adds a new one, MergeProps copies properties in from another
 * set, and InsertFree adds a given object as is. Every addition goes through DoInsert. Printing
 * wraps the properties in the CyProp brace characters, with one indent level inside.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [Guid("A065CAB0-2490-4690-BFA4-F619E42D07DD")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyPropSet : IEnumerable<CyProp>
    {
        #region Constructors
        protected CyPropSet(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }
        public CyPropSet()
        {
            m_tree = new CyRBTree<CyProp, string>();
        }

        /// <summary>
        /// Each property is copied through the CyProp copy constructor, so the new set shares no
        /// CyProp objects with src.
        /// </summary>
        public CyPropSet(CyPropSet src)
        {
            m_tree = new CyRBTree<CyProp, string>();
            foreach (CyProp p in src)
            {
                CyProp prop = new CyProp(p);
                DoInsert(prop);
            }
        }
        #endregion

        #region Members
        /// <summary>
        /// An existing property keeps its original type: if "width" holds the int 4, then
        /// Insert("width", "x") leaves 4 in place. A new property takes the runtime type of value.
        /// </summary>
        public void Insert(CyName name, object value)
        {
            CyProp p = m_tree.LocateDataByKey((string)name);
            // Insert treats a null result from the tree as "name not present".
            if (p != null)
            {
                // update the value
                p.SetValue(value);
                return;
            }
            DoInsert(new CyProp(name, value));
        }

        /// <summary>
        /// The caller's object goes into the tree itself, with no copy and no check for an existing
        /// property of the same name.
        /// </summary>
        public void InsertFree(CyProp p)
        {
            DoInsert(p);
        }

        public void Destroy(CyProp prop)
        {
            m_tree.RemoveByData(prop);
        }

        /// <summary>
        /// If this set is {a=1} and other is {a=2, b=3}, replace=false gives {a=1, b=3} and
        /// replace=true gives {a=2, b=3}. Copies are inserted, so other stays independent.
        /// </summary>
        public void MergeProps(CyPropSet other, bool replace)
        {
            foreach (CyProp attr in other)
            {
                CyProp work = m_tree.LocateDataByKey((string)attr.Name);
                if (work != null)
                {
                    if (!replace)
                    {
                        continue;
                    }

                    m_tree.RemoveByData(work);
                }

                DoInsert(new CyProp(attr));
            }
        }

        public CyProp Locate(CyName name)
        {
            return m_tree.LocateDataByKey((string)name);
        }

        public CyProp Locate(string name)
        {
            return m_tree.LocateDataByKey(name);
        }

        public void Print(TextWriter dst, CyPrintStyle style)
        {
            style.PrintIndent(dst);
            PrintNested(dst, style);
        }

        /// <summary>
        /// The head brace is written without an indent, on the assumption that the caller has
        /// already placed it. The properties are one level deeper, and the tail goes back at the
        /// starting indent.
        /// </summary>
        public void PrintNested(TextWriter dst, CyPrintStyle style)
        {
            dst.WriteLine(CyProp.PROPSETHEAD);
            style.IncrIndent();

            foreach (CyProp p in this)
            {
                p.Print(dst, style);
            }

            style.DecrIndent();
            style.PrintIndent(dst);
            dst.WriteLine(CyProp.PROPSETTAIL);
        }

        public void PrintTree(TextWriter dst)
        {
            m_tree.Print(dst);
        }

        public void AssertValid()
        {
            // Obsolete
        }

        private void DoInsert(CyProp p)
        {
            m_tree.Add(p);
        }
        #endregion

        #region IEnumerable<CyProp> Members
        public IEnumerator<CyProp> GetEnumerator()
        {
            return m_tree.GetEnumerator();
        }
        #endregion

        #region IEnumerable Members
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region Data Members
        private CyRBTree<CyProp, string> m_tree;
        #endregion
    }
}
