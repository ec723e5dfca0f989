using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Holds one boolean per pair of labels. Rows are indexed by the n labels and columns by the m
    /// labels, and the table is filled row by row from a string of 0s and 1s.
    /// </summary>
    public class CyBoolMatrix
    {
        #region fields

        // a table def:
        // table="00 01 10 11 00"
        // value msb at upper left and lsb at lower right
        // row_labels="Beef Chicken Milk Eggs Mushroom"
        // column_labels="Hot Mild Cold Freezing"

        // table-to-array
        // a[Beef][Hot]=0
        // a[Chicken][Mild]=1
        // a[Milk][Cold]=1
        // a[Eggs][Freezing]=1
        // a[Mushroom][Hot]=0

        List<string> m_mlabels = new List<string>();
        List<string> m_nlabels = new List<string>();

        bool[,] m_dataspace;
        #endregion

        #region indexers

        public bool this[int i, int j]
        {
            get { return this.m_dataspace[i, j]; }
            set { this.m_dataspace[i, j] = value; }
        }

        // matrix is made up of 2 labels where each combination of the two
        // needs a boolean value.

        #endregion

        #region methods


        public bool getValue(string label1, string label2)
        {
            // Either argument order is accepted. Whichever argument is found among the m labels
            // picks the column, and the other picks the row.
            string mlabel = label2;		// assume argument order maps to args
            string nlabel = label1;
            if (this.m_mlabels.Contains(label1) == true)
            {
                mlabel = label1;
                nlabel = label2;
            }
            return this.m_dataspace[this.m_nlabels.IndexOf(nlabel),
                                     this.m_mlabels.IndexOf(mlabel)];
        }

        // parse a string to create a boolean matrix.  Return null on failure.
        public static CyBoolMatrix parse(List<string> mlabels, List<string> nlabels, string matrix)
        {
            // remove all white space chars
            string work = Regex.Replace(matrix, @"\s", "", RegexOptions.Singleline);
            if (Regex.Match(work, @"^[01]+$", RegexOptions.Singleline).Success != true)
                return null;	// didn't match 0s and 1s
            // One digit per cell, so 5 row labels and 4 column labels need exactly 20 digits once
            // whitespace is stripped. Any other count returns null.
            if (work.Length != mlabels.Count * nlabels.Count)
                return null;
            CyBoolMatrix matResult = new CyBoolMatrix();
            matResult.m_dataspace = new bool[nlabels.Count, mlabels.Count];
            for (int nLabelIdx = 0; nLabelIdx < nlabels.Count; nLabelIdx++)
            {
                // don't allow labels to be the same for now,
                // as we will use them as halves of a key.
                string nlabel = nlabels[nLabelIdx];
                // getValue tells the axes apart by looking labels up, so a name used on both axes
                // or twice on one axis is refused with null.
                if (matResult.m_nlabels.Contains(nlabel) == true ||
                     matResult.m_mlabels.Contains(nlabel) == true)
                {
                    return null;	// label conflicts with the other axis
                }
                matResult.m_nlabels.Add(nlabel);
                for (int mLabelIdx = 0; mLabelIdx < mlabels.Count; mLabelIdx++)
                {
                    string mlabel = mlabels[mLabelIdx];
                    // only check for collisions on the first outer loop pass
                    if (nLabelIdx == 0)
                    {
                        // Column labels are checked for collisions only while the first row is
                        // filled.
                        if (matResult.m_nlabels.Contains(mlabel) == true ||
                             matResult.m_mlabels.Contains(mlabel) == true)
                        {
                            return null;	// label conflicts with the other axis
                        }
                    }
                    matResult.m_mlabels.Add(mlabel);

                    // Digits are consumed from the front, so the first digit becomes the
                    // upper-left cell and the last digit the lower-right cell.
                    matResult.m_dataspace[nLabelIdx, mLabelIdx] = (work[0] == '1') ? true : false;
                    work = work.Remove(0, 1);
                }
            }
            // success.  Return matrix
            return matResult;
        }
        #endregion
    }

}
