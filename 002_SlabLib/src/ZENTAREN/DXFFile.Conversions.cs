using System;
using System.Collections.Generic;
using GarviZo;
using GarviZo.Unit;
using ObveRex;
using PririRen;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Math;

namespace ZENTAREN
{
	/// <summary>
	/// Receives each entity that DXFFile.Read finds in the file.
	/// </summary>
	public delegate void GeometryDelegate(DxfEntity entity);

	/// <summary>
	/// Receives the text and place of each comment or note (MTEXT) that DXFFile.Read finds.
	/// </summary>
	public delegate void DataDelegate(string text, BasicPoint location);

	public partial class DXFFile
	{
		/// <summary>
		/// The entities of the file being written or read; null before InitWrite or Read.
		/// </summary>
		public List<DxfEntity> Objects
		{
			get { return _file?.Entities; }
			set
			{
				if (value != _file.Entities)
				{
					_file.Entities.Clear();
					_file.Entities.AddRange(value);
				}
			}
		}

		/// <summary>
		/// The colour as a true colour (no colour, Color.Empty, gives black: callers that mean
		/// "by layer" say so themselves).
		/// </summary>
		EntityColor Convert(System.Drawing.Color color)
		{
			return EntityColor.CreateFromRgb(color.R, color.G, color.B);
		}

		internal static Point2D ConvertBasicPoint2D(BasicPoint p)
		{
			return new Point2D(p.x, p.y);
		}

		/// <summary>
		/// Runs after the geometry handlers for each entity read: hands the text of comments and
		/// notes to the data handlers.
		/// </summary>
		void GeometryCollection(DxfEntity entity)
		{
			DxfMText text = entity as DxfMText;
			if (text != null && _dataDelegate != null)
				_dataDelegate(text.Text, new BasicPoint(text.Position.X, text.Position.Y));
		}
	}

	/// <summary>
	/// The DXF form of the geometry DXFFile writes.
	/// </summary>
	public static class DXFConversions
	{
		/// <summary>
		/// A line, an arc (counterclockwise, as DXF draws arcs) or an outline of lines and arcs (a
		/// polyline whose arcs are bulges); null for geometry DXF is not written for.
		/// </summary>
		public static DxfEntity ToDXFEntity(this IBasicGeometry geometry)
		{
			geometry = Unwrap(geometry);
			if (geometry is BasicLine)
			{
				BasicLine line = (BasicLine)geometry;
				return new DxfLine(DXFFile.ConvertBasicPoint2D(line.start), DXFFile.ConvertBasicPoint2D(line.end));
			}
			if (geometry is BasicArc)
			{
				BasicArc arc = (BasicArc)geometry;
				double start = Angle(arc.center, arc.start), end = Angle(arc.center, arc.end);
				return arc.normal.z < 0 ? new DxfArc(DXFFile.ConvertBasicPoint2D(arc.center), arc.Radius, end, start)
					: new DxfArc(DXFFile.ConvertBasicPoint2D(arc.center), arc.Radius, start, end);
			}
			CompositeGeometry outline = geometry as CompositeGeometry;
			if (outline == null || outline.Count == 0)
				return null;
			DxfLwPolyline polyline = new DxfLwPolyline();
			outline.ForEach(part => polyline.Vertices.Add(new DxfVertex2D(DXFFile.ConvertBasicPoint2D(part.StartPoint), Bulge(Unwrap(part)))));
			polyline.Closed = outline.StartPoint.Distance(outline.EndPoint) <= GlobalArguments.Epsilon;
			if (!polyline.Closed)
				polyline.Vertices.Add(new DxfVertex2D(DXFFile.ConvertBasicPoint2D(outline.EndPoint)));
			return polyline;
		}

		public static GeometryPainter2d ToGeometryPainter2d(this IBasicGeometry geometry)
		{
			return new GeometryPainter2d { Point = geometry.StartPoint };
		}

		/// <summary>
		/// A length in millimetres.
		/// </summary>
		public static Millimeter ToM(this int value)
		{
			return new Millimeter(value);
		}

		public static Millimeter ToM(this double value)
		{
			return new Millimeter(value);
		}

		static IBasicGeometry Unwrap(IBasicGeometry geometry)
		{
			if (geometry is AttributedGeometry<BasicLine>)
				return ((AttributedGeometry<BasicLine>)geometry).Geometry;
			if (geometry is AttributedGeometry<BasicArc>)
				return ((AttributedGeometry<BasicArc>)geometry).Geometry;
			return geometry;
		}

		/// <summary>
		/// Degrees counterclockwise from the X axis, in [0, 360).
		/// </summary>
		static double Angle(BasicPoint center, BasicPoint p)
		{
			double a = System.Math.Atan2(p.y - center.y, p.x - center.x) * 180 / System.Math.PI;
			return a < 0 ? a + 360 : a;
		}

		/// <summary>
		/// Tangent of a quarter of an arc's sweep, negative for a clockwise arc; 0 for a line.
		/// </summary>
		static double Bulge(IBasicGeometry part)
		{
			if (!(part is BasicArc))
				return 0;
			BasicArc arc = (BasicArc)part;
			double bulge = System.Math.Tan(arc.Sweep().angle * System.Math.PI / 180 / 4);
			return arc.normal.z < 0 ? -bulge : bulge;
		}
	}

	/// <summary>
	/// Where a geometry is drawn on the sheet.
	/// </summary>
	public class GeometryPainter2d
	{
		public BasicPoint Point { get; set; }
	}
}
