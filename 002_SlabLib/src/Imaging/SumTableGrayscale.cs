using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Imaging
{
    /// <summary>
    /// Sum table for integral image
    /// </summary>
    public class SumTableGrayscale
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
        public double this[int index]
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
            int left = System.Math.Max(x - windowWidth, 0), right = System.Math.Min(x + windowWidth, Width - 1);
            int top = System.Math.Max(y - windowWidth, 0), bottom = System.Math.Min(y + windowWidth, Height - 1);
            int i00 = PairToIndex(left, top);
            int i11 = PairToIndex(right, bottom);
            int i01 = PairToIndex(right, top);
            int i10 = PairToIndex(left, bottom);
            return (int)
                (this[i00] +
                this[i11] -
                this[i01] -
                this[i10]);
        }

        /// <summary>
        /// Compute the integral in two parallel passes, first along the rows
        /// and then down the columns
        /// </summary>
        /// <param name="source">Source image</param>
        /// <param name="completion">Track completion</param>
        void ComputeParallel(
            EditableBitmap source,
            CalvoTia.MultiPercentDone completion)
        {
            var complete = 0;
            Parallel.For(0, source.Height, y =>
                {
                    double sum = 0;
                    var offset = y * source.Width;
                    for (int x = 0; x < source.Width; ++x)
                    {
                        // Only the red channel is used as the grey value.
                        sum += source.GetPixelAsColor(x, y).R;
                        this.sumTable[offset + x] = sum;
                    }
                    // Progress counts rows plus columns as units of work, so it reaches 1.0 only
                    // after both passes. For a 100x50 image, each line adds 1/150.
                    completion.Percent = Interlocked.Increment(ref complete) / (double) (source.Height + source.Width);
                });
            // The column pass starts only after every row's prefix sum is complete, because
            // Parallel.For returns only when all its iterations have finished.
            Parallel.For(0, source.Width, x =>
                {
                    for (int y = 1; y < source.Height; ++y)
                    {
                        this.sumTable[x + y * source.Width] += this.sumTable[x + (y - 1) * source.Width];
                    }
                    completion.Percent = Interlocked.Increment(ref complete) / (double) (source.Height + source.Width);
                });
            completion.Percent = 1.0;
        }

        /// <summary>
        /// Compute the integral on the calling thread
        /// </summary>
        /// <param name="source">Source image</param>
        void ComputeSerial(EditableBitmap source)
        {
            // Don't need to be too fancy - do single-threaded first.
            for (var x = 0; x != source.Width; ++x)
            {
                // Columns run outermost, so the left and upper neighbours are always computed
                // before the current cell.
                for (var y = 0; y != source.Height; ++y)
                {
                    int index = x + y*source.Width;
                    var color = source.GetPixelAsColor(x, y);
                    var p = color.R;
                    // At x==0 or y==0 the missing neighbour is replaced by index 0 instead of
                    // being skipped. This is exact only while cell 0 is still zero, that is when x
                    // and y are both 0.
                    var i = x == 0 ? 0 : x - 1 + y * source.Width;
                    var j = y == 0 ? 0 : x + (y - 1) * source.Width;
                    var k = (x == 0 || y == 0) ? 0 : (x - 1) + (y - 1) * source.Width;
                    this.sumTable[index] = p + this.sumTable[i] + this.sumTable[j] - this.sumTable[k];
                }
            }
        }

        /// <summary>
        /// Build a sum table of the integral
        /// </summary>
        /// <param name="source">Source image</param>
        public SumTableGrayscale(
            EditableBitmap source
            )
        {
            this.Height = source.Height;
            this.Width = source.Width;
            sumTable = new double[source.Height * source.Width];
            ComputeSerial(source);
        }

        /// <summary>
        /// Build a sum table of the integral in parallel
        /// </summary>
        /// <param name="source">Source image</param>
        /// <param name="completion">Track completion</param>
        public SumTableGrayscale(
            EditableBitmap source,
            CalvoTia.MultiPercentDone completion
            )
        {
            this.Height = source.Height;
            this.Width = source.Width;
            sumTable = new double[source.Height * source.Width];
            ComputeParallel(source, completion);
        }
        
        private double[] sumTable;
    }
}
