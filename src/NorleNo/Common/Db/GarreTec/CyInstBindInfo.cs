/*
 * Bundles the block manager, block selector and expression type manager passed to the constructor
 * and exposes them read-only through ICyInstBindInfo; none of them can be changed after
 * construction.
 */
using NorleNo.Common.ProjMgmt.Model;
using NorleNo.Common.Base;
using NorleNo.Common.ProjMgmt.Library;

namespace NorleNo.Common.Db.GarreTec
{
    public class CyInstBindInfo : ICyInstBindInfo
    {
        ICyBlockManager m_blockManger;
        CyBlockSelector m_blockSelector;
        CyExprTypeMgr m_aggTypeMgr;

        public CyInstBindInfo(ICyBlockManager blockManger, CyBlockSelector blkSel, CyExprTypeMgr typeMgr)
        {
            m_blockManger = blockManger;
            m_blockSelector = blkSel;
            m_aggTypeMgr = typeMgr;
        }

        public ICyBlockManager BlockManager
        {
            get
            {
                return m_blockManger;
            }
        }

        public CyLibrary Library
        {
            get
            {
                // Reads the library through the block manager on each access, so it follows
                // whatever that manager currently returns.
                return m_blockManger.Library;
            }
        }

        public CyBlockSelector BlockSelector
        {
            get
            {
                return m_blockSelector;
            }
        }

        public CyExprTypeMgr AggTypeMgr
        {
            get
            {
                return m_aggTypeMgr;
            }
        }
    }
}
