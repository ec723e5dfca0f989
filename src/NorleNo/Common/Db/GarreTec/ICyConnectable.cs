using System.Drawing;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.GarreTec
{
    /// <summary>
    /// Anything of a schematic that wires connect to (wires, terminals, sheet connectors): where
    /// it touches, what it is, and the net name the connection manager gives it.
    /// </summary>
    [Guid("E93C2A57-6B1D-4F80-A4E9-3D7B5C1F8A26")]
    [CyTypeMapper]
    public interface ICyConnectable : System.Collections.Generic.IEnumerable<ICyConnectable>
    {
        bool Visible { get; }
        CyConnType ConnType { get; }
        bool IsConnectable { get; }
        CyTermDir TermDir { get; }
        CyTermType TermType { get; }
        bool IsTerminal { get; }
        bool IsWire { get; }
        bool IsSheetConn { get; }
        bool IsInstTerm { get; }
        bool IsSchematicTerm { get; }
        CyTerminal AsTerminal { get; }
        CySheet Sheet { get; }
        string ShapeName { get; }
        PointF Point1 { get; }
        PointF Point2 { get; }
        CyBox Box { get; }
        bool IsDot1 { get; set; }
        bool IsDot2 { get; set; }
        bool IsConnected { get; set; }
        string EffectiveName { get; }
        void pvt_SetEffectiveName(string value);
        string StickyAutoName { get; set; }
        GarreTecName UserName { get; }
        void AcceptConnectable();
        void RejectConnectable();
        void ChangedConnectable();
        void pvt_CleanConnectInfo();
        void pvt_CleanNeighbors();
        object pvt_ConnNode { get; }
    }
}
