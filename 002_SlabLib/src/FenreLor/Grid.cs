/*
 * Builds position and lighting corrections from a grid of detected points. Points are collected
 * with AddPoint, and BuildDistortionCorrection links them by expected spacing into rows and
 * columns of finalGrid, indexed [x, y]. UpdateDeltas then derives each point's base channel values
 * from measured white and gray levels. BuildPrecalculatedData maps every pixel to a grid cell
 * through GetUndistortedGridLocation and caches interpolation terms, which GetLightingCorrection
 * turns into per-channel scales. Exposure helpers classify each point's green scale against a
 * white level, and the remaining methods report distortion bounds, pixel positions and grid
 * problems. Callers must set CorrectedOrigin and GridPixelSpacing, and finalGrid must be built,
 * before any cell lookup runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml.Serialization;

using GarviZo;
using GarviZo.Unit;
using PririRen;
using Math = System.Math;

namespace FenreLor
{
    /// <summary>
    /// One calibration point holds its measured location, its corrected location and per-channel
    /// scales. The XML-ignored fields hold the offset between the two locations and the base
    /// channel values derived from the scales.
    /// </summary>
    public struct GridPoint : IComparable<GridPoint>
    {
        public GarviZo.BasicPoint location;
        public GarviZo.BasicPoint correctedLocation;
        public float scaleR;
        public float scaleG;
        public float scaleB;
        [XmlIgnoreAttribute]
        public BasicPoint delta;
        [XmlIgnoreAttribute]
        public float initialR;
        [XmlIgnoreAttribute]
        public float initialG;
        [XmlIgnoreAttribute]
        public float initialB;

        /// <summary>
        /// Red and green scale the gray level, while blue scales the white level. For example, gray
        /// 128 with scaleG 1.5 gives initialG 192.
        /// </summary>
        public void RebuildInitialValues(int uncalibratedWhite, int uncalibratedGray)
        {
            // set the initial calibrated image values from which all is bent
            initialR = (float)uncalibratedGray * scaleR;
            initialG = (float)uncalibratedGray * scaleG;
            initialB = (float)uncalibratedWhite * scaleB;
        }

        /// <summary>
        /// Both locations start equal, so delta is zero until correctedLocation changes and
        /// CalculateDelta is called again.
        /// </summary>
        public GridPoint(BasicPoint p)
            : this()
        {
            location = correctedLocation = p;
            scaleR = scaleG = scaleB = 1.0f;
            CalculateDelta();
        }

        public GridPoint(BasicPoint p, float scaleRed, float scaleGreen, float scaleBlue)
            : this()
        {
            location = correctedLocation = p;
            scaleR = scaleRed;
            scaleG = scaleGreen;
            scaleB = scaleBlue;
            CalculateDelta();
        }

        public int CompareTo(GridPoint to)
        {
            // compares to, which is far, scale by this which is number
            // -1 = to is less than this
            // 0 = the same and
            // 1 = to is greater than this
            // the upshot here, is the far stuff is greater, that means it will
            // be sorted to the end, meaning when things are scaled by this it
            // will be ok.
            double farThis = correctedLocation.DistanceToPoint(0, 0);
            // Ordering uses only the distance of the corrected location from (0, 0). Points at the
            // same radius compare equal; for example, (3, 4) and (5, 0) both give 5.
            double farTo = to.correctedLocation.DistanceToPoint(0, 0);
            if (farThis < farTo) return -1;
            if (farThis > farTo) return +1;
            return 0;
        }

        public void CalculateDelta()
        {
            // delta is cached, so it goes stale whenever either location changes without this
            // being called again.
            delta.X = correctedLocation.X - location.X;
            delta.Y = correctedLocation.Y - location.Y;
        }

        public override string ToString()
        {
            return "[(" + location.X.ToString() + ", " + location.Y.ToString() + "), (" + scaleR.ToString() + ", " + scaleG.ToString() + ", " + scaleB.ToString() + ")]";
        }
    }

    public partial class Grid
    {

        public enum ExposureStatus
        {
            GrayCardNotFound = 0,
            OverExposed,
            VeryBright,
            ModeratelyBright,
            GoodExposure,
            ModeratelyDark,
            VeryDark,
            UnderExposed
        }

        public enum GridProblems
        {
            None = 0,
            InconsistentGrid,
            BadRotation,
            BadPerspective
        }

        /// <summary>
        /// Points are kept in the order they were added, and BuildDistortionCorrection searches
        /// this list for neighbours.
        /// </summary>
        List<GridPoint> rawPointList = new List<GridPoint>();
        /// <summary>
        /// Working rows, one list per grid row, read as board[y][x] before being copied transposed
        /// into finalGrid[x, y].
        /// </summary>
        List<List<GridPoint>> board = new List<List<GridPoint>>();
        double version = 1.0;
        int xCount = 0;
        int yCount = 0;
        /// <summary>
        /// Indexed [x, y], XCount by YCount. Every lookup clamps into this range, so it needs at
        /// least one cell before any lookup runs.
        /// </summary>
        GridPoint[,] finalGrid = new GridPoint[0, 0];
        float scale = 0.0f;
        /// <summary>
        /// Per-pixel cache. p and d are the western and central green base values times 2048, a is
        /// the corrected-Y step from the center to the southern point, and sX is the center's
        /// corrected X truncated.
        /// </summary>
        private struct PerspectiveCorrection
        {
            public float p;
            public float d;
            public float a;
            public int scanLineMiddle;
            public int sX;
        }
        /// <summary>
        /// Indexed [y, x] by pixel, the transpose of finalGrid. It stays empty until
        /// BuildPrecalculatedData runs, which GetLightingCorrection checks.
        /// </summary>
        private PerspectiveCorrection[,] precalculatedGrid = new PerspectiveCorrection[0, 0];
        private BasicPoint correctedOrigin = new BasicPoint();
        private double gridPixelSpacing = 0;
        /// <summary>
        /// Column lists used by ColorListOfGridPoints; the field is null until assigned through
        /// SerializedGrid.
        /// </summary>
        private List<List<GridPoint>> serializedGrid;
        public double Version
        {
            get { return version; }
            set { version = value; }
        }

        public int XCount
        {
            get { return xCount; }
            set { xCount = value; }
        }

        public int YCount
        {
            get { return yCount; }
            set { yCount = value; }
        }

        [XmlIgnoreAttribute]
        public GridPoint[,] FinalGrid
        {
            get { return finalGrid; }
            set { finalGrid = value; }
        }

        [XmlIgnoreAttribute]
        public float Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        /// <summary>
        /// Performs one grid lookup per pixel, each going through GetUncorrectedLocation. A 640 ×
        /// 480 image therefore costs 307,200 lookups.
        /// </summary>
        public void BuildPrecalculatedData(int width, int height)
        {
            // Fixed-point factor shared with GetUncorrectedLocation and GetLightingCorrection, so
            // all three must use the same value.
            const int scanLineMiddle = 2048;
            precalculatedGrid = new PerspectiveCorrection[height, width];

            // extract data from the grid suitable for a direct lookup based on a single pixel
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    // Find the points around our point of interest
                    int gridX, gridY;
                    GetUndistortedGridLocation(x, y, out gridX, out gridY);
                    // Neighbours clamp at the edges. In the first column west is the center
                    // itself, and in the last row south is the center itself, which gives a = 0
                    // there.
                    GridPoint west = finalGrid[Math.Max(gridX - 1, 0), gridY];
                    GridPoint center = finalGrid[gridX, gridY];
                    GridPoint south = finalGrid[gridX, Math.Min(gridY + 1, YCount - 1)];

                    precalculatedGrid[y, x].p = west.initialG * scanLineMiddle;
                    precalculatedGrid[y, x].d = center.initialG * scanLineMiddle;
                    precalculatedGrid[y, x].a = (float)(south.correctedLocation.Y - center.correctedLocation.Y);

                    float sX = (float)center.correctedLocation.X;

                    precalculatedGrid[y, x].scanLineMiddle = scanLineMiddle;
                    precalculatedGrid[y, x].sX = (int)sX;
                }
        }

        public Grid()
        {
        }

        public Grid(double version)
        {
            Version = version;
        }

        public void AddPoint(GridPoint p)
        {
            // Points are only stored here; nothing is linked until BuildDistortionCorrection runs.
            rawPointList.Add(p);
        }

        public BasicPoint CorrectedOrigin
        {
            get { return correctedOrigin; }
            set { correctedOrigin = value; }
        }

        public double GridPixelSpacing
        {
            get { return gridPixelSpacing; }
            set { gridPixelSpacing = value; }
        }

        /// <summary>
        /// The offset from CorrectedOrigin is divided by the spacing, truncated toward zero, then
        /// clamped to the grid. For example, origin (10, 10), spacing 20 and point (55, 31) give
        /// cell (2, 1).
        /// </summary>
        public void GetDistortedGridLocation(double x, double y, out int gridX, out int gridY)
        {
            gridX = (int)((x - CorrectedOrigin.X) / GridPixelSpacing);
            gridY = (int)((y - CorrectedOrigin.Y) / GridPixelSpacing);
            if (gridX < 0) gridX = 0;
            else if (gridX >= XCount) gridX = XCount - 1;
            if (gridY < 0) gridY = 0;
            else if (gridY >= YCount) gridY = YCount - 1;
        }

        public void GetUndistortedGridLocation(double x, double y, out int gridX, out int gridY)
        {
            float uncorrectedX = (float)x, uncorrectedY = (float)y;
            // The pixel is first mapped back through GetUncorrectedLocation and rounded, and only
            // then assigned to a cell.
            GetUncorrectedLocation(ref uncorrectedX, ref uncorrectedY);
            GetDistortedGridLocation((int)Math.Round(uncorrectedX), (int)Math.Round(uncorrectedY), out gridX, out gridY);
        }

        public void GetUncorrectedLocation(ref float x, ref float y)
        {
            const int scanLineMiddle = 2048;
            // convert from image coordinates to grid coordinates...
            float uncorrectedX, uncorrectedY = y;
            // Find the points around our point of interest
            int gridX, gridY;
            // The cell is found from the incoming position, and its row's west, center and east
            // points interpolate X. Y is returned unchanged.
            GetDistortedGridLocation(x, y, out gridX, out gridY);
            GridPoint west = finalGrid[Math.Max(gridX - 1, 0), gridY];
            GridPoint center = finalGrid[gridX, gridY];
            GridPoint east = finalGrid[Math.Min(gridX + 1, XCount - 1), gridY];

            // Now solve for the undistorted location
            float b = (float)center.location.Y;
            float sX = (float)center.location.X;

            // The fractions come from the center point's measured location, not from x or y. A
            // center at (40.25, 70.75) gives 0.25 and 0.75.
            float sXFractional = (float)(sX - Math.Floor(sX));
            float sYFractional = (float)(b - Math.Floor(b));

            // ud and udPlusOne are the corrected-X spans to the west and east neighbours. At an
            // edge the clamped neighbour is the center itself, so that span is 0.
            float ud = (float)(center.correctedLocation.X - west.correctedLocation.X);
            float udPlusOne = (float)(east.correctedLocation.X - center.correctedLocation.X);

            // p is the change in span scaled by half of 2048; for example, spans 20 and 22 give p
            // = 2 × 1024 = 2048.
            float p = (udPlusOne - ud) * (scanLineMiddle / 2);
            float d = (float)center.correctedLocation.X * scanLineMiddle;

            // Dividing by 2048 removes the fixed-point scaling, leaving center X + ud/2 ×
            // sYFractional + (udPlusOne − ud)/2 × sXFractional. With X 100, spans 20 and 22 and
            // fractions 0.75 and 0.25, this gives 100 + 7.5 + 0.25 = 107.75.
            uncorrectedX = (d + ud * (scanLineMiddle / 2) * sYFractional + p * sXFractional) / scanLineMiddle;

            x = uncorrectedX;
            y = uncorrectedY;
        }

        /// <summary>
        /// Returns 255 for every channel when the cache is empty or the lookup throws, for example
        /// for a pixel outside the size the cache was built for.
        /// </summary>
        public void GetLightingCorrection(int x, int y, out float scaleR, out float scaleG, out float scaleB)
        {
            if (precalculatedGrid.Length > 0)
            {
                try
                {
                    const int scanLineMiddle = 2048;
                    var preGrid = precalculatedGrid[y, x];

                    float p = preGrid.p;
                    float d = preGrid.d;
                    float a = preGrid.a;

                    // The fraction is the pixel's X minus the cached truncated center X, so it is
                    // a whole number and can exceed 1 or be negative.
                    float sXFractional = x - preGrid.sX;

                    // Dividing out 2048 gives center initialG + a·y + west initialG·fraction, and
                    // red copies this value.
                    scaleG = (d + a * scanLineMiddle * y + p * sXFractional) / (scanLineMiddle);
                    scaleR = scaleG;
                    float scaleOfBlue = 8.5f; // Define the ratio of green to blue.
                    // Blue is the same sum less its 1/8.5 share, which is green × 7.5/8.5; green
                    // 170 gives blue 150.
                    scaleB = (p * sXFractional + d + a * scanLineMiddle * y - ((d + a * scanLineMiddle * y + p * sXFractional) / scaleOfBlue)) / scanLineMiddle;
                    return;
                }
                catch { }
            }
            scaleR = scaleG = scaleB = 255.0F;
        }

        /// <summary>
        /// A delta of 300 or more means no gray card, 1 to 299 means overexposure, and −100 or less
        /// means underexposure, each with t = 0. Only deltas from −99 to 0 are graded by t.
        /// </summary>
        public static ExposureStatus GetExposureStatus(int exposureDelta, out double t)
        {
            const int grayCardNotFoundDelta = 300;
            const int underExposedDelta = -100;
            const double bandMargin = 0.01;
            if (exposureDelta >= grayCardNotFoundDelta)
            {
                t = 0;
                return ExposureStatus.GrayCardNotFound;
            }
            if (exposureDelta > 0 && exposureDelta < grayCardNotFoundDelta)
            {
                t = 0;
                return ExposureStatus.OverExposed;
            }
            if (exposureDelta <= underExposedDelta)
            {
                t = 0;
                return ExposureStatus.UnderExposed;
            }
            // should now be between 0 and negative 100
            int value = Math.Abs(exposureDelta - underExposedDelta);
            // the highest delta that reaches here is 0
            const int maximumExpected = 0;
            // t runs over 100 steps from -100; for example a delta of -50 gives 50 / 100 = 0.5,
            // which falls in GoodExposure, between the moderately dark and bright bands.
            t = Math.Min((double)value / (maximumExpected - underExposedDelta), 1.0);
            // With the 0.01 margin, t ≥ 0.99 is very bright, t ≥ 0.51 moderately bright, t ≤ 0.01
            // very dark and t ≤ 0.49 moderately dark. Only the narrow band between 0.49 and 0.51,
            // around a delta of −50, counts as good exposure.
            if (t >= (1.0 - bandMargin))
                return ExposureStatus.VeryBright;
            if (t >= (0.5 + bandMargin))
                return ExposureStatus.ModeratelyBright;
            if (t <= (bandMargin))
                return ExposureStatus.VeryDark;
            if (t <= (0.5 - bandMargin))
                return ExposureStatus.ModeratelyDark;
            return ExposureStatus.GoodExposure;
        }

        /// <summary>
        /// Each point's green scale times the white level, rounded, minus XCount is classified. The
        /// result maps each status found to its share of XCount × YCount points. For example, white
        /// 255, scaleG 1.0 and XCount 10 give a delta of 245, which is OverExposed.
        /// </summary>
        public Dictionary<ExposureStatus, double> GetExposureCompensationLevels(int normalWhiteUncompensated)
        {
            Dictionary<ExposureStatus, double> returner = new Dictionary<ExposureStatus, double>();
            int deltaOverOne = XCount;
            foreach (GridPoint gridPoint in this.FinalGrid)
            {
                int value = (int)Math.Round(normalWhiteUncompensated * gridPoint.scaleG);
                value -= deltaOverOne;
                double t;
                ExposureStatus stat = GetExposureStatus(value, out t);
                // Statuses that no point reaches are absent from the result, not zero.
                if (!returner.ContainsKey(stat))
                    returner[stat] = 0.0;
                returner[stat] += 1.0;
            }
            double count = (double)XCount * (double)YCount;
            // Keys are copied to a list first so the dictionary is not written to while its key
            // collection is being enumerated.
            foreach (Grid.ExposureStatus key in new List<ExposureStatus>(returner.Keys))
                returner[key] = returner[key] / count;
            return returner;
        }

        private GridProblems FindProblemsWithGrid()
        {
            // A dot the board could not find is left as an empty point at the origin.
            foreach (GridPoint point in finalGrid)
                if (point.location.X == 0 && point.location.Y == 0)
                    return GridProblems.InconsistentGrid;
            // The grid is also inconsistent when either dimension is below 2.
            return XCount < 2 || YCount < 2 ? GridProblems.InconsistentGrid : GridProblems.None;
        }

        /// <summary>
        /// Links raw points into rows and columns by finding a point one gridSpacing away, within
        /// 25 units on each axis, then copies the rows into finalGrid. With fewer than four points
        /// it returns and leaves the grid as it was.
        /// </summary>
        public void BuildDistortionCorrection(GarviZo.Unit.Millimeter gridSpacing)
        {
            if (rawPointList.Count < 4)
                return;
            // a tolerance of 50 causes really bad distortion, 25 does not.
            const double tolerance = 25;
            // create a board array<list<GridPoint>> (x,y)
            XCount = 0;
            YCount = 0;
            board.Add(new List<GridPoint>());
            // add first point to board
            board[0].Add(rawPointList[0]);
            XCount++;
            // find neighbors going in the positive x direction (+1,0)
            int i = 0;
            // Walks east along row 0 from the first added point, appending each match and
            // incrementing XCount until no neighbour is found.
            for (; i < rawPointList.Count; i++)
            {
                int east = rawPointList.FindIndex(l => l.location.DistanceToY(board[0][i].location.Y) < tolerance &&
                               Math.Abs(l.location.X - board[0][i].location.X - (double)gridSpacing) <= tolerance);
                if (east < 0)
                    break;
                board[0].Add(rawPointList[east]);
                XCount++;
            }
            // find neighbors going in the positive y direction (0,+1)
            GridPoint testLocation = board[0][0];
            YCount = 1;
            // Walks north from the same start. Each match opens a new row holding only that point,
            // and the next search starts from it.
            for (; ; )
            {
                int north = rawPointList.FindIndex(l => l.location.DistanceToY(testLocation.location.Y + (double)gridSpacing) <= tolerance && Math.Abs(l.location.X - testLocation.location.X) < tolerance);
                if (north < 0)
                    break;
                board.Add(new List<GridPoint>());
                board[board.Count - 1].Add(rawPointList[north]);
                YCount++;
                testLocation = rawPointList[north];
            }
            // refine the origin.
            int bestXDistance = 0;
            GridPoint bestTestLocation = board[0][0];
            foreach (GridPoint pt in rawPointList)
            {
                int distance = (int)pt.location.X;
                if (distance < bestXDistance)
                {
                    bestXDistance = distance;
                    bestTestLocation = pt;
                }
            }
            board[0][0] = bestTestLocation;
            // find neighbors going the the negative x direction(-1,0) to find rows
            for (; ; )
            {
                // Each western match is inserted at the front of every row, not just row 0. The
                // search then repeats from the new board[0][0].
                testLocation = board[0][0];
                // if none are left, break out of loop
                int west = rawPointList.FindIndex(l => l.location.DistanceToY(testLocation.location.Y) <= tolerance && Math.Abs(l.location.X - testLocation.location.X + (double)gridSpacing) <= tolerance);
                if (west < 0)
                    break;
                XCount++;
                // add the new column at the start of every row
                foreach (List<GridPoint> row in board)
                    row.Insert(0, rawPointList[west]);
            }
            // find neighbors going in the positive x direction (+1,0)
            // using old method to account for missed lines, but update existing lines
            for (i = 0; i < board.Count; i++)
            {
                // y is the index of the last slot handled, and the loop resumes at y + 1. After an
                // empty point is inserted, y has advanced so that slot is stepped over.
                int y;
                // Rows are refilled from their start out to XCount points; where no eastern
                // neighbour is found an empty point is inserted and skipped.
                for (int j = 0; j < XCount - 1 && j < board[i].Count; j = y + 1)
                {
                    y = j;
                    int east = rawPointList.FindIndex(l => l.location.DistanceToY(board[i][y].location.Y) <= tolerance && Math.Abs(l.location.X - board[i][y].location.X - (double)gridSpacing) <= tolerance);
                    // A found neighbour overwrites the next slot if the row already has one;
                    // otherwise it is appended.
                    if (east >= 0 && y + 1 < board[i].Count)
                        board[i][y + 1] = rawPointList[east];
                    else if (east >= 0)
                        board[i].Add(rawPointList[east]);
                    else
                    {
                        GridPoint empty = new GridPoint();
                        board[i].Insert(y + 1, empty);
                        y++;
                    }
                }
            }
            // making final grid
            foreach (List<GridPoint> row in board)
                row.Sort((a, b) => a.correctedLocation.X.CompareTo(b.correctedLocation.X));
            // Rows have just been sorted by corrected X. finalGrid is the transpose of board, and
            // cells past a short row or past the last row get a point at a default location.
            finalGrid = new GridPoint[XCount, YCount];
            // fill in final grid with correct location... x and y flipped
            for (int y = 0; y < YCount; y++)
            {
                for (int x = 0; x < XCount; x++)
                {
                    if (y >= board.Count || x >= board[y].Count)
                        finalGrid[x, y] = new GridPoint(new BasicPoint());
                    else
                        finalGrid[x, y] = board[y][x];
                }
            }
        }

        /// <summary>
        /// Distortion is each point's distance between its measured and corrected locations. With
        /// an empty grid the minimum stays at MaxValue and is reset, so both values come back 0.
        /// </summary>
        public void CalculateDistortionBounds(out double distortionMin, out double distortionMax)
        {
            distortionMin = double.MaxValue;
            distortionMax = 0;
            foreach (GridPoint gridPoint in finalGrid)
            {
                double distortion = gridPoint.location.DistanceToPoint(gridPoint.correctedLocation.X, gridPoint.correctedLocation.Y);
                if (distortion < distortionMin)
                    distortionMin = distortion;
                if (distortion > distortionMax)
                    distortionMax = distortion;
            }
            if (distortionMin > distortionMax)
                distortionMin = 0;
        }

        /// <summary>
        /// Skips points whose base value in any channel is exactly 1.0. A point already in a column
        /// is moved to the front of the first column. Otherwise it goes into a new last column and
        /// the old first column is rotated to the end. serializedGrid must already be assigned.
        /// </summary>
        private void ColorListOfGridPoints(GridPoint point)
        {
            // don't color white or gray values
            if (point.initialR == 1.0)
                return;
            if (point.initialG == 1.0)
                return;
            if (point.initialB == 1.0)
                return;
            int count = serializedGrid.Count;
            for (int i = 0; i < count; i++)
            {
                // Contains and Remove compare GridPoint by value, field by field, because the
                // struct does not override Equals.
                if (serializedGrid[i].Contains(point))
                {
                    // remove from serializedGrid and store in new list column R
                    serializedGrid[i].Remove(point);
                    serializedGrid[0].Insert(0, point);
                    return;
                }
            }
            // create a new column
            serializedGrid.Add(new List<GridPoint>());
            // Place GridPoint in column
            serializedGrid[count].Insert(0, point);
            // move first column to end
            List<GridPoint> firstColumn = serializedGrid[0];
            serializedGrid.RemoveAt(0);
            serializedGrid.Add(firstColumn);
            return;
        }

        /// <summary>
        /// Walks finalGrid row by row. First-column points whose initialR is not 1.0 go to
        /// ColorListOfGridPoints and are left out of the result; all other points are returned in
        /// row order.
        /// </summary>
        private List<GridPoint> CorrectedColumnGridList()
        {
            List<GridPoint> returner = new List<GridPoint>();
            // get the columns to sort...
            for (int i = 0; i < yCount; i++)
            {
                for (int j = 0; j < xCount; j++)
                {
                    var p = finalGrid[j, i];
                    if (j == 0 && p.initialR != 1.0)
                        ColorListOfGridPoints(p);
                    else
                        returner.Add(p);
                }
            }
            return returner;
        }

        public void UpdateDeltas(int uncompensatedWhite = -1, int uncompensatedGray = -1)
        {
            // Runs only when both levels are positive, so the −1 defaults leave every point's base
            // values unchanged.
            if (uncompensatedWhite > 0 &&
                uncompensatedGray > 0)
                for (int x = 0; x < finalGrid.GetLength(0); x++)
                    for (int y = 0; y < finalGrid.GetLength(1); y++)
                        finalGrid[x, y].RebuildInitialValues(uncompensatedWhite, uncompensatedGray);
        }

        public List<Point> GetPixelLocations()
        {
            return GetPixelLocations(false);
        }

        /// <summary>
        /// Coordinates are truncated, so 12.9 becomes 12. The order follows finalGrid's
        /// enumeration, which runs through every y of column 0 before column 1.
        /// </summary>
        public List<Point> GetPixelLocations(bool uncorrected)
        {
            List<Point> returner = new List<Point>();
            foreach (var g in finalGrid)
            {
                BasicPoint pixel = uncorrected ? g.location : g.correctedLocation;
                returner.Add(new
                Point((int)pixel.X,
                (int)pixel.Y));
            }
            return returner;
        }

        public List<List<GridPoint>> SerializedGrid
        {
            get { return serializedGrid; }
            set { serializedGrid = value; }
        }

        /// <summary>
        /// sorts columns so that y increases in the negative direction
        /// </summary>
        private static int CompareColumnsByY(List<GridPoint> columnL, List<GridPoint> columnR)
        {
            // 0 for matched rows
            // negative for r before l
            // positive for l after r, sort ascending
            double farL = columnL[0].correctedLocation.Y;
            // Negating sorts columns by descending corrected Y of their first point; first values
            // 5 and 9 put the 9 column first.
            double farR = columnR[0].correctedLocation.Y;
            // the comparison is deceptive here, we are actually trying to compare the y value of the first in each list
            return -farL.CompareTo(farR);
        }
    }
}
