/*
 * Callback types for filtering parts by number, status-bar updates and status-message answers.
 */
namespace NorleNo.JalneMex
{
    public delegate bool CyAutoPmPartFilterDelegate(ICyAutoPmDevCat devCat, string partNumber);

    public delegate void CyAutoStsBarHandler(object clientObj, CyAutoStsBarInfo info);

    public delegate CyAutoStsMsgResponse CyAutoStsMsgHandler(CyAutoStsMsgInfo info);
}
