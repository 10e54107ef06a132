namespace ObveRex
{
	/// <summary>
	/// The kinds of primitive an entity can be; the DXF export asks for them.
	/// </summary>
	public enum EntityPrimitive
	{
		Point
	}

	public interface IEntity
	{
		EntityPrimitive Primitive { get; }
	}

	/// <summary>
	/// A point entity; PrimitiveInterface holds what its import recorded. Like Rectangle, inside
	/// namespace ObveRex this type hides System.Drawing.Point.
	/// </summary>
	public class Point
	{
		public object PrimitiveInterface { get; set; }
	}

	/// <summary>
	/// Geometry drawn with a pen of its own.
	/// </summary>
	public class enhancedGeometry
	{
		public System.Drawing.Pen Pen { get; set; }
	}
}
