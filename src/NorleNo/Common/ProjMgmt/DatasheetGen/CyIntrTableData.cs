/*
 * Holds a Name, an IntrNum, a DeepSleepCapable string and intrData, a dictionary from string to an
 * integer pair.
 */
using System;

using NorleNo.Common.Base;
namespace NorleNo.Common.ProjMgmt.DatasheetGen
{
    class CyIntrTableData
    {
        public String Name
        {
            get;
            set;
        }

        public int IntrNum
        {
            get;
            set;
        }

        /// <summary>
        /// The setter is private, so callers fill the dictionary the constructor creates instead of
        /// replacing it.
        /// </summary>
        public CyDictionary<string, Tuple<int, int> > intrData
        {
            get;
            private set;
        }

        public String DeepSleepCapable
        {
            get;
            set;
        }

        public CyIntrTableData()
        {
            intrData = new CyDictionary<string, Tuple<int, int>>();
        }
    }
}
