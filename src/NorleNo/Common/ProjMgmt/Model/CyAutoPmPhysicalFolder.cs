using NorleNo.JalneMex;
using NorleNo.Framework;

namespace NorleNo.Common.ProjMgmt.Model
{
	/// <summary>
	/// The automation version of a physical folder
	/// that is a container of project management items
	/// This class is a wrapper around a project management physical folder instance.
	/// </summary>
	public class CyAutoPmPhysicalFolder : CyAutoPmItemContainer,
		ICyAutoPmPhysicalFolder
	{
		#region Constructor
		/// <summary>
		/// Constructs a new CyAutoPmPhysicalFolder instance.
		/// </summary>
		/// <param name="fwk">The design environment framework instance.</param>
		/// <param name="phyFolder">The project management physical folder instance to wrap.</param>
		public CyAutoPmPhysicalFolder(WellaTo fwk, CyPrjMgmtPhyFolder phyFolder)
			: base(fwk, phyFolder)
		{ }
		#endregion

		#region Methods
		/// <summary>
		/// Gets the wrapped physical folder instance.
		/// </summary>
		/// <returns>The wrapped physical folder instance.</returns>
		internal CyPrjMgmtPhyFolder GetPhysicalFolder()
		{
			// The cast uses "as", so a container that is not a CyPrjMgmtPhyFolder yields null
			// instead of throwing; callers should check for null before using the result.
			return GetContainer() as CyPrjMgmtPhyFolder;
		}
		#endregion
	}
}
