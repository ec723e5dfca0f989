/*
 * Handler signature for project-refreshed events carrying their own args.
 */
namespace NorleNo.Common.ProjMgmt.Model
{
    public delegate void CyPrjMgmtPrjRefreshedEventHandler(object sender, CyPrjMgmtPrjRefreshedEventArgs e);
}
