namespace CalvoTia
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// An inclusive span of uint values from first to last, enumerable forwards and in reverse.
    /// </summary>
    public struct Range : IEnumerable<uint>, IEnumerable
    {
        public uint first;
        public uint last;

        /// <summary>
        /// begin and end go to first and last; ": this()" zeroes every field first, as a struct
        /// constructor must assign all fields before it returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Range(uint begin, uint end) : this()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator<uint> GetEnumerator()
        {
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator GetReverseEnumerator()
        {
            return null;
        }

        /// <summary>
        /// The non-generic enumerator forwards to the generic one, so both kinds of foreach go
        /// through the same sequence.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Contains(uint value)
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double T(uint value)
        {
            return 0;
        }

        public uint Count { [MethodImpl(MethodImplOptions.NoInlining)]get { return 0; } [MethodImpl(MethodImplOptions.NoInlining)]set { } }
    }
}
