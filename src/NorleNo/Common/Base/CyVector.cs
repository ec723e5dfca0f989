/*
 * Extends List<T> into a vector type used by the Cy serialization and XML type mapping, with
 * helpers for resizing, skipping nulls, removing by value, reordering in place and comparing
 * contents. Serialization goes through hook methods marked with the Cy serialization attributes.
 * The first pair of hooks stores the contents as an "array" custom field. The V2 hooks hold a copy
 * in m_serData while serializing. Each deserialization fixup inserts the restored elements at the
 * front of the list. Static Clone deep-copies element by element, and CyIntVector builds an int
 * vector from a comma-separated string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;

namespace NorleNo.Common.Base {
    public static class CyVector {
        /// <summary>
        /// Capacity is preset to the source count. Null elements stay null, and every other element
        /// is replaced by the result of its own Clone.
        /// </summary>
        public static CyVector<Tval> Clone<Tval>(CyVector<Tval> incoming) where Tval : ICyCloneable<Tval> {
            CyVector<Tval> r = new CyVector<Tval>(incoming.Count);
            for (int i = 0; i < incoming.Count; i++) {
                Tval v = incoming[i];
                if (v != null) {
                    v = v.Clone();
                }
                r.Add(v);
            }
            return r;
        }
    }

    /// <summary>
    /// CyVector implementes a serializable and xml-parseable container class with a dynamically
    /// resizable array underneath.
    /// </summary>
    [Serializable]
    [Guid("C90A4061-9FD0-4507-8625-E36FA3A4458B")]
    [CySerializable(Version = 1, IsCapped = true)]
    [DebuggerDisplay("Count={Count}")]
    [CyTypeMapper]
    public class CyVector<T> : List<T>, ICyEnumerable<T>, IEnumerable, IEquatable<CyVector<T>> {
        /************************************************************\
         * Constructors
        \************************************************************/
        public CyVector() : this(10) { }

        public CyVector(int size) : base(size) { }

        /// <summary>
        /// Capacity is preset to the source Count so the adds do not regrow the array; the elements
        /// themselves are not cloned.
        /// </summary>
        public CyVector(CyVector<T> other) {
            this.Capacity = other.Count;
            for (int i = 0; i < other.Count; i++) {
                base.Add(other[i]);
            }
        }

        /// <summary>
        /// A null source gives an empty vector rather than an exception.
        /// </summary>
        public CyVector(IEnumerable<T> other) {
            if (other != null) {
                foreach (T o in other) {
                    base.Add(o);
                }
            }
        }

        /// <summary>
        /// Use SetSize to change the size of the vector.  Any created space
        /// is filled with an empty (i.e. null) object T.  If you choose a size
        /// of zero, that is the same as calling Clear.
        /// </summary>
        /// <param name="newSize">new size of the vector</param>
        public void SetSize(int newSize) {
            // Example: with Count 3, SetSize(5) appends two default(T) values (null for reference
            // types, 0 for int), and SetSize(2) removes index 2 onward. A negative size reaches
            // RemoveRange with a negative index, which throws ArgumentOutOfRangeException.
            if (newSize == 0) {
                this.Clear();
            } else if (newSize > Count) {
                // Capacity grows once before the loop, so the adds do not reallocate repeatedly.
                if (newSize > Capacity)
                    Capacity = newSize;   
                int addCount = newSize - Count;        
                for (int i = 0; i < addCount; i++) {
                    this.Add(default(T));
                }
            } else if (newSize < Count) {
                this.RemoveRange(newSize, Count - newSize);
            }

        }

        /************************************************************\
         * Serialization interfaces
        \************************************************************/

        #region serialization
        protected CyVector(CyArchiver ar) {
            // Leaves the list empty; the contents are added later by a deserialization fixup hook.
            ZalroVio.SuppressUnused(ar);
        }

        /// <summary><para>
        /// Called before serializing this instance.
        /// </para></summary>
        /// <param name="id">current instance being serialized</param>
        /// <param name="cd">associated class description for this object</param>
        [CyOnBeforeSerialization]
        private void BeforeSerialization(CyInstanceDesc id, CyClassDesc cd) {
            // An empty vector stores null instead of a zero-length array, and DeserializationFixup
            // treats null as nothing to insert.
            T[] a = ToArray();
            if (a.Length == 0) {
                a = null;
            }
            id.SetCustomField(cd, "array", a);
        }

        /// <summary><para>
        /// Called after deserializing the given instance
        /// </para></summary>
        /// <param name="id">current instance being deserialized</param>
        /// <param name="cd">associated class description for this object (be it new or old)</param>
        [CyOnDeserializationFixup]
        private void DeserializationFixup(CyInstanceDesc id, CyClassDesc cd) {
            T[] data = (T[])id.GetCustomField(cd, "array");
            if (data != null) {
                // The data is inserted at index 0, so any elements already present end up after
                // the restored ones.
                base.InsertRange(0, data);
            }
        }




        [CyOnBeforeSerializationV2]
        private void BeforeSerializationHookV2(CyArchiver ar) {
            ZalroVio.SuppressUnused(ar);
            // Holds a snapshot of the contents only while V2 serialization runs;
            // AfterSerializationHookV2 sets it back to null.
            m_serData = ToArray();
        }

        [CyOnAfterSerializationV2]
        private void AfterSerializationHookV2(CyArchiver ar) {
            ZalroVio.SuppressUnused(ar);
            m_serData = null;
        }

        [CyOnDeserializationFixupV2]
        private void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD) {
            ZalroVio.SuppressUnused(inst);
            ZalroVio.SuppressUnused(oldCD);
            if (m_serData != null) {
                // m_serData is moved into the list and then cleared, so the array is not kept
                // after the fixup.
                base.InsertRange(0, m_serData);
                m_serData = null;
            }
        }
        T[] m_serData;

        #endregion


        /// <summary>
        /// Lazily yields the non-null elements in order. For value types such as int, every element
        /// is yielded.
        /// </summary>
        public IEnumerable<T> NonNull {
            get {
                foreach (T val in this) {
                    if (val != null) {
                        yield return val;
                    }
                }
            }
        }
        /// <summary>
        /// Each pair carries the element's position in the whole vector, e.g. [a, null, b] yields
        /// (a,0) and (b,2).
        /// </summary>
        public IEnumerable<CyPair<T,int>> NonNullWithIndex {
            get {
                for (int i=0; i<Count; ++i) {
                    if (this[i] != null) {
                        yield return new CyPair<T,int>(this[i],i);
                    }
                }
            }
        }

        public bool RemoveValue(T value) {
            bool r = false;
            // Walks from the last index down, so RemoveAt never shifts an element that has not
            // been checked yet. Every equal element is removed, e.g. [1,2,1] with value 1 leaves
            // [2] and returns true. object.Equals treats two nulls as equal.
            for (int i=this.MaxIndex; i>=0; --i) {
                if (object.Equals(this[i], value)) {
                    r = true;
                    RemoveAt(i);
                }
            }
            return r;
        }
        public bool IsInUse(int index) {
            return (0 <= index) && (index < this.Count);
        }
        public int MaxIndex {
            get {
                // Is -1 for an empty vector, so a loop counting down from MaxIndex runs zero
                // times.
                return Count-1;
            }
        }

        public void SwapAt(int i1, int i2) {
            T t = this[i1];
            this[i1] = this[i2];
            this[i2] = t;
        }

        /// <summary>
        /// Shifts the elements between the two indexes one place toward fromIndex, then puts the
        /// moved value at toIndex. Example: on [a,b,c,d], MoveTo(0,2) gives [b,c,a,d] and
        /// MoveTo(3,1) gives [a,d,b,c]. Equal indexes change nothing.
        /// </summary>
        public void MoveTo(int fromIndex, int toIndex) {
            T v = this[fromIndex];
            int step = (fromIndex < toIndex) ? 1 : -1;
            int i = fromIndex;
            while (i != toIndex) {
                this[i] = this[i+step];
                i += step;
            }
            this[toIndex] = v;
        }

        /// <summary>
        /// Swaps each position i with a position drawn by rand.Next(i, Count), in the pattern of a
        /// Fisher–Yates shuffle. Vectors of zero or one element are left as they are.
        /// </summary>
        public void Permute(ICyRandom rand) {
            for (int i = 0; i < Count - 1; ++i) {
                SwapAt(i, rand.Next(i, Count));
            }
        }

        internal static bool ValueEquals<Tval>(CyVector<Tval> one, CyVector<Tval> two, CyValueEqualsState state) where Tval : ICyValueEquals {
            bool ret;
            // CyBasic.BaseValueEquals is asked first, and when it returns true its out value is
            // the answer. Otherwise the vectors must have equal counts and equal elements at each
            // index, compared by CyBasic.ValueEquals with the shared state.
            if (CyBasic.BaseValueEquals(one,two,state,out ret)) {
                return ret;
            }
            if (one.Count != two.Count) {
                return false;
            }
            for (int i = 0; i < one.Count; ++i) {
                if (!CyBasic.ValueEquals(one[i], two[i], state)) {
                    return false;
                }
            }
            return true;
        }

        public bool Equals(CyVector<T> other) {
            // The cast to object calls the inherited Object.Equals, because this class does not
            // override it, so this compares references, not contents; ValueEquals compares
            // contents.
            return this.Equals((object)other);
        }

        public bool ValueEquals(CyVector<T> other) {
            // A null other gives false. Otherwise counts are compared, then elements in order with
            // EqualityComparer<T>.Default.
            if (other == null || other.Count != Count) {
                return false;
            }
            for (int i = 0; i < Count; i++) {
                if (!EqualityComparer<T>.Default.Equals(this[i], other[i])) {
                    return false;
                }
            }
            return true;
        }
    }

    public class CyVectorValueEqualityComparator<T> : EqualityComparer<CyVector<T>> {
        public override bool Equals(CyVector<T> x, CyVector<T> y) {
            // The same instance or two nulls are equal, and a null x with a non-null y is not. A
            // non-null x with a null y reaches ValueEquals, which returns false.
            if (ReferenceEquals(x, y)) {
                return true;
            }

            if (x == null) {
                return false;
            }

            return x.ValueEquals(y);
        }

        public override int GetHashCode(CyVector<T> obj) {
            // XOR of the element hashes, so element order does not change the result. For ints,
            // [1,2] and [2,1] both hash to 3, which is allowed because equal vectors always get
            // equal hashes.
            int r = 0;
            foreach (T t in obj) {
                r ^= t.GetHashCode();
            }
            return r;
        }
    }

    /// <summary><para>
    /// A wrapper container around an array of ints.
    /// </para></summary>
    [CyXmlElementName("CyIntVector")]
    [CyXmlTypeAlias("CyIntVector")]
    public class CyIntVector : CyVector<int> {
        /// <summary><para>
        /// Parses a comma separated set of ints, e.g. "0,1,2" and inserts
        /// them into this vector.  Extraneous whitespace interspersed
        /// between commas is ignored.
        /// </para></summary>
        /// <param name="stringIntList">comma separated list of ints</param>
        public CyIntVector(string stringIntList) {
            // A null string gives an empty vector. Items for which CyBasic.ParseIntegerStrict
            // returns false are skipped without being reported.
            if (stringIntList != null) {
                string[] ints = stringIntList.Split(new char[] { ',' });
                foreach (string i in ints) {
                    int v;
                    if (CyBasic.ParseIntegerStrict(i, out v)) {
                        Add(v);
                    }
                }
            }
        }

        /// <summary><para>
        /// Dummy constructor required by CyXmlParser to instantiate an object
        /// </para></summary>
        public CyIntVector(CyXmlParser p, XmlReader r, object parent) {
            // Leaves the vector empty; the parameters are unused.
            ZalroVio.SuppressUnused(p);
            ZalroVio.SuppressUnused(r);
            ZalroVio.SuppressUnused(parent);
        }
    }
}
