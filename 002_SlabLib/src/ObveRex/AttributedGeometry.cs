using System;
using System.Collections.Generic;
using PririRen;
using ValtaVel;
using System.IO;
using GarviZo;
using System.Diagnostics;
using PelleVio;
using System.Xml.Serialization;
using Unit = GarviZo.Unit;

namespace ObveRex
{
    /// <summary>
    /// Wraps a geometry together with its attributes. The constraint means the wrapped value
    /// supports IBasicGeometry and ITestCaptureSupport itself, so this class can stand in for it
    /// under both interfaces.
    /// </summary>
    [Serializable()]
    public class AttributedGeometry<GeometryType>: AbstractGeometryAttributeProvider,IBasicGeometry,ITestCaptureSupport where GeometryType: ITestCaptureSupport, IBasicGeometry
    {
        /// <summary>
        /// default(GeometryType) is null for reference types, so after the parameterless
        /// constructor this field may be unset.
        /// </summary>
        protected GeometryType geometry = default(GeometryType);

        /// <summary>
        /// A parameterless constructor is required by XmlSerializer to rebuild the object.
        /// </summary>
        public AttributedGeometry()
        {
        }

        public AttributedGeometry(GeometryType g)
        {
        }

        public AttributedGeometry(GeometryType g , Dictionary<string, object> attributes)
        {
        }

        /// <summary>
        /// Same as the dictionary overload, but takes the attributes as a plain object array.
        /// </summary>
        public AttributedGeometry(GeometryType g, object[] attributes)
        {
        }

        /// <summary>
        /// Explicit, so the attributes are never dropped by an implicit conversion to the bare
        /// geometry.
        /// </summary>
        public static explicit operator GeometryType(AttributedGeometry<GeometryType> g)
        {
            return default(GeometryType);
        }

        public GeometryType Geometry
        {
            get
            {
                return default(GeometryType);
            }
        }

        #region IBasicGeometry Member

        public bool Valid
        {
            get
            {
                return true;
            }
        }

        public void Tessellate(BasicTesselation target)
        {
        }

        /// <summary>
        /// The two overloads differ only in whether zView is passed by value or by ref.
        /// </summary>
        public IBasicGeometry GetOffset(double dist, GarviZo.BasicVector zView)
        {
            return null;
        }

        public IBasicGeometry GetOffset(double dist, ref GarviZo.BasicVector zView)
        {
            return null;
        }

        #endregion

        #region IBasicGeometry Member

        /// <summary>
        /// DebuggerStepThrough makes the debugger step over these pass-through members.
        /// </summary>
        [DebuggerStepThrough()]
        public void AddToBounds(PririRen.BoundingBox b)
        {
        }

        #endregion

        #region IBasicGeometry Member


        [DebuggerStepThrough()]
        public void Transform(ref BasicMatrix m)
        {
        }

        #endregion

        #region IBasicGeometry Member


        [DebuggerStepThrough()]
        public void Reverse()
        {
        }

        #endregion

        #region IBasicGeometry Member


        [DebuggerStepThrough()]
        public BasicPoint ParametricPoint(Unit.TParameter t)
        {
            return default(BasicPoint);
        }

        [DebuggerStepThrough()]
        public BasicVector ParametricVector(Unit.TParameter t)
        {
            return default(BasicVector);
        }

        #endregion

        #region IBasicGeometry Member


        public BasicPoint StartPoint
        {
            get
            {
                return default(BasicPoint);
            }
        }

        public BasicPoint EndPoint
        {
            get
            {
                return default(BasicPoint);
            }
        }

        public BasicVector StartVector
        {
            get
            {
                return default(BasicVector);
            }
        }

        public BasicVector EndVector
        {
            get
            {
                return default(BasicVector);
            }
        }

        #endregion

        /// <summary>
        /// Virtual hook for derived types such as Arc, which overrides it.
        /// </summary>
        protected virtual List<IBasicGeometry> ApplyAttributes(List<IBasicGeometry> pureGeometry)
        {
            return default(List<IBasicGeometry>);
        }

        #region IBasicGeometry Member

        /// <summary>
        /// Splits the geometry either at curve parameters or at given points. Both overloads return
        /// a list of pieces.
        /// </summary>
        public List<IBasicGeometry> Break(List<Unit.TParameter> t)
        {
            return default(List<IBasicGeometry>);
        }

        public List<IBasicGeometry> Break(List<BasicPoint> p)
        {
            return default(List<IBasicGeometry>);
        }

        #endregion

        #region IBasicGeometry Member

        /// <summary>
        /// Not written to XML.
        /// </summary>
        [XmlIgnore()]
        public double Length
        {
            set
            {
            }
            get
            {
                return 0;
            }
        }

        public void GetInfo(ref Dictionary<string, object> info)
        {
        }

        #endregion

        #region IBasicGeometry Member

        /// <summary>
        /// Virtual so that derived types like Arc can return a clone of their own type.
        /// </summary>
        public virtual IBasicGeometry Clone()
        {
            return null;
        }

        #endregion

        #region IBasicGeometry Member

        public bool Render(IGeometryRenderer renderer)
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Helpers for Clone: a copy of the wrapper, and a separate copy of the attribute
        /// dictionary.
        /// </summary>
        protected AttributedGeometry<GeometryType> CloneAttributed()
        {
            return null;
        }

        protected Dictionary<string, object> GetClonedAttributes()
        {
            return null;
        }

        public bool isEqual(AttributedGeometry<GeometryType> g)
        {
            return true;
        }

        public Unit.TParameter GetParameter(ref BasicPoint p, bool clamped)
        {
            return default(Unit.TParameter);
        }

        /// <summary>
        /// GetHashCode and Equals are overridden as a pair. Objects that compare equal must hash
        /// alike, or Dictionary and HashSet lookups fail.
        /// </summary>
        public override int GetHashCode()
        {
            return 0;
        }

        public override bool Equals(object obj)
        {
            return true;
        }

        public override string ToString()
        {
            return null;
        }

        /// <summary>
        /// The binary reader must consume fields in exactly the order BinarySerializeOut writes
        /// them.
        /// </summary>
        public void BinarySerializeIn(System.IO.BinaryReader reader)
        {
        }

        public void BinarySerializeOut(System.IO.BinaryWriter writer)
        {
        }

        /// <summary>
        /// This overload returns the serialized form as a string rather than writing to a stream.
        /// </summary>
        public string BinarySerializeOut()
        {
            return null;
        }
    }
}
