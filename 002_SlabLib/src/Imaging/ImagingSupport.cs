using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;

namespace Imaging
{
	/// <summary>
	/// Facts about the running process that the image loops use to size their work.
	/// </summary>
	public static class GlobalState
	{
		public static int NumProcessorCores
		{
			get { return Environment.ProcessorCount; }
		}

		public static int ThreadId
		{
			get { return Thread.CurrentThread.ManagedThreadId; }
		}
	}

	/// <summary>
	/// Imaging settings of the program.
	/// </summary>
	public static class FxSettings
	{
		public static readonly SettingsGroup Settings = new SettingsGroup();

		public class SettingsGroup
		{
			public readonly ImagingSettings Imaging = new ImagingSettings();
		}

		public class ImagingSettings
		{
			/// <summary>
			/// Encode JPEGs through GDI+ even where the raw buffer encoder would serve.
			/// </summary>
			public bool ForceStandardEncoding;
		}
	}

	/// <summary>
	/// JPEG encoding straight from a 32-bit pixel buffer, handed on to GDI+'s encoder.
	/// </summary>
	public static class RawPixelJpeg
	{
		public static byte[] BufferToJpeg(IntPtr bits, int width, int height, ColorPalette palette, int quality)
		{
			using (Bitmap view = new Bitmap(width, height, width * 4, PixelFormat.Format32bppPArgb, bits))
			using (MemoryStream jpeg = new MemoryStream())
			using (EncoderParameters parameters = new EncoderParameters(1))
			{
				parameters.Param[0] = new EncoderParameter(Encoder.Quality, quality);
				view.Save(jpeg, EditableBitmap.GetEncoderInfo("image/jpeg"), parameters);
				return jpeg.ToArray();
			}
		}
	}

	/// <summary>
	/// Pixel writes that take the colour as three bytes, red, green and blue; the pixel becomes
	/// opaque.
	/// </summary>
	public static class Win32Stuff
	{
		public static unsafe void SetPixels(EditableBitmap target, byte[] rgb, int x, int y)
		{
			byte* pixel = target.GetPixelMemory(x, y);
			pixel[0] = rgb[2];
			pixel[1] = rgb[1];
			pixel[2] = rgb[0];
			pixel[3] = 255;
		}
	}

	/// <summary>
	/// Splits a length into about equal parts, one a thread.
	/// </summary>
	public static class PartitionUtility
	{
		/// <summary>
		/// Up to parts ranges [start, end) that together cover 0..length.
		/// </summary>
		public static IEnumerable<Tuple<int, int>> CreateThreadPartitions(int parts, int length)
		{
			parts = Math.Max(1, Math.Min(parts, length));
			for (int i = 0; i < parts; i++)
				yield return Tuple.Create(length * i / parts, length * (i + 1) / parts);
		}
	}

	/// <summary>
	/// An image read channel by channel.
	/// </summary>
	public class BitImage : EditableBitmap
	{
		public BitImage(Bitmap source)
			: base(source)
		{
		}

		public void GetPixel(int x, int y, out byte r, out byte g, out byte b)
		{
			Color c = GetPixelAsColor(x, y);
			r = c.R;
			g = c.G;
			b = c.B;
		}
	}

	/// <summary>
	/// Stretches or compresses the colour channels around mid-grey.
	/// </summary>
	public class ContrastBrightnessFilter
	{
		/// <summary>
		/// The factor for the distance from mid-grey: 1 keeps the image, 0.5 halves the contrast,
		/// 2 doubles it.
		/// </summary>
		public float ContrastPercent { get; set; } = 1f;

		/// <summary>
		/// A new image with the contrast applied; alpha is kept.
		/// </summary>
		public EditableBitmap Apply(EditableBitmap source)
		{
			EditableBitmap result = new EditableBitmap(source.Width, source.Height);
			byte[] map = new byte[256];
			for (int i = 0; i < 256; i++)
				map[i] = (byte)Math.Max(0, Math.Min(255, (int)Math.Round((i - 127.5) * ContrastPercent + 127.5)));
			for (int y = 0; y < source.Height; y++)
			{
				for (int x = 0; x < source.Width; x++)
				{
					Color c = source.GetPixelAsColor(x, y);
					result.SetPixel(x, y, Color.FromArgb(c.A, map[c.R], map[c.G], map[c.B]));
				}
			}
			return result;
		}
	}

	public static class ColorExtensions
	{
		/// <summary>
		/// The colour with another alpha.
		/// </summary>
		public static Color SetAlpha(this Color color, int alpha)
		{
			return Color.FromArgb(alpha, color);
		}
	}
}
