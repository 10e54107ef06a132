// Stand-in for the WW.Cad DXF model (not served by any registry): the header, layer table,
// colours and entities the project uses. Each entity writes and reads its own DXF group codes;
// DxfIO.cs holds the ASCII DXF writer and reader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using WW.Math;

namespace WW.Math
{
	public struct Vector3D
	{
		public double X, Y, Z;

		public Vector3D(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>The default extrusion direction of an entity.</summary>
		public static readonly Vector3D ZAxis = new Vector3D(0, 0, 1);
	}

	public struct Point2D
	{
		public double X, Y;

		public Point2D(double x, double y)
		{
			X = x;
			Y = y;
		}
	}
}

namespace WW.Cad.Model
{
	public enum DxfVersion { Dxf12, Dxf13, Dxf14 }

	public class DxfHeader
	{
		public DxfVersion AcadVersion { get; set; } = DxfVersion.Dxf14;
	}

	/// <summary>
	/// A colour as DXF holds it: an AutoCAD colour index (group 62; 256 means "by layer") or a
	/// true colour (group 420, 0xRRGGBB).
	/// </summary>
	public struct EntityColor
	{
		internal readonly int Value;
		internal readonly bool IsRgb;

		EntityColor(int value, bool isRgb)
		{
			Value = value;
			IsRgb = isRgb;
		}

		public static EntityColor CreateFromColorIndex(short index)
		{
			return new EntityColor(index, false);
		}

		public static EntityColor CreateFromRgb(byte r, byte g, byte b)
		{
			return new EntityColor(r << 16 | g << 8 | b, true);
		}

		internal int GroupCode { get { return IsRgb ? 420 : 62; } }

		/// <summary>The colour of a group 62 (index; a negative index marks a layer that is off) or 420.</summary>
		internal static EntityColor FromGroup(int code, string value)
		{
			int v = int.Parse(value.Trim(), CultureInfo.InvariantCulture);
			return code == 420 ? new EntityColor(v & 0xFFFFFF, true) : new EntityColor(System.Math.Abs(v), false);
		}

		public override string ToString()
		{
			return IsRgb ? "#" + Value.ToString("X6") : "index " + Value;
		}
	}

	public static class EntityColors
	{
		public static readonly EntityColor ByLayer = EntityColor.CreateFromColorIndex(256);
	}

	public class DxfModel
	{
		public DxfHeader Header { get; } = new DxfHeader();
		public DxfLayerCollection Layers { get; } = new DxfLayerCollection();
		public DxfEntityCollection Entities { get; } = new DxfEntityCollection();
	}
}

namespace WW.Cad.Model.Tables
{
	public class DxfLayer
	{
		public DxfLayer(string name)
		{
			Name = name;
		}

		public string Name { get; set; }
		public EntityColor Color { get; set; } = EntityColor.CreateFromColorIndex(7);
	}

	/// <summary>
	/// The layer table: one layer per name (names compare without case, as in DXF). Adding a layer
	/// under a name already held replaces that layer.
	/// </summary>
	public class DxfLayerCollection : IEnumerable<DxfLayer>
	{
		readonly List<DxfLayer> layers = new List<DxfLayer>();

		public void Add(DxfLayer layer)
		{
			int i = IndexOf(layer.Name);
			if (i < 0)
				layers.Add(layer);
			else
				layers[i] = layer;
		}

		public bool Contains(string name)
		{
			return IndexOf(name) >= 0;
		}

		public DxfLayer this[string name]
		{
			get
			{
				int i = IndexOf(name);
				return i < 0 ? null : layers[i];
			}
		}

		int IndexOf(string name)
		{
			return layers.FindIndex(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public IEnumerator<DxfLayer> GetEnumerator()
		{
			return layers.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}

namespace WW.Cad.Model.Entities
{
	public enum AttachmentPoint { TopLeft = 1, BottomLeft = 7 }

	public class DxfEntityCollection : List<DxfEntity>
	{
	}

	public abstract class DxfEntity
	{
		public abstract string DxfName { get; }
		public DxfLayer Layer { get; set; }
		public EntityColor Color { get; set; } = EntityColors.ByLayer;
		public Vector3D ZAxis { get; set; } = Vector3D.ZAxis;

		/// <summary>The extrusion direction (groups 210-230), the same as ZAxis.</summary>
		public Vector3D Extrusion
		{
			get { return ZAxis; }
			set { ZAxis = value; }
		}

		/// <summary>The bulge of the segments (0 = straight); only polylines write it.</summary>
		public virtual double Bulge { get; set; }

		internal void Write(DxfGroupWriter w)
		{
			w.Put(0, DxfName);
			w.Put(100, "AcDbEntity");
			w.Put(8, Layer == null ? "0" : Layer.Name);
			w.Put(Color.GroupCode, Color.Value);
			WriteGroups(w);
		}

		/// <summary>The entity's own groups, from its subclass marker (group 100) on.</summary>
		internal abstract void WriteGroups(DxfGroupWriter w);

		internal void WriteExtrusion(DxfGroupWriter w)
		{
			if (!ZAxis.Equals(Vector3D.ZAxis))
			{
				w.Put(210, ZAxis.X);
				w.Put(220, ZAxis.Y);
				w.Put(230, ZAxis.Z);
			}
		}

		/// <summary>Takes one of the entity's own groups (the reader handles layer, colour and extrusion).</summary>
		internal abstract void ReadGroup(int code, string value);

		internal static double Number(string value)
		{
			return double.Parse(value.Trim(), CultureInfo.InvariantCulture);
		}

		/// <summary>The point with its X (group pointCode) or Y (group pointCode + 10) set from a group.</summary>
		internal static Point2D ReadPoint(Point2D p, int pointCode, int code, string value)
		{
			if (code == pointCode)
				p.X = Number(value);
			else if (code == pointCode + 10)
				p.Y = Number(value);
			return p;
		}
	}

	public abstract class DxfEntityWithLevel : DxfEntity
	{
		/// <summary>The elevation (group 38).</summary>
		public double Level { get; set; }
	}

	public class DxfLine : DxfEntity
	{
		public DxfLine()
		{
		}

		public DxfLine(Point2D start, Point2D end)
		{
			Start = start;
			End = end;
		}

		public Point2D Start { get; set; }
		public Point2D End { get; set; }
		public override string DxfName { get { return "LINE"; } }

		internal override void WriteGroups(DxfGroupWriter w)
		{
			w.Put(100, "AcDbLine");
			WriteExtrusion(w);
			w.Put(10, Start);
			w.Put(11, End);
		}

		internal override void ReadGroup(int code, string value)
		{
			Start = ReadPoint(Start, 10, code, value);
			End = ReadPoint(End, 11, code, value);
		}
	}

	public class DxfCircle : DxfEntity
	{
		public DxfCircle()
		{
		}

		public DxfCircle(Point2D center)
		{
			Center = center;
		}

		public Point2D Center { get; set; }
		public double Radius { get; set; }
		public override string DxfName { get { return "CIRCLE"; } }

		internal override void WriteGroups(DxfGroupWriter w)
		{
			w.Put(100, "AcDbCircle");
			WriteExtrusion(w);
			w.Put(10, Center);
			w.Put(40, Radius);
		}

		internal override void ReadGroup(int code, string value)
		{
			Center = ReadPoint(Center, 10, code, value);
			if (code == 40)
				Radius = Number(value);
		}
	}

	/// <summary>A circle arc, counterclockwise from StartAngle to EndAngle (degrees).</summary>
	public class DxfArc : DxfCircle
	{
		public DxfArc()
		{
		}

		public DxfArc(Point2D center, double radius, double startAngle, double endAngle)
			: base(center)
		{
			Radius = radius;
			StartAngle = startAngle;
			EndAngle = endAngle;
		}

		public double StartAngle { get; set; }
		public double EndAngle { get; set; }
		public override string DxfName { get { return "ARC"; } }

		internal override void WriteGroups(DxfGroupWriter w)
		{
			base.WriteGroups(w);
			w.Put(100, "AcDbArc");
			w.Put(50, StartAngle);
			w.Put(51, EndAngle);
		}

		internal override void ReadGroup(int code, string value)
		{
			base.ReadGroup(code, value);
			if (code == 50)
				StartAngle = Number(value);
			else if (code == 51)
				EndAngle = Number(value);
		}
	}

	/// <summary>A one-line text (the project only names the type).</summary>
	public class DxfText : DxfEntity
	{
		public override string DxfName { get { return "TEXT"; } }

		internal override void WriteGroups(DxfGroupWriter w)
		{
		}

		internal override void ReadGroup(int code, string value)
		{
		}
	}

	/// <summary>A text of several lines; DXF marks a line break with \P.</summary>
	public class DxfMText : DxfEntity
	{
		public DxfMText()
		{
		}

		public DxfMText(Point2D position)
		{
			Position = position;
		}

		public Point2D Position { get; set; }
		public double Height { get; set; } = 1;
		public string Text { get; set; } = "";
		public AttachmentPoint AttachmentPoint { get; set; } = AttachmentPoint.TopLeft;
		public override string DxfName { get { return "MTEXT"; } }

		internal override void WriteGroups(DxfGroupWriter w)
		{
			w.Put(100, "AcDbMText");
			WriteExtrusion(w);
			w.Put(10, Position);
			w.Put(40, Height);
			w.Put(71, (int)AttachmentPoint);
			w.Put(1, Text.Replace("\r\n", "\n").Replace("\n", "\\P"));
		}

		internal override void ReadGroup(int code, string value)
		{
			Position = ReadPoint(Position, 10, code, value);
			if (code == 40)
				Height = Number(value);
			else if (code == 71)
				AttachmentPoint = (AttachmentPoint)(int)Number(value);
			else if (code == 1)
				Text = value.Replace("\\P", "\n");
		}
	}

	public class DxfVertex2D
	{
		public DxfVertex2D(Point2D position, double bulge = 0)
		{
			Position = position;
			Bulge = bulge;
		}

		public Point2D Position { get; set; }

		/// <summary>Tangent of a quarter of the included angle of the arc to the next vertex; negative clockwise.</summary>
		public double Bulge { get; set; }

		internal void Write(DxfGroupWriter w)
		{
			w.Put(10, Position.X);
			w.Put(20, Position.Y);
			if (Bulge != 0)
				w.Put(42, Bulge);
		}

		internal void ReadGroup(int code, string value)
		{
			Position = DxfEntity.ReadPoint(Position, 10, code, value);
			if (code == 42)
				Bulge = DxfEntity.Number(value);
		}
	}

	public interface IVertex2DCollection : IList<DxfVertex2D>
	{
	}

	public class DxfVertex2DCollection : List<DxfVertex2D>, IVertex2DCollection
	{
	}

	/// <summary>A light-weight polyline (LWPOLYLINE): vertices with bulges, open or closed.</summary>
	public class DxfLwPolyline : DxfEntityWithLevel
	{
		public DxfLwPolyline(params Point2D[] vertices)
		{
			foreach (Point2D p in vertices)
				Vertices.Add(new DxfVertex2D(p));
		}

		public DxfVertex2DCollection Vertices { get; } = new DxfVertex2DCollection();
		public bool Closed { get; set; }
		public override string DxfName { get { return "LWPOLYLINE"; } }

		/// <summary>Setting it sets the bulge of every vertex.</summary>
		public override double Bulge
		{
			set { Vertices.ForEach(v => v.Bulge = value); }
		}

		internal override void WriteGroups(DxfGroupWriter w)
		{
			w.Put(100, "AcDbPolyline");
			WriteExtrusion(w);
			w.Put(90, Vertices.Count);
			w.Put(70, Closed ? 1 : 0);
			if (Level != 0)
				w.Put(38, Level);
			Vertices.ForEach(v => v.Write(w));
		}

		internal override void ReadGroup(int code, string value)
		{
			if (code == 10)
				Vertices.Add(new DxfVertex2D(new Point2D()));
			if (code == 10 || code == 20 || code == 42)
				Vertices[Vertices.Count - 1].ReadGroup(code, value);
			else if (code == 70)
				Closed = ((int)Number(value) & 1) != 0;
			else if (code == 38)
				Level = Number(value);
		}
	}

	/// <summary>A 2-D polyline (the project only reads its vertices' type).</summary>
	public class DxfPolyline2D : DxfEntity
	{
		public DxfVertex2DCollection Vertices { get; } = new DxfVertex2DCollection();
		public override string DxfName { get { return "POLYLINE"; } }

		internal override void WriteGroups(DxfGroupWriter w)
		{
		}

		internal override void ReadGroup(int code, string value)
		{
		}
	}
}
