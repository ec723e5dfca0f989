/*
 * Event data carrying a block's new and old names, both set once by the constructor and read-only
 * afterwards.
 */
using System;
using NorleNo.Extensions.Gde;

namespace NorleNo.Common.Db.GarreTec
{
    public class CySymbolTypeChangedEvtArgs : EventArgs
    {
        string m_blockName;
        string m_oldBlockName;

        public string BlockName
        {
            get 
            {
                return m_blockName;
            }
        }

        public string OldBlockName
        {
            get
            {
                return m_oldBlockName;
            }
        }

        public CySymbolTypeChangedEvtArgs(string blockName, string oldBlockName)
        {
            m_blockName = blockName;
            m_oldBlockName = oldBlockName;
        }
    }
}
