using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FenreLor;

namespace Imaging
{
	/// <summary>
	/// The operations calibration and lens correction use: finding and filling pixels, binary
	/// morphology, cropping in place and pixels as three-coordinate values.
	/// </summary>
	public partial class EditableBitmap
	{
		/// <summary>
		/// For each column that has any, the pixels matching, top to bottom.
		/// </summary>
		public IEnumerable<IEnumerable<Point>> Find(Func<Color, bool> match)
		{
			for (int x = 0; x < width; x++)
			{
				List<Point> column = new List<Point>();
				for (int y = 0; y < height; y++)
					if (match(GetPixelAsColor(x, y)))
						column.Add(new Point(x, y));
				if (column.Count > 0)
					yield return column;
			}
		}

		/// <summary>
		/// Whitens the matching pixels of the area.
		/// </summary>
		public void Fill(Func<Color, bool> match, Rectangle area)
		{
			area.Intersect(GetFullRectangle());
			for (int y = area.Top; y < area.Bottom; y++)
				for (int x = area.Left; x < area.Right; x++)
					if (match(GetPixelAsColor(x, y)))
						SetPixel(x, y, Color.White);
		}

		/// <summary>
		/// The histogram of the pixels of the area that the function includes.
		/// </summary>
		public Histogram GetHistogram(Func<Color, bool> include, RectangleF area)
		{
			Histogram histogram = new Histogram(false);
			Rectangle pixels = Rectangle.Intersect(Rectangle.Round(area), GetFullRectangle());
			for (int y = pixels.Top; y < pixels.Bottom; y++)
				for (int x = pixels.Left; x < pixels.Right; x++)
				{
					Color c = GetPixelAsColor(x, y);
					if (include(c))
						histogram.Add(c);
				}
			return histogram;
		}

		/// <summary>
		/// Averages each pixel with the two images at the matching place of the area, which may
		/// be larger than this bitmap (four to one when this is a quarter of its size).
		/// </summary>
		public void BlendWith(EditableBitmap first, EditableBitmap second, Rectangle area)
		{
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					int ax = Math.Min(area.X + x * area.Width / width, first.Width - 1), ay = Math.Min(area.Y + y * area.Height / height, first.Height - 1);
					Color a = GetPixelAsColor(x, y), b = first.GetPixelAsColor(ax, ay), c = second.GetPixelAsColor(Math.Min(ax, second.Width - 1), Math.Min(ay, second.Height - 1));
					SetPixel(x, y, Color.FromArgb(a.A, (a.R + b.R + c.R) / 3, (a.G + b.G + c.G) / 3, (a.B + b.B + c.B) / 3));
				}
		}

		public void Threshold(int level)
		{
			BinaryThreshold(level);
		}

		/// <summary>
		/// Grows the white areas by the distance (in steps of one pixel each way).
		/// </summary>
		public void Dilate(int distance)
		{
			for (int step = 0; step < distance; step++)
			{
				bool[] white = new bool[width * height];
				for (int y = 0; y < height; y++)
					for (int x = 0; x < width; x++)
						white[y * width + x] = (GetPixel(x, y) & 0xFFFFFF) == 0xFFFFFF;
				for (int y = 0; y < height; y++)
					for (int x = 0; x < width; x++)
						if (!white[y * width + x] && ((x > 0 && white[y * width + x - 1]) || (x < width - 1 && white[y * width + x + 1]) || (y > 0 && white[(y - 1) * width + x]) || (y < height - 1 && white[(y + 1) * width + x])))
							SetPixel(x, y, Color.White);
			}
		}

		public void Invert()
		{
			Replace(c => Color.FromArgb(c.A, 255 - c.R, 255 - c.G, 255 - c.B));
		}

		/// <summary>
		/// Keeps only the area (clipped to the bitmap).
		/// </summary>
		public void Crop(Rectangle area)
		{
			area.Intersect(GetFullRectangle());
			using (EditableBitmap view = new EditableBitmap(this, area))
				ReplaceWith(view.CreateBitmapClone());
		}

		public void Crop(PririRen.BoundingBox bounds)
		{
			Crop(Rectangle.FromLTRB((int)bounds.Min.X, (int)bounds.Min.Y, (int)Math.Ceiling(bounds.Max.X) + 1, (int)Math.Ceiling(bounds.Max.Y) + 1));
		}

		/// <summary>
		/// Adds a border of the given widths (left, top, right, bottom) in the colour.
		/// </summary>
		public void UnCrop(int left, int top, int right, int bottom, Color border)
		{
			Bitmap larger = new Bitmap(width + left + right, height + top + bottom, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			using (Graphics g = Graphics.FromImage(larger))
			{
				g.Clear(border);
				g.DrawImageUnscaled(bitmap, left, top);
			}
			ReplaceWith(larger);
		}

		public void UnCrop(int left, int top, int right, int bottom)
		{
			UnCrop(left, top, right, bottom, Color.Transparent);
		}

		/// <summary>
		/// Takes the picture as this bitmap's own new buffer.
		/// </summary>
		void ReplaceWith(Bitmap picture)
		{
			if (owner == null)
			{
				bitmap.Dispose();
				byteArray.Dispose();
			}
			owner = null;
			OwnerTrim = Rectangle.Empty;
			Construct(picture);
			picture.Dispose();
		}

		/// <summary>
		/// The pixel's red, green and blue, or null outside the bitmap.
		/// </summary>
		public V3D? GetV3d(int x, int y)
		{
			if (x < 0 || y < 0 || x >= width || y >= height)
				return null;
			Color c = GetPixelAsColor(x, y);
			return new V3D(c.R, c.G, c.B);
		}

		/// <summary>
		/// Sets the pixel to the red, green and blue (clamped to 0..255); null leaves it.
		/// </summary>
		public void SetV3d(int x, int y, V3D? value)
		{
			if (value == null || x < 0 || y < 0 || x >= width || y >= height)
				return;
			V3D v = value.Value;
			SetPixel(x, y, Color.FromArgb(Channel(v.x), Channel(v.y), Channel(v.z)));
		}

		static int Channel(double value)
		{
			return (int)Math.Max(0, Math.Min(255, Math.Round(value)));
		}
	}
}
