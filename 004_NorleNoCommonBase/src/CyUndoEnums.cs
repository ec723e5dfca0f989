namespace NorleNo.Common.Base
{
    public enum CyUndoAction
    {
        INSERT,
        REMOVE,
        MODIFY,
        STARTSESSION,
        STOPSESSION,
        NOOP,
        // Other names in use.
        Add = INSERT, Insert = INSERT, kInsert = INSERT, uaInsert = INSERT, AddTerminal = INSERT, ChildContextAdd = INSERT,
        Remove = REMOVE, Delete = REMOVE, kDelete = REMOVE, uaRemove = REMOVE, RemoveFromHost = REMOVE, Set = MODIFY,
        GenericEdit = MODIFY, ChangeAll = MODIFY, ChangeFormat = MODIFY, Overwrite = MODIFY, Restore = MODIFY, Do = MODIFY,
        NoAction = NOOP,
    }

    internal enum CyUndoOperation
    {
        Insert,
        Remove,
        Modify,
        StartSession,
        EndSession,
    }

    public interface ICyChangeRecord
    {
        void Undo();
    }
}
