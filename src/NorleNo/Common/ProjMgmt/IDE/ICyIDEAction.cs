/*
 * Describes an undoable IDE step: a title, a description, an action that reports a CyErr, and
 * Undo.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.ProjMgmt.IDE
{
    internal interface ICyIDEAction
    {
        string Title { get; }
        string Description { get; }

        CyErr PerformAction();

        void Undo();
    }
}
