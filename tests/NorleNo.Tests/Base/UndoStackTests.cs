/*
 * Exercises the undo stack and undo manager against a small document holding named items in a
 * list. The document inherits CyUndoHostImpl and wraps each list change in its Prep and Post
 * calls, while items forward undo requests to it. Tests make a change, push the matching action,
 * then check names, counts, the modified flag and redo after undo, redo, sessions and cancels.
 */
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;
using Xunit;

namespace NorleNo.Tests.Base
{
    public class UndoStackTests
    {
        private class Item : ICyUndoObj
        {
            public string Name;
            public int UndoObjId { get; set; }
            public ICyUndoHost UndoHost { get; set; }
            public void SetIsModified() { }
            /// <summary>
            /// Each undo call casts the host to Doc, so items work only with that host.
            /// </summary>
            public ICyUndoObj UndoInsert(ICyUndoHost host) { return ((Doc)host).UndoInsert(this); }
            public ICyUndoObj UndoRemove(ICyUndoHost host) { return ((Doc)host).UndoRemove(this); }
            public ICyUndoObj UndoModify(ICyUndoHost host) { return ((Doc)host).UndoModify(this); }
            /// <summary>
            /// The copy keeps the name and UndoObjId, which ties it to the live item; it gets no
            /// host.
            /// </summary>
            public ICyUndoObj CopyForUndo() { return new Item { Name = Name, UndoObjId = UndoObjId }; }
            public void RemoveFromHost(ICyUndoHost host) { ((Doc)host).Remove(this); }
        }

        private class Doc : CyUndoHostImpl, ICyUndoHost<Item>
        {
            public readonly List<Item> Items = new List<Item>();
            public IEnumerable<string> Names { get { return Items.Select(i => i.Name); } }
            /// <summary>
            /// The item is registered with the host before it joins the list, and the document is
            /// marked modified.
            /// </summary>
            public void Insert(Item i) { SetUndoObj(i); Items.Add(i); SetIsModifiedState(true); }
            public void Remove(Item i) { Items.Remove(i); UnsetUndoObj(i); SetIsModifiedState(true); }
            /// <summary>
            /// UndoInsertPrep returns the live item matching obj, and that item is the one removed
            /// and returned.
            /// </summary>
            public Item UndoInsert(Item obj) { Item live = UndoInsertPrep(obj); Items.Remove(live); UndoInsertPost(live); return live; }
            public Item UndoRemove(Item obj) { UndoRemovePrep(obj); Items.Add(obj); UndoRemovePost(obj); return obj; }
            public Item UndoModify(Item copy)
            {
                // The copy takes the live item's place at its index, and the displaced item is
                // returned.
                Item live = UndoModifyPrep(copy);
                Items[Items.IndexOf(live)] = copy;
                UndoModifyPost(live, copy);
                return live;
            }
        }

        private class Helper : ICyUndoHelper
        {
            /// <summary>
            /// Counts every undo callback, whichever kind.
            /// </summary>
            public int Calls;
            public void DoingUndoInsert() { Calls++; }
            public void DoingUndoRemove() { Calls++; }
            public void DoingUndoModify() { Calls++; }
        }

        private static void Add(Doc doc, CyUndoStack<Helper> stack, string name)
        {
            // The modified state is read before the insert and pushed with it, so undoing the
            // first insert can clear IsModified again.
            bool was = doc.IsModified;
            var item = new Item { Name = name };
            doc.Insert(item);
            stack.Push(CyUndoAction.INSERT, item, was, null);
        }

        [Fact]
        public void SessionIsOneStepAndModifyIsRestored()
        {
            var doc = new Doc();
            var stack = new CyUndoStack<Helper>(doc, true);
            // Inside the session both inserts become one step; with the modify pushed after it,
            // UndoCount is 2.
            using (new CySessionScope<Helper>(stack))
            {
                Add(doc, stack, "a");
                Add(doc, stack, "b");
            }
            Item a = doc.Items[0];
            // PushModify runs the change itself, here renaming a to A2.
            stack.PushModify(a, null, () => { a.Name = "A2"; doc.SetIsModifiedState(true); });
            Assert.Equal(2, stack.UndoCount);

            // The first undo reverts the rename; the second removes both items and restores the
            // unmodified state saved before the first insert.
            stack.Undo();
            Assert.Equal(new[] { "a", "b" }, doc.Names);
            stack.Undo();
            Assert.Empty(doc.Items);
            Assert.False(doc.IsModified);
            Assert.Equal(0, stack.UndoCount);
            Assert.Equal(2, stack.RedoCount);

            // Redo replays in order: the session first, then the rename.
            stack.Redo();
            Assert.Equal(new[] { "a", "b" }, doc.Names);
            Assert.True(doc.IsModified);
            stack.Redo();
            Assert.Equal(new[] { "A2", "b" }, doc.Names);
            Assert.False(stack.CanRedo);
        }

        [Fact]
        public void RemoveIsUndoneAndHelperIsCalled()
        {
            var doc = new Doc();
            var stack = new CyUndoStack<Helper>(doc, true);
            var item = new Item { Name = "x" };
            doc.Insert(item);
            var helper = new Helper();
            // REMOVE is pushed before the item leaves the document, with helper as the step's
            // data.
            stack.Push(CyUndoAction.REMOVE, item, helper);
            item.RemoveFromHost(doc);
            Assert.Same(helper, stack.PeekAtData());
            stack.Undo();
            Assert.Equal(new[] { "x" }, doc.Names);
            // Undoing the removal calls the helper exactly once.
            Assert.Equal(1, helper.Calls);
        }

        [Fact]
        public void CancelSessionRollsBackWithoutRedo()
        {
            var doc = new Doc();
            var stack = new CyUndoStack<Helper>(doc, true);
            Add(doc, stack, "keep");
            // Cancelling undoes the session's insert and leaves no redo step, while the earlier
            // insert stays.
            stack.StartSession();
            Add(doc, stack, "drop");
            stack.CancelSession();
            Assert.False(stack.IsInSession);
            Assert.Equal(new[] { "keep" }, doc.Names);
            Assert.Equal(1, stack.UndoCount);
            Assert.Equal(0, stack.RedoCount);
        }

        [Fact]
        public void EmptySessionLeavesNoStep()
        {
            // A session with nothing pushed adds no step.
            var stack = new CyUndoStack<Helper>(new Doc(), true);
            stack.StartSession();
            stack.StopSession();
            Assert.False(stack.CanUndo);
        }

        [Fact]
        public void NewPushClearsRedo()
        {
            var doc = new Doc();
            var stack = new CyUndoStack<Helper>(doc, true);
            Add(doc, stack, "a");
            stack.Undo();
            Assert.True(stack.CanRedo);
            // Pushing after an undo discards the redo step.
            Add(doc, stack, "b");
            Assert.False(stack.CanRedo);
        }

        /// <summary>
        /// Text is both the data and its action target; only UpdateItem acts, swapping in the given
        /// data, which is how undo shows up in Current.
        /// </summary>
        private class Text : ICyUndoData, ICyUndoAction<Text, object>
        {
            public string S;
            public Text Current;
            public ICyUndoData CopyForUndo() { return new Text { S = S }; }
            public void RemoveItem(Text data, object tag) { }
            public void InsertItem(Text data, object tag) { }
            public void UpdateItem(Text activeData, Text data, object tag) { Current = data; }
        }

        // A text shape's edit undone, then typed over: the undone edit is not redone over the new text.
        [Fact]
        public void UndoMgrEditAfterUndoClearsRedo()
        {
            var box = new Text { Current = new Text { S = "a" } };
            var mgr = new CyUndoMgr<Text>();
            // The snapshot is taken before the edit, so Undo brings back "a".
            mgr.AboutToModify(box, box.Current);
            box.Current.S = "ab";
            mgr.Undo();
            Assert.Equal("a", box.Current.S);
            mgr.AboutToModify(box, box.Current);
            box.Current.S = "ac";
            // The second edit leaves nothing to redo, and Redo keeps "ac".
            Assert.False(mgr.CanRedo());
            mgr.Redo();
            Assert.Equal("ac", box.Current.S);
        }
    }
}
