/*
 * Holds, for a rows-changed notice event, the document locations of the current rows and of the
 * previous rows, plus a status message with details.
 */
using System;
using System.Collections.Generic;






namespace NorleNo.Common.Base.Controls
{
	public class CyNoticeRowsChangedEventArgs : EventArgs
	{
		private List<CyDocLoc> m_currentRowSources;
		private List<CyDocLoc> m_prevRowSources;
		private CyStsMsg m_detailsMsg;

		public List<CyDocLoc> CurrentRowSources
		{
			get
			{
				return m_currentRowSources;
			}
		}

		public List<CyDocLoc> PreviousRowSources
		{
			get
			{
				return m_prevRowSources;
			}
		}

		public CyStsMsg DetailsMsg
		{
			get
			{
				return m_detailsMsg;
			}
		}

		/// <summary>
		/// Keeps the given list and message references as passed, so the getters return those same
		/// objects.
		/// </summary>
		public CyNoticeRowsChangedEventArgs(List<CyDocLoc> currentRowSources, List<CyDocLoc> prevRowSources, CyStsMsg detailsMsg)
		{
			m_currentRowSources = currentRowSources;
			m_prevRowSources = prevRowSources;
			m_detailsMsg = detailsMsg;
		}
	}
	
}
