/*
 * Carries the document locations reported as error sources to handlers of a notice event.
 */
using System;
using System.Collections.Generic;






namespace NorleNo.Common.Base.Controls
{
	public class CyNoticeSourcesEventArgs : EventArgs
	{
		private List<CyDocLoc> m_errorSources;

		public List<CyDocLoc> DocErrorSources
		{
			get
			{
				return m_errorSources;
			}
		}

		public CyNoticeSourcesEventArgs(List<CyDocLoc> errorSources)
		{
			m_errorSources = errorSources;
		}
	}
	
}
