/*
 * A callback contract that receives an imported symbol's canonical name.
 */
namespace NorleNo.Common.ProjMgmt.Model
{
    public interface ICyComponentImport
    {
        void SymbolImported(string canonicalSymName);
    }
}
