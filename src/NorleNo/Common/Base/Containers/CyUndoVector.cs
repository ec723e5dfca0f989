/*
 * Wraps a CyVector<T> in the CyUndoObjImpl undo model so that a vector can be inserted into or
 * removed from an undo host. The wrapped vector can be replaced at any time through Vector.
 */
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base.Containers
{
    //
    // A vector that can track undo data
    //
    [CySerializable(Version=1)]
    [Guid("6967F231-7B43-48db-B678-252801FEF559")]
    [CyTypeMapper]
    public class CyUndoVector<T> : CyUndoObjImpl
    {
        /// <summary>
        /// Assigned by the public constructors and the Vector setter; the archiver constructor
        /// leaves it unassigned.
        /// </summary>
        private CyVector<T> m_vector;

        public CyUndoVector()
        {
            m_vector = new CyVector<T>();
        }

        public CyUndoVector(CyVector<T> vector)
        {
            m_vector = vector;
        }

        /// <summary>
        /// Archiver constructor: ignores ar and creates no vector, so m_vector stays null until
        /// something assigns it.
        /// </summary>
        protected CyUndoVector(CyArchiver ar) 
        {
            ZalroVio.SuppressUnused( ar );
        }

        public CyVector<T> Vector
        {
            get { return m_vector; }
            set { m_vector = value; }
        }



        public override ICyUndoObj UndoInsert(ICyUndoHost host)
        {
            // Insert and remove both dispatch to a host typed for CyUndoVector<CySimpleEnumSet>,
            // passing this instance under that type.
            var host1 = host as ICyUndoHost<CyUndoVector<CySimpleEnumSet> >;
            return host1.UndoInsert(this as CyUndoVector<CySimpleEnumSet> );
        }

        public override ICyUndoObj UndoRemove(ICyUndoHost host)
        {
            var host1 = host as ICyUndoHost<CyUndoVector<CySimpleEnumSet> >;
            return host1.UndoRemove(this as CyUndoVector<CySimpleEnumSet> );
        }

        public override ICyUndoObj UndoModify(ICyUndoHost host)
        {
            return default(CyUndoVector<T>);
        }

        public override ICyUndoObj CopyForUndo()
        {
            return default(CyUndoVector<T>);
        }

        public override void RemoveFromHost(ICyUndoHost host)
        {
            throw new System.Exception("The method or operation is not implemented.");
        }
    }
}
