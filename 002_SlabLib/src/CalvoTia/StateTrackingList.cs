/*
 * Wraps a List<T> so that every edit becomes a recorded change object that can be reverted and
 * reapplied. Insert, ModifyItem and RemoveAt, along with Add, Remove, Clear and the indexer setter
 * built on them, pass a change to Record, which demands an open transaction, adds the change to it
 * and then applies it through Update. A transaction is either the list's own, which EndTransaction
 * pushes to the command history as one command if it changed anything, or a list supplied by the
 * caller, which the caller keeps. Update and Revert apply or undo the three change kinds directly
 * and raise ListChanged.
 */
namespace CalvoTia
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Collections.Generic;
    using System.Diagnostics;

    public partial class StateTrackingList<T> : IAbstractStateChangeOriginator
    {
        /// <summary>
        /// The backing list; reads go straight to it, and apart from replacing it through
        /// XMLElements, only Update and Revert change its contents.
        /// </summary>
        private List<T> _XMLElements;
        private CommandHistory _CommandTracker;
        private CompositeStateChange _OpenTransaction;
        /// <summary>
        /// Set only for a transaction this list started itself; while it is non-null,
        /// _OpenTransaction is non-null as well, which EndTransaction relies on.
        /// </summary>
        private Command _OpenTransactionCommand;
        private OnListChanged _onListChanged;

        public List<T> XMLElements
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _XMLElements;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Replacing the list is not recorded and does not raise ListChanged; a null
                // becomes an empty list, so reads never meet a null backing list.
                _XMLElements = value ?? new List<T>();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StateTrackingList()
        {
            _XMLElements = new List<T>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StateTrackingList(CommandHistory commandTracker = null)
        {
            _XMLElements = new List<T>();
            _CommandTracker = commandTracker;
        }

        /// <summary>
        /// Each removal is recorded as its own change, so clearing an empty list records nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            // Removed from the end, so undo puts the items back in order.
            for (int i = _XMLElements.Count - 1; i >= 0; i--)
                RemoveAt(i);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Contains(T item)
        {
            return _XMLElements.Contains(item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ForEach(Action<T> action)
        {
            _XMLElements.ForEach(action);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int IndexOf(T t)
        {
            return _XMLElements.IndexOf(t);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InTransaction()
        {
            return _OpenTransaction != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(T t)
        {
            // Appending is an insert at index Count, so undo removes it from that same index.
            Insert(_XMLElements.Count, t);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Insert(int index, T t)
        {
            Record(new InsertListItemChange(this, index, t));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ModifyItem(int index, T newValue)
        {
            Record(new ModifyListItemChange(this, index, newValue));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T Read(int index)
        {
            return _XMLElements[index];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Remove(T t)
        {
            // Only the first equal item is removed; an item that is not found records nothing and
            // raises no error.
            int index = _XMLElements.IndexOf(t);
            if (index >= 0)
                RemoveAt(index);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveAt(int index)
        {
            Record(new RemoveListItemChange(this, index));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCommandTracker(CommandHistory commandTracker)
        {
            _CommandTracker = commandTracker;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartTransaction()
        {
            // An own transaction: when it ends with changes, it goes to the command history as one step.
            _OpenTransaction = new CompositeStateChange();
            // The command is named by ToString as it reads at this moment, for example "List of 3
            // String" for three strings, before any edit in the transaction.
            _OpenTransactionCommand = new Command(ToString(), _OpenTransaction);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartTransaction(CompositeStateChange changeList)
        {
            StartTransaction(changeList, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartTransaction(CompositeStateChange changeList, bool startSubItemTransactions = false)
        {
            // The caller owns changeList, so no command is made and EndTransaction will not push
            // anything to the history.
            _OpenTransaction = changeList;
            _OpenTransactionCommand = null;
            // Only items that themselves record changes join the shared list, and items added
            // later in the transaction are not started.
            if (startSubItemTransactions)
                ForEach(item => (item as IAbstractStateChangeOriginator)?.StartTransaction(changeList));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EndTransaction()
        {
            EndTransaction(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EndTransaction(bool endSubItemTransactions = false)
        {
            if (endSubItemTransactions)
                ForEach(item => (item as IAbstractStateChangeOriginator)?.EndTransaction());
            // The command goes to the history only when this list started the transaction, a
            // history is set and something changed; testing _OpenTransactionCommand first also
            // keeps NoChange from being read when no transaction is open.
            if (_OpenTransactionCommand != null && _CommandTracker != null && !_OpenTransaction.NoChange)
                _CommandTracker.Add(_OpenTransactionCommand);
            _OpenTransaction = null;
            _OpenTransactionCommand = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CancelNullTransactions()
        {
            // An own transaction dropped here never reaches the history, because its command is
            // discarded with it.
            if (_OpenTransaction != null && _OpenTransaction.NoChange)
            {
                _OpenTransaction = null;
                _OpenTransactionCommand = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Update(AbstractStateChange change)
        {
            // Redo: apply the change to the list without recording it.
            if (change is InsertListItemChange)
            {
                // Applies the recorded position and value; for example, inserting X at 2 into [A,
                // B, C] gives [A, B, X, C].
                InsertListItemChange insert = (InsertListItemChange)change;
                _XMLElements.Insert(insert.index, insert.value);
            }
            else if (change is RemoveListItemChange)
                _XMLElements.RemoveAt(((RemoveListItemChange)change).index);
            else if (change is ModifyListItemChange)
            {
                ModifyListItemChange modify = (ModifyListItemChange)change;
                _XMLElements[modify.index] = modify.after;
            }
            else
                return change.Update();
            // Only the three list change kinds reach this point; any other kind was handed to its
            // own Update above, without a ListChanged event.
            _onListChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Revert(AbstractStateChange change)
        {
            // Undo: put the list back as it was before the change, without recording it.
            if (change is InsertListItemChange)
                _XMLElements.RemoveAt(((InsertListItemChange)change).index);
            else if (change is RemoveListItemChange)
            {
                // Reinserting the value captured when the change was built restores both the item
                // and its position.
                RemoveListItemChange remove = (RemoveListItemChange)change;
                _XMLElements.Insert(remove.index, remove.value);
            }
            else if (change is ModifyListItemChange)
            {
                ModifyListItemChange modify = (ModifyListItemChange)change;
                // before was read from the list when the change was made, so this restores the
                // value the slot held then.
                _XMLElements[modify.index] = modify.before;
            }
            else
                return change.Revert();
            _onListChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Repeat(ref AbstractStateChange change)
        {
            // The clone is applied instead of the original and handed back through ref, so the
            // original stays as recorded; the clone is not added to any transaction here.
            change = (AbstractStateChange)change.Clone();
            return Update(change);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return string.Format("List of {0} {1}", _XMLElements.Count, typeof(T).Name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckTransaction()
        {
            // Edits are recorded, so they need an open transaction.
            if (_OpenTransaction == null)
                throw new InvalidOperationException("Start a transaction before changing the list.");
        }

        public int Count
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _XMLElements.Count;
            }
        }

        public T this[int index]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _XMLElements[index];
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Indexer assignment is a recorded edit like ModifyItem, so it too needs an open
                // transaction.
                ModifyItem(index, value);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T[] ToArray()
        {
            return _XMLElements.ToArray();
        }

        /// <summary>
        /// Records an edit in the open transaction and applies it.
        /// </summary>
        private void Record(AbstractStateChange change)
        {
            // The check comes first so nothing is recorded or applied without a transaction; the
            // change is then added before it is applied, and applying it raises ListChanged.
            CheckTransaction();
            _OpenTransaction.Add(change);
            Update(change);
        }

        public event OnListChanged ListChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
                _onListChanged += value;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
                _onListChanged -= value;
            }
        }

        /// <summary>
        /// One slot overwritten: holds the old and new value at index so that Revert and Update can
        /// switch between them.
        /// </summary>
        [DebuggerDisplay("change index:{index}, before:{before}, after:{after}")]
        private class ModifyListItemChange : AbstractStateChange
        {
            public T before;
            public T after;
            public int index;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ModifyListItemChange(StateTrackingList<T> target, int index, T value)
            {
                _originator = target;
                this.index = index;
                // The old value must be read before the change is applied, as happens on the
                // Record path, or before and after would be the same.
                before = target._XMLElements[index];
                after = value;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ModifyListItemChange(StateTrackingList<T> target, int index, T before, T after)
            {
                _originator = target;
                this.index = index;
                this.before = before;
                this.after = after;
            }

            public override bool NoChange
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    // Writing a value equal to the old one, such as 5 over 5, reports no change.
                    return EqualityComparer<T>.Default.Equals(before, after);
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override bool Combine(AbstractStateChange following)
            {
                // A later edit of the same slot keeps this change's before and takes its after.
                ModifyListItemChange next = following as ModifyListItemChange;
                // For example, a slot changed from 1 to 2 and then from 2 to 5 merges into one
                // change from 1 to 5; changing 1 to 2 and then back to 1 merges into one that
                // reports no change.
                if (next == null || next._originator != _originator || next.index != index)
                    return false;
                after = next.after;
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override object Clone()
            {
                // A shallow copy: the clone shares the list and any reference-type values with
                // this change.
                return MemberwiseClone();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string ToString()
            {
                return string.Format("change item {0} from {1} to {2}", index, before, after);
            }
        }

        /// <summary>
        /// One item added at index; this kind of change never reports no change.
        /// </summary>
        [DebuggerDisplay("insert index:{index}, value{value}")]
        private class InsertListItemChange : AbstractStateChange
        {
            public int index;
            public T value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public InsertListItemChange(StateTrackingList<T> target, int index, T value)
            {
                _originator = target;
                this.index = index;
                this.value = value;
            }

            public override bool NoChange
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return false;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override object Clone()
            {
                return MemberwiseClone();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string ToString()
            {
                return string.Format("insert {0} at {1}", value, index);
            }
        }

        /// <summary>
        /// One item taken out; it keeps the removed value so Revert can put it back, and it never
        /// reports no change.
        /// </summary>
        [DebuggerDisplay("remove index:{index}, value{value}")]
        private class RemoveListItemChange : AbstractStateChange
        {
            public T value;
            public int index;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public RemoveListItemChange(StateTrackingList<T> target, int index)
            {
                _originator = target;
                this.index = index;
                // The value is captured at construction, before Update removes it from the list.
                value = target._XMLElements[index];
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public RemoveListItemChange(StateTrackingList<T> target, int index, T value)
            {
                _originator = target;
                this.index = index;
                this.value = value;
            }

            public override bool NoChange
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return false;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override object Clone()
            {
                return MemberwiseClone();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string ToString()
            {
                return string.Format("remove {0} at {1}", value, index);
            }
        }
    }
}
