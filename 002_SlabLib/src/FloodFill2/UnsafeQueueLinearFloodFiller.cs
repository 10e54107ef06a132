/*
 * Runs a flood fill from one seed point by working through a queue of ranges. When anythingToDo is
 * set it builds a new queue sized from byteMap's length and enqueues the seed's one-pixel range.
 * It then passes each popped range, together with the seed, to Uncolor4Span until Pop reports the
 * queue empty.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace FloodFill2
{
    public class UnsafeQueueLinearFloodFiller : AbstractFloodFiller
    {
        unsafe protected byte* scan0 = null;
        FloodFillRangeQueue ranges;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public UnsafeQueueLinearFloodFiller(AbstractFloodFiller configSource)
            : base(configSource)
        {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void FloodFill(Point pt)
        {
            if (anythingToDo)
            {
                // A new queue on every call means no ranges carry over from an earlier fill.
                ranges = new FloodFillRangeQueue(byteMap.Length);

                // The seed's own range starts the queue.
                FloodFillRange range = new FloodFillRange(pt.X, pt.X, pt.Y);
                ranges.Enqueue(ref range);

                while (ranges.Pop(ref range))
                {
                    Uncolor4Span(range, pt);
                }
            }
        }
    }
}
