/*
 * Contract for a status-message display. It shows a message for a CyStsMsgMgr, writes text at a
 * level, and can expose further displays through Displays.
 */
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
	public interface ICyStsMsgDisp
	{
		CyStsMsgDisp.CyDialogResult DisplayMsg( CyStsMsgMgr msgMgr, string module, CyStsMsg msg, string msgSummary, string msgDesc );
		void Write( string msg, CyStsMsgLevel level );
		CyStsMsgDisp.CyUserResponseModes ResponseMode { get; set; }
		IEnumerable<ICyStsMsgDisp> Displays { get; }
		void UpdateNotices( IEnumerable<CyStsMsg> add, IEnumerable<CyStsMsg> remove );
		void FocusDisplay();
		CyStsMsgMgr Owner { get; set; }
		void RefreshDisplay();
	}
}
