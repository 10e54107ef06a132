/*
 * Wraps one geometry value together with an attribute map and forwards the IBasicGeometry calls to
 * it. Calls that create new geometry, namely GetOffset and both Break overloads, pass their
 * results through the virtual ApplyAttributes. Each piece of the wrapped type therefore comes back
 * wrapped with its own copy of the attributes. Clone copies both geometry and attributes, and
 * equality needs equal geometry and equal attributes, while the hash uses the geometry alone.
 * Render applies a colour attribute before drawing, and binary capture covers only the geometry.
 */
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
    [Serializable()]
    public class AttributedGeometry<GeometryType>: AbstractGeometryAttributeProvider,IBasicGeometry,ITestCaptureSupport where GeometryType: ITestCaptureSupport, IBasicGeometry
    {
        /// <summary>
        /// For a reference type this stays null after the parameterless constructor, and Valid then
        /// reports false.
        /// </summary>
        protected GeometryType geometry = default(GeometryType);

        public AttributedGeometry()
        {
        }

        public AttributedGeometry(GeometryType g)
        {
            geometry = g;
        }

        public AttributedGeometry(GeometryType g , Dictionary<string, object> attributes)
        {
            geometry = g;
            // Goes through the Attributes setter, which copies the dictionary; a null dictionary
            // leaves an empty map.
            Attributes = attributes;
        }

        /// <summary>
        /// A copy of another attributed geometry, with its own copy of the attributes.
        /// </summary>
        public AttributedGeometry(AttributedGeometry<GeometryType> g)
            : this(g.geometry, new Dictionary<string, object>(g.Attributes))
        {
        }

        public AttributedGeometry(GeometryType g, object[] attributes)
        {
            // The array holds keys and values in turn: key, value, key, value.
            geometry = g;
            // A trailing key without a value is skipped: five elements give the pairs 0–1 and 2–3,
            // and element 4 is dropped. Keys must be strings or the cast throws
            // InvalidCastException.
            for (int i = 0; i + 1 < attributes.Length; i += 2)
                this[(string)attributes[i]] = attributes[i + 1];
        }

        public static explicit operator GeometryType(AttributedGeometry<GeometryType> g)
        {
            return g.geometry;
        }

        public GeometryType Geometry
        {
            get
            {
                return geometry;
            }
        }

        #region IBasicGeometry Member

        public bool Valid
        {
            get
            {
                return geometry != null && geometry.Valid;
            }
        }

        public void Tessellate(BasicTesselation target)
        {
            geometry.Tessellate(target);
        }

        public IBasicGeometry GetOffset(double dist, GarviZo.BasicVector zView)
        {
            // The by-value overload hands its own parameter variable to the ref overload, so the
            // caller's variable is never replaced.
            return GetOffset(dist, ref zView);
        }

        public IBasicGeometry GetOffset(double dist, ref GarviZo.BasicVector zView)
        {
            // The single offset is put in a list only to reuse ApplyAttributes, whose ConvertAll
            // keeps count and order. Element 0 is that offset, wrapped if it is a GeometryType.
            return ApplyAttributes(new List<IBasicGeometry> { geometry.GetOffset(dist, ref zView) })[0];
        }

        #endregion

        #region IBasicGeometry Member

        [DebuggerStepThrough()]
        public void AddToBounds(PririRen.BoundingBox b)
        {
            geometry.AddToBounds(b);
        }

        #endregion

        #region IBasicGeometry Member


        [DebuggerStepThrough()]
        public void Transform(ref BasicMatrix m)
        {
            geometry.Transform(ref m);
        }

        #endregion

        #region IBasicGeometry Member


        [DebuggerStepThrough()]
        public void Reverse()
        {
            geometry.Reverse();
        }

        #endregion

        #region IBasicGeometry Member


        [DebuggerStepThrough()]
        public BasicPoint ParametricPoint(Unit.TParameter t)
        {
            return geometry.ParametricPoint(t);
        }

        [DebuggerStepThrough()]
        public BasicVector ParametricVector(Unit.TParameter t)
        {
            return geometry.ParametricVector(t);
        }

        #endregion

        #region IBasicGeometry Member


        public BasicPoint StartPoint
        {
            get
            {
                return geometry.StartPoint;
            }
        }

        public BasicPoint EndPoint
        {
            get
            {
                return geometry.EndPoint;
            }
        }

        public BasicVector StartVector
        {
            get
            {
                return geometry.StartVector;
            }
        }

        public BasicVector EndVector
        {
            get
            {
                return geometry.EndVector;
            }
        }

        #endregion

        /// <summary>
        /// Null entries fail the type test and pass through as null. Subclasses override this so
        /// the pieces come back as their own class.
        /// </summary>
        protected virtual List<IBasicGeometry> ApplyAttributes(List<IBasicGeometry> pureGeometry)
        {
            // Each piece of this geometry's type gets a copy of the attributes; other pieces stay bare.
            return pureGeometry.ConvertAll(g => g is GeometryType ? new AttributedGeometry<GeometryType>((GeometryType)g, GetClonedAttributes()) : g);
        }

        #region IBasicGeometry Member

        public List<IBasicGeometry> Break(List<Unit.TParameter> t)
        {
            return ApplyAttributes(geometry.Break(t));
        }

        public List<IBasicGeometry> Break(List<BasicPoint> p)
        {
            return ApplyAttributes(geometry.Break(p));
        }

        #endregion

        #region IBasicGeometry Member

        [XmlIgnore()]
        public double Length
        {
            set
            {
                geometry.Length = value;
            }
            get
            {
                return geometry.Length;
            }
        }

        public void GetInfo(ref Dictionary<string, object> info)
        {
            geometry.GetInfo(ref info);
            // Attribute entries are written after the geometry's own info, so on a shared key the
            // attribute value wins.
            foreach (KeyValuePair<string, object> attribute in Attributes)
                info[attribute.Key] = attribute.Value;
        }

        #endregion

        #region IBasicGeometry Member

        public virtual IBasicGeometry Clone()
        {
            // Arc overrides this to return an Arc.
            return CloneAttributed();
        }

        #endregion

        #region IBasicGeometry Member

        public bool Render(IGeometryRenderer renderer)
        {
            // Only a System.Drawing.Color value sets the colour; anything else leaves the
            // renderer's current colour in place. The bare geometry is rendered, not this wrapper.
            object color = this[StandardAttributes.Color];
            if (color is System.Drawing.Color)
                renderer.SetColor((System.Drawing.Color)color);
            return renderer.Render(geometry);
        }

        #endregion

        protected AttributedGeometry<GeometryType> CloneAttributed()
        {
            // The attribute dictionary is new, but its values are the same objects as in the
            // source.
            return new AttributedGeometry<GeometryType>((GeometryType)geometry.Clone(), GetClonedAttributes());
        }

        protected Dictionary<string, object> GetClonedAttributes()
        {
            return new Dictionary<string, object>(Attributes);
        }

        public bool isEqual(AttributedGeometry<GeometryType> g)
        {
            // Equal counts, plus every key here found in the other map with an equal value, mean
            // both maps hold the same keys; {a=1} against {a=1, b=2} fails on the count. Values
            // compare with object.Equals, so a boxed int 1 differs from a boxed double 1.0.
            if (g == null || !Equals(geometry, g.geometry) || Attributes.Count != g.Attributes.Count)
                return false;
            foreach (KeyValuePair<string, object> attribute in Attributes)
            {
                object other;
                if (!g.Attributes.TryGetValue(attribute.Key, out other) || !Equals(attribute.Value, other))
                    return false;
            }
            return true;
        }

        public Unit.TParameter GetParameter(ref BasicPoint p, bool clamped)
        {
            return geometry.GetParameter(ref p, clamped);
        }

        public override int GetHashCode()
        {
            // Attributes are left out, so wrappers that differ only in attributes share a hash,
            // and Equals still tells them apart.
            return geometry == null ? 0 : geometry.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return isEqual(obj as AttributedGeometry<GeometryType>);
        }

        public override string ToString()
        {
            // SerializedAttributes is used so that printing never creates the dictionary; a null
            // one prints as empty text.
            return string.Format("{0} {1}", geometry, SerializedAttributes);
        }

        public void BinarySerializeIn(System.IO.BinaryReader reader)
        {
            // The geometry is captured; the attributes are not.
            geometry.BinarySerializeIn(reader);
        }

        public void BinarySerializeOut(System.IO.BinaryWriter writer)
        {
            geometry.BinarySerializeOut(writer);
        }

        public string BinarySerializeOut()
        {
            return TestCaptureHelpers.CaptureCRC(this);
        }
    }
}
