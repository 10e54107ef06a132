/*
 * Stores a rectangle as a center, a width, a height and a rotation value that is fed directly to
 * Math.Sin and Math.Cos. GetPoint computes the four corners on demand, and the edges, hit testing,
 * XMin, YMin and SetPoint are all built on those corners. A NaN rotation is treated as zero
 * wherever corners are computed. The fit methods resize to another rectangle's proportions and
 * return the scale. Binary capture writes center, size and rotation after a version header and
 * yields a CRC string as a fingerprint.
 */
using System;
using System.Linq;
using GarviZo;
using GarviZo.Unit;
using PelleVio;
using System.IO;

using System.Xml.Serialization;

namespace PririRen
{
    /// <summary>
    /// Represents a simple rectangle with a rotation in it
    /// this is used to check hit test and bounding boxes
    /// </summary>
    [Serializable]
    public struct BasicRectangle2D : ITestCaptureSupport
    {
        #region Constructors
        /// <summary>
        /// Converts the minimum corner to the stored center: minx 1 with width 4 gives center X 3.
        /// Rotation turns about that center, so (minx, miny) stays the lower-left corner only while
        /// the rotation is zero.
        /// </summary>
        public BasicRectangle2D(double minx, double miny, double width, double height, Degree rotation)
        {
            m_CenterX = minx + (width * 0.5);
            m_CenterY = miny + (height * 0.5);
            m_Width = width;
            m_Height = height;
            m_Rotation = rotation;
        }

        public BasicRectangle2D(double minx, double miny, double width, double height)
        {
            m_CenterX = minx + (width * 0.5);
            m_CenterY = miny + (height * 0.5);
            m_Width = width;
            m_Height = height;
            m_Rotation = new Degree(0);
        }

        /// <summary>
        /// Only X and Y of center are kept.
        /// </summary>
        public BasicRectangle2D(BasicPoint center, double width, double height, Degree rotation)
        {
            m_CenterX = center.X;
            m_CenterY = center.Y;
            m_Width = width;
            m_Height = height;
            m_Rotation = rotation;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Setting Center translates the rectangle and leaves size and rotation unchanged.
        /// </summary>
        public BasicPoint Center
        {
            get
            {
                return new BasicPoint(m_CenterX, m_CenterY);
            }
            set
            {
                m_CenterX = value.X;
                m_CenterY = value.Y;
            }
        }

        public double Width
        {
            get { return m_Width; }
            set
            {
                m_Width = value;
            }
        }

        public double Height
        {
            get { return m_Height; }
            set
            {
                m_Height = value;
            }
        }

        public Degree Rotation
        {
            get { return m_Rotation; }
            set
            {
                m_Rotation = value;
            }
        }

        public double XMin
        {
            get
            {
                // The Degree value is read as a double here, and a NaN is treated as zero so the
                // result stays a number.
                double rotation = m_Rotation;
                if (double.IsNaN(rotation))
                    rotation = 0;
                // Not a plain minimum of the corner X values: the corners are projected onto the
                // rotated axis (see MinRotatedCoordinate).
                return MinRotatedCoordinate(this, true, rotation);
            }
        }

        public double YMin
        {
            get
            {
                double rotation = m_Rotation;
                if (double.IsNaN(rotation))
                    rotation = 0;
                // Passing false selects the rotated Y axis, so this is the
                // minimum along that axis.
                return MinRotatedCoordinate(this, false, rotation);
            }
        }
        #endregion

        #region members
        //base variables that we will modify
        private double m_CenterX;
        /// <summary>
        /// The center is stored rather than a corner, so rotation, which GetPoint applies about the
        /// center, leaves it unchanged.
        /// </summary>
        private double m_CenterY;
        private double m_Width;
        private double m_Height;
        private Degree m_Rotation;
        #endregion

        #region Access methods
        /// <summary>
        /// Setting a corner through the indexer moves the whole rectangle rather than reshaping it.
        /// </summary>
        public BasicPoint this[int index]
        {
            get { return GetPoint(index); }
            set { this.SetPoint(index, value); }
        }

        /// <summary>
        /// Gets a point from the rectangle (P0 to P3, starting in the bottom left).
        /// If the rotation is NaN, it is taken as zero
        /// </summary>
        public BasicPoint GetPoint(int index)
        {
            double rotation = m_Rotation;
            if (double.IsNaN(rotation))
                rotation = 0;

            // Each corner is center + R(θ)·(±Width/2, ±Height/2), with P0 (−,−), P1 (+,−), P2
            // (+,+) and P3 (−,+), so for positive sizes the corners run counterclockwise in a Y-up
            // frame. Example: center (5,5), width 4, height 2 and rotation 0 give P0 (3,4), P1
            // (7,4), P2 (7,6) and P3 (3,6).
            double s = System.Math.Sin(rotation);
            double c = System.Math.Cos(rotation);

            switch (index)
            {
                case 0: return new BasicPoint(m_CenterX + (-(m_Width / 2) * c) - (-(m_Height / 2) * s),
                                              m_CenterY + (-(m_Width / 2) * s) + (-(m_Height / 2) * c));
                case 1: return new BasicPoint(m_CenterX + (((m_Width / 2) * c) - (-(m_Height / 2) * s)),
                                              m_CenterY + ((m_Width / 2) * s) + (-(m_Height / 2) * c));
                case 2: return new BasicPoint(m_CenterX + (((m_Width / 2) * c) - ((m_Height / 2) * s)),
                                              m_CenterY + ((m_Width / 2) * s) + ((m_Height / 2) * c));
                case 3: return new BasicPoint(m_CenterX + (-(m_Width / 2) * c - ((m_Height / 2) * s)),
                                              m_CenterY + (-(m_Width / 2) * s + ((m_Height / 2) * c)));

                // An index outside 0 to 3 yields a NaN point, which SetPoint uses to ignore it.
                default: return new BasicPoint(double.NaN, double.NaN);
            }
        }

        /// <summary>
        /// Moves the rectangle so that the point with the given index (P0 to P3) lies on the value
        /// </summary>
        public void SetPoint(int index, BasicPoint value)
        {
            // Moves the center by the corner's displacement. Example: with P0 at (3,4), setting it
            // to (0,0) shifts the center by (−3,−4), from (5,5) to (2,1). An out-of-range index
            // leaves everything unchanged.
            BasicPoint current = GetPoint(index);
            if (double.IsNaN(current.X) || double.IsNaN(current.Y))
                return;
            m_CenterX += value.X - current.X;
            m_CenterY += value.Y - current.Y;
        }

        /// <summary>
        /// return line (p2p3) of the rectangle
        /// </summary>
        public BasicLine L23()
        {
            // The four edges run P0→P1→P2→P3→P0, the same order that HitTest and its side test
            // use.
            return new BasicLine(GetPoint(2), GetPoint(3));
        }

        /// <summary>
        /// return line (p1p2) of the rectangle
        /// </summary>
        public BasicLine L12()
        {
            return new BasicLine(GetPoint(1), GetPoint(2));
        }

        /// <summary>
        /// return line (p0p1) of the rectangle
        /// </summary>
        public BasicLine L01()
        {
            return new BasicLine(GetPoint(0), GetPoint(1));
        }


        /// <summary>
        /// return line (p3p0) of the rectangle
        /// </summary>
        public BasicLine L30()
        {
            return new BasicLine(GetPoint(3), GetPoint(0));
        }
        #endregion

        #region Update
        public void Rotate(Degree amount)
        {
            // Adds amount to the current rotation; the corners follow because they are recomputed
            // from it each time.
            m_Rotation = new Degree(m_Rotation + amount);
        }

        /// <summary>
        /// Projects every corner onto the rotated axis, using (cos θ, sin θ) when ortho is true and
        /// (−sin θ, cos θ) otherwise, and returns the smallest projection. The first corner
        /// replaces the starting value of minimum, so the 0 never takes part. At rotation 0 the
        /// ortho case is just the smallest corner X: center X 5 with width 4 gives 3.
        /// </summary>
        double MinRotatedCoordinate(BasicRectangle2D rect, bool ortho, double theta)
        { //computes the points of a rotated rectangle in the rotated space and returns the smallest coordinate
            double angle = theta;

            double minimum = 0;

            // The condition only chooses the order in which corners are visited: θ in degrees from
            // 90 up to 180, or P0 with both coordinates negative. Both branches take the minimum
            // over all four corners.
            if (((theta * (180.0 / GlobalArguments.Pi)) >= 90 && (theta * (180.0 / GlobalArguments.Pi)) < 180) || ((rect.GetPoint(0).X < 0 && rect.GetPoint(0).Y < 0)))
            {
                minimum = ((ortho == true) ? (rect.GetPoint(0).X * System.Math.Cos(angle) + rect.GetPoint(0).Y * System.Math.Sin(angle)) : (rect.GetPoint(0).Y * System.Math.Cos(angle) - rect.GetPoint(0).X * System.Math.Sin(angle)));
                minimum = GarviZo.Math.Minimum(minimum, ((ortho == true) ? (rect.GetPoint(1).X * System.Math.Cos(angle) + rect.GetPoint(1).Y * System.Math.Sin(angle)) : (rect.GetPoint(1).Y * System.Math.Cos(angle) - rect.GetPoint(1).X * System.Math.Sin(angle))));
                minimum = GarviZo.Math.Minimum(minimum, ((ortho == true) ? (rect.GetPoint(2).X * System.Math.Cos(angle) + rect.GetPoint(2).Y * System.Math.Sin(angle)) : (rect.GetPoint(2).Y * System.Math.Cos(angle) - rect.GetPoint(2).X * System.Math.Sin(angle))));
                minimum = GarviZo.Math.Minimum(minimum, ((ortho == true) ? (rect.GetPoint(3).X * System.Math.Cos(angle) + rect.GetPoint(3).Y * System.Math.Sin(angle)) : (rect.GetPoint(3).Y * System.Math.Cos(angle) - rect.GetPoint(3).X * System.Math.Sin(angle))));
            }
            else
            {
                minimum = ((ortho == true) ? rect.GetPoint(0).X * System.Math.Cos(angle) + rect.GetPoint(0).Y * System.Math.Sin(angle) : (rect.GetPoint(0).Y * System.Math.Cos(angle) - rect.GetPoint(0).X * System.Math.Sin(angle)));
                minimum = GarviZo.Math.Minimum(minimum, ((ortho == true) ? rect.GetPoint(3).X * System.Math.Cos(angle) + rect.GetPoint(3).Y * System.Math.Sin(angle) : (rect.GetPoint(3).Y * System.Math.Cos(angle) - rect.GetPoint(3).X * System.Math.Sin(angle))));
                minimum = GarviZo.Math.Minimum(minimum, ((ortho == true) ? rect.GetPoint(2).X * System.Math.Cos(angle) + rect.GetPoint(2).Y * System.Math.Sin(angle) : (rect.GetPoint(2).Y * System.Math.Cos(angle) - rect.GetPoint(2).X * System.Math.Sin(angle))));
                minimum = GarviZo.Math.Minimum(minimum, ((ortho == true) ? rect.GetPoint(1).X * System.Math.Cos(angle) + rect.GetPoint(1).Y * System.Math.Sin(angle) : (rect.GetPoint(1).Y * System.Math.Cos(angle) - rect.GetPoint(1).X * System.Math.Sin(angle))));
            }

            return minimum;
        }
        #endregion

        #region Math
        /// <summary>
        /// Fits the rect to the inside of this rect, and adjusts to center
        /// </summary>
        /// <returns>the scale factor</returns>
        public double FitAndCenterTo(BasicRectangle2D rect, double margin = 0)
        {
            // Keeps this rectangle's aspect ratio and makes it as large as fits within rect's
            // size; rect's position and rotation are ignored. If this one is relatively wider, its
            // width matches rect's and the height follows; otherwise the heights match. Example:
            // 4×2 (ratio 2) into 10×10 (ratio 1) gives 10×5 and a scale of 2.5.
            double ratio1 = Width / Height;
            double ratio2 = rect.Width / rect.Height;

            double w, h;
            if (ratio1 > ratio2) //scale by height
            {
                w = rect.Width;
                h = w / ratio1;
            }
            else //scale by width
            {
                h = rect.Height;
                w = h * ratio1;
            }

            // XMin and YMin are read before Width and Height change, so at zero rotation the
            // lower-left corner stays where it was and the rectangle grows from there.
            Center = new BasicPoint(XMin + w * 0.5, YMin + h * 0.5);
            // The scale is measured on width, which equals the height scale because the ratio is
            // kept.
            double scale = w / Width;
            Width = w;
            Height = h;
            return scale;
        }

        /// <summary>
        /// Fits the rect to the inside of this rect, and adjust to expand (minx, miny)
        /// </summary>
        /// <returns>the scale factor</returns>
        public double FitAndExpandTo(BasicRectangle2D rect, double margin = 0)
        {
            // Computes the size exactly as FitAndCenterTo does.
            double ratio1 = Width / Height;
            double ratio2 = rect.Width / rect.Height;

            double w, h;
            if (ratio1 > ratio2) //scale by height
            {
                w = rect.Width;
                h = w / ratio1;
            }
            else //scale by width
            {
                h = rect.Height;
                w = h * ratio1;
            }

            // Unlike FitAndCenterTo, the position is reset: the center goes to (w/2, h/2), so at
            // zero rotation the lower-left corner lands on the origin.
            Center = new BasicPoint(w * 0.5, h * 0.5);
            double scale = w / Width;
            Width = w;
            Height = h;
            return scale;
        }
        #endregion

        #region Distances
        //Tells you where a point is located relative to the rect. 
        public enum RectangleHit
        {
            NONE,
            P3,
            P2,
            P1,
            P0,
            L23,
            L12,
            L01,
            L30,
            /// <summary>
            /// INTERNAL is returned only for points that lie beyond tolerance from every corner and
            /// edge and pass the side test for all four edges.
            /// </summary>
            INTERNAL
        };

        /// <summary>
        /// Determines where a point is located relative to the rectangle.
        /// </summary>
        public RectangleHit HitTest(GarviZo.BasicPoint location, double tolerance)
        {
            RectangleHit hitTestResult;

            BasicPoint p0 = GetPoint(0);
            BasicPoint p1 = GetPoint(1);
            BasicPoint p2 = GetPoint(2);
            BasicPoint p3 = GetPoint(3);

            double distToP0 = p0.Distance(location);
            double distToP1 = p1.Distance(location);
            double distToP2 = p2.Distance(location);
            double distToP3 = p3.Distance(location);
           
            // Corners win over edges and are tried from P0 to P3, so when the tolerance covers two
            // corners the lower index is reported. A distance equal to the tolerance still counts
            // as a hit.
            if (distToP0 <= tolerance)
            {
                hitTestResult = RectangleHit.P0;
            }
            else if (distToP1 <= tolerance)
            {
                hitTestResult = RectangleHit.P1;
            }
            else if (distToP2 <= tolerance)
            {
                hitTestResult = RectangleHit.P2;
            }
            else if (distToP3 <= tolerance)
            {
                hitTestResult = RectangleHit.P3;
            }
            else
            {
                double distToABLine = location.distanceToLine(new BasicLine(p0, p1));
                double distToBCLine = location.distanceToLine(new BasicLine(p1, p2));
                double distToCDLine = location.distanceToLine(new BasicLine(p2, p3));
                double distToDALine = location.distanceToLine(new BasicLine(p3, p0));

                //find the min distance
                double minDistanceToLine = distToABLine;
                RectangleHit hitTo = RectangleHit.L01;

                // Strict comparisons keep the earlier edge on ties, so a point equally near L01
                // and L12 reports L01.
                if (distToBCLine < minDistanceToLine)
                {
                    minDistanceToLine = distToBCLine;
                    hitTo = RectangleHit.L12;
                }

                if (distToCDLine < minDistanceToLine)
                {
                    minDistanceToLine = distToCDLine;
                    hitTo = RectangleHit.L23;
                }

                if (distToDALine < minDistanceToLine)
                {
                    minDistanceToLine = distToDALine;
                    hitTo = RectangleHit.L30;
                }

                if (minDistanceToLine <= tolerance)
                {
                    hitTestResult = hitTo;
                }
                else
                {
                    // The side test needs the edges in corner order. For a rectangle of positive
                    // size, the inside lies left of every edge, where OffsetPoint returns −1, so
                    // any +1 means the point is outside.
                    BasicLine l0 = new BasicLine(p0, p1);
                    BasicLine l1 = new BasicLine(p1, p2);
                    BasicLine l2 = new BasicLine(p2, p3);
                    BasicLine l3 = new BasicLine(p3, p0);

                    // is outside obj
                    bool outside = OffsetPoint(ref l0, ref location) > 0
                        || OffsetPoint(ref l1, ref location) > 0
                        || OffsetPoint(ref l2, ref location) > 0
                        || OffsetPoint(ref l3, ref location) > 0;

                    hitTestResult = outside ? RectangleHit.NONE : RectangleHit.INTERNAL;
                }
            }
                
            return hitTestResult;
        }

        /// <summary>
        /// Returns 1 if the point is to the right of the line, -1 if it is to the left and 0 if it is on it
        /// </summary>
        private double OffsetPoint(ref BasicLine line, ref BasicPoint point)
        {
            // t is the negated Z component of (end − start) × (point − start), using X and Y only.
            // Example: edge (3,4)→(7,4) with point (5,5) gives 2·0 − 1·4 = −4, which is left and
            // inside; point (5,3) gives 0 − (−1)·4 = 4, which is right.
            double uSide, uTest;
            uSide = (point.X - line.StartPoint.X) * (line.EndPoint.Y - line.StartPoint.Y);
            uTest = (point.Y - line.StartPoint.Y) * (line.EndPoint.X - line.StartPoint.X);

            double t = uSide - uTest;
            if (t > 0.0) // is to the right
               return 1;
            else if (t < 0.0) // is to the left
                return -1;
            else return 0;
        }
        #endregion

        #region compare
        public override bool Equals(object obj)
        {
            if (obj is BasicRectangle2D)
            {
                BasicRectangle2D other = (BasicRectangle2D)obj;
                // Equality is on the stored values, not on the corners, so the same shape stored
                // with width and height swapped and a matching rotation is not equal. Other types
                // return false.
                if (other.Center == Center
                    && other.Width == Width
                    && other.Height == Height
                    && other.Rotation == Rotation)
                    return true;
            }
            return false;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion

        #region String
        public override string ToString()
        {
            return string.Format("{0},{1},{2},{3}",
                Center.ToString(),
                Width.ToString(),
                Height.ToString(),
                Rotation.ToString());
        }
        #endregion

        #region serialisation

        public void BinarySerializeIn(BinaryReader reader)
        {
            // Reads the fields in the order BinarySerializeOut writes them: center X, center Y,
            // width, height, rotation.
            string version = TestCaptureHelpers.ReadVersion(reader);
            Center = new BasicPoint(reader.ReadDouble(), reader.ReadDouble());
            Width = reader.ReadDouble();
            Height = reader.ReadDouble();
            Rotation = new Degree(reader.ReadDouble());
        }

        /// <summary>
        /// Serialize the rectangle to a binary stream
        /// </summary>
        public void BinarySerializeOut(BinaryWriter writer)
        {
            // Writes the version header, then five values; center Z is not written.
            TestCaptureHelpers.WriteVersion(writer, this.GetType().Name);
            writer.Write(Center.X);
            writer.Write(Center.Y);
            writer.Write(Width);
            writer.Write(Height);
            writer.Write(Rotation);
        }

        /// <summary>
        /// The fingerprint is the CRC of the serialized bytes as eight lowercase hex digits;
        /// MemoryStream.ToArray still returns the bytes after Close.
        /// </summary>
        public string BinarySerializeOut()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(ms);
            BinarySerializeOut(writer);
            writer.Flush();
            ms.Flush();
            writer.Close();
            ms.Close();
            return ms.ToArray().ComputeCRC().ToString("x08");
        }

        public static BasicRectangle2D BinarySerializeFrom(string sourceFilename)
        {
            // Starts from the default rectangle and fills every field from the file, which is
            // opened read-only.
            BasicRectangle2D ret = new BasicRectangle2D();
            using (FileStream stream = new FileStream(sourceFilename, FileMode.Open, FileAccess.Read))
            {
                BinaryReader reader = new BinaryReader(stream);
                ret.BinarySerializeIn(reader);
                reader.Close();
            }
            return ret;
        }
        #endregion
    }
}
