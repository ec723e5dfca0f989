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
        // Other names in use: an inserted item (undo removes it), a removed or replaced one
        // (undo puts it back), a copy taken before a change.
        Add = INSERT, Insert = INSERT, kInsert = INSERT, uaInsert = INSERT, AddTerminal = INSERT, ChildContextAdd = INSERT,
        Do = INSERT, ChangeFormat = INSERT, GenericEdit = INSERT, Set = INSERT,
        Remove = REMOVE, Delete = REMOVE, kDelete = REMOVE, uaRemove = REMOVE, RemoveFromHost = REMOVE,
        Overwrite = REMOVE, Restore = REMOVE,
        ChangeAll = MODIFY,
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
