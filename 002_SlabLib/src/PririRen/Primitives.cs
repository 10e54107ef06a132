using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using GarviZo;
using Unit = GarviZo.Unit;

namespace PririRen
{
	#region Structs

	/// <summary>
	/// Represents both the bottom and top contours for a wall
	/// </summary>
	public struct BasicRail
	{
		/// <summary>
		/// Bottom contour
		/// </summary>
		public BasicLineOrArc bottom;

		/// <summary>
		/// Top contour
		/// </summary>
		public BasicLineOrArc top;
	}

	/// <summary>
	/// Explicit layout overlays line and arc at offset 4, so only one of them is meaningful at a
	/// time and isArc says which; writing one view overwrites the other. start and end overlap the
	/// first bytes of both views, so they hold the common endpoints only if line and arc begin with
	/// their start and end points at those offsets. The offset of end (28) assumes a BasicPoint
	/// occupies 24 bytes, for example three doubles; if BasicPoint changes size these offsets must
	/// change with it.
	/// </summary>
	[StructLayout(LayoutKind.Explicit)]
	public struct BasicLineOrArc
	{
		/// <summary>
		/// Indicator
		/// </summary>
		[FieldOffset(0)]
		public bool isArc;	
		
		/// <summary>
		/// Common data
		/// </summary>
		[FieldOffset(4)]
		public BasicPoint start;
		
		/// <summary>
		/// Common data
		/// </summary>
		[FieldOffset(28)]
		public BasicPoint end;

		/// <summary>
		/// Line data
		/// </summary>
		[FieldOffset(4)]
		public BasicLine line;

		/// <summary>
		/// Arc data
		/// </summary>
		[FieldOffset(4)]
		public BasicArc arc;
	}

	#endregion

	#region Interfaces

	/// <summary>
	/// Describes a generic geometric entity
	/// </summary>
	public interface IBasicGeometry
	{
		/// <summary>
		/// Tessellation function for use with Tess.DLL
		/// </summary>
		/// <param name="target">Tessellation</param>
		void Tessellate(BasicTesselation target);

		/// <summary>
		/// Produces an offset entity of the specified signed distance
		/// </summary>
		/// <param name="dist">offset distance</param>
		/// <param name="zView">OUT: suitable view normal derived from entity context</param>
		/// <returns>Offset object</returns>
		IBasicGeometry GetOffset(double dist, ref BasicVector zView);

		/// <summary>
		/// Get the bounding box for the geometry
		/// </summary>
		/// <param name="b">Bounds record that should be modified to contain the geometry</param>
		void AddToBounds(BoundingBox b);

		/// <summary>
		/// Transform the geometry by a matrix
		/// </summary>
		/// <param name="m">Matrix</param>
		void Transform(ref BasicMatrix m);

		/// <summary>
		/// Reverse the geometry
		/// </summary>
		void Reverse();

		/// <summary>
		/// Create a clone of the geometry
		/// </summary>
		/// <returns>A clone of the geometry</returns>
		IBasicGeometry Clone();

		/// <summary>
		/// Given a parameter, return a point in 3-d space (note a point relative to the context of the geometry).
		/// Useful for breaking and rendering
		/// </summary>
		/// <param name="t">parameter</param>
		/// <returns>Point in 3-d space</returns>
		BasicPoint ParametricPoint (Unit.TParameter t);

		/// <summary>
		/// Get the vector from the start of the entity to the location of the specified parameter. Useful for intersecting
		/// </summary>
		/// <param name="t">Parameter</param>
		/// <returns>Vector to parametric location</returns>
		BasicVector ParametricVector(Unit.TParameter t);

		/// <summary>
		/// Given a point, locate and return the associated parameter value
		/// </summary>
		/// <param name="p">Point</param>
		/// <param name="clamped">If true, return a parameter clamped to the range [0,1]</param>
		/// <returns>Parameter that corresponds to the supplied point on the entity</returns>
		Unit.TParameter GetParameter(ref BasicPoint p, bool clamped);

		/// <summary>
		/// Point corresponding to the start of the geometry
		/// </summary>
		BasicPoint StartPoint { get; }

		/// <summary>
		/// Point corresponding to the end of the geometry
		/// </summary>
		BasicPoint EndPoint { get; }

		/// <summary>
		/// Vector corresponding the tangent at the start of the geometry
		/// </summary>
		BasicVector StartVector { get; }

		/// <summary>
		/// Vector corresponding the tangent at the end of the geometry
		/// </summary>
		BasicVector EndVector { get; }

		/// <summary>
		/// Length of the geometry entity
		/// </summary>
		double Length { get; set; }

		/// <summary>
		/// Returns true only if the geometry is internally valid
		/// </summary>
		bool Valid { get; }

		/// <summary>
		/// Break the geometry into a geometry list by cutting at specified parametric locations
		/// </summary>
		/// <param name="t">Break parameters</param>
		/// <returns>Broken geometry list</returns>
		List<IBasicGeometry> Break(List<Unit.TParameter> t);

		/// <summary>
		/// Break the geometry into a geometry list by cutting at parametric locations corresponding to break points
		/// </summary>
		/// <param name="p">Break points locations</param>
		/// <returns>Broken geometry list</returns>
		List<IBasicGeometry> Break(List<BasicPoint> p);

		/// <summary>
		/// Returns a multi-key info list describing the geometry for status bar,etc
		/// </summary>
		/// <param name="info">Info list in/out</param>
		void GetInfo(ref Dictionary<string, object> info);
	}

	/// <summary>
	/// Describes a generic line entity intended to be derived from when making geometry
	/// </summary>
	public interface IBasicLine : IBasicGeometry
	{
		/// <summary>
		/// Start point
		/// </summary>
		BasicPoint StartPoint { get; set; }

		/// <summary>
		/// End point
		/// </summary>
		BasicPoint EndPoint { get; set; }
	}

	/// <summary>
	/// Describes a generic arc entity intended to be derived from when making geometry
	/// </summary>
	public interface IBasicArc : IBasicGeometry
	{
		/// <summary>
		/// center of the circle that contains the arc
		/// </summary>
		[XmlElement("center")]
		BasicPoint Center
		{
			// Center is read-only here, so callers holding only IBasicArc cannot move the arc
			// through this interface.
			get;
		}

		/// <summary>
		/// normal vector of the circle that contains the arc
		/// </summary>
		[XmlElement("normal")]
		BasicVector Normal
		{
			// Normal fixes which way the sweep turns: counterclockwise, and so positive Sweep, is
			// judged looking against this vector.
			get;
		}

		/// <summary>
		/// the signed sweep angle of the arc, where a counterclockwise arc
		/// has a positive measure
		/// </summary>
		/// <returns>The sweep</returns>
		Unit.Degree Sweep();

		/// <summary>
		/// Test if a specified point should appear to be contained in the sweep associated with the arc. Note that
		/// it is not required to be ON the arc, but dictated by the location of the point in angular space
		/// </summary>
		/// <param name="p">point to test</param>
		/// <returns>true if point is within arc sweep</returns>
		bool PointInSweep(BasicPoint p);

		/// <summary>
		/// Return a point on the arc using the supplied angle
		/// </summary>
		/// <param name="angle">Angle away from start</param>
		/// <param name="restrict">If true, restrict angle values to the sweep of the arc</param>
		/// <returns>Corresponding point</returns>
		BasicPoint GetPoint(Unit.Degree angle, bool restrict);

		/// <summary>
		/// Return the angle associated with the specified point on the arc
		/// </summary>
		/// <param name="target">Point location</param>
		/// <returns>Associated angle</returns>
		Unit.Degree GetAngle(ref BasicPoint target);

		/// <summary>
		/// Return the angle corresponding to the start of the geometry
		/// </summary>
		/// <returns>The angle</returns>
		Unit.Degree StartAngle();

		/// <summary>
		/// Return the angle corresponding to the end of the geometry
		/// </summary>
		/// <returns>The angle</returns>
		Unit.Degree EndAngle();

		/// <summary>
		/// Return the radius
		/// </summary>
		[XmlIgnore]
		double Radius
		{
			// XmlIgnore keeps Radius out of XML, so a serialized arc carries only its center,
			// normal and endpoints and the radius has to come from them.
			get;
		}
	}

	#endregion
}
