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
