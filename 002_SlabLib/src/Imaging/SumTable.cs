using System;
using System.Threading.Tasks;
using System.Linq;

namespace Imaging
{
    /// <summary>
    /// Sum table for integral image
    /// </summary>
    public class SumTable
    {
        /// <summary>
        /// Image height
        /// </summary>
        public int Height
        {
            get;
            private set;
        }

        /// <summary>
        /// Image width
        /// </summary>
        public int Width
        {
            get;
            private set;
        }

        /// <summary>
        /// Sum value
        /// </summary>
        /// <param name="index">index value</param>
        /// <returns></returns>
        public int this[int index]
        {
            get
            {
                return sumTable[index];
            }
            set
            {
                sumTable[index] = value;
            }
        }

        /// <summary>
        /// Extract the row and column index
        /// </summary>
        /// <param name="index">array index</param>
        /// <param name="x">x-index</param>
        /// <param name="y">y-index</param>
        void IndexToPair(int index, out int x, out int y)
        {
            y = index / this.Width;
            x = index % this.Width;
        }

        /// <summary>
        /// Compute the linear index
        /// </summary>
        /// <param name="x">x-index</param>
        /// <param name="y">row index</param>
        int PairToIndex(int x, int y)
        {
            return x + (y * this.Width);
        }

        /// <summary>
        /// Build a histogram from the sum table
        /// </summary>
        /// <param name="x">X position</param>
        /// <param name="y">Y position</param>
        /// <param name="windowWidth">Histogram window width</param>
        /// <returns></returns>
        public int Histogram(
            int x,
            int y,
            int windowWidth)
        {
            // The corners are clamped per axis, so a window crossing an edge of the image is cut
            // off at the border.
            int left = Math.Max(x - windowWidth, 0), right = Math.Min(x + windowWidth, Width - 1);
            int top = Math.Max(y - windowWidth, 0), bottom = Math.Min(y + windowWidth, Height - 1);
            int i00 = PairToIndex(left, top);
            int i11 = PairToIndex(right, bottom);
            int i01 = PairToIndex(right, top);
            int i10 = PairToIndex(left, bottom);
            // Each corner is an inclusive prefix sum, so the result covers the window minus its
            // first row and column. The signs follow this code's own corner convention.
            return
                this[i00] +
                this[i11] -
                this[i01] -
                this[i10];
        }

        /// <summary>
        /// Build a sum table of the integral
        /// </summary>
        /// <param name="source">Source image</param>
        public SumTable(
            BitImage source
            )
        {
            this.Height = source.Height;
            this.Width = source.Width;
            sumTable = new int[source.Height * source.Width];

            // Columns are split across threads; each column is written and summed vertically by
            // one thread only, so no locking is needed.
            var ranges = PartitionUtility.CreateThreadPartitions(Environment.ProcessorCount, source.Width);
            Parallel.ForEach(
                ranges,
                range =>
                {
                    for (int x = range.Item1; x != range.Item2; ++x)
                    {
                        var yOffset = 0;
                        for (var y = 0; y != this.Height; ++y)
                        {
                            byte r, g, b;
                            source.GetPixel(x, y, out r, out g, out b);
                            // The channels are summed as r + g + b, so each cell holds up to 765
                            // before accumulation; the int total can overflow on large, bright
                            // images.
                            sumTable[yOffset + x] = r + g + b;
                            yOffset += this.Width;
                        }
                        // The row pass below reads neighbouring columns, so it runs only after
                        // Parallel.ForEach has finished every column.
                        BuildColumn(x);
                    }
                });

            // Accumulate the column sums along each row
            for (var y = 0; y != this.Height; ++y)
            {
                var offset = y * this.Width;
                for (var x = 1; x < this.Width; ++x)
                {
                    sumTable[offset + x] += sumTable[offset + x - 1];
                }
            }
        }

        void BuildColumn(int column)
        {
            // Starts at row 1; row 0 is already its own prefix.
            var yOffset = this.Width;
            for (var y = 1; y < this.Height; ++y)
            {
                var offset = yOffset + column;
                sumTable[offset] += sumTable[offset - this.Width];
                yOffset += this.Width;
            }
        }

        private int[] sumTable;
    }
}
