/*
 * Defines a fixed set of three workspace actions, each holding resource display text that ToString
 * returns, and lets any instance enumerate the whole set.
 */
using System.Collections.Generic;

namespace NorleNo.Common.ProjMgmt
{
    public class CyWkspAction : IEnumerable<CyWkspAction>
    {
        public static readonly CyWkspAction AddToCurrentWksp = new CyWkspAction(CyPrjMgmtResource.AddToCurrentWorkspace);
        public static readonly CyWkspAction AddToNewWksp = new CyWkspAction(CyPrjMgmtResource.CreateNewWorkspace);
        public static readonly CyWkspAction CreateEmptyWksp = new CyWkspAction(CyPrjMgmtResource.CreateEmptyWorkspace);

        private readonly string m_text;

        /// <summary>
        /// Private, so the three static fields are the only instances.
        /// </summary>
        private CyWkspAction(string text)
        {
            m_text = text;
        }

        public override string ToString()
        {
            return m_text;
        }

        /// <summary>
        /// Yields the same three statics in this order, whichever instance is enumerated.
        /// </summary>
        public IEnumerator<CyWkspAction> GetEnumerator()
        {
            yield return AddToCurrentWksp;
            yield return AddToNewWksp;
            yield return CreateEmptyWksp;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
