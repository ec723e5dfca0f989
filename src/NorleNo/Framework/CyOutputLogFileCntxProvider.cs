/*
 * Keeps a tree of nested ranges of positions, each tied to a context directory, and maps a
 * position to the directory of the innermost range that contains it. A root is built with the
 * constructor, and nested ranges are added with AddChild, which starts each one open-ended until
 * SetEndOfRange closes it. FindContextDir searches the tree, and RemoveLines shifts every range
 * below the root down after leading positions are discarded. One static lock guards all reads and
 * writes in every instance.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Framework
{
    internal class CyOutputLogFileCntxProvider
    /*****************************************************************************/
    {
        // Lock on any access
        private static readonly object m_staticLock = new object();

        // The start offset of the context dir
        private uint m_start;

        // The end offset of the context dir
        private uint m_end;

        // The directories for the current context.
        private readonly string m_cntxtDir;

        /// <summary>
        /// Null marks the root; Root climbs these links, and RemoveLines uses the null check to
        /// leave the root's own range unshifted.
        /// </summary>
        private readonly CyOutputLogFileCntxProvider m_parent;

        // Contained contexts directories for each logging context.
        private readonly System.Collections.Generic.List<CyOutputLogFileCntxProvider> m_children;

        /*************************************************************************/
        internal uint Start
        {
            get
            {
                // The lock is static, so one monitor serializes all instances of every tree;
                // because Monitor is reentrant, recursive calls on children inside a held lock do
                // not deadlock.
                lock(m_staticLock)
                {
                    return m_start;
                }
            }
        }

        /*************************************************************************/
        internal uint End
        {
            get
            {
                lock(m_staticLock)
                {
                    return m_end;
                }
            }
        }

        /*************************************************************************/
        internal CyOutputLogFileCntxProvider Parent
        {
            get
            {
                lock(m_staticLock)
                {
                    return m_parent;
                }
            }
        }

        /*************************************************************************/
        internal CyOutputLogFileCntxProvider Root
        {
            get
            {
                lock(m_staticLock)
                {
                    CyOutputLogFileCntxProvider current = this;
                    while (current.m_parent != null)
                    {
                        current = current.m_parent;
                    }
                    return current;
                }
            }
        }

        /*************************************************************************/
        internal CyOutputLogFileCntxProvider(UInt32 start,
                                             string cntxtDir,
                                             CyOutputLogFileCntxProvider parent)
        /*************************************************************************/
        {
            // Store the remaining information
            m_start = start;
            // Until SetEndOfRange is called, the range covers every location from start upward.
            m_end = UInt32.MaxValue;
            m_cntxtDir = cntxtDir;

            // Create the children list and set the parent
            m_children = new List<CyOutputLogFileCntxProvider>();
            m_parent = parent;
        }

        /*************************************************************************/
        internal void SetEndOfRange(UInt32 end)
        /*************************************************************************/
        {
            lock(m_staticLock)
            {
                m_end = end;
            }
        }

        /*************************************************************************/
        internal string FindContextDir(uint location)
        /*************************************************************************/
        {
            lock(m_staticLock)
            {
                // Children are searched before this node's own range, depth first in insertion
                // order, so the innermost match wins. Example: root [0, MaxValue] "a" with child
                // [10, 20] "b" gives "b" for 15 and "a" for 25.
                foreach (var child in this.m_children)
                {
                    string cntxtDir = child.FindContextDir(location);
                    // An empty result means no match in that subtree, so a child whose directory
                    // is itself empty is skipped as if it had not matched.
                    if (!String.IsNullOrEmpty(cntxtDir))
                        return cntxtDir;
                }

                if (location >= this.m_start && location <= this.m_end)
                    return this.m_cntxtDir;

                // Parents read this empty string as no match and go on to their next child or
                // their own range.
                return String.Empty;
            }
        }

        /*************************************************************************/
        internal CyOutputLogFileCntxProvider AddChild(uint start, string cnxtDir)
        /*************************************************************************/
        {
            lock(m_staticLock)
            {
                // make the Output Provider
                CyOutputLogFileCntxProvider toReturn = new CyOutputLogFileCntxProvider(start, cnxtDir, this);

                // add as a child
                m_children.Add(toReturn);

                // The child is returned so the caller can later close its range with
                // SetEndOfRange.
                return toReturn;
            }
        }
        /*************************************************************************/
        internal void RemoveLines(UInt32 p)
        /*************************************************************************/
        {
            lock(m_staticLock)
            {
                // update the start and end for this node
                if (m_parent != null)
                {
                    // A range that began before p clamps its start to 0 instead of subtracting.
                    // Example with p = 20: [10, 50] becomes [0, 30], and [25, 50] becomes [5, 30].
                    if (m_start < p)
                    {
                        m_start = 0;
                    }
                    else
                    {
                        m_start -= p;
                    }

                    // An open-ended range becomes MaxValue minus p.
                    m_end -= p;
                }

                // now remove the regions between position 0 and p
                List<CyOutputLogFileCntxProvider> removeIt = new List<CyOutputLogFileCntxProvider>();
                foreach (CyOutputLogFileCntxProvider child in m_children)
                {
                    // A child ending before p lies wholly among the removed positions, so it is
                    // dropped together with its whole subtree.
                    if (child.End < p)
                    {
                        removeIt.Add(child);
                    }
                }

                // remove elements
                foreach (CyOutputLogFileCntxProvider child in removeIt)
                {
                    // Removal happens in a second loop because changing m_children while
                    // enumerating it would throw InvalidOperationException.
                    m_children.Remove(child);
                }

                // update the remaining elements
                foreach (CyOutputLogFileCntxProvider child in m_children)
                {
                    // Only the surviving children are shifted. The root skips its own shift, but
                    // its children and everything below them are adjusted.
                    child.RemoveLines(p);
                }
            }
        }
    }
}
