using System.IO;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// CyCompEqn is the Carrier-based representation of the internal Eqn component.
    /// </summary>
    public partial class CyCompEqn : CyComp
    {
        #region Public Members

        /// <summary>
        /// Constructs.
        /// </summary>
        /// <param name="design">Design.</param>
        /// <param name="name">Name.</param>
        public CyCompEqn(DralaLix design, CyName name) : base(design, design.CompDefMgr.Locate(CyCompDefEqn.RAW_NAME), name)
        {

        }

        /// <summary>
        /// Asserts if instance is valid.
        /// </summary>
        public override void AssertValid()
        {
        }

        /// <summary>
        /// Prints.
        /// </summary>
        /// <param name="dst">Output writer.</param>
        /// <param name="style">Print style.</param>
        public override void Print(TextWriter dst, CyPrintStyle style)
        {
            base.Print(dst, style);
            style.IncrIndent();

            Eqn.Print(dst, style);

            style.DecrIndent();
        }

        public override void CleanUpEqnsPorts()
        {
            // Self-assignment reruns SetEqn against the x port, refreshing ports after x gains an
            // explicit width.
            Eqn = Eqn;
        }

        /// <summary>
        /// Returns the representative Eqn.
        /// </summary>
        public CyEqn Eqn
        {
            get { return m_eqn; }
            // Ports are updated before the field, so a failing SetEqn leaves the previous equation
            // stored.
            set { SetEqn(value, MyCompDef.x); m_eqn = value; }
        }

        /// <summary>
        /// Returns casted comp def. It can be assumed that the instances are valid.
        /// </summary>
        public CyCompDefEqn MyCompDef
        {
            // Throws an invalid cast if the instance was built with any other definition.
            get { return (CyCompDefEqn)CompDef; }
        }

        #endregion

        #region Private Members

        private CyEqn m_eqn;

        #endregion Private Members
    }
}
