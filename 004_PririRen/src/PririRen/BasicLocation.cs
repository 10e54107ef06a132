/*
 * Presents one point as a geometry of zero length whose start, end, parametric point and extent
 * point are all that point. Operations that would reshape a curve (length changes, offset,
 * reversal, breaking) either return copies or do nothing. Transform moves the point in place,
 * while BuildTransformed returns a moved copy. Tessellation and bounds just add the point. For
 * test capture, BinarySerializeOut writes a version tag and then X, Y and Z as doubles, and
 * BinarySerializeIn and CreateFrom read them back in that order. AsTestConstructor gives a C#
 * expression that rebuilds the same point.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using GarviZo;
using GarviZo.Unit;
using PelleVio;
using PtToMove = PririRen.BasicLine.PtToMove;

namespace PririRen
{
    /// <summary>
    /// A single point location exposed through the curve interface: a geometry of zero length
    /// that starts and ends at its point.
    /// </summary>
    public class BasicLocation : IBasicGeometry,ITestCaptureSupport
    {
        /// <summary>
        /// The only state; every accessor returns it or derives from it. The parameterless
        /// constructor leaves it at its default until BinarySerializeIn fills it.
        /// </summary>
        private BasicPoint point;

        public BasicLocation() { }

        public BasicLocation(BasicPoint p)
        {
            point = p;
        }

        public BasicLocation(BasicLocation bl)
        {
            point = bl.point;
        }

        public BasicLocation(double xval, double yval)
        {
            point = new BasicPoint(xval, yval);
        }

        public BasicLocation(double xval, double yval, double zval)
        {
            point = new BasicPoint(xval, yval, zval);
        }

        public BasicLocation(Millimeter xval, Millimeter yval, Millimeter zval)
        {
            point = new BasicPoint(xval, yval, zval);
        }

        /// <summary>
        /// Reads "x, y" or "x, y, z"; Standard parses with the invariant culture, Localized with the
        /// current one (whose list separator then separates the numbers).
        /// </summary>
        public BasicLocation(string s, ParseStyle parse)
        {
            // Example: with Standard, "1.5, 2" splits at "," into "1.5" and " 2"; double.Parse by
            // default allows the surrounding spaces, so the result is (1.5, 2, 0). With Localized
            // and a culture whose list separator is ";", "1,5;2" gives the same point. A string
            // with fewer than two parts throws when parts[1] is read, and any parts after the
            // third are ignored.
            CultureInfo culture = parse == ParseStyle.Localized ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture;
            string[] parts = s.Split(new[] { parse == ParseStyle.Localized ? culture.TextInfo.ListSeparator : "," }, System.StringSplitOptions.None);
            point = new BasicPoint(double.Parse(parts[0], culture), double.Parse(parts[1], culture), parts.Length > 2 ? double.Parse(parts[2], culture) : 0);
        }

        /// <summary>
        /// A location has no length to change, so every BuildWithLength overload gives a copy.
        /// </summary>
        public IBasicGeometry BuildWithLength(double finalLength, PtToMove ptToChange)
        {
            return Clone();
        }

        public IBasicGeometry BuildWithLength(double finalLength, PtToMove ptToChange, TParameter growFrom)
        {
            return Clone();
        }

        public IBasicGeometry BuildWithLength(double length)
        {
            return Clone();
        }

        public static implicit operator BasicLocation(BasicPoint p)
        {
            return new BasicLocation(p);
        }

        public static BasicLocation operator *(BasicMatrix m, BasicLocation l)
        {
            // The applied point goes into a new location, and l's field is not reassigned.
            return new BasicLocation(m.Apply(l.point));
        }

        public static implicit operator BasicPoint(BasicLocation bl)
        {
            return bl.point;
        }

        public void Tessellate(BasicTesselation target)
        {
            // Adds the point to the target's strip, using the target's own tolerance.
            target.AddToStrip(ref point, target.tolerance);
        }

        public IBasicGeometry GetOffset(double dist, ref BasicVector zView)
        {
            return Clone();
        }

        public void AddToBounds(BoundingBox b)
        {
            b.Add(point);
        }

        public void Transform(ref BasicMatrix m)
        {
            // Changes this instance, whereas BuildTransformed goes through operator * and leaves
            // this one as it was.
            point = m.Apply(point);
        }

        /// <summary>
        /// Nothing to reverse, because the start and end are the same point.
        /// </summary>
        public void Reverse()
        {
        }

        public IBasicGeometry BuildTransformed(BasicMatrix m)
        {
            return m * this;
        }

        public IBasicGeometry BuildReversed()
        {
            return Clone();
        }

        public IBasicGeometry Clone()
        {
            return new BasicLocation(this);
        }

        public BasicPoint ParametricPoint(TParameter t)
        {
            return point;
        }

        public BasicVector ParametricVector(TParameter t)
        {
            // The position vector of the point, not a direction; StartVector and EndVector give
            // the same value.
            return new BasicVector(point);
        }

        public TParameter GetParameter(BasicPoint p, bool clamped)
        {
            // Every point maps to the start parameter, whatever the value of clamped.
            return TParameter.Start;
        }

        public TParameter GetParameter(ref BasicPoint p, bool clamped)
        {
            return TParameter.Start;
        }

        public BasicPoint StartPoint
        {
            get {
                return point;
            }
        }

        public BasicPoint EndPoint 
        { 
            get {
                return point;
            } 
        }

        public BasicVector StartVector
        {
            get {
                return new BasicVector(point);
            }
        }

        public BasicVector EndVector
        {
            get {
                return new BasicVector(point);
            }
        }

        /// <summary>
        /// Always 0; the setter discards the value.
        /// </summary>
        public double Length 
        { 
            get { 
                return 0; }
            set { }}

        public bool Valid 
        { 
            get { 
                return point.Valid; 
            } 
        }

        /// <summary>
        /// Breaking a location gives the location itself.
        /// </summary>
        public List<IBasicGeometry> Break(List<TParameter> t)
        {
            return GetSegments();
        }

        public List<IBasicGeometry> Break(List<BasicPoint> p)
        {
            return GetSegments();
        }

        public void GetInfo(ref Dictionary<string, object> info)
        {
            info["Location"] = point;
        }

        /// <summary>
        /// A location adds nothing to a geometry it is combined with.
        /// </summary>
        public IBasicGeometry BuildCombined(IBasicGeometry extendWith)
        {
            // With null, the result is a copy of this location; otherwise it is a copy of
            // extendWith, and the point is dropped.
            return extendWith == null ? Clone() : extendWith.Clone();
        }

        public BasicPoint GetExtentPoint(BasicVector direction)
        {
            return point;
        }

        /// <summary>
        /// A one-element list holding a copy, so callers always get exactly one segment.
        /// </summary>
        private List<IBasicGeometry> GetSegments() => new List<IBasicGeometry> { Clone() };


        public ITestCaptureSupport CreateFrom(BinaryReader reader)
        {
            BasicLocation location = new BasicLocation();
            location.BinarySerializeIn(reader);
            return location;
        }

        public void BinarySerializeIn(BinaryReader reader)
        {
            // Reads the version tag first, so that the next three doubles line up with the X, Y, Z
            // order BinarySerializeOut wrote.
            string version = TestCaptureHelpers.ReadVersion(reader);
            point = new BasicPoint(reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
        }

        public void BinarySerializeOut(BinaryWriter writer)
        {
            // The tag is the runtime type name, which is BasicLocation unless a subclass writes
            // it.
            TestCaptureHelpers.WriteVersion(writer, GetType().Name);
            writer.Write(point.X);
            writer.Write(point.Y);
            writer.Write(point.Z);
        }

        public string BinarySerializeOut()
        {
            return TestCaptureHelpers.CaptureCRC(this);
        }

        public static BasicLocation BinarySerializeFrom(string sourceFilename)
        {
            // The stream is disposed together with the reader. The throwaway instance only serves
            // to call CreateFrom, which builds and fills a separate location.
            using (BinaryReader reader = new BinaryReader(File.OpenRead(sourceFilename)))
                return (BasicLocation)new BasicLocation().CreateFrom(reader);
        }

        /// <summary>
        /// C# that builds this location again.
        /// </summary>
        public string AsTestConstructor()
        {
            // The R format with the invariant culture keeps a dot as the decimal mark and enough
            // digits to parse back to the same double, so (1.5, 2, 0) gives "new
            // BasicLocation(1.5, 2, 0)", which binds to the three-double constructor.
            return string.Format(CultureInfo.InvariantCulture, "new BasicLocation({0:R}, {1:R}, {2:R})", point.X, point.Y, point.Z);
        }
    }
}
