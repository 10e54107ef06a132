/*
 * Finds the outlines of foreground shapes, meaning pixels whose ARGB value differs from the
 * background, by square tracing. BuildContour scans with findNextStart for a foreground pixel
 * whose left neighbour is not foreground and which lies on no earlier contour. traceContour then
 * walks around the shape from there, recording the foreground pixels it leaves. Contours of more
 * than two points are collected. The traced list is shared across all walks and stops a shape from
 * being started again. With ignoreNested, start points inside an earlier outline's row span are
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;


using GarviZo;
using Imaging;


namespace Imaging
{
    public partial class OutlineTracer
    {
        public List<List<Point>> Trace { get { return contours; } }
        public EditableBitmap WorkingBitmap { get { return workingBitmap; } }

        /// <summary>
        /// Keeps a finished contour's points and bounding box, so that later start points can be
        /// tested against it.
        /// </summary>
        private class TraceSegment
        {
            private List<BasicPoint> baseTrace;
            private int xMin, xMax, yMin, yMax;

            public TraceSegment(List<Point> trace)
            {
                this.baseTrace = (from point in trace select BasicPoint.Create(point)).ToList();
                baseTrace.Sort(delegate(BasicPoint P1, BasicPoint P2) { return P1.x.CompareTo(P2.x); });
                xMin = (int)baseTrace.Min(p => p.x);
                xMax = (int)baseTrace.Max(p => p.x);
                
                baseTrace.Sort(delegate(BasicPoint P1, BasicPoint P2) { return P1.y.CompareTo(P2.y); });
                yMin = (int)baseTrace.Min(p => p.y);
                yMax = (int)baseTrace.Max(p => p.y);
            }

            // True if x lies between the leftmost and rightmost trace points of row y
            public bool ContainsCoordinate(int x, int y)
            {
                if (x < xMin || x > xMax) return false;
                // Each test scans the whole contour for points on row y, so its cost grows with
                // the contour length.
                List<BasicPoint> row = baseTrace.FindAll(p => (int)p.y == y);
                if (row.Count == 0) return false;
                return x >= row.Min(p => (int)p.x) && x <= row.Max(p => (int)p.x);
            }

            public bool OverlapsRow(int y)
            {
                return y >= yMin && y <= yMax;
            }
        }

        EditableBitmap workingBitmap;
        List<Point> contour; //live
        List<List<Point>> contours;
        Point startP;
        Color background = Color.Black, color = Color.White, offscreen, greyscale;
        int width, height;
        TraceState heading = TraceState.goRight;

        // Absolute directions
        Point North = new Point(0, +1);
        Point East = new Point(+1, 0);
        Point South = new Point(0, -1);
        Point West = new Point(-1, 0);

        // Current position and heading
        Point curMarchStepPixel, forward;

        List<Point> traced;
        List<TraceSegment> outerTraces;
        int stepLimit;

        public OutlineTracer(EditableBitmap source)
        {
            workingBitmap = source;
            init();
        }

        private void init()
        {
            this.contour = new List<Point>();
            this.contours = new List<List<Point>>();
            this.traced = new List<Point>();
            this.startP = Point.Empty;
            this.curMarchStepPixel = startP;
            this.width = workingBitmap.Width; this.height = workingBitmap.Height;
            this.offscreen = Color.FromArgb(0, color);
            // Bounds the walk so it stops even if the start is never re-entered with the same
            // heading. A 10 by 10 image allows 4 * 12 * 12 = 576 steps.
            this.stepLimit = 4 * (width + 2) * (height + 2);
            heading = TraceState.goRight;
            // A zero turn only makes forward match heading.
            turn(0);
            outerTraces = new List<TraceSegment>();
        }

        // Square tracing: turn left on the shape, right off it, until the start is entered the same way again
        private bool traceContour()
        {
            // A new list is made so that a contour already added to contours is not changed.
            contour = new List<Point>();
            curMarchStepPixel = startP;
            heading = TraceState.goRight;
            turn(0);
            TraceState startHeading = heading;
            int steps = 0;
            do
            {
                if (isForeground(curMarchStepPixel.X, curMarchStepPixel.Y)) turnAndStep(-1, true);
                else turnAndStep(1);
                steps++;
            }
            while ((curMarchStepPixel != startP || heading != startHeading) && steps < stepLimit);
            return contour.Count > 2;
        }

        private bool isForeground(int x, int y)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return false;
            // All four channels are compared, so a pixel that differs from the background only in
            // alpha counts as foreground.
            return workingBitmap.GetPixelAsColor(x, y).ToArgb() != background.ToArgb();
        }

        // Rotates the heading clockwise by the given number of quarter turns (negative turns left)
        private void turn(int quarterTurns)
        {
            // Turns are reduced to 0 to 3 clockwise steps. For example -1 gives ((-1 % 4) + 4) % 4
            // = 3, so a left turn is three right turns.
            int turns = ((quarterTurns % 4) + 4) % 4;
            for (int t = 0; t < turns; t++)
            {
                switch (heading)
                {
                    case TraceState.goUp: heading = TraceState.goRight; break;
                    case TraceState.goRight: heading = TraceState.goDown; break;
                    case TraceState.goDown: heading = TraceState.goLeft; break;
                    // Any heading other than the first three, including goLeft, becomes goUp.
                    default: heading = TraceState.goUp; break;
                }
            }
            switch (heading)
            {
                case TraceState.goUp: forward = North; break;
                case TraceState.goRight: forward = East; break;
                case TraceState.goDown: forward = South; break;
                default: forward = West; break;
            }
        }

        private void turnAndStep(int quarterTurns, bool markPixel = false)
        {
            // The pixel being left is recorded before the turn and the step.
            if (markPixel) addPoint(curMarchStepPixel);
            turn(quarterTurns);
            curMarchStepPixel = new Point(curMarchStepPixel.X + forward.X, curMarchStepPixel.Y + forward.Y);
        }

        public void BuildContour(Color background, UpdateStatus statusFunc) { BuildContour(background, statusFunc, false); }
        public void BuildContour(Color background, UpdateStatus statusFunc, bool ignoreNested)
        {
            // init clears contours, traced and outerTraces, so each call starts fresh.
            init();
            this.background = background;
            Point next = findNextStart(Point.Empty, statusFunc);
            while (next.X >= 0)
            {
                startP = next;
                // Without ignoreNested every start point is traced. With it, a start is skipped if
                // any earlier outline covers its row and holds it between that row's end points.
                if (!ignoreNested || !outerTraces.Exists(tr => tr.OverlapsRow(startP.Y) && tr.ContainsCoordinate(startP.X, startP.Y)))
                {
                    if (traceContour())
                    {
                        contours.Add(contour);
                        if (ignoreNested) outerTraces.Add(new TraceSegment(contour));
                    }
                }
                // Scanning resumes one pixel to the right of the last start. When that passes the
                // row end, findNextStart moves on to the next row.
                next = findNextStart(new Point(next.X + 1, next.Y), statusFunc);
            }
        }

        // Scans row by row for the next untraced pixel that starts an outline; (-1, -1) when there is none
        private Point findNextStart(Point from, UpdateStatus statusFunc)
        {
            for (int j = from.Y; j < this.height; j++)
            {
                for (int i = (j == from.Y ? from.X : 0); i < this.width; i++)
                {
                    // Progress is reported for every pixel as the count scanned so far out of
                    // width * height.
                    if (statusFunc != null) statusFunc((j * this.width) + i, this.height * this.width);
                    // traced.Contains searches every point traced so far, so later starts get
                    // slower as outlines accumulate.
                    if (isForeground(i, j) && !isForeground(i - 1, j) && !traced.Contains(new Point(i, j)))
                        return new Point(i, j);
                }
            }
            return new Point(-1, -1);
        }

        private void addPoint(Point p)
        {
            // A point equal to the last one is dropped from both lists, so standing on the same
            // pixel twice in a row records it once.
            if (contour.Count > 0 && contour[contour.Count - 1] == p) return;
            contour.Add(p);
            traced.Add(p);
        }
    }
}
