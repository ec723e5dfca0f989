#region Using directives

using System.Collections;
using System.Collections.Generic;
using System.IO;

using NorleNo.Common.Base;


#endregion

namespace NorleNo.Common.Db.DeviceDb.Arch
{

    /// <summary>
    ///		This class is just an Aggregate that remembers its design and hierarchy path.
    ///		At design-generation time the user supplies a completely populated Block
    ///		as the root of the Cell netlist.  This class does not formally represent
    /// the database hierarchy -- the interior nodes in such a hierarchy should
    /// not consume any database space, since there are no instances at interior
    /// positions in the tree.  In contrast, instances of BlockInfo represent
    /// interior structure.
    /// </summary>
    [CyTypeMapperAttribute]
    [System.Runtime.InteropServices.Guid("F25A225D-7D10-40dd-8FF1-6CFB9D15EC23")]
    [CySerializable(Version = 1u)]
    public abstract class CyBlock:CyLogObject, IEnumerable<CyLogObject>
    {
        // 
        // Constructor and its support methods
        //


        /// <summary>
        ///     This constructor allocates resources associated with the block.
        /// </summary>
        /// <param name="design">
        ///     The Design System onto which the newly created Block
        ///     will be added.
        /// </param>
        protected CyBlock(DralaLix design)
        {
            // A block starts with no location and no owned objects.
            m_design = design;
            m_location = null;
            m_owned = new CyLogObjectVec();
        }

        /// <summary>
        /// Leaves m_owned unset; it must be filled in before the block is enumerated or owns
        /// anything.
        /// </summary>
        protected CyBlock(CyArchiver ar)
            : base(ar)
        {
        }



        /// <summary>
        ///     Get the Design object of this Block.
        /// </summary>
        /// <returns>
        ///     The Design System object that is the base unit of
        ///     the entire database.
        /// </returns>
        public DralaLix Design
        {
            get { return m_design; }
        }


        /// <summary>
        ///     Get the Chip object of this Block.
        /// </summary>
        /// <returns>
        ///     The design in the parts of the chip.
        /// </returns>
        public CyChip Chip 
        {
            get { return Design.Chip; }
        }

        //
        // Manipulation methods.
        //



        /// <summary>
        /// Print Itself in internal format.
        /// </summary>
        public override void Print(TextWriter dst, CyPrintStyle style)
        {
            switch (style.Level)
            {
                default:
                    break;
                case CyPrintStyleLevel.AddressingModes:
                case CyPrintStyleLevel.EquivClassDetail:
                case CyPrintStyleLevel.Full:

                    style.PrintIndent(dst);

                    int nOwnedSize = m_owned.Count;
                    string szThis = "these ";
                    string szObjects = " objects";
                    if (nOwnedSize == 1)
                    {
                        szThis = "this ";
                        szObjects = " object";
                    }


                    dst.Write("{0}@", GetType().Name);
                    if (Location != null)
                    {
                        dst.Write(" Location ");
                        Location.Print(dst);
                    }

                    dst.WriteLine(" owns {0} {1} {2} {{", szThis, nOwnedSize, szObjects);

                    style.IncrIndent();
                    foreach (CyLogObject child in this)
                    {
                        child.Print(dst, style);
                    }
                    style.DecrIndent();
                    style.PrintIndent(dst);

                    dst.WriteLine("}");

                    break;

                // Writes the Id level with Location.Print, so a block with no location fails here
                // unlike at the fuller levels.
                case CyPrintStyleLevel.Id:

                    style.PrintIndent(dst);
                    dst.Write("{0} Id:{1}", GetType().Name, GetHashCode());
                    dst.Write(" Location ");
                    Location.Print(dst);

                    dst.WriteLine(" OwnedCount = {0}", m_owned.Count);

                    break;
            }
        }

        //
        //	Debug/Diagnostics (these never change semantics)
        //



        /// <summary>
        /// Check the reference counting
        /// </summary>
        public override void AssertValid()
        {

            foreach (CyLogObject log in this)
            {

            }
        }

        /// <summary>
        ///		This method should be called at various points to assert our
        ///		partial consistency.  The design is consistent when the
        ///		database is fully consistent, i.e., when all named, unnamed,
        ///		and NameTrees are simultaneously consistent.
        ///
        ///	    It iterate over all carried objects and calls AssertConsistent
        ///     upon them
        /// </summary>
        public override void AssertConsistent()
        {
            base.AssertConsistent();

            foreach (CyLogObject child in this)
                child.AssertConsistent();
        }


        /// <summary>
        /// This method checks if the instance of object owns
        /// the passed object.  This method should return TRUE
        /// if the passed object returns this object from its
        /// GetOwner method.  Is just pass through to opaque array
        /// </summary>
        ///
        /// <param name="ownable">
        /// The queried Cell
        /// </param>
        ///
        /// <returns>
        /// TRUE if the Cell is owned by this classs or else FALSE.
        /// </returns>
        ///
        /// <qref>
        /// Arch.doc#CyArchBlock.2
        /// </qref>
        public bool DoesOwn(CyLogObject ownable)
        {
            // Example: a child whose Owner was set to this block is in the owned list, so this
            // returns true.
            ZalroVio.AssertSoft(ownable != null);

            return m_owned.Contains(ownable);
        }

        /// <summary>
        /// Detach the passed owned object 
        /// </summary>
        /// <param name="owned">owned to be detached</param>
        public void pvt_DetachOwned(CyLogObject owned)
        {
            m_owned.RemoveValue(owned);
        }


        //
        //	Attributes
        //

        public override bool IsBlock
        {
            get { return true; }
        }

        public CyLocation Location
        {
            get { return m_location; }
        }

        /// <summary>
        /// Iterates a copy because setting a child's Owner to null removes it from m_owned during
        /// the loop. Each child is detached from its own carrier and children before this block
        /// detaches itself.
        /// </summary>
        public override void Detach()
        {
            foreach (CyLogObject child in m_owned.ToArray())
            {
                child.Owner = null;
                child.Detach();
            }

            base.Detach();
        }

        #region IEnumerable<CyLogObject> Members

        public IEnumerator<CyLogObject> GetEnumerator()
        {
            return m_owned.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_owned.GetEnumerator();
        }

        #endregion

        #region Fields
        internal void pvt_AttachOwned(CyLogObject toOwn)
        {
            m_owned.Add(toOwn);
        }

        //
        //	Fields
        //
        protected DralaLix m_design;
        protected CyLocation	m_location;


        private CyLogObjectVec m_owned;
        
        #endregion
    }
}
