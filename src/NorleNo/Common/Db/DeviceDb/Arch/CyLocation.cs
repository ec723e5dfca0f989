/*
 * Abstract base for positions, whose subclasses supply a 64-bit encoding and a display string.
 * Equality means CompareTo returns 0, and the hash folds the 64-bit encoding, so a subclass
 * CompareTo that reports equal must also give equal GetLocationAsLong values. Also defines the
 * four side codes and their string conversions.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [Guid("BC567491-6BC1-4c1a-9C0C-99359644EC7C")]
    [CySerializable(Version = 1)] // For using CyVector<CyLocation>
    [CyTypeMapper]
    public abstract class CyLocation : IComparable<CyLocation>
    {
        public abstract long GetLocationAsLong();
        public abstract string LocationForName { get; }

        public void Print(TextWriter dst)
        {
            dst.Write(LocationForName);
        }

        #region Object implementations
        public sealed override string ToString()
        {
            return LocationForName;
        }
        public sealed override bool Equals(object obj)
        {
            CyLocation l = obj as CyLocation;
            // Equality goes through CompareTo; with only the base CompareTo, any two instances of
            // the same subclass compare equal.
            return (l == null) ? false : (0 == CompareTo(l));
        }
        public sealed override int GetHashCode()
        {
            long l = GetLocationAsLong();
            // Example: 0x0000000500000003 splits into high 5 and low 3, giving hash 5 ^ 3 = 6.
            int high = (int)(l >> 32);
            int low = (int)(l & 0xFFFFFFFFL);
            return (high ^ low);
        }
        #endregion

        /// <summary>
        /// Two bits are enough for the four side codes 0 to 3.
        /// </summary>
        public const byte SIDE_BIT_WIDTH = 2;
        public const byte SIDE_LEFT = 0;
        public const byte SIDE_TOP = 1;
        public const byte SIDE_RIGHT = 2;
        public const byte SIDE_BOTTOM = 3;

        public static string SIDE_TO_STRING(byte side)
        {
            switch (side)
            {
            case CyLocation.SIDE_RIGHT:
                return "right";
            case CyLocation.SIDE_LEFT:
                return "left";
            case CyLocation.SIDE_TOP:
                return "top";
            case CyLocation.SIDE_BOTTOM:
                return "bottom";
            }
            // A byte outside 0 to 3 yields an empty string.
            return "";
        }
        public static bool STRING_TO_SIDE(string s, out byte b)
        {
            switch (s)
            {
                case "left":
                    b = CyLocation.SIDE_LEFT;
                    break;
                case "right":
                    b = CyLocation.SIDE_RIGHT;
                    break;
                case "top":
                    b = CyLocation.SIDE_TOP;
                    break;
                case "bottom":
                    b = CyLocation.SIDE_BOTTOM;
                    break;
                default:
                    // An unknown string sets b to 0, the same value as SIDE_LEFT, so callers must
                    // check the return value rather than b.
                    b = 0;
                    return false;
            }
            return true;
        }

        #region IComparable<CyLocation> Members
        public virtual int CompareTo(CyLocation other)
        {
            if (other == null)
            {
                return 1;
            }
            // Locations of different kinds are ordered by ordinal comparison of their full type
            // names; null sorts before any location.
            return String.Compare(this.GetType().FullName, other.GetType().FullName, StringComparison.Ordinal);
        }
        #endregion

        protected CyLocation()
        {
        }

        protected CyLocation(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }
    }
}
