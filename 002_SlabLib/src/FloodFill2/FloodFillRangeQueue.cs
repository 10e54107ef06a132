/*
 * A first-in, first-out queue of flood-fill ranges kept in a ring buffer. Head is the slot of the
 * oldest range and count is how many are held, so the next free slot is (Head + count) modulo the
 * array length. Enqueue grows a full buffer before it writes, and Dequeue moves Head forward with
 * wraparound.
 */
using System;

namespace FloodFill2
{
	public class FloodFillRangeQueue
	{
        FloodFillRange[] Data;
        int Head = 0;
        int count;
        public int Count { get { return count; } }

        public FloodFillRangeQueue()
            : this(100000)
		{
		}

        public FloodFillRangeQueue(int initialSize)
        {
            Data = new FloodFillRange[initialSize];
            count = 0;
            Head = 0;
        }

        public FloodFillRange First { get { return Data[Head]; } }
        public void Enqueue(ref FloodFillRange r)
        {
            if (count == Data.Length)
            {
                // The new array is 2.5 times the old length, so the default 100000 slots become
                // 250000.
                FloodFillRange[] resizedData = new FloodFillRange[(int)Math.Round(Data.Length + 1.5f * Data.Length)];

                int NumberRemaining = Data.Length - Head;

                // The two copies unwrap the ring so that the oldest range lands at index 0, which
                // is why Head is then reset to zero.
                Array.Copy(Data, Head, resizedData, 0, NumberRemaining);
                Array.Copy(Data, 0, resizedData, NumberRemaining, Head);

                Data = resizedData;
                Head = 0;
            }

            Data[(Head + count) % Data.Length] = r;

            count++;
        }

		/// <summary>
		/// Takes the oldest range into r; false, with r unchanged, when the queue is empty.
		/// </summary>
		public bool Pop(ref FloodFillRange r)
		{
			if (count == 0)
				return false;
			r = Dequeue();
			return true;
		}

		public FloodFillRange Dequeue()
        {
            FloodFillRange r = Data[Head];
            // Head wraps to 0 after the last slot. Count must be above zero here, because the slot
            // is read without a check.
            Head = (Head + 1) % Data.Length;
            count--;
            return r;
		}
	}
}
