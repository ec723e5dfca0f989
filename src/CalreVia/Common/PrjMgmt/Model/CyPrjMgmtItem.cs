/*
 * Holds one project item's name, relative path and target Guid, all fixed at construction.
 */
using System;
using System.Runtime.InteropServices;
using CalreVia.Common.CommonLibrary;

namespace CalreVia.Common.PrjMgmt.Model
{
	[Guid("7d237b03-d944-11da-aaba-00164119d63b")]
	[CyTypeMapper]
	public class CyPrjMgmtItem
	{
		string m_name;
		string m_relativePath;
		Guid m_targetGUID;

		public CyPrjMgmtItem(string name, string rPath, string target)
		{
			m_name = name;
			m_relativePath = rPath;
			// The target string is parsed here, so a null or non-Guid value makes the constructor
			// throw.
			m_targetGUID = new Guid(target);
		}

		public string Name
		{
			get { return m_name; }
		}

		public string RelativePath
		{
			get { return m_relativePath; }
		}

		public Guid Target
		{
			get { return m_targetGUID; }
		}
	}
}
