using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using GarviZo;
using GarviZo.Unit;
using PelleVio;

namespace PririRen
{
    /// <summary>
    /// A single point location exposed through the curve interface; most members return null, 0 or
    /// true, so callers must handle null results.
    /// </summary>
    public class BasicLocation : IBasicGeometry,ITestCaptureSupport
    {
        public BasicLocation() { }

        public BasicLocation(BasicPoint p)
        {
        }

        public BasicLocation(BasicLocation bl)
        {
        }

        public BasicLocation(double xval, double yval)
        {
        }

        public BasicLocation(double xval, double yval, double zval)
        {
        }

        public BasicLocation(Millimeter xval, Millimeter yval, Millimeter zval)
        {
        }

        public BasicLocation(string s, ParseStyle parse)
        {
        }

        /// <summary>
        /// Every BuildWithLength overload returns null, whatever length is given.
        /// </summary>
        public IBasicGeometry BuildWithLength(double finalLength, PtToMove ptToChange)
        {
            return null;
        }

        public IBasicGeometry BuildWithLength(double finalLength, PtToMove ptToChange, TParameter growFrom)
        {
            return null;
        }

        public IBasicGeometry BuildWithLength(double length)
        {
            return null;
        }

        /// <summary>
        /// Both conversions between BasicPoint and BasicLocation return null, so converting a
        /// non-null value yields null.
        /// </summary>
        public static implicit operator BasicLocation(BasicPoint p)
        {
            return null;
        }

        /// <summary>
        /// Returns null for every matrix, so transformed results must be null-checked.
        /// </summary>
        public static BasicLocation operator *(BasicMatrix m, BasicLocation l)
        {
            return null;
        }

        public static implicit operator BasicPoint(BasicLocation bl)
        {
            return null;
        }

        public void Tessellate(BasicTesselation target)
        {
        }

        public IBasicGeometry GetOffset(double dist, ref BasicVector zView)
        {
            return null;
        }

        public void AddToBounds(BoundingBox b)
        {
        }

        public IBasicGeometry BuildTransformed(BasicMatrix m)
        {
            return null;
        }

        public IBasicGeometry BuildReversed()
        {
            return null;
        }

        public IBasicGeometry Clone()
        {
            return null;
        }

        /// <summary>
        /// Parametric queries return null for any parameter.
        /// </summary>
        public BasicPoint ParametricPoint(TParameter t)
        {
            return null;
        }

        public BasicVector ParametricVector(TParameter t)
        {
            return null;
        }

        public TParameter GetParameter(BasicPoint p, bool clamped)
        {
            return null;
        }

        public TParameter GetParameter(ref BasicPoint p, bool clamped)
        {
            return null;
        }

        public BasicPoint StartPoint
        {
            get {
                return null;
            }
        }

        public BasicPoint EndPoint 
        { 
            get {
                return null;
            } 
        }

        public BasicVector StartVector
        {
            get {
                return null;
            }
        }

        public BasicVector EndVector
        {
            get {
                return null;
            }
        }

        /// <summary>
        /// Getter always returns 0 and the setter discards the value.
        /// </summary>
        public double Length 
        { 
            get { 
                return 0; }
            set { }}

        /// <summary>
        /// Reports valid even though the other members return no geometry.
        /// </summary>
        public bool Valid 
        { 
            get { 
                return true; 
            } 
        }

        /// <summary>
        /// Breaking by parameters or by points returns null rather than an empty list.
        /// </summary>
        public List<IBasicGeometry> Break(List<TParameter> t)
        {
            return null;
        }

        public List<IBasicGeometry> Break(List<BasicPoint> p)
        {
            return null;
        }

        public void GetInfo(ref Dictionary<string, object> info)
        {
        }

        public IBasicGeometry BuildCombined(IBasicGeometry extendWith)
        {
            return null;
        }

        public BasicPoint GetExtentPoint(BasicVector direction)
        {
            return null;
        }

        private List<IBasicGeometry> GetSegments() => null;


        /// <summary>
        /// Does not read from reader and returns null.
        /// </summary>
        public ITestCaptureSupport CreateFrom(BinaryReader reader)
        {
            return null;
        }

        public void BinarySerializeOut(BinaryWriter writer)
        {
        }

        public string BinarySerializeOut()
        {
            return null;
        }

        /// <summary>
        /// Returns null for any file name.
        /// </summary>
        public static BasicLocation BinarySerializeFrom(string sourceFilename)
        {
            return null;
        }

        public string AsTestConstructor()
        {
            return null;
        }
    }
}
