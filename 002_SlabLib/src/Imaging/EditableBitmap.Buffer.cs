using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using FloodFill2;

namespace Imaging
{
	/// <summary>
	/// The buffer half of EditableBitmap: building the pinned buffer from pictures and files,
	/// views, byte access, GDI+ access and the whole-image edits built on them.
	/// </summary>
	public partial class EditableBitmap
	{
		/// <summary>
		/// Raised when the picture changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// An empty bitmap with no buffer, to be replaced.
		/// </summary>
		public EditableBitmap()
		{
		}

		public EditableBitmap(string path)
			: this(path, PixelFormat.Format32bppArgb)
		{
		}

		public EditableBitmap(string path, PixelFormat format)
		{
			using (Bitmap source = new Bitmap(path))
				Construct(source, format);
		}

		/// <summary>
		/// The GDI+ format of the Bitmap over the buffer. A 32-bit ARGB buffer is shared as
		/// premultiplied ARGB, the form in which Mono's libgdiplus keeps drawing into and reading
		/// from the caller's memory (with plain ARGB it works on a private copy once drawn); for
		/// opaque pixels both forms hold the same bytes.
		/// </summary>
		private static PixelFormat BufferFormat(PixelFormat format)
		{
			return format == PixelFormat.Format32bppArgb ? PixelFormat.Format32bppPArgb : format;
		}

		private void Construct(Bitmap source)
		{
			Construct(source, PixelFormat.Format32bppArgb);
		}

		private void Construct(Bitmap source, PixelFormat format)
		{
			Construct(source, format, source.Width, source.Height);
		}

		/// <summary>
		/// Copies the picture, scaled to the new size, into a new buffer of the format; a
		/// premultiplied format is taken as its straight form.
		/// </summary>
		private void Construct(Bitmap source, PixelFormat format, int newWidth, int newHeight)
		{
			if (format == PixelFormat.Format32bppPArgb)
				format = PixelFormat.Format32bppArgb;
			Bitmap scaled = source;
			if (newWidth != source.Width || newHeight != source.Height)
			{
				scaled = new Bitmap(newWidth, newHeight, PixelFormat.Format32bppArgb);
				using (Graphics g = Graphics.FromImage(scaled))
				{
					g.InterpolationMode = InterpolationMode.HighQualityBicubic;
					g.PixelOffsetMode = PixelOffsetMode.Half;
					g.DrawImage(source, new Rectangle(0, 0, newWidth, newHeight), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel);
				}
			}
			Construct(newWidth, newHeight, format);
			BitmapData data = scaled.LockBits(new Rectangle(0, 0, newWidth, newHeight), ImageLockMode.ReadOnly, format);
			byte[] row = new byte[Math.Min(stride, data.Stride)];
			for (int y = 0; y < newHeight; y++)
			{
				Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
				Marshal.Copy(row, 0, Bits + y * stride, row.Length);
			}
			scaled.UnlockBits(data);
			if (scaled != source)
				scaled.Dispose();
		}

		/// <summary>
		/// A view: the area of the source (clipped to it) as a bitmap of its own that shares the
		/// source's pixels.
		/// </summary>
		private void Construct(EditableBitmap source, Rectangle viewArea)
		{
			viewArea.Intersect(source.GetFullRectangle());
			owner = source.owner ?? source;
			byteArray = source.byteArray;
			stride = source.stride;
			pixelFormatSize = source.pixelFormatSize;
			PixelFormat = source.PixelFormat;
			width = viewArea.Width;
			height = viewArea.Height;
			startOffset = source.startOffset + viewArea.X * pixelFormatSize + viewArea.Y * stride;
			OwnerTrim = viewArea;
			bitmap = new Bitmap(Math.Max(width, 1), Math.Max(height, 1), stride, BufferFormat(PixelFormat), Bits + startOffset);
		}

		public static ImageCodecInfo GetEncoderInfo(string mimeType)
		{
			return ImageCodecInfo.GetImageEncoders().FirstOrDefault(codec => codec.MimeType == mimeType);
		}

		/// <summary>
		/// A view of the smallest area holding every pixel that differs from the background (and,
		/// with useTransparency, is not fully transparent); minx and miny give its corner. With no
		/// such pixel the view is the whole image.
		/// </summary>
		public EditableBitmap CreateView(Color backgroundColor, out int minx, out int miny, bool useTransparency)
		{
			int background = backgroundColor.ToArgb() & 0xFFFFFF;
			int left = width, top = height, right = -1, bottom = -1;
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int pixel = GetPixel(x, y);
					if ((pixel & 0xFFFFFF) == background || (useTransparency && (pixel >> 24) == 0))
						continue;
					left = Math.Min(left, x);
					right = Math.Max(right, x);
					top = Math.Min(top, y);
					bottom = Math.Max(bottom, y);
				}
			}
			Rectangle area = right < 0 ? GetFullRectangle() : Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
			minx = area.X;
			miny = area.Y;
			return CreateView(area);
		}

		/// <summary>
		/// The bitmap's own bytes, as GaussianBlur reads them: blue, green, red, alpha for each
		/// pixel of each row.
		/// </summary>
		public EditableBitmap argb
		{
			get { return this; }
		}

		/// <summary>
		/// One byte of the pixels, counted from pixel (0, 0).
		/// </summary>
		public byte this[int index]
		{
			get { return Marshal.ReadByte(BitPtr, index); }
			set { Marshal.WriteByte(BitPtr, index, value); }
		}

		/// <summary>
		/// Blurs every channel in place with a Gaussian of the given deviation, first along the
		/// rows and then along the columns; pixels past the edges repeat the edge pixel.
		/// </summary>
		public void GaussianBlur(float sigma)
		{
			if (sigma <= 0f)
				return;
			int radius = (int)Math.Ceiling(3 * sigma);
			float[] weights = new float[2 * radius + 1];
			for (int i = -radius; i <= radius; i++)
				weights[i + radius] = (float)Math.Exp(-(i * i) / (2.0 * sigma * sigma));
			float total = weights.Sum();
			byte[] pixels = new byte[width * height * 4], pass = new byte[pixels.Length];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					BitConverter.GetBytes(GetPixel(x, y)).CopyTo(pixels, (y * width + x) * 4);
			BlurPass(pixels, pass, weights, total, 4, width, 4 * width, height);
			BlurPass(pass, pixels, weights, total, 4 * width, height, 4, width);
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					SetPixel(x, y, BitConverter.ToInt32(pixels, (y * width + x) * 4));
		}

		/// <summary>
		/// One direction of the blur: lines of the given count, each of length samples spaced by
		/// step bytes, lines spaced by lineStep bytes.
		/// </summary>
		private static void BlurPass(byte[] from, byte[] to, float[] weights, float total, int step, int length, int lineStep, int lines)
		{
			int radius = weights.Length / 2;
			for (int line = 0; line < lines; line++)
			{
				for (int i = 0; i < length; i++)
				{
					for (int channel = 0; channel < 4; channel++)
					{
						float sum = 0;
						for (int k = -radius; k <= radius; k++)
						{
							int j = Math.Min(Math.Max(i + k, 0), length - 1);
							sum += weights[k + radius] * from[line * lineStep + j * step + channel];
						}
						to[line * lineStep + i * step + channel] = (byte)Math.Round(sum / total);
					}
				}
			}
		}

		/// <summary>
		/// Saves in the format the file name's extension names; PNG when it names none known.
		/// </summary>
		public void Save(string target)
		{
			string extension = Path.GetExtension(target).ToLowerInvariant();
			ImageFormat format = extension == ".jpg" || extension == ".jpeg" ? ImageFormat.Jpeg
				: extension == ".bmp" ? ImageFormat.Bmp
				: extension == ".gif" ? ImageFormat.Gif
				: extension == ".tif" || extension == ".tiff" ? ImageFormat.Tiff
				: ImageFormat.Png;
			Save(target, format);
		}

		public Image Image
		{
			get { return bitmap; }
		}

		public Bitmap Bitmap
		{
			get { return bitmap; }
		}

		public static implicit operator Image(EditableBitmap source)
		{
			return source.bitmap;
		}

		public Graphics GetGraphics()
		{
			return CreateGraphics();
		}

		public void WithGraphics(Action<Graphics> draw)
		{
			using (Graphics g = CreateGraphics())
				draw(g);
		}

		public void BlendFrom(EditableBitmap source)
		{
			BlendFrom(source, new Rectangle(0, 0, source.Width, source.Height));
		}

		/// <summary>
		/// Blends the source over this bitmap (source over, straight alpha), its pixel (0, 0) at the
		/// area's corner, within the area.
		/// </summary>
		public void BlendFrom(EditableBitmap source, Rectangle area)
		{
			area.Intersect(GetFullRectangle());
			for (int y = area.Top; y < area.Bottom && y - area.Top < source.Height; y++)
			{
				for (int x = area.Left; x < area.Right && x - area.Left < source.Width; x++)
				{
					int pixel = GetPixel(x, y);
					PixelBlend(ref pixel, source.GetPixel(x - area.Left, y - area.Top));
					SetPixel(x, y, pixel);
				}
			}
		}

		/// <summary>
		/// Replaces every pixel by what the function makes of it.
		/// </summary>
		public void Replace(Func<Color, Color> replace)
		{
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					SetPixel(x, y, replace(GetPixelAsColor(x, y)));
		}

		/// <summary>
		/// Moves the picture by dx, dy; the uncovered pixels become transparent.
		/// </summary>
		public void Offset(int dx, int dy)
		{
			int[] pixels = new int[width * height];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					pixels[y * width + x] = GetPixel(x, y);
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int fromX = x - dx, fromY = y - dy;
					bool inside = fromX >= 0 && fromX < width && fromY >= 0 && fromY < height;
					SetPixel(x, y, inside ? pixels[fromY * width + fromX] : 0);
				}
			}
		}

		/// <summary>
		/// Paints the fill colour over the 4-connected pixels around the seed that match, inside
		/// the area.
		/// </summary>
		public void FloodFill(Func<Color, bool> match, Color fill, Rectangle area, Point seed)
		{
			UnsafeQueueLinearFloodFiller filler = new UnsafeQueueLinearFloodFiller(null) { Bitmap = this, Match = match, FillColor = fill, Area = area };
			filler.FloodFill(seed);
		}
	}
}
