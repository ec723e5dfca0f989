/*
 * Handler signature for project search-path-changed events with their args.
 */
namespace NorleNo.Common.ProjMgmt.Model
{
    public delegate void CyPrjMgmtSearchPathEventHandler(object sender, CyPrjMgmtPrjSearchPathChangedEventArgs e);
}
