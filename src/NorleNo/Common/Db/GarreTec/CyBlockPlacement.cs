/*
 * Represents a placement as an immutable row and column pair, where column codes 1 to 4 name a
 * left external, left inner, right inner and right external slot. The predicates read only Column,
 * while equality and hashing use both fields.
 */
using System;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    [Guid("101FEBE5-B305-4131-8B61-16925CCCD0AA")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyBlockPlacement : IEquatable<CyBlockPlacement>
    {
        /// <summary>
        /// Any Column outside 1 to 4, including the 0 left by the archiver constructor, makes all
        /// six predicates false.
        /// </summary>
        [CyNonSerializable]
        public const int LEFT_EXT_COLUMN    = 1;
        [CyNonSerializable]
        public const int LEFT_INNER_COLUMN  = 2;
        [CyNonSerializable]
        public const int RIGHT_INNER_COLUMN = 3;
        [CyNonSerializable]
        public const int RIGHT_EXT_COLUMN   = 4;
        public readonly int Row;
        public readonly int Column;

        public CyBlockPlacement(int row, int column)
        {
            Row = row;
            Column = column;
        }

        /// <summary>
        /// Row and Column are never assigned here, so both stay at their default of 0.
        /// </summary>
        protected CyBlockPlacement(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public bool IsExternal
        {
            get { return Column == LEFT_EXT_COLUMN || Column == RIGHT_EXT_COLUMN; }
        }

        public bool IsInner
        {
            get { return Column == LEFT_INNER_COLUMN || Column == RIGHT_INNER_COLUMN; }
        }

        public bool IsLeftExternal
        {
            get { return Column == LEFT_EXT_COLUMN; }
        }

        public bool IsRightExternal
        {
            get { return Column == RIGHT_EXT_COLUMN; }
        }

        public bool IsLeftInner
        {
            get { return Column == LEFT_INNER_COLUMN; }
        }

        public bool IsRightInner
        {
            get { return Column == RIGHT_INNER_COLUMN; }
        }

        /// <summary>
        /// A null argument gives false, and the same instance gives true without comparing fields.
        /// </summary>
        public bool Equals(CyBlockPlacement other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return (other.Row == Row && other.Column == Column);
        }

        public override int GetHashCode()
        {
            // Int32.GetHashCode returns the value itself, so the hash is Row XOR Column: (2,3) and
            // (3,2) both give 1, and Equals still tells them apart.
            int result = Row;
            return result.GetHashCode() ^ Column.GetHashCode();
        }
    }
}
