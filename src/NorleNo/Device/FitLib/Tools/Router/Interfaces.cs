namespace NorleNo.Device.FitLib.Tools.Router
{
    using System.Collections;
    using System.Collections.Generic;
    using NorleNo.Device.FitLib.Tools.Placer;
    using NorleNo.Device.FitLib.Tools.TimingAnalyzer;
    using NorleNo.Common.Base;
    using NorleNo.Common.Db.DeviceDb;
    using NorleNo.Common.Db.DeviceDb.Arch;

    /// <summary>
    /// Writes the routing architecture and placement constraint files, and builds the router
    /// database that applies routed results.
    /// </summary>
    public interface ICySjArchGenerator
    {
        CyErr Generate(string filename);
        CyErr GeneratePcf(string filename, bool requireLocation);
        IDictionary<string, int> GetExcludedSwitches(CyStaDesign design);
        /// <summary>
        /// The flag says whether routing succeeded, so the database can handle a failed route
        /// differently.
        /// </summary>
        ICySjRouterDb CreateRouterDb(bool wasSuccessful);
    }

    /// <summary>
    /// Implemented by architecture pieces that declare their own blocks and take back routed
    /// switches and terminals.
    /// </summary>
    public interface ICySjArchMember
    {
        /// <summary>
        /// Outputs arch block declarations and returns a block list.
        /// </summary>
        /// <param name="parent">Parent block</param>
        IEnumerable<string> GenerateBlocksForArch(CySjArch arch, CySjBlockType parent);
        /// <summary>
        /// Optional. If performed, gathers information on connections made outside of the parent block type and generates a connection block for this.
        /// </summary>
        void GenerateConnectionsForArch(CySjArch arch, CySjBlockType parent);
        /// <summary>
        /// The from flag tells which end of the switch this member is on; routeSuccess passes on
        /// whether routing worked.
        /// </summary>
        bool ApplySwitch(CySignal sig, CySjRoutedSwitch sw, bool from, bool routeSuccess);
        bool ApplyTerminal(CySignal sig, CySjRoutedTerminal term, bool routeSuccess);
    }

    /// <summary>
    /// Holds nets that can be listed and swapped one for another, so a net can be changed without
    /// rebuilding its owner.
    /// </summary>
    public interface ICySjNetAcceptor
    {
        IEnumerable<CySjNet> GetNets();
        void ReplaceNet(CySjNet origNet, CySjNet newNet);
    }

    /// <summary>
    /// Applies routed switches and terminals to signals; each call returns whether the item was
    /// accepted.
    /// </summary>
    public interface ICySjRouterDb
    {
        bool ApplySwitch(CySignal sig, CySjRoutedSwitch sw);
        bool ApplyTerminal(CySignal sig, CySjRoutedTerminal term);
    }
}
