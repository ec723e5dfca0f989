using System;

namespace NorleNo.Framework
{
    /// <summary>
    /// A class that represents the information about a current selection
    /// index.
    /// </summary>
    public class CySelectionInfo<T> where T : IComparable
    {
        /// <summary>
        /// The starting text/line value for the selection.
        /// </summary>
        private T m_selectionStart;

        /// <summary>
        /// The index of the starting text/line value.
        /// </summary>
        private T m_selectionStartIndex;

        /// <summary>
        /// The ending text/line value for the selection.
        /// </summary>
        private T m_selectionEnd;

        /// <summary>
        /// The ending index of the ending text/line value.
        /// </summary>
        private T m_selectionEndIndex;

        /// <summary>
        /// Constructor for the CySelectionInfo class
        /// </summary>
        /// <param name="selectionStart">The text/line value where the selection starts</param>
        /// <param name="selectionStartIndex">The location where the text/line value starts</param>
        /// <param name="selectionEnd">The text/line value where the selection ends</param>
        /// <param name="selectionEndIndex">The location where the selection ends</param>
        public CySelectionInfo(T selectionStart, T selectionStartIndex, T selectionEnd, T selectionEndIndex)
        {
            // The values are stored as given. Nothing checks that the start comes before the end,
            // or that the indexes match the values.
            m_selectionStart = selectionStart;
            m_selectionStartIndex = selectionStartIndex;
            m_selectionEnd = selectionEnd;
            m_selectionEndIndex = selectionEndIndex;
        }

        /// <summary>
        /// Get the selection start text/line value.
        /// </summary>
        public T SelectionStart
        {
            get
            {
                // Every member has a getter only, so an instance is fixed once built. To change a
                // selection, a new instance must be made.
                return m_selectionStart;
            }
        }

        /// <summary>
        /// Get the index for the start of the current selection.
        /// </summary>
        public T SelectionStartIndex
        {
            get
            {
                // The index has the same type T as the value. The IComparable constraint lets
                // callers order any of the four values, though this class never compares them
                // itself.
                return m_selectionStartIndex;
            }
        }

        /// <summary>
        /// Get the selection end text/line value.
        /// </summary>
        public T SelectionEnd
        {
            get
            {
                return m_selectionEnd;
            }
        }

        /// <summary>
        /// Get the index for the end of the current selection.
        /// </summary>
        public T SelectionEndIndex
        {
            get
            {
                return m_selectionEndIndex;
            }
        }
    }
}
