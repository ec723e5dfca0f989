/*
 * Enumerates every index tuple of a multidimensional array in row-major order, last dimension
 * fastest. Each step yields the same shared int array, so callers must copy it to keep a value.
 * Create takes each dimension's length as GetUpperBound plus one, which equals the length only for
 * zero-based dimensions.
 */
using System;
using System.Collections;
using System.Text;
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Base
{
	[SuppressMessage ("Microsoft.Design", "CA1038:EnumeratorsShouldBeStronglyTyped") ]
	class CyTupleEnumerator : IEnumerator
	{
		public CyTupleEnumerator (int[] dims)
		{
			m_hasZeroDim = false;
			foreach (int dim in dims)
			{
				// Any zero-length dimension means there are no tuples, so MoveNext returns false
				// at once.
				if (dim == 0)
					m_hasZeroDim = true;
			}
			m_dims = (int[])dims.Clone ();
			m_tuple = new Int32[m_dims.Length];
			Reset ();
		}
		
		public static CyTupleEnumerator Create (Array arr)
		{
			int[] dims = new int[arr.Rank];
			for (int i = 0; i < arr.Rank; i++)
				dims[i] = arr.GetUpperBound (i) + 1;
			return new CyTupleEnumerator (dims);
		}
		
		public override String ToString () 
		{
			StringBuilder sb = new StringBuilder ("( ");
			for (int i = 0; i < m_tuple.Length-1; i++)
				sb.Append (m_tuple[i]).Append (", ");
			sb.Append (m_tuple[m_tuple.Length-1]).Append (")");
			return sb.ToString ();
		}

		#region IEnumerator Members

		public object Current
		{
			get
			{
				if (m_isBefore || m_isAfter)
					throw new InvalidOperationException(
						"Enumerator positioned before first element or after last element.");
				return m_tuple;
			}
		}

		public bool MoveNext()
		{
			if (m_hasZeroDim)
				return false;
			if (m_isBefore)
			{
				for (int i = 0; i < m_tuple.Length; i++)
					m_tuple[i] = 0;
				m_isBefore = false;
				return true;
			}
			if (m_isAfter)
				return false;
			
			// Example with dims {2,3}: from (0,2) the last index becomes 3, which exceeds 2, so it
			// resets to 0 and carries, giving (1,0). From (1,2) the carry pushes the first index
			// to 2 and enumeration ends.
			m_tuple[m_tuple.Length-1]++;
			for (int i = m_dims.Length-1; i >= 0; i--)
			{
				if (m_tuple[i] > m_dims[i]-1)
				{
					if (i == 0)
					{
						m_isAfter = true;
						return false;
					}	
					else
					{
						m_tuple[i] = 0;
						m_tuple[i-1]++;
					}
				}
			}
			return true;
		}

		public void Reset ()
		{
			for (int i = 0; i < m_tuple.Length; i++)
				m_tuple[i] = -1;
			m_isBefore = true;
			m_isAfter = false;
		}

		#endregion
		
		int[] m_dims;
		int[] m_tuple;
		bool m_hasZeroDim;
		bool m_isBefore;
		bool m_isAfter;
	}
}
