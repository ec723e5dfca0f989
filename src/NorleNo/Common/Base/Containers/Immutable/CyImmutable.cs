/*
 * Base for fixed-size tuples whose slots are reached only by index: a subclass gives the slot
 * count in NumberOfElements and supplies StoreValue and LookupValue, and all reads here go through
 * GetValue. Equality, hashing, ordering and text output each walk the slots from 0 to
 * NumberOfElements - 1. BuildNewImmutable creates an instance through a parameterless constructor,
 * then SetValues fills every slot.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using NorleNo.Common.Base;

namespace NorleNo.Common.Base.Containers.Immutable {
    /// <summary>
    /// This class defines the base immutable semantics.  Note that 
    /// since serialization does not play nice with readonly data members
    /// that it is up to deriving classes to keep their data members readonly.
    /// </summary>
    [Guid("653EBD6C-09E5-4e6b-91F6-C67FD3CAB65B")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public abstract class CyImmutable : IComparable {
        #region Constants

        /// <summary>
        /// BuildString prints this in place of a null slot, so (1, null) renders as "(1, NULL)".
        /// </summary>
        public const string NullElementString = "NULL";

        #endregion


        #region Factory Methods

        /// <summary>
        /// If the number of values is wrong, SetValues throws ArgumentException before any slot is
        /// stored.
        /// </summary>
        public static T BuildNewImmutable<T>(params object[] values)
            where T : CyImmutable, new() {
            T newValue = new T();
            newValue.SetValues(values);
            return newValue;
        }

        #endregion

        public abstract int NumberOfElements {
            get;
        }

        #region Constructors

        protected CyImmutable() {
            // empty
        }

        protected CyImmutable(CyArchiver archiver)
            : base() {
            // empty
        }

        #endregion

        #region Properties

        /// <summary>
        /// An index outside 0..NumberOfElements - 1 yields null, the same result as a null slot.
        /// </summary>
        public object GetValue(int index) {
            if (index < 0 || index >= NumberOfElements) {
                return null;
            }
            return LookupValue(index);
        }

        #endregion

        #region Object Overrides

        /// <summary>
        /// Requires the exact same runtime type, so two different subclasses holding equal slots
        /// are unequal. Slots are then checked in order, and the first mismatch returns false.
        /// </summary>
        public sealed override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }
            if (GetType() != obj.GetType()) {
                return false;
            }
            CyImmutable other = (CyImmutable)obj;
            for (int i = 0; i < NumberOfElements; ++i) {
                if (!AreValuesAtIndexEqual(i, other)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// XOR of the slot hashes, with null slots skipped, so slot order is ignored and equal
        /// values cancel: ints (1, 2) and (2, 1) both give 3, and (5, 5) gives 0. A subclass that
        /// overrides AreValuesAtIndexEqual must keep equal tuples hashing equal, because this
        /// method does not call it.
        /// </summary>
        public sealed override int GetHashCode() {
            int hash = 0;
            for (int i = 0; i < NumberOfElements; ++i) {
                object value = GetValue(i);
                if (value != null) {
                    hash = hash ^ value.GetHashCode();
                }
            }
            return hash;
        }

        public sealed override String ToString() {
            return BuildString( "(", ", ", ")" );
        }
        #endregion

        public String ToString(String prefix, String elementSeparator, String suffix) {
            return BuildString(prefix, elementSeparator, suffix);
        }


		#region IComparable Members

		/// <summary>
		/// A null argument puts this instance after it. Otherwise the first slot with a nonzero
		/// result decides, so (1, 9) sorts before (2, 0).
		/// </summary>
		public int CompareTo(object obj) {
			if (obj == null) {
				return 1;
			}
			if (obj.GetType() != GetType()) {
				throw new ArgumentException(String.Format("Cannot compare objects of types {0} and {1}, they are not the same type.",
					GetType().Name, obj.GetType().Name));
			}
			CyImmutable other = obj as CyImmutable;


			for (int i = 0; i < NumberOfElements; ++i) {
				int compareResult = CompareValuesAtIndex(i, other);
				if (compareResult != 0) {
					return compareResult;
				}
			}
			return 0;
		}

		#endregion


		#region Construction Methods

		private void SetValues(params object[] values) {
			if (values.Length != NumberOfElements) {
				throw new ArgumentException(String.Format("Error initializing {0}, expecting {1} values, initialized with {2}",
					GetType().Name, NumberOfElements, values.Length));
			}
			for (int i = 0; i < NumberOfElements; ++i) {
				StoreValue(i, values[i]);
			}
		}

        /// <summary>
        /// The first flag places the separator only between elements, and null delimiters print as
        /// nothing. Nested tuples reuse the same delimiters, so a pair (1, pair(2, 3)) prints "(1,
        /// (2, 3))".
        /// </summary>
        protected virtual string BuildString( String prefix, String elementSeparator, String suffix) {
			StringBuilder builder = new StringBuilder();
            builder.Append(prefix == null ? "" : prefix);
            String separator = elementSeparator == null ? "" : elementSeparator;
            bool first = true;
			for (int i = 0; i < NumberOfElements; ++i) {
				if (!first) {
					builder.Append(separator);
				} else {
					first = false;
				}
				object value = GetValue(i);
				if (value == null) {
					builder.Append(NullElementString);
				} else if (value is CyImmutable) {
					builder.Append((value as CyImmutable).BuildString(prefix, elementSeparator, suffix));
				} else {
					builder.Append(value);
				}
			}
            builder.Append(suffix == null ? "" : suffix);
			return builder.ToString();
		}

		#endregion

		#region Abstractions

		protected abstract void StoreValue(int index, object value);
		protected abstract object LookupValue(int index);

		#endregion

		#region Overridable Behavior

		/// <summary>
		/// object.Equals treats two nulls as equal and a single null as unequal, and only then
		/// calls Equals on the first value.
		/// </summary>
		protected virtual bool AreValuesAtIndexEqual(int index, CyImmutable other) {
			return object.Equals(GetValue(index), other.GetValue(index));
		}

		/// <summary>
		/// A null slot sorts before a non-null one, and two nulls tie. Only this side's value must
		/// implement IComparable; if it does not, ArgumentException is thrown.
		/// </summary>
		protected virtual int CompareValuesAtIndex(int index, CyImmutable other) {
			object thisObj = GetValue(index);
			object otherObj = other.GetValue(index);
			if (thisObj == null || otherObj == null) {
				if (thisObj == null && otherObj == null) {
					return 0;
				} else if (thisObj != null) {
					return 1;
				} else {
					return -1;
				}
			}
			IComparable comparable = thisObj as IComparable;
			if (comparable == null) {
				throw new ArgumentException(String.Format("Cannot compare {0} objects, type {1} does not implement IComparable", 
					GetType().Name, thisObj.GetType().Name));
			}
			return comparable.CompareTo(otherObj);
		}

		#endregion
	}
}
