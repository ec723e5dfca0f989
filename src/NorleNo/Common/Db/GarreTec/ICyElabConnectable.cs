/*
 * Read view of an elaborated connection point: its name, term type and direction, Verilog default
 * value, buried-pin flag, and its signal segment with a setter.
 */
using NorleNo.Common;
using NorleNo.Common.GdeGfxlib;

namespace NorleNo.Common.Db.GarreTec
{
    public interface ICyElabConnectable
    {
        GarreTecName                  Name            { get; }
        CyTermType                  TermType        { get; }
        CyTermDir                   Direction       { get; }
        bool                        IsBuriedPin     { get; }
        string                      DefaultVlogValue { get; }
        bool                        HasDefaultVlogValue { get; }
        /// <summary>
        /// IsSchematicTerm and IsInstTerm pair with AsSchematicTerm and AsInstTerm, which give the
        /// typed view of the same connection.
        /// </summary>
        bool                        IsSchematicTerm { get; }
        CyElabSchematicTerm         AsSchematicTerm { get; }
        bool                        IsInstTerm      { get; }       
        CyElabInstTerm              AsInstTerm      { get; }
        CyElabSigSeg SigSeg { get; }
        void SetSigSeg(CyElabSigSeg seg);
    }
}
