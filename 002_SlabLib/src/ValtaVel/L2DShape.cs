using System;
using GarviZo;
using PririRen;
using Math = System.Math;

namespace ValtaVel
{
    /// <summary>
    /// The outline and handles of an L2D as the L2D layer draws and drags it. Unturned, the L
    /// fills an A wide, B high box around its centre: its leg C wide runs along the bottom, its
    /// leg D wide up the left side. Rotation (degrees) turns it about the centre. Handles: the
    /// end of each leg and the inner corner.
    /// </summary>
    public static class L2DShape
    {
        static BasicPoint ToWorld(BasicL2D l, double x, double y)
        {
            double r = l.Rotation * Math.PI / 180, c = Math.Cos(r), s = Math.Sin(r);
            return new BasicPoint(l.Center.x + x * c - y * s, l.Center.y + x * s + y * c);
        }

        static void ToLocal(BasicL2D l, double dx, double dy, out double x, out double y)
        {
            double r = l.Rotation * Math.PI / 180, c = Math.Cos(r), s = Math.Sin(r);
            x = dx * c + dy * s;
            y = -dx * s + dy * c;
        }

        public static BasicPoint[] Outline(this BasicL2D l)
        {
            double a = l.A / 2, b = l.B / 2;
            return new[] { ToWorld(l, -a, -b), ToWorld(l, -a + l.D, -b), ToWorld(l, -a + l.D, b - l.C), ToWorld(l, a, b - l.C), ToWorld(l, a, b), ToWorld(l, -a, b) };
        }

        /// <summary>
        /// The end of the leg along A, the end of the leg along B and the inner corner.
        /// </summary>
        public static BasicPoint[] Handles(this BasicL2D l)
        {
            double a = l.A / 2, b = l.B / 2;
            return new[] { ToWorld(l, a, b - l.C / 2), ToWorld(l, -a + l.D / 2, -b), ToWorld(l, -a + l.D, b - l.C) };
        }

        public static BasicL2D.L2DHit HitTest(this BasicL2D l, BasicPoint location, double tolerance)
        {
            BasicPoint[] handles = l.Handles();
            for (int i = 0; i < handles.Length; i++)
                if (handles[i].Distance(location) <= tolerance)
                    return BasicL2D.L2DHit.A_END + i;
            double x, y;
            ToLocal(l, location.x - l.Center.x, location.y - l.Center.y, out x, out y);
            bool inBox = Math.Abs(x) <= l.A / 2 && Math.Abs(y) <= l.B / 2;
            bool inNotch = x > -l.A / 2 + l.D && y < l.B / 2 - l.C;
            return inBox && !inNotch ? BasicL2D.L2DHit.INTERNAL : BasicL2D.L2DHit.NONE;
        }

        /// <summary>
        /// A copy with the part hit dragged by (dx, dy): the inside moves the L, a leg's end
        /// lengthens the leg (its other end stays), the inner corner widens both legs.
        /// </summary>
        public static BasicL2D Moved(this BasicL2D l, BasicL2D.L2DHit hit, double dx, double dy)
        {
            double x, y;
            ToLocal(l, dx, dy, out x, out y);
            BasicL2D moved = new BasicL2D(l.Center, l.A, l.B, l.C, l.D, l.Rotation);
            if (hit == BasicL2D.L2DHit.INTERNAL)
                moved.Center = new BasicPoint(l.Center.x + dx, l.Center.y + dy);
            else if (hit == BasicL2D.L2DHit.A_END)
            {
                moved.A = l.A + x;
                moved.Center = ToWorld(l, x / 2, 0);
            }
            else if (hit == BasicL2D.L2DHit.B_END)
            {
                moved.B = l.B - y;
                moved.Center = ToWorld(l, 0, y / 2);
            }
            else if (hit == BasicL2D.L2DHit.INNER_CORNER)
            {
                moved.D = l.D + x;
                moved.C = l.C - y;
            }
            return moved;
        }
    }
}
