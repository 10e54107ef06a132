namespace CalvoTia
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Collections.Generic;
    using System.Diagnostics;

    public partial class StateTrackingList<T> : IAbstractStateChangeOriginator
    {
        /// <summary>
        /// The wrapped list; every edit made through this class is meant to be recorded so that it
        /// can be undone and redone.
        /// </summary>
        private List<T> _XMLElements;
        private CommandHistory _CommandTracker;
        /// <summary>
        /// The change set that edits are gathered into between StartTransaction and EndTransaction.
        /// </summary>
        private CompositeStateChange _OpenTransaction;
        private Command _OpenTransactionCommand;
        private OnListChanged _onListChanged;

        public List<T> XMLElements
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return null;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StateTrackingList()
        {
        }

        /// <summary>
        /// With no argument, C# binds to the parameterless constructor above, because it needs no
        /// default value filled in; this overload runs only when a history is passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public StateTrackingList(CommandHistory commandTracker = null)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Contains(T item)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ForEach(Action<T> action)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int IndexOf(T t)
        {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InTransaction()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(T t)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Insert(int index, T t)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ModifyItem(int index, T newValue)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T Read(int index)
        {
            return default(T);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Remove(T t)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveAt(int index)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetCommandTracker(CommandHistory commandTracker)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartTransaction()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartTransaction(CompositeStateChange changeList)
        {
        }

        /// <summary>
        /// A call with only a change list binds to the one-argument overload above, not here; reach
        /// this overload by passing startSubItemTransactions explicitly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartTransaction(CompositeStateChange changeList, bool startSubItemTransactions = false)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EndTransaction()
        {
        }

        /// <summary>
        /// EndTransaction() with no argument binds to the parameterless overload, so
        /// endSubItemTransactions is honoured only when it is passed explicitly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EndTransaction(bool endSubItemTransactions = false)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CancelNullTransactions()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Update(AbstractStateChange change)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Revert(AbstractStateChange change)
        {
            return true;
        }

        /// <summary>
        /// change is passed by ref, so the caller may get back a different change object for the
        /// repeated step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Repeat(ref AbstractStateChange change)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckTransaction()
        {
        }

        public int Count
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return 0;
            }
        }

        public T this[int index]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return default(T);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T[] ToArray()
        {
            return null;
        }

        public event OnListChanged ListChanged
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add
            {
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove
            {
            }
        }

        /// <summary>
        /// Records one overwritten slot, with before for undo and after for redo, both tied to the
        /// same index.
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
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ModifyListItemChange(StateTrackingList<T> target, int idx, T before, T after)
            {
            }

            public override bool NoChange
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return true;
                }
            }

            /// <summary>
            /// Tries to merge a later change into this one, so that repeated edits within a
            /// transaction can collapse into a single undo step.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override bool Combine(AbstractStateChange a)
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override object Clone()
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string ToString()
            {
                return null;
            }
        }

        /// <summary>
        /// Records an insertion. Undo removes the item at index, and redo inserts value there
        /// again.
        /// </summary>
        [DebuggerDisplay("insert index:{index}, value{value}")]
        private class InsertListItemChange : AbstractStateChange
        {
            public int index;
            public T value;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public InsertListItemChange(StateTrackingList<T> target, int index, T value)
            {
            }

            public override bool NoChange
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return true;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override object Clone()
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string ToString()
            {
                return null;
            }
        }

        /// <summary>
        /// Records a removal and keeps the removed value, so that undo can put it back at the same
        /// index.
        /// </summary>
        [DebuggerDisplay("remove index:{index}, value{value}")]
        private class RemoveListItemChange : AbstractStateChange
        {
            public T value;
            public int index;

            /// <summary>
            /// This overload takes no value; the item at index is the one expected to be removed.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public RemoveListItemChange(StateTrackingList<T> target, int index)
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public RemoveListItemChange(StateTrackingList<T> target, int index, T value)
            {
            }

            public override bool NoChange
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return true;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override object Clone()
            {
                return null;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string ToString()
            {
                return null;
            }
        }
    }
}
