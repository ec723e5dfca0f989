/*
 * Holds an integer archive version number; the constructor taking a CyArchiver sets no version, so
 * Version stays zero for instances built that way.
 */
using System;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
	[CyTypeMapper]
	[CySerializable (Version=1)]
	[Guid("42301AC3-6AB2-4509-B652-E33F33AFD2ED")]
	public class CyArchiveVersion
	{
		int m_version ;
		
		public CyArchiveVersion (int version)
		{
			m_version = version;
		}
		
		protected CyArchiveVersion (CyArchiver ar)
		{
			ZalroVio.SuppressUnused (ar);
		}
		
		public int Version
		{ get { return m_version; } }
	}
}
