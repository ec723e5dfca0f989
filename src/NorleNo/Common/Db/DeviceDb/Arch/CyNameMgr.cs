using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// Registry of names held in a red-black tree keyed by their text. FindName returns the
    /// existing node or adds one, so each text maps to one shared node.
    /// </summary>
    [Guid("A40C5DE9-323F-45f4-A789-781C4872721A")]
    [CySerializable]
    [CyTypeMapper]
    public class CyNameMgr
    {
        protected CyNameMgr(CyArchiver ar)
        {
            ZalroVio.SuppressUnused(ar);
        }

        public CyNameMgr()
        {
            m_tree = new CyRBTree<CyNameNode, string>();
        }

        public CyNameMgr(CyNameMgr other)
        {
            m_tree = new CyRBTree<CyNameNode, string>();
            // Builds fresh nodes with the same text. Names from other share no node with this
            // manager but still compare equal by text.
            foreach (CyNameNode node in other.m_tree)
            {
                // we don't copy the name tags
                m_tree.Add(new CyNameNode(node.Value));
            }
        }

        /// <summary>
        /// Never returns null. An unknown name is registered, which raises ItemCount.
        /// </summary>
        public CyName FindName(string name)
        {
            CyName ret;
            CyNameNode node = Locate(name);
            if (node != null)
            {
                return new CyName(node);
            }
            // Not find, create it
            ret = new CyName(new CyNameNode(name));
            m_tree.Add(ret.NameNode);
            return ret;
        }

        public CyName FindName(string n1, string n2)
        {
            return FindName(n1, n2, null, null);
        }

        /// <summary>
        /// Make a name by simply concatenating the arguments.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1025:ReplaceRepetitiveArgumentsWithParamsArray")]
        public CyName FindName(string n1, string n2, string n3, string n4)
        {
            // Glues each non-null part with its own leading and trailing '\' stripped. If any part
            // started with '\', the whole result is wrapped once: "\a\" with "b" gives "\ab\".
            CyName ret;

            int estimatedLength = 1;

            if (n1 != null)
            {
                estimatedLength += n1.Length;
            }
            if (n2 != null)
            {
                estimatedLength += n2.Length;
            }
            if (n3 != null)
            {
                estimatedLength += n3.Length;
            }
            if (n4 != null)
            {
                estimatedLength += n4.Length;
            }
            // A sum above 4195 returns the error text, itself registered as an ordinary name.
            bool lenOk = (estimatedLength <= 4195);
            if (!lenOk)
            {
                return FindName("Internal_Error:_CYMAXNAMELEN_exceeded");
            }
            StringBuilder targetSB = new StringBuilder();
            targetSB.Capacity = estimatedLength;

            bool wasExtId = false;

            if (n1 != null)
            {
                Glue(targetSB, n1, ref wasExtId);
            }
            if (n2 != null)
            {
                Glue(targetSB, n2, ref wasExtId);
            }
            if (n3 != null)
            {
                Glue(targetSB, n3, ref wasExtId);
            }
            if (n4 != null)
            {
                Glue(targetSB, n4, ref wasExtId);
            }
            // The wrapping is added after gluing so it happens once, not per part.
            if (wasExtId)
            {
                targetSB.Append('\\');
                targetSB.Insert(0, '\\');
            }
            string name = targetSB.ToString();
            CyNameNode node = Locate(name);
            if (node != null)
            {
                return new CyName(node);
            }
            // Not find, create it
            ret = new CyName(new CyNameNode(name));
            m_tree.Add(ret.NameNode);
            return ret;
        }

        public CyName FindName(string prefix, int n)
        {
            // Formatted with the invariant culture and glued on with no separator: "pin" and 3
            // give "pin3".
            return FindName(prefix, n.ToString(CultureInfo.InvariantCulture));
        }

		public CyName FindNameLower(CyName name)
		{
			// Returns the same name when it is already lowercase; otherwise the lowercase form is
			// registered.
			if (CyArchBasic.IsLower(name.Value))
			{
				return name;
			}
			return FindName(name.Value.ToLowerInvariant());
		}

        /// <summary>
        /// Makes a UNIQUE name, and then registers it with the name manager.
        /// Repairs common name problems resulting out of path composition.
        /// For "" prefix, use the prefix "Unique" instead.
        /// Generates unique names by sequentially testing for existence of
        /// a sequence of names, until a new name is found.  The sequence
        /// used is <code>prefix_#</code>, where the # is from 1 to infinity.
        /// One example sequence generated for the prefix <code>foo</code> is:
        /// foo, foo_1, foo_2, foo_3, .. etc.
        /// </summary>
        public CyName GetUniqueName()
        {
            return GetUniqueName(null);
        }

        public CyName GetUniqueName(string prefix)
        {
            // RepairName reads src[0], so it runs only on a non-empty prefix.
            if (!String.IsNullOrEmpty(prefix)) 
            {
                prefix = RepairName(prefix);
            }
            if (String.IsNullOrEmpty(prefix)) 
            {
                // The "Unique" fallback skips the free-prefix check, so it starts at "Unique_1",
                // never bare "Unique".
                prefix = "Unique";
            }
            else if (Locate(prefix) == null) 
            {
                return FindName(prefix);
            }
            // Doubling then bisecting assumes the taken suffixes run without gaps from 1; with
            // gaps it returns some free number, not necessarily the smallest. For foo_1..foo_5
            // taken, it probes 1, 2, 4, then 8 (free), then 6 (free), then 5 (taken), and returns
            // foo_6.
            StringBuilder testBuf = new StringBuilder();
            testBuf.Capacity = 4195;
            int lowerBoundId = -1; // names with [0..lowerBound] have been tested
            int upperBoundId = 1;  // name with [upperBound] has not been tested
            // double the upper bound of the range on each iteration of this loop:
            // First, it makes sure we bound the [X..Y] values correctly
            // sets the initial [X..Y] values as appropriate
            // Possible values for this test could be: [0..1], [1..2], [2..4], [4..8], [8..16],  etc...
            Jam(testBuf, prefix, upperBoundId);
            if (Locate(testBuf.ToString()) == null)
            {
                return FindName(testBuf.ToString());
            }
            while (Locate(testBuf.ToString()) != null)
            {
                lowerBoundId = upperBoundId;
                upperBoundId = 2 * lowerBoundId;
                Jam(testBuf, prefix, upperBoundId);
            }
            // Halve the range done so far
            // binary search between [lowerBoundId..upperBoundId] until you find a name that isn't taken
            while (upperBoundId - lowerBoundId > 1)
            {
                int midPoint = (lowerBoundId + upperBoundId) / 2;
                Jam(testBuf, prefix, midPoint);
                if (Locate(testBuf.ToString()) != null)
                {
                    lowerBoundId = midPoint;
                }
                else
                {
                    upperBoundId = midPoint;
                }
            }
            // upperBound is now the next number in the segment < M, ... >
            Jam(testBuf, prefix, lowerBoundId + 1);
            return FindName(testBuf.ToString());
        }

        public CyName GetUniqueName(string n1, string n2)
        {
            // If FindName added a node, the concatenation was new. If not, a suffixed variant of
            // it is made.
            int startCount = ItemCount;
            CyName namectr = FindName(n1, n2);

            // If the name is really unique to start with, then return it
            if (startCount < ItemCount)
            {
                return namectr;
            }
            return GetUniqueName(namectr.Value);
        }

        public void AssertValid()
        {
            //empty
        }

        public void Print(TextWriter dst, CyPrintStyle style)
        {
            CyPrintStyle.PrintHeader(dst, style, "Names");
            switch (style.Level)
            {
                case CyPrintStyleLevel.FULL:
                    foreach (CyNameNode node in m_tree)
                    {
                        CyPrintStyle.PrintIndent(dst, style);
                        dst.WriteLine('"' + node.Value + '"');
                    }
                    dst.WriteLine();
                    CyPrintStyle.PrintIndent(dst, style);
                    dst.WriteLine("TotalItemCount(Names) = " + ItemCount);
                    break;
                case CyPrintStyleLevel.MINIMUM:
                case CyPrintStyleLevel.NONE:
                case CyPrintStyleLevel.NORMAL:
                    CyPrintStyle.PrintIndent(dst, style);
                    dst.WriteLine("TotalItemCount(Names) = " + ItemCount);
                    break;
                default:
                    break;
            }
        }

        public int ItemCount
        {
            get
            {
                return m_tree.Count;
            }
        }

        private static bool IsExtendedId(string s)
        {
		    // An extended identifier starts with '\'.
		    return (s != null && s.Length > 0 && s[0] == '\\');
        }

        protected CyNameNode Locate(string name)
        {
            CyRBNode<CyNameNode, string> node = m_tree.LocateByKey(name);
            if (node != null)
            {
                return node.Data;
            }
            return null;
        }

        /// <summary>
        /// Appends src to targetSB without its leading and trailing extenders.
        /// </summary>
        private void Glue(StringBuilder targetSB, string src, ref bool wasExtId)
        {
            // "\abc\" appends "abc", and "abc" is appended unchanged. An empty src appends
            // nothing. Only a leading '\' sets wasExtId.
            StringBuilder sb = new StringBuilder(src);
            int from = 0;
            bool fromWasExtId = IsExtendedId(src);
            if (fromWasExtId)
            {
                // remove leading extender
                from++;
            }

            int extLen = sb.Length - from;
            if (sb.Length > from && sb[sb.Length - 1] == '\\')
            {
                // remove trailing extender
                extLen--;
            }
            targetSB.Append(sb.ToString(from, extLen));
            if (fromWasExtId)
            {
                wasExtId = true;
            }
        }

        ///<summary>
        /// Builds into t the string s with a numeric suffix of n appended.
        /// e.g. if n == 0 then the result is "s_0"
        ///      if n == 1 then the result is "s_1"
        ///
        /// Works for names in extended or nonextended naming schemes.
        /// </summary>
        private void Jam(StringBuilder t, string s, int n)
        {
            // Overwrites t on every call. "foo" with 3 gives "foo_3", and "\foo\" with 3 gives
            // "\foo_3\".
            string nString = '_' + n.ToString();
            int estimatedLength = s.Length + nString.Length + 1;
            bool lenOk = (estimatedLength <= 4195);
            if (!lenOk)
            {
                t.Length = 0;
                t.Capacity = 0;
                t.Append("Internal_Error:_CYMAXNAMELEN_exceeded");
                return;
            }
            bool isExt = IsExtendedId(s);
            bool wasExtId = false;
            t.Length = 0;
            if (isExt)
            {
                t.Append('\\');
            }
            Glue(t, s, ref wasExtId);
            Glue(t, nString, ref wasExtId);
            if (isExt)
            {
                t.Append('\\');
            }
        }

        /// <summary>
        /// Repairs the given name by looking though the pathname delimiter tokens for names
        /// that are too large.  If a token is too large to fit, it is removed and the rest
        /// of the pathname is concatenated together.  Function returns the repaired pathname.
        /// </summary>
        private string RepairName(string src)
        {
            // Only an extended name that lacks its closing '\' is changed. The last inner '\' is
            // dropped and a closing one is appended: "\ab\cd" becomes "\abcd\", and "\abc" becomes
            // "\abc\".
            int len = src.Length;
            if ((src[0] != '\\') || src[len - 1] == '\\')
            {
                return src;
            }
            bool lenOk = (len + 1 <= 4195);
            if (!lenOk)
            {
                return "Internal_Error:_CYMAXNAMELEN_exceeded";
            }
            // Remove the token just before the end.
            int curr = len - 1;
            for (; curr > 0; curr--)
            {
                if (src[curr] == '\\')
                {
                    break;
                }
            }
            if (curr == 0)
            {
                // this means name looked like "\\\1234"
                // So the new name is "<stuff1>\"
                return src + '\\';
            }
            else
            {
                int end = curr;
                string ret = src.Substring(0, end);
                ret += src.Substring(curr + 1, len - 1 - curr);
                ret += '\\';
                return ret;
            }
        }

        CyRBTree<CyNameNode, string> m_tree;
    }
}
