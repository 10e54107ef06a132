using System;
using System.Drawing;
using Imaging;

namespace FloodFill2
{
    /// <summary>
    /// What a flood fill works on and how: the bitmap, which pixels match, the fill colour and the
    /// area it stays inside. Uncolor4Span paints the 4-connected matching pixels reached from the
    /// seed, a horizontal span at a time, marking each painted pixel in byteMap.
    /// </summary>
    public abstract class AbstractFloodFiller
    {
        protected EditableBitmap bitmap;
        /// <summary>
        /// One byte a pixel, row by row: 1 once the pixel is filled.
        /// </summary>
        protected byte[] byteMap;
        protected bool anythingToDo;
        Func<Color, bool> match;
        Color fillColor;
        Rectangle area;

        protected AbstractFloodFiller(AbstractFloodFiller configSource)
        {
            if (configSource != null)
            {
                Match = configSource.Match;
                FillColor = configSource.FillColor;
                Area = configSource.Area;
                Bitmap = configSource.Bitmap;
            }
        }

        public EditableBitmap Bitmap
        {
            get { return bitmap; }
            set
            {
                bitmap = value;
                anythingToDo = bitmap != null && bitmap.Width > 0 && bitmap.Height > 0;
                byteMap = anythingToDo ? new byte[bitmap.Width * bitmap.Height] : new byte[0];
            }
        }

        public Func<Color, bool> Match
        {
            get { return match; }
            set { match = value; }
        }

        public Color FillColor
        {
            get { return fillColor; }
            set { fillColor = value; }
        }

        /// <summary>
        /// The fill stays inside this area (and the bitmap).
        /// </summary>
        public Rectangle Area
        {
            get { return area; }
            set { area = value; }
        }

        public abstract void FloodFill(Point pt);

        /// <summary>
        /// Fills from the seed point: each span of matching pixels is filled left and right as far
        /// as it goes, then the rows above and below it are searched for more.
        /// </summary>
        protected void Uncolor4Span(FloodFillRange range, Point pt)
        {
            Rectangle bounds = Rectangle.Intersect(area, bitmap.GetFullRectangle());
            FloodFillRangeQueue spans = new FloodFillRangeQueue();
            FloodFillRange first;
            if (!FillSpan(pt.X, pt.Y, bounds, out first))
                return;
            spans.Enqueue(ref first);
            while (spans.Count > 0)
            {
                FloodFillRange span = spans.Dequeue();
                foreach (int y in new[] { span.Y - 1, span.Y + 1 })
                {
                    for (int x = span.StartX; x <= span.EndX; x++)
                    {
                        FloodFillRange next;
                        if (FillSpan(x, y, bounds, out next))
                        {
                            spans.Enqueue(ref next);
                            x = next.EndX;
                        }
                    }
                }
            }
        }

        bool Fillable(int x, int y, Rectangle bounds)
        {
            return bounds.Contains(x, y) && byteMap[y * bitmap.Width + x] == 0 && match(bitmap.GetPixelAsColor(x, y));
        }

        bool FillSpan(int x, int y, Rectangle bounds, out FloodFillRange span)
        {
            span = new FloodFillRange(x, x, y);
            if (!Fillable(x, y, bounds))
                return false;
            while (Fillable(span.StartX - 1, y, bounds))
                span.StartX--;
            while (Fillable(span.EndX + 1, y, bounds))
                span.EndX++;
            for (int i = span.StartX; i <= span.EndX; i++)
            {
                byteMap[y * bitmap.Width + i] = 1;
                bitmap.SetPixel(i, y, fillColor);
            }
            return true;
        }
    }
}
