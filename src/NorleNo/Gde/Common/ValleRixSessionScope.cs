/*
 * Manages undo-stack sessions whose data is ValleRixUndoHelper. The static StartSession and
 * StopSession methods let callers open and close a session by hand, and Create builds a scope
 * object that does it. Start data is a copy of the helper's selection data. When that copy has no
 * selected ids and the stack can undo, the data at the top of the stack is used instead. Stop data
 * is re-derived from selection through UpdateStopData, which is passed in as a callback.
 */
using NorleNo.Framework;
using NorleNo.Common.Base;

namespace NorleNo.Gde.Common
{
    /// <summary>
    /// a scope that helps manage the start/stop session.  The scope can 
    /// be created to handle the start and stop session or the start and stop
    /// session can be handled manually.
    /// 
    /// This class can only be used with UndoStacks that have type: CyUndoStack!ValleRixUndoHelper.
    /// </summary>
    class ValleRixSessionScope : CySessionScope<ValleRixUndoHelper>
    {
        #region - Private helpers -
        /// <summary>
        /// A null helper gives null start data. Otherwise the start data is the selection copy, for
        /// example with 3 selected ids. With 0 ids and at least one undoable step, the top entry's
        /// data is used instead. With 0 ids and nothing to undo, the empty copy is kept.
        /// </summary>
        private static ValleRixUndoHelper CreateStartSessionData(CyUndoStack<ValleRixUndoHelper> undoStack, ValleRixUndoHelper helper)
        {
            if (helper == null)
            {
                return helper;
            }
            ValleRixUndoHelper startingWithSelection = ValleRixUndoHelper.CreateHelperWithSelectionData(helper);

            if (startingWithSelection.SelectedIdCount == 0 && undoStack.CanUndo)
            {
                startingWithSelection = undoStack.PeekAtData();
            }
            return startingWithSelection;
        }
        #endregion

        public static void StartSession(CyUndoStack<ValleRixUndoHelper> undoStack, ValleRixUndoHelper helper)
        {
            ValleRixUndoHelper data = CreateStartSessionData(undoStack, helper);
            undoStack.StartSession(data);
        }

        public static void StopSession(CyUndoStack<ValleRixUndoHelper> undoStack, ValleRixUndoHelper helper)
        {
            // UpdateStopData is handed to the stack, so the stop data saved there is a selection
            // copy made from the helper.
            undoStack.StopSession(helper, UpdateStopData);
        }

        public static ValleRixSessionScope Create(CyUndoStack<ValleRixUndoHelper> undoStack)
        {
            // With no helper the start data is null, so the constructor does not install the
            // stop-data update callback.
            return Create(undoStack, null);
        }

        public static ValleRixSessionScope Create(CyUndoStack<ValleRixUndoHelper> undoStack, ValleRixUndoHelper helper)
        {
            ValleRixUndoHelper scopeData =
                CreateStartSessionData(undoStack, helper);
            // StopSessionData keeps the caller's original helper, not the selection copy that was
            // used as start data.
            return new ValleRixSessionScope(undoStack, scopeData) { StopSessionData = helper };
        }


        private ValleRixSessionScope(CyUndoStack<ValleRixUndoHelper> undoStack, ValleRixUndoHelper startingDataWithSelection)
            : base(undoStack, startingDataWithSelection)
        {
            // The update callback is set only when start data exists. With null start data, the
            // stop data is left as given.
            if (startingDataWithSelection != null)
            {
                UpdateStopSessionDataAfterStop = UpdateStopData;
            }
        }

        public override ValleRixUndoHelper StopSessionData
        {
            get
            {
                return base.StopSessionData;
            }
            set
            {
                base.StopSessionData = value;
            }
        }

        private static ValleRixUndoHelper UpdateStopData(ValleRixUndoHelper helper)
        {
            return ValleRixUndoHelper.CreateHelperWithSelectionData(helper);
        }
    }
}
