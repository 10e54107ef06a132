/*
 * Holds one value and, while a transaction list supplied by the caller is open, records each
 * assignment through BoxedValue as an undoable property change in that list. The caller owns the
 * list: StartTransaction only keeps a reference to it, and EndTransaction drops that reference, as
 * does CancelNullTransactions when the list reports no change. Undo and redo are left to each
 * change's own Revert and Update.
 */
namespace CalvoTia
{
    using System.Runtime.CompilerServices;

    public class SimpleStateChangeOriginator<T> : IAbstractStateChangeOriginator
    {
        private T _value;
        private CompositeStateChange _OpenTransaction;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SimpleStateChangeOriginator()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SimpleStateChangeOriginator(T boxedValue)
        {
            _value = boxedValue;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static explicit operator T(SimpleStateChangeOriginator<T> t)
        {
            return t.BoxedValue;
        }

        /// <summary>
        /// Converting a T yields a new, untracked originator, so assigning a T to a variable of
        /// this type replaces the object instead of recording a change; go through BoxedValue to
        /// have it recorded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator SimpleStateChangeOriginator<T>(T t)
        {
            return new SimpleStateChangeOriginator<T>(t);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CancelNullTransactions()
        {
            if (_OpenTransaction != null && _OpenTransaction.NoChange)
                _OpenTransaction = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EndTransaction()
        {
            _OpenTransaction = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool InTransaction()
        {
            return _OpenTransaction != null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartTransaction(CompositeStateChange changeList)
        {
            _OpenTransaction = changeList;
        }

        public T BoxedValue
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _value;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Inside a transaction the assignment is recorded so it can be undone.
                if (_OpenTransaction != null)
                    _OpenTransaction.Add(new SimplePropertyStateChangeT<T>(this, "BoxedValue", _value, value));
                _value = value;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Update(AbstractStateChange change)
        {
            return change.Update();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Revert(AbstractStateChange change)
        {
            return change.Revert();
        }

        /// <summary>
        /// Unlike the list, the change is reapplied as it is, not cloned, so the ref argument comes
        /// back unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Repeat(ref AbstractStateChange change)
        {
            return change.Update();
        }
    }
}
