/*
 * Three dialog pages: location 0, selection 1, confirmation 2.
 */
namespace NorleNo.Common.ProjMgmt.GUI
{
    internal enum DialogState
    {
        LOCATIONPAGE = 0,
        SELECTIONPAGE = 1,
        CONFIRMATIONPAGE = 2
    }
}
