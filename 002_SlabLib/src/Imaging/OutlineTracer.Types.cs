namespace Imaging
{
    public partial class OutlineTracer
    {
        /// <summary>
        /// The heading of the square tracing march.
        /// </summary>
        enum TraceState
        {
            goUp,
            goRight,
            goDown,
            goLeft
        }

        /// <summary>
        /// Told how many pixels of the total have been scanned.
        /// </summary>
        public delegate void UpdateStatus(int done, int total);
    }
}
