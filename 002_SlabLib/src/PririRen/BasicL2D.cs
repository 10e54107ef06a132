using GarviZo;

namespace PririRen
{
	/// <summary>
	/// An L-shaped area in the plane, drawn as its two arms: from the corner to the end of the
	/// horizontal arm and from the corner to the end of the vertical arm.
	/// </summary>
	public class BasicL2D
	{
		/// <summary>
		/// The part of the shape that a pointer is over.
		/// </summary>
		public enum L2DHit
		{
			NONE,
			CORNER,
			HORIZONTAL_END,
			VERTICAL_END,
			ARM
		}

		public BasicPoint Corner;
		public BasicPoint HorizontalEnd;
		public BasicPoint VerticalEnd;

		public BasicL2D()
		{
		}

		public BasicL2D(BasicPoint corner, BasicPoint horizontalEnd, BasicPoint verticalEnd)
		{
			Corner = corner;
			HorizontalEnd = horizontalEnd;
			VerticalEnd = verticalEnd;
		}

		/// <summary>
		/// The handle within tolerance of the point (corner first), else ARM when an arm is,
		/// else NONE.
		/// </summary>
		public L2DHit HitTest(BasicPoint location, double tolerance)
		{
			if (Corner.Distance(location) <= tolerance)
				return L2DHit.CORNER;
			if (HorizontalEnd.Distance(location) <= tolerance)
				return L2DHit.HORIZONTAL_END;
			if (VerticalEnd.Distance(location) <= tolerance)
				return L2DHit.VERTICAL_END;
			if (SegmentDistance(Corner, HorizontalEnd, location) <= tolerance || SegmentDistance(Corner, VerticalEnd, location) <= tolerance)
				return L2DHit.ARM;
			return L2DHit.NONE;
		}

		/// <summary>
		/// A copy with the part hit moved by (dx, dy): an end alone, or the whole shape for the
		/// corner or an arm.
		/// </summary>
		public BasicL2D Moved(L2DHit hit, double dx, double dy)
		{
			BasicPoint delta = new BasicPoint(dx, dy);
			BasicL2D moved = new BasicL2D(Corner, HorizontalEnd, VerticalEnd);
			if (hit == L2DHit.HORIZONTAL_END)
				moved.HorizontalEnd = HorizontalEnd + delta;
			else if (hit == L2DHit.VERTICAL_END)
				moved.VerticalEnd = VerticalEnd + delta;
			else if (hit != L2DHit.NONE)
				moved = new BasicL2D(Corner + delta, HorizontalEnd + delta, VerticalEnd + delta);
			return moved;
		}

		static double SegmentDistance(BasicPoint a, BasicPoint b, BasicPoint p)
		{
			double dx = b.x - a.x, dy = b.y - a.y, lengthSquared = dx * dx + dy * dy;
			double t = lengthSquared == 0 ? 0 : System.Math.Max(0, System.Math.Min(1, ((p.x - a.x) * dx + (p.y - a.y) * dy) / lengthSquared));
			return p.Distance(new BasicPoint(a.x + t * dx, a.y + t * dy, a.z));
		}
	}
}
