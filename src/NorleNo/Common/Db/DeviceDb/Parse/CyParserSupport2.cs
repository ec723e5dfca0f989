/*
 * Three immutable pairs the parser passes to the builder: a name with a port direction, a name
 * with a polarity for product-term literals, and a port target name with a flag marking an OTHERS
 * entry.
 */
namespace NorleNo.Common.Db.DeviceDb.Parse
{
	public class CyDirName
	{
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyNameNode m_name;
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyDirection m_direction;

		public CyDirName(NorleNo.Common.Db.DeviceDb.Arch.CyNameNode name, NorleNo.Common.Db.DeviceDb.Arch.CyDirection dir)
		{
			m_name = name;
			m_direction = dir;
		}

		public NorleNo.Common.Db.DeviceDb.Arch.CyNameNode Name
		{
			get
			{
				return m_name;
			}
		}

		public NorleNo.Common.Db.DeviceDb.Arch.CyDirection Direction
		{
			get
			{
				return m_direction;
			}
		}
	}

	/// <summary>
	/// SplitLiteral resolves Name to a digital signal and keeps Polarity as given.
	/// </summary>
	public class CyLiteral
	{
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyPolarity m_polarity;
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyNameNode m_name;

		public CyLiteral(NorleNo.Common.Db.DeviceDb.Arch.CyNameNode name, NorleNo.Common.Db.DeviceDb.Arch.CyPolarity polarity)
		{
			m_polarity = polarity;
			m_name = name;
		}

		public NorleNo.Common.Db.DeviceDb.Arch.CyNameNode Name
		{
			get
			{
				return m_name;
			}
		}

		public NorleNo.Common.Db.DeviceDb.Arch.CyPolarity Polarity
		{
			get
			{
				return m_polarity;
			}
		}
	}

	/// <summary>
	/// IsOthers marks a target meant to fill every remaining bit of a wide port, as SendPortItem
	/// does.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("Name={Name} IsOthers={IsOthers}")]
	public class CyPortTarget
	{
		readonly private NorleNo.Common.Db.DeviceDb.Arch.CyNameNode m_name;
		readonly private bool m_isOthers;

		public CyPortTarget(NorleNo.Common.Db.DeviceDb.Arch.CyNameNode name, bool isOthers)
		{
			m_name = name;
			m_isOthers = isOthers;
		}

		public NorleNo.Common.Db.DeviceDb.Arch.CyNameNode Name
		{
			get
			{
				return m_name;
			}
		}

		public bool IsOthers
		{
			get
			{
				return m_isOthers;
			}
		}
	}
}
