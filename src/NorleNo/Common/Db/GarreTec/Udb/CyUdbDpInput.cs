/*
 * Holds one datapath input: a selected input item and an optional expression tied to a host that
 * creates document locations. The copy constructor binds the copy to a new host and, when the
 * source has an expression, builds a new expression for that host.
 */
using System;
using NorleNo.Common.Base;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Db.GarreTec.Udb
{
    [Guid("4a775117-81c1-40fb-a56c-eac29431543a")]
    [CySerializable(Version = 1)]
    [CyTypeMapper()]
	public class CyUdbDpInput 
	{
        private readonly ICyDocLocCreator m_host;

		private CyUdbDpInputItem m_dpInputItem;

        private CyUdbExpr m_expression;
		
		protected CyUdbDpInput(CyArchiver ar)
		{
			ZalroVio.SuppressUnused(ar);
		}		
    
		public CyUdbDpInput(CyUdbDatapath host)
		{
            m_host = host;
			// A new input starts with no item selected and no expression.
			m_dpInputItem = CyUdbDpInputItem.NONE;
            m_expression = null;
    	}

        public CyUdbDpInput(CyUdbDpInput src, ICyDocLocCreator newHost)
        {
            m_dpInputItem = src.m_dpInputItem;
            m_host = newHost;
            m_expression = (src.m_expression != null) ? new CyUdbExpr(src.m_expression, newHost) : null;
      	}

        public CyUdbDpInputItem DpInput
        {
            get { return m_dpInputItem;  }
            set { m_dpInputItem = value;  }
        }

        public CyUdbExpr Expression
        {
            get { return m_expression; }
            // The passed object is not stored. A new expression is built from its expression text,
            // bound to this input's host and resolved against datapath names.
            set { m_expression = new CyUdbExpr(m_host, value.Expression, CyUdbNameSrc.Datapath); }
        }

	}
}
