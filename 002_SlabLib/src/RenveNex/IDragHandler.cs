using System.Drawing;

namespace RenveNex
{
	/// <summary>
	/// Receives a drag from one point to another
	/// </summary>
	internal interface IDragHandler
	{
		/// <summary>
		/// p0 is where the drag began and p1 where it is now.
		/// </summary>
		void Drag(Point p0, Point p1);
	}
}
