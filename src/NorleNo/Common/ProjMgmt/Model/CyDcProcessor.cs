/*
 * Processor identity held as a single name string. It can be compared, tested for equality and
 * hashed by that name, so it can serve as a dictionary key or be sorted. A name comes either
 * straight from a string or from a processor type plus an optional index.
 */
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;
using System;

namespace NorleNo.Common.ProjMgmt.Model
{
    public class CyDcProcessor : IComparable
    {
        private readonly string Name;

        public CyDcProcessor(string name)
        {
            Name = name;
        }

        /// <summary>
        /// With useIdx set, the name is the type's text, an underscore, then the index, so index 3
        /// gives a name ending in "_3"; otherwise the name is the type's text alone.
        /// </summary>
        public CyDcProcessor(CyDcProcessorType proc, int idx, bool useIdx = true) :
            this(useIdx ? proc.ToString() + '_' + idx : proc.ToString())
        {
        }

        public static CyRsltOrErr<CyDcProcessor> CreateFromName(string name)
        {
            return new CyRsltOrErr<CyDcProcessor>(new CyDcProcessor(name));
        }

        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            // The as cast turns a non-processor argument into null. Since this is never null,
            // Equals then returns false, as it does for a null argument.
            return this == (obj as CyDcProcessor);
        }

        public static bool operator ==(CyDcProcessor p1, CyDcProcessor p2)
        {
            // Two nulls are equal, and null never equals an instance.
            if (ReferenceEquals(p1, null))
                return ReferenceEquals(p2, null);

            if (ReferenceEquals(p2, null))
                return false;

            return p1.Name == p2.Name;
        }

        public static bool operator !=(CyDcProcessor p1, CyDcProcessor p2)
        {
            return !(p1 == p2);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }

        public int CompareTo(object obj)
        {
            var proc = obj as CyDcProcessor;
            // Null or a non-processor object counts as greater, so this instance sorts before it.
            if (ReferenceEquals(proc, null))
                return -1;

            return Name.CompareTo(proc.Name);
        }
    }
}
