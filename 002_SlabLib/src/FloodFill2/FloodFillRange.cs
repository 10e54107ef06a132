/*
 * Holds one horizontal run of pixels on row Y, from column StartX to column EndX.
 */
namespace FloodFill2
{
    public struct FloodFillRange
    {
        public int StartX;
        public int EndX;
        public int Y;

        public FloodFillRange(int startX, int endX, int y)
        {
            StartX = startX;
            EndX = endX;
            Y = y;
        }
    }
}
