/*
 * Describes an inclusive span of unsigned integers that can be walked forwards or backwards,
 * tested for membership and mapped onto a 0-to-1 scale; for example, 3 to 5 yields 3, 4, 5, has a
 * Count of 3, and T(4) gives 0.5.
 */
namespace CalvoTia
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Collections;
    using System.Collections.Generic;

    public struct Range : IEnumerable<uint>, IEnumerable
    {
        public uint first;
        public uint last;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Range(uint begin, uint end) : this()
        {
            first = begin;
            last = end;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator<uint> GetEnumerator()
        {
            // The end test comes after the yield, not in the loop condition, so last itself is
            // produced and a range ending at uint.MaxValue still stops; a condition of value <=
            // last would never turn false there.
            for (uint value = first; ; value++)
            {
                yield return value;
                if (value == last)
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator GetReverseEnumerator()
        {
            // The reverse walk also tests after the yield, so first is produced and a range
            // starting at 0 stops before value would wrap.
            for (uint value = last; ; value--)
            {
                yield return value;
                if (value == first)
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Contains(uint value)
        {
            return value >= first && value <= last;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public double T(uint value)
        {
            // The fraction of the way from first (0) to last (1); a one-value range gives 0.
            return last == first ? 0 : ((double)value - first) / ((double)last - first);
        }

        /// <summary>
        /// How many values the range holds; setting it moves last.
        /// </summary>
        public uint Count { [MethodImpl(MethodImplOptions.NoInlining)]get { return last - first + 1; } [MethodImpl(MethodImplOptions.NoInlining)]set { last = first + value - 1; } }
    }
}
