/*
 * Wraps a GDI+ Bitmap whose pixel memory is a pinned buffer taken from FENDETOMemoryPool, so the
 * same bytes can be drawn through Graphics and also read or written directly with Marshal calls
 * and pointers. Construct copies the locked pixels into the pooled buffer and then rebuilds the
 * Bitmap on top of that buffer. The fields width, height, stride, pixelFormatSize and startOffset
 * describe the layout that every pixel routine relies on. Most bulk operations hand their rows to
 * ParallelProcessScanlines, which runs the rows in parallel, so each row's work must touch only
 * that row. Dispose zeroes pixelFormatSize, and Disposed reads that value.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using PelleVio;
namespace Imaging;

[DebuggerDisplay("{width}x{height}x{pixelFormatSize} owner:{owner}")]
public partial class EditableBitmap : IDisposable, IComparable
{
	/// <summary>
	/// Holds the nine integer weights of a 3x3 kernel, each named by its position around the
	/// centre, plus a divisor and an offset; Convolve3x3 applies them. The defaults form an
	/// identity kernel: Pixel is 1, the other weights are 0 and Factor is 1.
	/// </summary>
	public class ConvMatrix
	{
		public int TopLeft = 0;

		public int MidTop = 0;

		public int TopRight = 0;

		public int MidLeft = 0;

		public int Pixel = 1;

		public int MidRight = 0;

		public int BottomLeft = 0;

		public int MidBottom = 0;

		public int BottomRight = 0;

		/// <summary>
		/// Convolve3x3 divides the weighted sum by this value, and it changes a 0 to 1 before it
		/// uses it.
		/// </summary>
		public int Factor = 1;

		/// <summary>
		/// Convolve3x3 adds this to the sum after the division by Factor.
		/// </summary>
		public int Offset = 0;

		/// <summary>
		/// Returns the unnormalised Gaussian weight exp(-x²/(2σ²)), or def when sigma is zero or
		/// negative. For example, x=1 and σ=1 give exp(-0.5) ≈ 0.607.
		/// </summary>
		private float gaussian(float x, float sigma, float def)
		{
			if (sigma <= 0f)
			{
				return def;
			}
			return (float)Math.Exp((0.0 - (double)x * (double)x) / (2.0 * (double)sigma * (double)sigma));
		}

		/// <summary>
		/// Builds a square kernel of side 2i+1, normalised so its entries sum to 1, starting at
		/// radius i=1. The radius grows only while some entry underflows to zero or below, or while
		/// sigma/i is under 0.01. For sigma 1 the first pass already qualifies (centre ≈ 0.204, all
		/// entries positive, 1/1 ≥ 0.01), so a 3x3 kernel comes back; if no radius up to 99
		/// qualifies, the radius-99 kernel is returned.
		/// </summary>
		private float[,] makeFilterMatrix(float sigma)
		{
			float[,] kernel = null;
			for (int i = 1; i < 100; i++)
			{
				kernel = new float[2 * i + 1, 2 * i + 1];
				float sum = 0f;
				for (int j = -i; j <= i; j++)
				{
					for (int k = -i; k <= i; k++)
					{
						// Each 2D weight is the product of a row weight and a column weight, so
						// the kernel is separable. Sum collects the total that the next loop
						// divides by.
						float rowWeight = gaussian(j, sigma, -1f);
						float columnWeight = gaussian(k, sigma, -1f);
						kernel[j + i, k + i] = rowWeight * columnWeight;
						sum += kernel[j + i, k + i];
					}
				}
				// Dividing by sum normalises the kernel. An entry at zero or below afterwards
				// means the Gaussian tail underflowed for this sigma.
				bool underflow = false;
				for (int j = -i; j <= i; j++)
				{
					for (int k = -i; k <= i; k++)
					{
						kernel[j + i, k + i] /= sum;
						if (kernel[j + i, k + i] <= 0f)
						{
							underflow = true;
						}
					}
				}
				// The loop stops at the first radius that has no underflow and still has sigma/i
				// of at least 0.01.
				if (!(underflow | (sigma / i < 0.01f)))
				{
					break;
				}
			}
			return kernel;
		}

		/// <summary>
		/// Loads the centre 3x3 of a Gaussian kernel in fixed point: each weight is multiplied by
		/// 65536 and Factor is set to 65536, so Convolve3x3 divides the scale back out. For sigma 1
		/// this gives Pixel ≈ 13381, edge weights ≈ 8116 and corner weights ≈ 4922, which sum to
		/// about 65533 because of truncation.
		/// </summary>
		public void MakeBlur(float sigma)
		{
			// A non-positive sigma produces an identity kernel: the centre is 100 and Factor is
			// 100.
			if (sigma <= 0f)
			{
				SetAll(0);
				Pixel = 100;
				Factor = 100;
				return;
			}
			float[,] kernel = makeFilterMatrix(sigma);
			int centre = kernel.GetLength(0) / 2;
			SetAll(0);
			// Only offsets from -1 to 1 match a branch. For a kernel with a radius above 1, the
			// outer entries are dropped and the nine kept weights sum to less than 65536.
			for (int i = -centre; i <= centre; i++)
			{
				for (int j = -centre; j <= centre; j++)
				{
					if (i == 0 && j == 0)
					{
						Pixel = (int)(kernel[centre, centre] * 65536f);
					}
					else if (i == -1 && j == -1)
					{
						TopLeft = (int)(kernel[centre - 1, centre - 1] * 65536f);
					}
					else if (i == -1 && j == 0)
					{
						MidTop = (int)(kernel[centre - 1, centre] * 65536f);
					}
					else if (i == -1 && j == 1)
					{
						TopRight = (int)(kernel[centre - 1, centre + 1] * 65536f);
					}
					else if (i == 0 && j == -1)
					{
						MidLeft = (int)(kernel[centre, centre - 1] * 65536f);
					}
					else if (i == 0 && j == 1)
					{
						MidRight = (int)(kernel[centre, centre + 1] * 65536f);
					}
					else if (i == 1 && j == -1)
					{
						BottomLeft = (int)(kernel[centre + 1, centre - 1] * 65536f);
					}
					else if (i == 1 && j == 0)
					{
						MidBottom = (int)(kernel[centre + 1, centre] * 65536f);
					}
					else if (i == 1 && j == 1)
					{
						BottomRight = (int)(kernel[centre + 1, centre + 1] * 65536f);
					}
				}
			}
			Factor = 65536;
		}

		/// <summary>
		/// Sets the nine weights to nVal and leaves Factor and Offset as they were.
		/// </summary>
		public void SetAll(int nVal)
		{
			TopLeft = nVal;
			TopRight = nVal;
			TopLeft = nVal;
			MidTop = nVal;
			MidLeft = nVal;
			Pixel = nVal;
			MidRight = nVal;
			BottomLeft = nVal;
			MidBottom = nVal;
			BottomRight = nVal;
		}
	}

	/// <summary>
	/// After Construct, this Bitmap draws into the pooled buffer, so GDI+ drawing and the
	/// Marshal-based routines change the same bytes.
	/// </summary>
	protected Bitmap bitmap;

	/// <summary>
	/// Holds the bytes per row as reported by LockBits. Row padding can make it larger than
	/// width*pixelFormatSize.
	/// </summary>
	protected int stride;

	/// <summary>
	/// Holds the bytes per pixel (the format's bits divided by 8). A value of zero marks the
	/// instance as disposed, through Disposed.
	/// </summary>
	protected int pixelFormatSize;

	protected int width;

	protected int height;

	/// <summary>
	/// This pinned pooled buffer holds height*stride bytes, and Bits is its address.
	/// </summary>
	protected SharedPinnedByteArray byteArray;

	/// <summary>
	/// Dispose releases the bitmap and the pooled buffer only when this field is null.
	/// </summary>
	protected EditableBitmap owner;

	/// <summary>
	/// Gives the byte offset of this instance's first pixel within Bits. BitPtr, GetPixel,
	/// GetPixelOffset, GetPixelMemory and CompareTo add it.
	/// </summary>
	protected int startOffset;

	/// <summary>
	/// When this flag is true, the bulk routines pass a slice of 2097152 rows. For any image with
	/// fewer rows than that, top and bottom fall in one block, so ParallelProcessScanlines takes
	/// its plain Parallel.For path.
	/// </summary>
	private bool InsertLargeScanline;

	private PixelFormat _PixelFormat;

	/// <summary>
	/// When this rectangle is not empty, CompareTo(EditableBitmap, int) checks only the pixels
	/// inside it.
	/// </summary>
	private Rectangle _OwnerTrim;

	/// <summary>
	/// Calls func once for each row from top to bottom inclusive, with rows running in parallel in
	/// no set order. Rows are grouped into blocks of slice rows aligned to multiples of slice. The
	/// Partitioner hands ranges of block indexes to workers, and blockFunc, when given, runs once
	/// per range before that range's rows. For example, top 0, bottom 99 and slice 32 give blocks
	/// 0..3, and a range of blocks 2..4 covers rows 64..99.
	/// </summary>
	public void ParallelProcessScanlines(int top, int bottom, Action<int> func, int slice = 32, Action blockFunc = null)
	{
		int firstBlock = top / slice;
		int lastBlock = bottom / slice;
		if (firstBlock < lastBlock)
		{
			// The Partitioner range upper bound is exclusive, so lastBlock + 1 makes sure the block
			// holding `bottom` is included.
			Parallel.ForEach(Partitioner.Create(firstBlock, lastBlock + 1), delegate(Tuple<int, int> range)
			{
				if (blockFunc != null)
				{
					blockFunc();
				}
				// Each range's rows are clipped to top and to bottom+1, because a range's first
				// and last blocks can extend past the requested rows.
				for (int i = Math.Max(top, range.Item1 * slice); i < Math.Min(bottom + 1, range.Item2 * slice); i++)
				{
					func(i);
				}
			});
		}
		else
		{
			// When top and bottom fall in the same block, rows run one per task and blockFunc is
			// never called.
			Parallel.For(top, bottom + 1, func);
		}
	}

	public int Width => width;

	public int Height => height;

	public SharedPinnedByteArray ByteArray => byteArray;

	public int PixelFormatSize => pixelFormatSize;

	public int Stride => stride;

	public PixelFormat PixelFormat
	{
		get
		{
			return _PixelFormat;
		}
		private set
		{
			_PixelFormat = value;
		}
	}

	public Rectangle OwnerTrim
	{
		get
		{
			return _OwnerTrim;
		}
		set
		{
			_OwnerTrim = value;
		}
	}

	private bool IsUnbacked()
	{
		return false;
	}

	/// <summary>
	/// Fits the image into a thumbnailSize square while keeping its aspect ratio: the longer side
	/// becomes thumbnailSize and the shorter side is scaled and floored. For example, a 3000x2000
	/// image at 256 gives 256x170 (256*2/3 = 170.67). The caller owns the returned Bitmap.
	/// </summary>
	public Bitmap CreateThumbnailBitmap(int thumbnailSize)
	{
		double thumbWidth;
		double thumbHeight;
		if (width >= height)
		{
			thumbWidth = thumbnailSize;
			thumbHeight = Math.Floor(thumbnailSize * ((double)height / width));
		}
		else
		{
			thumbWidth = Math.Floor(thumbnailSize * ((double)width / height));
			thumbHeight = thumbnailSize;
		}
		// The pixels go through a quality-90 JPEG from SaveJPG and are decoded again before
		// scaling. Image.FromStream needs the stream readable while the image is in use, so the
		// stream is rewound first.
		MemoryStream memoryStream = new MemoryStream();
		SaveJPG(memoryStream, 90);
		memoryStream.Seek(0L, SeekOrigin.Begin);
		Bitmap decoded = (Bitmap)Image.FromStream(memoryStream);
		InterpolationMode interpolationMode = InterpolationMode.Bicubic;
		PixelOffsetMode pixelOffsetMode = PixelOffsetMode.HighQuality;
		// A reduction of more than half in either direction uses HighQualityBicubic with the
		// default pixel offset; otherwise Bicubic with the HighQuality offset is used.
		if (thumbWidth * 2.0 < width || thumbHeight * 2.0 < height)
		{
			interpolationMode = InterpolationMode.HighQualityBicubic;
			pixelOffsetMode = PixelOffsetMode.Default;
		}
		Bitmap thumbnail = new Bitmap((int)thumbWidth, (int)thumbHeight);
		Graphics graphics = Graphics.FromImage(thumbnail);
		graphics.CompositingQuality = CompositingQuality.HighQuality;
		graphics.InterpolationMode = interpolationMode;
		graphics.PixelOffsetMode = pixelOffsetMode;
		graphics.DrawImage(decoded, new Rectangle(0, 0, (int)thumbWidth, (int)thumbHeight), new Rectangle(0, 0, width, height), GraphicsUnit.Pixel);
		graphics.Dispose();
		decoded.Dispose();
		return thumbnail;
	}

	/// <summary>
	/// Shrinking by a factor of 3 or more takes two passes: a crop around the centre, then a scale
	/// to the target. For example, width 3000 and target 1000 give a factor capped at 2, so 2000
	/// columns, cropped from x 500 to (2000+3000)/2 = 2500. Smaller reductions are drawn in a
	/// single pass.
	/// </summary>
	public EditableBitmap CreateReducedResolutionBitmap(int targetWidth, int targetHeight)
	{
		if (targetWidth * 3f <= width || targetHeight * 3f <= height)
		{
			float scaleX = Math.Min(2f, (float)width / targetWidth);
			float scaleY = Math.Min(2f, (float)height / targetHeight);
			int cropWidth = (int)(targetWidth * scaleX);
			int cropHeight = (int)(targetHeight * scaleY);
			Rectangle crop = Rectangle.FromLTRB((width - cropWidth) / 2, (height - cropHeight) / 2, (cropWidth + width) / 2, (cropHeight + height) / 2);
			// The Graphics on working is configured but draws nothing; cropGraphics draws the
			// centred crop into resized.
			Bitmap working = CreateBitmapClone();
			Bitmap resized;
			using (Graphics graphics = Graphics.FromImage(working))
			{
				graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				graphics.CompositingQuality = CompositingQuality.Default;
				graphics.PixelOffsetMode = PixelOffsetMode.Default;
				resized = new Bitmap(crop.Width, crop.Height);
				using Graphics cropGraphics = Graphics.FromImage(resized);
				cropGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				cropGraphics.CompositingQuality = CompositingQuality.Default;
				cropGraphics.PixelOffsetMode = PixelOffsetMode.Default;
				cropGraphics.DrawImage(working, new Rectangle(0, 0, crop.Width, crop.Height), crop, GraphicsUnit.Pixel);
				// After the crop pass, working holds the crop and resized is a new target-sized
				// bitmap, so the second DrawImage scales the crop to the target.
				working.Dispose();
				working = resized;
				resized = new Bitmap(targetWidth, targetHeight);
				using Graphics targetGraphics = Graphics.FromImage(resized);
				targetGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				targetGraphics.CompositingQuality = CompositingQuality.Default;
				targetGraphics.PixelOffsetMode = PixelOffsetMode.Default;
				targetGraphics.DrawImage(working, new Rectangle(0, 0, targetWidth, targetHeight), new Rectangle(0, 0, working.Width, working.Height), GraphicsUnit.Pixel);
			}
			EditableBitmap reduced = new EditableBitmap(resized);
			resized.Dispose();
			working.Dispose();
			return reduced;
		}
		// Below a factor of 3, the original bitmap is drawn straight to the target size in one
		// pass.
		Bitmap scaled = new Bitmap(targetWidth, targetHeight);
		using Graphics scaleGraphics = Graphics.FromImage(scaled);
		scaleGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
		scaleGraphics.CompositingQuality = CompositingQuality.Default;
		scaleGraphics.PixelOffsetMode = PixelOffsetMode.Default;
		scaleGraphics.DrawImage(bitmap, new Rectangle(0, 0, targetWidth, targetHeight), new Rectangle(0, 0, width, height), GraphicsUnit.Pixel);
		EditableBitmap scaledBitmap = new EditableBitmap(scaled);
		scaled.Dispose();
		return scaledBitmap;
	}

	public void RenderTo(Graphics g, Point location)
	{
		RenderTo(g, location, new Size(width, height));
	}

	public void RenderTo(Graphics g)
	{
		RenderTo(g, new Rectangle(0, 0, width, height), new Rectangle(0, 0, width, height));
	}

	/// <summary>
	/// Draws srcRect of the image, measured in pixels, into destRect of g. The other RenderTo
	/// overloads build these two rectangles.
	/// </summary>
	public void RenderTo(Graphics g, Rectangle destRect, Rectangle srcRect)
	{
		g.DrawImage(bitmap, destRect, srcRect.X, srcRect.Y, srcRect.Width, srcRect.Height, GraphicsUnit.Pixel);
	}

	public void RenderToScaled(Graphics g, RectangleF target)
	{
		// Uses target.Width and target.Height as scale factors on the bitmap's size, and truncates
		// X and Y to whole pixels. For example, a 200x100 image with Width 0.5 and Height 2 is
		// drawn at 100x200.
		g.DrawImage(bitmap, (int)target.X, (int)target.Y, (int)(bitmap.Width * target.Width), (int)(bitmap.Height * target.Height));
	}

	public void RenderTo(Graphics g, Rectangle clipRectangle)
	{
		RenderTo(g, clipRectangle, clipRectangle);
	}

	/// <summary>
	/// Draws the top-left imageSize region of the image at imageLocation, without scaling.
	/// </summary>
	public void RenderTo(Graphics g, Point imageLocation, Size imageSize)
	{
		RenderTo(g, new Rectangle(imageLocation, imageSize), new Rectangle(new Point(0, 0), imageSize));
	}

	/// <summary>
	/// Returns a Graphics that draws into the shared buffer with Half pixel offset; the caller
	/// disposes it.
	/// </summary>
	public Graphics CreateGraphics()
	{
		Graphics graphics = Graphics.FromImage(bitmap);
		graphics.PixelOffsetMode = PixelOffsetMode.Half;
		return graphics;
	}

	/// <summary>
	/// When the formats match, rows are copied through a managed buffer. Each row copy is limited
	/// to the smaller of the two strides, and the source is locked over this image's width and
	/// height, so source must be at least that large. Other formats are drawn unscaled at the
	/// origin, and GDI+ converts their pixels.
	/// </summary>
	public void CopyFrom(Bitmap source)
	{
		if (source.PixelFormat == bitmap.PixelFormat)
		{
			BitmapData bitmapData = source.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, source.PixelFormat);
			byte[] row = new byte[Math.Min(stride, bitmapData.Stride)];
			for (int y = 0; y < height; y++)
			{
				Marshal.Copy(bitmapData.Scan0 + y * bitmapData.Stride, row, 0, row.Length);
				// The destination is addressed from Bits plus startOffset, so a view receives the
				// rows at its own position.
				Marshal.Copy(row, 0, Bits + startOffset + y * stride, row.Length);
			}
			source.UnlockBits(bitmapData);
			return;
		}
		Graphics graphics = CreateGraphics();
		graphics.DrawImageUnscaled(source, 0, 0);
		graphics.Dispose();
	}

	/// <summary>
	/// Writes a JPEG at quality into jpgMem at the stream's current position.
	/// </summary>
	public void SaveJPG(MemoryStream jpgMem, int quality)
	{
		// When FxSettings does not force standard encoding and both sides are multiples of 16,
		// RawPixelJpeg.BufferToJpeg encodes the raw buffer together with the palette. For example,
		// 640x480 takes this path and 650x480 does not.
		if (!FxSettings.Settings.Imaging.ForceStandardEncoding && width % 16 == 0 && height % 16 == 0)
		{
			byte[] jpegBytes = RawPixelJpeg.BufferToJpeg(byteArray.Bits, width, height, bitmap.Palette, quality);
			jpgMem.Write(jpegBytes, 0, jpegBytes.Length);
			return;
		}
		using EncoderParameters encoderParams = new EncoderParameters(1)
		{
			Param = { [0] = new EncoderParameter(Encoder.Quality, quality) }
		};
		// The GDI+ path uses the encoder that GetEncoderInfo returns for image/jpeg, with a single
		// Quality parameter.
		bitmap.Save(jpgMem, GetEncoderInfo("image/jpeg"), encoderParams);
	}

	/// <summary>
	/// Encodes to memory first, then writes all the bytes to target; FileMode.Create creates the
	/// file or truncates an existing one.
	/// </summary>
	public void Save(string target, ImageFormat format)
	{
		using (MemoryStream memoryStream = new MemoryStream())
		{
			bitmap.Save(memoryStream, format);
			FileStream fileStream = new FileStream(target, FileMode.Create);
			fileStream.Write(memoryStream.ToArray(), 0, (int)memoryStream.Length);
			fileStream.Close();
		}
	}

	/// <summary>
	/// Writes the encoded bytes at target's current position, and leaves target open and not
	/// rewound.
	/// </summary>
	public void Save(Stream target, ImageFormat format)
	{
		using MemoryStream memoryStream = new MemoryStream();
		bitmap.Save(memoryStream, format);
		target.Write(memoryStream.ToArray(), 0, (int)memoryStream.Length);
	}

	public EditableBitmap Clone()
	{
		return new EditableBitmap(bitmap, bitmap.PixelFormat);
	}

	public void FillPolygon(Point[] pixelPoly, Color fillColor)
	{
		using Graphics graphics = Graphics.FromImage(bitmap);
		// With smoothing off, the polygon edges are hard pixels with no blended fringe.
		graphics.SmoothingMode = SmoothingMode.None;
		graphics.FillPolygon(new SolidBrush(fillColor), pixelPoly);
	}

	/// <summary>
	/// Takes the bounding box of the four corners and paints a white disc of 24-pixel diameter
	/// centred on each corner of the box. For example, the corners (10,20), (300,25), (12,400) and
	/// (305,410) give a box from 10 to 305 and from 20 to 410. Nothing is drawn when leftTop is
	/// Point.Empty, which is (0,0).
	/// </summary>
	public void FillOutsideCrop(Point leftTop, Point rightTop, Point leftBottom, Point rightBottom)
	{
		int left = width;
		int right = 0;
		int top = height;
		int bottom = 0;
		if (leftTop != Point.Empty)
		{
			left = Math.Min(Math.Min(leftTop.X, leftBottom.X), left);
			right = Math.Max(Math.Max(rightTop.X, rightBottom.X), right);
			top = Math.Min(Math.Min(leftTop.Y, rightTop.Y), top);
			bottom = Math.Max(Math.Max(leftBottom.Y, rightBottom.Y), bottom);
			FillEllipse(Color.White, CompositingMode.SourceCopy, new RectangleF(new PointF(left - 12f, top - 12f), new SizeF(24f, 24f)));
			FillEllipse(Color.White, CompositingMode.SourceCopy, new RectangleF(new PointF(right - 12f, top - 12f), new SizeF(24f, 24f)));
			FillEllipse(Color.White, CompositingMode.SourceCopy, new RectangleF(new PointF(left - 12f, bottom - 12f), new SizeF(24f, 24f)));
			FillEllipse(Color.White, CompositingMode.SourceCopy, new RectangleF(new PointF(right - 12f, bottom - 12f), new SizeF(24f, 24f)));
		}
	}

	/// <summary>
	/// Sets the compositing mode before filling. SourceCopy replaces pixels, alpha included,
	/// instead of blending onto them.
	/// </summary>
	public void FillEllipse(Color fill, CompositingMode mode, RectangleF rect)
	{
		Graphics graphics = CreateGraphics();
		graphics.CompositingMode = mode;
		graphics.FillEllipse(new SolidBrush(fill), rect);
	}

	/// <summary>
	/// The caller owns and disposes the returned Bitmap.
	/// </summary>
	public Bitmap CreateBitmapClone()
	{
		return new Bitmap(bitmap);
	}

	public IntPtr Bits => byteArray.Bits;

	/// <summary>
	/// Gives the byte span of the rows, height*stride. BlendWith compares row offsets against it.
	/// </summary>
	public int BitsLength => height * stride;

	public EditableBitmap Owner => owner;

	/// <summary>
	/// Gives the address of this instance's first pixel: Bits plus startOffset.
	/// </summary>
	public IntPtr BitPtr => Bits + startOffset;

	public EditableBitmap(Stream imageStream)
	{
		Construct(new Bitmap(imageStream));
	}

	/// <summary>
	/// The Bitmap decoded from the stream is disposed once Construct returns.
	/// </summary>
	public EditableBitmap(Stream imageStream, PixelFormat format)
	{
		Bitmap bitmap = new Bitmap(imageStream);
		Construct(bitmap, format);
		bitmap.Dispose();
	}

	public EditableBitmap(Bitmap source, PixelFormat format)
	{
		Construct(source, format);
	}

	public EditableBitmap(Bitmap source, PixelFormat format, int newWidth, int newHeight)
	{
		Construct(source, format, newWidth, newHeight);
	}

	public EditableBitmap(Bitmap source)
	{
		Construct(source);
	}

	/// <summary>
	/// Uses 32bpp ARGB, the format that most pixel routines here read 4 bytes at a time.
	/// </summary>
	public EditableBitmap(int width, int height)
	{
		Construct(width, height, PixelFormat.Format32bppArgb);
	}

	public EditableBitmap(int width, int height, PixelFormat format)
	{
		Construct(width, height, format);
	}

	/// <summary>
	/// Creates a GDI+ bitmap of the requested format, locks it to learn its stride, and takes a
	/// pinned buffer of height*stride from the pool. It then copies the locked pixels into that
	/// buffer and replaces the bitmap with one built on the buffer. Dispose releases the bitmap
	/// before the buffer.
	/// </summary>
	private void Construct(int newWidth, int newHeight, PixelFormat format)
	{
		width = newWidth;
		height = newHeight;
		PixelFormat = format;
		// Converts bits to bytes per pixel: 32bpp gives 4 and 24bpp gives 3.
		pixelFormatSize = Image.GetPixelFormatSize(format) / 8;
		bitmap = new Bitmap(width, height, format);
		Rectangle rect = new Rectangle(0, 0, width, height);
		BitmapData bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadWrite, format);
		stride = bitmapData.Stride;
		// The buffer is sized from the GDI+ stride, so rows in the buffer line up with the rows of
		// the bitmap built at the end.
		byteArray = FENDETOMemoryPool.Instance.GetPinnedByteArray(bitmap.Height * stride, owner: true, 0);
		startOffset = 0;
		IntPtr scan = bitmapData.Scan0;
		// The pixels pass through a managed array the length of the whole buffer.
		byte[] data = new byte[byteArray.ByteLength];
		Marshal.Copy(scan, data, 0, data.Length);
		Marshal.Copy(data, 0, byteArray.Bits, data.Length);
		bitmap.UnlockBits(bitmapData);
		bitmap.Dispose();
		// From here on, the Bitmap reads and writes byteArray.Bits directly, and its resolution is
		// fixed at 96 dpi.
		bitmap = new Bitmap(width, height, stride, BufferFormat(format), byteArray.Bits);
		bitmap.SetResolution(96f, 96f);
	}

	public EditableBitmap(EditableBitmap source, PixelFormat format)
	{
		Construct(source.bitmap, format);
	}

	public EditableBitmap(EditableBitmap source, Rectangle viewArea)
	{
		Construct(source, viewArea);
	}

	public EditableBitmap CreateView(Rectangle viewArea)
	{
		return new EditableBitmap(this, viewArea);
	}

	public int StartOffset => startOffset;

	/// <summary>
	/// Checking Disposed first means the release happens at most once; later calls only suppress
	/// finalization.
	/// </summary>
	public void Dispose()
	{
		if (!Disposed)
		{
			Dispose(disposing: true);
		}
		GC.SuppressFinalize(this);
	}

	public bool Disposed => pixelFormatSize == 0;

	/// <summary>
	/// Only an instance without an owner releases the bitmap and the buffer. Every instance then
	/// zeroes its sizes, which makes Disposed true, and drops its references.
	/// </summary>
	protected void Dispose(bool disposing)
	{
		if (disposing && owner == null)
		{
			bitmap.Dispose();
			byteArray.Dispose();
		}
		width = 0;
		height = 0;
		stride = 0;
		pixelFormatSize = 0;
		owner = null;
		byteArray = null;
	}

	/// <summary>
	/// Averages R, G and B over a square of side diameter, clipped to the image, and keeps the
	/// centre pixel's alpha. For example, x=0, y=0 and diameter 5 cover columns 0..2 and rows 0..2,
	/// which is 9 pixels.
	/// </summary>
	public Color GetPixelAverageAsColor(int x, int y, int diameter)
	{
		int count = 0;
		int pixel = GetPixel(x, y);
		int alpha = (pixel >> 24) & 0xFF;
		int left = Math.Max(0, x - diameter / 2);
		int right = Math.Min(width - 1, x + diameter / 2);
		int top = Math.Max(0, y - diameter / 2);
		int bottom = Math.Min(height - 1, y + diameter / 2);
		int r = 0;
		int g = 0;
		int b = 0;
		for (int i = left; i <= right; i++)
		{
			for (int j = top; j <= bottom; j++)
			{
				count++;
				pixel = GetPixel(i, j);
				Color color = Color.FromArgb(pixel);
				r += color.R;
				g += color.G;
				b += color.B;
			}
		}
		return Color.FromArgb(alpha, r / count, g / count, b / count);
	}

	/// <summary>
	/// Produces two streams, each rewound to the start, that the caller must dispose. The first is
	/// a quality-50 JPEG made through a full-size view and SaveJPG. The second is a PNG of a 32bpp
	/// ARGB copy.
	/// </summary>
	public void SplitImage(out MemoryStream jpgMem, out MemoryStream pngMem)
	{
		Rectangle viewArea = new Rectangle(0, 0, width, height);
		EditableBitmap view = new EditableBitmap(this, viewArea);
		jpgMem = new MemoryStream();
		view.SaveJPG(jpgMem, 50);
		jpgMem.Seek(0L, SeekOrigin.Begin);
		view.Dispose();
		// The copy is drawn with SourceCopy so each pixel's alpha is carried over instead of being
		// blended.
		Bitmap bitmap = new Bitmap(this.bitmap.Width, this.bitmap.Height, PixelFormat.Format32bppArgb);
		Graphics graphics = Graphics.FromImage(bitmap);
		graphics.CompositingMode = CompositingMode.SourceCopy;
		Rectangle destRect = new Rectangle(0, 0, this.bitmap.Width, this.bitmap.Height);
		graphics.DrawImage(this.bitmap, destRect, 0, 0, this.bitmap.Width, this.bitmap.Height, GraphicsUnit.Pixel);
		graphics.Dispose();
		pngMem = new MemoryStream();
		bitmap.Save(pngMem, ImageFormat.Png);
		pngMem.Seek(0L, SeekOrigin.Begin);
		bitmap.Dispose();
	}

	/// <summary>
	/// Makes a 32bpp mask from the grey histogram of this image. The pixels are copied into
	/// editableBitmap, which is built from the returned bitmap, and made opaque. Each row then maps
	/// grey to a new value: greys below Median become transparent, and greys from Median to Maximum
	/// are stretched.
	/// </summary>
	public Bitmap BuildMask()
	{
		Histogram grayHistogram = GetHistogram();
		Bitmap bitmap = new Bitmap(this.bitmap.Width, this.bitmap.Height, PixelFormat.Format32bppArgb);
		using EditableBitmap editableBitmap = new EditableBitmap(bitmap);
		CopyTo(GetFullRectangle(), editableBitmap);
		editableBitmap.SetOpacity(255, forceOpacity: true);
		editableBitmap.ParallelProcessScanlines(0, bitmap.Height - 1, delegate(int y)
		{
			// The flag starts each row at InsertLargeScanline and decides whether red carries
			// grey.
			bool flag = InsertLargeScanline;
			for (int i = 0; i < bitmap.Width; i++)
			{
				uint pixel = (uint)Marshal.ReadInt32(editableBitmap.Bits + y * editableBitmap.Stride + i * 4);
				int alpha = (int)((4278190080u & pixel) >> 24);
				// Grey uses weights of 28 for red, 151 for green and 77 for blue, then shifts
				// right by 8. For example, white gives 255*256 >> 8 = 255.
				int grey = (int)((uint)((int)(16711680 & pixel) >> 16) * 28 + (65280 & pixel) / 256 * 151 + (255 & pixel) * 77) >> 8;
				if (grey < grayHistogram.Median)
				{
					grey = 0;
					alpha = 0;
				}
				else if (grey >= grayHistogram.Median && grey <= grayHistogram.Maximum)
				{
					// For example, Median 100, Maximum 200 and grey 150 give 150*155/200 + 27.5 +
					// 6 = 149.75, stored as 149.
					grey = (int)(grey * (float)(255 - grayHistogram.Median) / grayHistogram.Maximum + (255f - grayHistogram.Maximum) / 2f + 6f);
				}
				// Transparent pixels are written with grey 255.
				if (alpha == 0)
				{
					grey = 255;
				}
				// Green and blue always carry grey, red carries it only while flag is set, and the
				// constant is added on top.
				Marshal.WriteInt32(editableBitmap.Bits + y * editableBitmap.Stride + i * 4, (flag ? grey : 0) * 65536 + grey * 256 + grey + 1140850688);
				// This expression is true in every case, so from the second pixel of each row
				// onward, red carries grey as well.
				flag = (((grey <= 128) | (!flag)) ? true : flag);
			}
		}, InsertLargeScanline ? 2097152 : ((GlobalState.NumProcessorCores == 2) ? 64 : 32));
		return bitmap;
	}

	/// <summary>
	/// Returns HighestCount from the histogram of a view over the bounding box of the four corners,
	/// which is computed as in FillOutsideCrop.
	/// </summary>
	public int BuildThresholdFromEdges(Point leftTop, Point rightTop, Point leftBottom, Point rightBottom)
	{
		int left = width;
		int right = 0;
		int top = height;
		int bottom = 0;
		if (leftTop != Point.Empty)
		{
			left = Math.Min(Math.Min(leftTop.X, leftBottom.X), left);
			right = Math.Max(Math.Max(rightTop.X, rightBottom.X), right);
			top = Math.Min(Math.Min(leftTop.Y, rightTop.Y), top);
			bottom = Math.Max(Math.Max(leftBottom.Y, rightBottom.Y), bottom);
		}
		return new EditableBitmap(this, new Rectangle(left, top, Math.Abs(right - left), Math.Abs(bottom - top))).GetHistogram().HighestCount;
	}

	/// <summary>
	/// Uses the same bounding-box view as BuildThresholdFromEdges but returns the whole histogram.
	/// </summary>
	public Histogram BuildHistogramFromEdges(Point leftTop, Point rightTop, Point leftBottom, Point rightBottom)
	{
		int left = width;
		int right = 0;
		int top = height;
		int bottom = 0;
		if (leftTop != Point.Empty)
		{
			left = Math.Min(Math.Min(leftTop.X, leftBottom.X), left);
			right = Math.Max(Math.Max(rightTop.X, rightBottom.X), right);
			top = Math.Min(Math.Min(leftTop.Y, rightTop.Y), top);
			bottom = Math.Max(Math.Max(leftBottom.Y, rightBottom.Y), bottom);
		}
		return new EditableBitmap(this, new Rectangle(left, top, Math.Abs(right - left), Math.Abs(bottom - top))).GetHistogram();
	}

	/// <summary>
	/// Returns a uint pointer to pixel (x,y) with no bounds check; reading through it takes 4 bytes
	/// whatever the format.
	/// </summary>
	public unsafe uint* GetPixelAddress(int x, int y)
	{
		return (uint*)(void*)(Bits + (IsUnbacked() ? 0 : startOffset) + x * pixelFormatSize + y * stride);
	}

	/// <summary>
	/// Coordinates outside the image give Black instead of a read outside the buffer.
	/// </summary>
	public Color GetPixelAsColor(int x, int y)
	{
		if (x < 0 || x >= width || y < 0 || y >= height)
		{
			return Color.Black;
		}
		return Color.FromArgb(GetPixel(x, y));
	}

	/// <summary>
	/// Reads 32 bits at startOffset + x*pixelFormatSize + y*stride, with no bounds check.
	/// </summary>
	public int GetPixel(int x, int y)
	{
		if (IsUnbacked())
		{
			return 0;
		}
		return Marshal.ReadInt32(Bits + startOffset + x * pixelFormatSize + y * stride);
	}

	/// <summary>
	/// Checks the float coordinates, then truncates them toward zero, so (2.9, 0.5) reads (2,0).
	/// </summary>
	public Color GetPixelAsColor(float x, float y)
	{
		if (x < 0f || x >= width || y < 0f || y >= height)
		{
			return Color.Black;
		}
		return Color.FromArgb(GetPixel((int)x, (int)y));
	}

	public void SetPixel(int x, int y, Color c)
	{
		SetPixel(x, y, c.ToArgb());
	}

	/// <summary>
	/// Returns the byte offset of (x,y) from Bits, including startOffset.
	/// </summary>
	public int GetPixelOffset(int x, int y)
	{
		if (IsUnbacked())
		{
			return 0;
		}
		return startOffset + x * pixelFormatSize + y * stride;
	}

	public unsafe byte* GetPixelMemory(int x, int y)
	{
		if (IsUnbacked())
		{
			return null;
		}
		return (byte*)(void*)(Bits + startOffset + x * pixelFormatSize + y * stride);
	}

	/// <summary>
	/// Bits are laid out row-major: the index for (x,y) is y*width + x. A bit is set where the
	/// pixel's alpha is non-zero.
	/// </summary>
	public BitArray BuildBitArray()
	{
		BitArray locations = new BitArray(width * height);
		for (int y = 0; y < height; y++)
		{
			for (int i = 0; i < width; i++)
			{
				locations[y * width + i] = (uint)GetPixel(i, y) > 16777215u;
			}
		}
		return locations;
	}

	public void SetColor(BitArray locations)
	{
		SetColor(locations, Color.Black);
	}

	/// <summary>
	/// Writes color at every set bit of locations, using the y*width+x layout that BuildBitArray
	/// produces.
	/// </summary>
	public void SetColor(BitArray locations, Color color)
	{
		uint icolor = (uint)color.ToArgb();
		// A colour with non-zero red goes through Win32Stuff.SetPixels with a white triple, and
		// any other colour goes through SetPixel as a full ARGB value.
		bool setBW = color.R != 0;
		ParallelProcessScanlines(0, height - 1, delegate(int y)
		{
			for (int i = 0; i < width; i++)
			{
				if (locations[y * width + i])
				{
					if (setBW)
					{
						byte[] rgb = new byte[3]
						{
							byte.MaxValue,
							byte.MaxValue,
							byte.MaxValue
						};
						// Each channel of the triple is cleared when icolor has bits under its
						// mask. For Color.Red, whose low 16 bits are zero, the triple stays
						// 255,255,255.
						if ((icolor & 0xF800) != 0)
						{
							rgb[0] = 0;
						}
						if ((icolor & 0x7E0) != 0)
						{
							rgb[1] = 0;
						}
						if ((icolor & 0x1F) != 0)
						{
							rgb[2] = 0;
						}
						Win32Stuff.SetPixels(this, rgb, i, y);
					}
					else
					{
						SetPixel(i, y, (int)icolor);
					}
				}
			}
		}, InsertLargeScanline ? 2097152 : ((GlobalState.NumProcessorCores == 2) ? 64 : 32));
	}

	public void ReplaceColor(Color search, Color replace, int channelTolerance = 0, bool toleranceIsHueSaturation = false)
	{
		ReplaceColor(new Rectangle(0, 0, width, height), search, replace, channelTolerance, toleranceIsHueSaturation);
	}

	/// <summary>
	/// Replaces matching pixels' RGB with replace's RGB and keeps each pixel's own alpha. Channel
	/// mode requires |difference| ≤ channelTolerance on each of R, G and B. Hue/saturation mode
	/// compares squared differences with channelTolerance/360000 for hue (in degrees) and with
	/// channelTolerance/3600 for saturation and brightness. For example, tolerance 36 allows hue
	/// within 0.01 and saturation or brightness within 0.1.
	/// </summary>
	public void ReplaceColor(Rectangle area, Color search, Color replace, int channelTolerance = 0, bool toleranceIsHueSaturation = false)
	{
		int left = area.Left;
		int right = area.Right - 1;
		int replaceColor = replace.ToArgb();
		bool matchTransparent = search.A == 0;
		int searchB = search.B;
		int searchG = search.G;
		int searchR = search.R;
		float searchH = search.GetHue();
		float searchS = search.GetSaturation();
		float searchL = search.GetBrightness();
		// These tolerances are used only in hue/saturation mode, where the branch below replaces
		// them.
		float hueTolerance = 255f;
		float saturationTolerance = 255f;
		float brightnessTolerance = 255f;
		if (toleranceIsHueSaturation)
		{
			hueTolerance = channelTolerance / 360000f;
			saturationTolerance = channelTolerance / 3600f;
			brightnessTolerance = channelTolerance / 3600f;
		}
		ParallelProcessScanlines(area.Top, area.Bottom - 1, delegate(int y)
		{
			int rowOffset = y * stride;
			for (int i = left; i <= right; i++)
			{
				// A transparent search colour instead replaces every pixel with alpha 0 by the
				// whole replace value, alpha included. Exceptions on this path are swallowed and
				// the pixel is skipped.
				if (matchTransparent)
				{
					try
					{
						if (Color.FromArgb(GetPixel(i, y)).A == 0)
						{
							SetPixel(i, y, replaceColor);
						}
						continue;
					}
					catch
					{
						continue;
					}
				}
				int pixel = GetPixel(i, y);
				if (!toleranceIsHueSaturation)
				{
					int red = (pixel >> 16) & 0xFF;
					int green = (pixel >> 8) & 0xFF;
					int blue = pixel & 0xFF;
					if ((Math.Abs(searchR - red) <= channelTolerance) & (Math.Abs(searchG - green) <= channelTolerance) & (Math.Abs(searchB - blue) <= channelTolerance))
					{
						// Keeps the pixel's top byte and takes the low 24 bits from replace.
						int replaced = (pixel & -16777216) + (replaceColor & 0xFFFFFF);
						// With InsertLargeScanline set, the write goes to Bits plus the row
						// offset; otherwise SetPixel writes through BitPtr.
						if (InsertLargeScanline)
						{
							Marshal.WriteInt32(Bits + rowOffset + i * 4, replaced);
						}
						else
						{
							SetPixel(i, y, replaced);
						}
					}
				}
				else
				{
					float hueDiff = Color.FromArgb(pixel).GetHue() - searchH;
					float saturationDiff = Color.FromArgb(pixel).GetSaturation() - searchS;
					float brightnessDiff = Color.FromArgb(pixel).GetBrightness() - searchL;
					hueDiff *= hueDiff;
					saturationDiff *= saturationDiff;
					brightnessDiff *= brightnessDiff;
					if ((hueDiff <= hueTolerance) & (saturationDiff <= saturationTolerance) & (brightnessDiff <= brightnessTolerance))
					{
						int replaced = (pixel & -16777216) + (replaceColor & 0xFFFFFF);
						if (InsertLargeScanline)
						{
							Marshal.WriteInt32(Bits + rowOffset + i * 4, replaced);
						}
						else
						{
							SetPixel(i, y, replaced);
						}
					}
				}
			}
		}, InsertLargeScanline ? 2097152 : ((GlobalState.NumProcessorCores == 2) ? 32 : 16));
	}

	public void SetOpacity(int value, bool forceOpacity)
	{
		SetOpacity(new Rectangle(0, 0, width, height), value, forceOpacity);
	}

	/// <summary>
	/// With forceOpacity, every pixel's alpha becomes value and its RGB is kept. Otherwise alpha is
	/// only lowered: an alpha above value becomes value, and a pixel that is all zero becomes black
	/// with alpha value. For example, with value 128, alpha 200 becomes 128 and alpha 50 stays 50.
	/// Pixels are read as 4 bytes, and value should be 0..255 so the shift by 24 fits in the top
	/// byte.
	/// </summary>
	public void SetOpacity(Rectangle area, int value, bool forceOpacity)
	{
		int left = area.Left;
		int right = area.Right;
		try
		{
			if (forceOpacity)
			{
				ParallelProcessScanlines(area.Top, area.Bottom - 1, delegate(int y)
				{
					int rowOffset = y * stride;
					for (int i = left; i < right; i++)
					{
						int rgb = Marshal.ReadInt32(Bits + rowOffset + i * 4) & 0xFFFFFF;
						Marshal.WriteInt32(Bits + rowOffset + i * 4, rgb + (value << 24));
					}
				}, InsertLargeScanline ? 2097152 : ((GlobalState.NumProcessorCores == 2) ? 64 : 32));
				return;
			}
			ParallelProcessScanlines(area.Top, area.Bottom - 1, delegate(int y)
			{
				int rowOffset = y * stride;
				for (int i = left; i < right; i++)
				{
					int rgb = Marshal.ReadInt32(Bits + rowOffset + i * 4) & 0xFFFFFF;
					int alpha = (int)((uint)Marshal.ReadInt32(Bits + rowOffset + i * 4) >> 24);
					if (alpha == 0 && rgb == 0)
					{
						Marshal.WriteInt32(Bits + rowOffset + i * 4, value << 24);
					}
					else if (alpha > value)
					{
						Marshal.WriteInt32(Bits + rowOffset + i * 4, rgb + (value << 24));
					}
				}
			}, InsertLargeScanline ? 2097152 : ((GlobalState.NumProcessorCores == 2) ? 64 : 32));
		}
		catch (Exception ex)
		{
			throw ex;
		}
	}

	public void Shift(int a, int r, int g, int b)
	{
		Shift(new Rectangle(0, 0, width, height), a, r, g, b);
	}

	/// <summary>
	/// Adds a, r, g and b to the matching channel of each pixel in area. A result below 0 becomes
	/// 0, but a result above 255 keeps the channel's original value. For example, red 250 with
	/// r=+10 stays 250, and red 5 with r=-10 becomes 0.
	/// </summary>
	public void Shift(Rectangle area, int a, int r, int g, int b)
	{
		int left = area.Left;
		int right = area.Right;
		ParallelProcessScanlines(area.Top, area.Bottom - 1, delegate(int y)
		{
			int rowOffset = y * stride;
			for (int i = left; i < right; i++)
			{
				int pixel = Marshal.ReadInt32(Bits + rowOffset + i * 4);
				int alpha = ((pixel >> 24) & 0xFF) + a;
				int red = ((pixel >> 16) & 0xFF) + r;
				int green = ((pixel >> 8) & 0xFF) + g;
				int blue = (pixel & 0xFF) + b;
				alpha = (alpha < 0) ? 0 : ((alpha > 255) ? ((pixel >> 24) & 0xFF) : alpha);
				red = (red < 0) ? 0 : ((red > 255) ? ((pixel >> 16) & 0xFF) : red);
				green = (green < 0) ? 0 : ((green > 255) ? ((pixel >> 8) & 0xFF) : green);
				blue = (blue < 0) ? 0 : ((blue > 255) ? (pixel & 0xFF) : blue);
				Marshal.WriteInt32(Bits + rowOffset + i * 4, (alpha << 24) | (red << 16) | (green << 8) | blue);
			}
		}, InsertLargeScanline ? 2097152 : ((GlobalState.NumProcessorCores == 2) ? 64 : 32));
	}

	/// <summary>
	/// Reinterprets both ints as uint and blends with the overload below.
	/// </summary>
	public static void PixelBlend(ref int d, int s)
	{
		uint blended = (uint)d;
		PixelBlend(ref blended, (uint)s);
		d = (int)blended;
	}

	/// <summary>
	/// Blends s over d with straight alpha in integer arithmetic: outA = sA + dA*(255-sA)/255, and
	/// each channel = (s*sA + d*dA*(255-sA)/255)/outA. For example, red at alpha 128 over opaque
	/// blue gives outA 255, red 128 and blue 127.
	/// </summary>
	public static void PixelBlend(ref uint d, uint s)
	{
		uint sourceAlpha = s >> 24;
		uint destAlpha = d >> 24;
		uint inverseAlpha = 255 - sourceAlpha;
		uint outAlpha = sourceAlpha + destAlpha * inverseAlpha / 255;
		// When both alphas are zero, d becomes 0, which also avoids dividing by outA.
		if (outAlpha == 0)
		{
			d = 0u;
			return;
		}
		uint red = (((s >> 16) & 0xFF) * sourceAlpha + ((d >> 16) & 0xFF) * destAlpha * inverseAlpha / 255) / outAlpha;
		uint green = (((s >> 8) & 0xFF) * sourceAlpha + ((d >> 8) & 0xFF) * destAlpha * inverseAlpha / 255) / outAlpha;
		uint blue = ((s & 0xFF) * sourceAlpha + (d & 0xFF) * destAlpha * inverseAlpha / 255) / outAlpha;
		d = (outAlpha << 24) | (red << 16) | (green << 8) | blue;
	}

	/// <summary>
	/// Replaces only the top byte of the 32-bit pixel at (x,y), addressed from Bits without
	/// startOffset.
	/// </summary>
	public unsafe void SetAlpha(int x, int y, byte c)
	{
		uint* ptr = (uint*)(void*)(Bits + x * 4 + y * stride);
		*ptr = (*ptr & 0xFFFFFF) | ((uint)c << 24);
	}

	/// <summary>
	/// Writes 4 bytes at BitPtr + x*4 + y*stride, so a view writes its own pixel, whatever the
	/// pixel format.
	/// </summary>
	public void SetPixel(int x, int y, int c)
	{
		Marshal.WriteInt32(BitPtr + x * 4 + y * stride, c);
	}

	/// <summary>
	/// Copies one 32-bit pixel from from(fromX, fromY) to (x,y). Both are addressed from Bits with
	/// 4 bytes per pixel, and from is never reassigned.
	/// </summary>
	public unsafe void SetPixel(int x, int y, ref EditableBitmap from, int fromX, int fromY)
	{
		uint* target = (uint*)(void*)(Bits + x * 4 + y * stride);
		uint* source = (uint*)(void*)(from.Bits + fromX * 4 + fromY * from.Stride);
		*target = *source;
	}

	public void BinaryThreshold(int level)
	{
		BinaryThreshold(new Rectangle(0, 0, width, height), level);
	}

	/// <summary>
	/// Computes luma with the weights 30, 59 and 11, which sum to 100, and compares it with
	/// level*100, so level is on the 0..255 scale. For example, grey (100,100,100) gives 10000,
	/// which is below 12800 at level 128, so the pixel turns black. Darker pixels become black and
	/// the rest become white, and both keep their alpha.
	/// </summary>
	public void BinaryThreshold(Rectangle area, int level)
	{
		int left = area.Left;
		int right = area.Right;
		ParallelProcessScanlines(area.Top, area.Bottom - 1, delegate(int y)
		{
			int rowOffset = y * stride;
			for (int i = left; i < right; i++)
			{
				int pixel = Marshal.ReadInt32(Bits + rowOffset + i * 4);
				if (((pixel & 0xFF0000) >> 16) * 30 + ((uint)((pixel & 0xFF00) >> 8) * 59u) + ((pixel & 0xFF) * 11) < level * 100)
				{
					Marshal.WriteInt32(Bits + rowOffset + i * 4, pixel & -16777216);
				}
				else
				{
					Marshal.WriteInt32(Bits + rowOffset + i * 4, pixel | 0xFFFFFF);
				}
			}
		}, InsertLargeScanline ? 2097152 : ((GlobalState.NumProcessorCores == 2) ? 64 : 32));
	}

	public void OpacityThreshold()
	{
		OpacityThreshold(new Rectangle(0, 0, width, height));
	}

	/// <summary>
	/// Walks the alpha byte, byte 3 of each 32bpp ARGB pixel in memory, and sets it to 1 when it is
	/// under 128 and to 255 otherwise. As a result, no pixel ends fully transparent.
	/// </summary>
	public void OpacityThreshold(Rectangle area)
	{
		int left = area.Left;
		int right = area.Right;
		ParallelProcessScanlines(area.Top, area.Bottom - 1, delegate(int y)
		{
			IntPtr alphaByte = Bits + y * stride + left * 4 + 3;
			for (int i = left; i < right; i++)
			{
				Marshal.WriteByte(alphaByte, (byte)((Marshal.ReadByte(alphaByte) < 128) ? 1 : 255));
				alphaByte += 4;
			}
		}, InsertLargeScanline ? 2097152 : ((GlobalState.NumProcessorCores == 2) ? 64 : 32));
	}

	/// <summary>
	/// Packs one bit per pixel, most significant bit first, into rows of ceil(width/8) bytes. For
	/// example, width 10 needs 2 bytes, and x=9 sets 128&gt;&gt;1 in byte 1. A bit is set where the
	/// 32-bit pixel's top byte is non-zero. The pooled scratch buffer is disposed before the bitmap
	/// is returned to the caller.
	/// </summary>
	public Bitmap Build1BPPBitmap()
	{
		int rowBytes = (width % 8 == 0) ? (width / 8) : (width / 8 + 1);
		Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format1bppIndexed);
		bitmap.SetResolution(96f, 96f);
		BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, bitmap.PixelFormat);
		SharedPinnedByteArray pinnedByteArray = FENDETOMemoryPool.Instance.GetPinnedByteArray(height * rowBytes, owner: true, 0);
		// A 1bpp source already has this packing, so the first rowBytes of each of its rows are
		// copied as they are.
		if (PixelFormat == PixelFormat.Format1bppIndexed)
		{
			for (int y = 0; y < height; y++)
			{
				for (int byteIndex = 0; byteIndex < rowBytes; byteIndex++)
				{
					Marshal.WriteByte(pinnedByteArray.Bits + y * rowBytes + byteIndex, Marshal.ReadByte(Bits + startOffset + y * stride + byteIndex));
				}
			}
		}
		else
		{
			byte[] row = new byte[rowBytes];
			for (int y = 0; y < height; y++)
			{
				Array.Clear(row, 0, rowBytes);
				for (int x = 0; x < width; x++)
				{
					if ((uint)Marshal.ReadInt32(Bits + x * 4 + y * stride) > 16777215u)
					{
						row[x / 8] = (byte)(row[x / 8] | (128 >> (x % 8)));
					}
				}
				Marshal.Copy(row, 0, pinnedByteArray.Bits + y * rowBytes, row.Length);
			}
		}
		byte[] data = new byte[pinnedByteArray.ByteLength];
		Marshal.Copy(pinnedByteArray.Bits, data, 0, data.Length);
		for (int y = 0; y < height; y++)
		{
			// Rows are copied one at a time because the 1bpp bitmap's stride is padded, and may be
			// wider than rowBytes.
			Marshal.Copy(data, y * rowBytes, bitmapData.Scan0 + y * bitmapData.Stride, rowBytes);
		}
		bitmap.UnlockBits(bitmapData);
		pinnedByteArray.Dispose();
		return bitmap;
	}

	/// <summary>
	/// Copies into a new 32bpp ARGB image, passes a clone of its bitmap to ReplaceWith, and then
	/// disposes the temporary image.
	/// </summary>
	private void PromoteTo32bpp()
	{
		if (PixelFormat != PixelFormat.Format32bppArgb)
		{
			EditableBitmap promoted = new EditableBitmap(width, height, PixelFormat.Format32bppArgb);
			CopyTo(GetFullRectangle(), promoted);
			ReplaceWith(promoted.CreateBitmapClone());
			promoted.Dispose();
		}
	}

	/// <summary>
	/// Gives this image the alpha of mask1BPP, converted to 32bpp ARGB, and keeps this image's RGB.
	/// The mask's size must cover this image.
	/// </summary>
	public void MakeOpacityFrom(EditableBitmap mask1BPP)
	{
		try
		{
			if (PixelFormat != PixelFormat.Format32bppArgb)
			{
				PromoteTo32bpp();
			}
			EditableBitmap mask = new EditableBitmap(mask1BPP.bitmap, PixelFormat.Format32bppArgb);
			ParallelProcessScanlines(0, height - 1, delegate(int y)
			{
				int rowOffset = y * stride;
				int maskRowOffset = y * mask.Stride;
				for (int i = 0; i < width; i++)
				{
					IntPtr maskPixel = mask.Bits + maskRowOffset + i * 4;
					// A mask pixel whose top byte is all ones is rewritten as 16777215, whose top
					// byte is zero. That pixel therefore gives alpha 0, and other mask pixels give
					// their own top byte.
					if ((Marshal.ReadInt32(maskPixel) & 0xFF000000u) == 4278190080u)
					{
						Marshal.WriteInt32(maskPixel, 16777215);
					}
					Marshal.WriteInt32(Bits + rowOffset + i * 4, (Marshal.ReadInt32(maskPixel) & -16777216) | (Marshal.ReadInt32(Bits + rowOffset + i * 4) & 0xFFFFFF));
				}
			}, InsertLargeScanline ? 2097152 : ((GlobalState.NumProcessorCores == 2) ? 64 : 32));
			mask.Dispose();
		}
		catch (Exception ex)
		{
			throw ex;
		}
	}

	/// <summary>
	/// Resamples into dest by nearest neighbour: dest (i,y) takes source (int(i*width/dest.width),
	/// int(y*height/dest.height)). For example, scaling 100 columns to 40 gives a factor of 2.5, so
	/// dest column 3 reads source column 7. A dest that is not 32bpp gets a 32bpp temporary, which
	/// is scaled into and then copied over with CopyTo.
	/// </summary>
	public void ScaleTo(EditableBitmap dest)
	{
		if (dest.PixelFormat != PixelFormat.Format32bppArgb)
		{
			EditableBitmap scaled = new EditableBitmap(dest.width, dest.height, PixelFormat.Format32bppArgb);
			ScaleTo(scaled);
			scaled.CopyTo(dest);
			scaled.Dispose();
			return;
		}
		// A source that is not 32bpp ARGB has its top byte forced on in every pixel written.
		bool makeOpaque = PixelFormat != PixelFormat.Format32bppArgb;
		ParallelProcessScanlines(0, dest.Height - 1, delegate(int y)
		{
			float scaleY = (float)height / dest.height;
			float scaleX = (float)width / dest.width;
			int sourceRow = (int)(y * scaleY) * stride;
			int destRow = y * dest.stride;
			for (int i = 0; i < dest.width; i++)
			{
				int sourceX = (int)(i * scaleX);
				int pixel = Marshal.ReadInt32(Bits + sourceRow + sourceX * pixelFormatSize);
				if (makeOpaque)
				{
					pixel |= -16777216;
				}
				Marshal.WriteInt32(dest.Bits + destRow + i * 4, pixel);
			}
		}, InsertLargeScanline ? 2097152 : ((GlobalState.NumProcessorCores == 2) ? 64 : 32));
	}

	public void CopyTo(EditableBitmap dest)
	{
		Rectangle area = new Rectangle(0, 0, width, height);
		CopyTo(area, dest);
	}

	/// <summary>
	/// Copies area from this image into dest at the same coordinates. A channel value of -1 copies
	/// whole pixels, and 0..pixelFormatSize-1 selects one byte within each source pixel; a larger
	/// channel throws.
	/// </summary>
	public unsafe void CopyTo(Rectangle area, EditableBitmap dest, int channel = -1)
	{
		int left = area.Left;
		int right = area.Right;
		if (channel > pixelFormatSize - 1)
		{
			throw new Exception("Requested copy of invalid-sized pixel format: " + PixelFormat);
		}
		// When both images are 32bpp ARGB and channel is -1, only each source pixel's first byte
		// is written into dest's first three bytes, and dest's fourth byte is left alone. For
		// example, source bytes (10,20,30,255) give dest bytes (10,10,10,unchanged).
		if (channel == -1 && PixelFormat == PixelFormat.Format32bppArgb && dest.PixelFormat == PixelFormat.Format32bppArgb)
		{
			ParallelProcessScanlines(area.Top, area.Bottom - 1, delegate(int y)
			{
				byte* destPixel = (byte*)(void*)(dest.Bits + y * dest.Stride + left * 4);
				byte* source = (byte*)(void*)(Bits + y * stride + left * 4);
				for (int i = left; i < right; i++)
				{
					destPixel += 4;
					int value = *source;
					source += 4;
					*(destPixel - 4) = (byte)value;
					*(destPixel - 3) = (byte)value;
					*(destPixel - 2) = (byte)value;
				}
			}, InsertLargeScanline ? 2097152 : ((GlobalState.NumProcessorCores == 2) ? 32 : 16));
			return;
		}
		// These flags are computed once here, outside the per-row delegate.
		bool formatSize3 = pixelFormatSize == 3;
		bool formatSize34 = pixelFormatSize == 3 && dest.PixelFormatSize == 4;
		bool formatSize4 = pixelFormatSize == 4;
		ParallelProcessScanlines(area.Top, area.Bottom - 1, delegate(int y)
		{
			byte* destPixel = (byte*)(void*)(dest.Bits + y * dest.Stride + left * dest.PixelFormatSize);
			// The source pointer starts at the chosen channel byte; Math.Max maps -1 to 0.
			byte* source = (byte*)(void*)(Bits + y * stride + left * pixelFormatSize + Math.Max(channel, 0));
			for (int i = left; i < right; i++)
			{
				// Value is used only in the single-channel branches. A 3-byte source writes 255 to
				// dest's first byte. A 4-byte source writes value there only when it is larger, so
				// repeated calls keep a running maximum.
				int value = *source;
				if (channel == -1)
				{
					// The colour is copied; a 24bpp source gives an opaque 32bpp pixel.
					destPixel[0] = source[0];
					destPixel[1] = source[1];
					destPixel[2] = source[2];
					if (dest.PixelFormatSize == 4)
					{
						destPixel[3] = formatSize34 ? byte.MaxValue : source[3];
					}
				}
				else if (formatSize3 || formatSize34)
				{
					*destPixel = byte.MaxValue;
				}
				else if (formatSize4 && value > *destPixel)
				{
					*destPixel = (byte)value;
				}
				destPixel += dest.PixelFormatSize;
				source += pixelFormatSize;
			}
		}, InsertLargeScanline ? 2097152 : ((GlobalState.NumProcessorCores == 2) ? 32 : 16));
	}

	/// <summary>
	/// Uses PixelBlend to place each blendTarget pixel over this image's pixel and stores the
	/// result in this image, after promoting it to 32bpp if needed. The using block disposes
	/// blendTarget on return, so callers must not use it afterwards. Exceptions within a row are
	/// swallowed.
	/// </summary>
	public virtual unsafe void BlendWith(EditableBitmap blendTarget)
	{
		if (PixelFormat != PixelFormat.Format32bppArgb)
		{
			PromoteTo32bpp();
		}
		EditableBitmap blendSource = this;
		int left = 0;
		int right = width;
		using (blendTarget)
		{
			ParallelProcessScanlines(0, height - 1, delegate(int y)
			{
				// A blendTarget with no buffer address leaves the row untouched.
				if (blendTarget.Bits == IntPtr.Zero && blendTarget.ByteArray.Bits.Equals(IntPtr.Zero))
				{
					return;
				}
				try
				{
					int rowOffset = y * stride;
					int targetRowOffset = y * blendTarget.Stride;
					for (int i = left; i < right; i++)
					{
						// Rows whose offset lies past either buffer's BitsLength are skipped.
						if (targetRowOffset < blendTarget.BitsLength && rowOffset < blendSource.BitsLength)
						{
							PixelBlend(ref *(uint*)(void*)(blendSource.Bits + rowOffset + i * 4), (uint)Marshal.ReadInt32(blendTarget.Bits + targetRowOffset + i * 4));
						}
					}
				}
				catch
				{
				}
			}, InsertLargeScanline ? 2097152 : ((GlobalState.NumProcessorCores == 2) ? 32 : 16));
		}
	}

	/// <summary>
	/// Performs the same blend limited to area. blendTarget is still disposed on return, and
	/// exceptions here are not caught.
	/// </summary>
	public virtual unsafe void BlendWith(EditableBitmap blendTarget, Rectangle area)
	{
		if (PixelFormat != PixelFormat.Format32bppArgb)
		{
			PromoteTo32bpp();
		}
		EditableBitmap blendSource = this;
		int left = area.Left;
		int right = area.Right;
		using (blendTarget)
		{
			ParallelProcessScanlines(area.Top, area.Bottom - 1, delegate(int y)
			{
				// The row is processed only when blendTarget has a buffer address.
				if (!(blendTarget.Bits == IntPtr.Zero) || !blendTarget.ByteArray.Bits.Equals(IntPtr.Zero))
				{
					int rowOffset = y * stride;
					int targetRowOffset = y * blendTarget.Stride;
					for (int i = left; i < right; i++)
					{
						if (targetRowOffset < blendTarget.BitsLength && rowOffset < blendSource.BitsLength)
						{
							PixelBlend(ref *(uint*)(void*)(blendSource.Bits + rowOffset + i * 4), (uint)Marshal.ReadInt32(blendTarget.Bits + targetRowOffset + i * 4));
						}
					}
				}
			}, InsertLargeScanline ? 2097152 : ((GlobalState.NumProcessorCores == 2) ? 32 : 16));
		}
	}

	public void Diff(EditableBitmap target, ref EditableBitmap diffBitmap)
	{
		Diff(target, ref diffBitmap, 0);
	}

	/// <summary>
	/// Writes into diffBitmap, which is created as 32bpp ARGB at this size when null, the absolute
	/// difference of the two images' red bytes, stored as a plain int. For example, red 200 against
	/// 150 writes 50, with every other byte zero.
	/// </summary>
	public void Diff(EditableBitmap target, ref EditableBitmap diffBitmap, int channelTolerance)
	{
		if (diffBitmap == null)
		{
			diffBitmap = new EditableBitmap(width, height, PixelFormat.Format32bppArgb);
		}
		// A ref parameter cannot be captured by a lambda, so the bitmap is copied to a local
		// first.
		EditableBitmap derefDiff = diffBitmap;
		int left = 0;
		int right = width;
		ParallelProcessScanlines(0, height - 1, delegate(int y)
		{
			int rowOffset = y * stride;
			int diffRowOffset = y * derefDiff.Stride;
			int targetRowOffset = y * target.Stride;
			for (int i = left; i < right; i++)
			{
				int pixel = Marshal.ReadInt32(Bits + rowOffset + i * 4);
				int targetPixel = Marshal.ReadInt32(target.Bits + targetRowOffset + i * 4);
				Marshal.WriteInt32(derefDiff.Bits + diffRowOffset + i * 4, Math.Abs(((pixel >> 16) & 0xFF) - ((targetPixel >> 16) & 0xFF)));
			}
		}, InsertLargeScanline ? 2097152 : ((GlobalState.NumProcessorCores == 2) ? 32 : 16));
	}

	/// <summary>
	/// Computes the same red difference into a new bitmap that the caller owns. The using block
	/// disposes target.
	/// </summary>
	public EditableBitmap Diff(EditableBitmap target)
	{
		EditableBitmap derefDiff = new EditableBitmap(width, height, PixelFormat.Format32bppArgb);
		int left = 0;
		int right = width;
		using (target)
		{
			ParallelProcessScanlines(0, height - 1, delegate(int y)
			{
				int rowOffset = y * stride;
				int diffRowOffset = y * derefDiff.Stride;
				int targetRowOffset = y * target.Stride;
				for (int i = left; i < right; i++)
				{
					int pixel = Marshal.ReadInt32(Bits + rowOffset + i * 4);
					int targetPixel = Marshal.ReadInt32(target.Bits + targetRowOffset + i * 4);
					Marshal.WriteInt32(derefDiff.Bits + diffRowOffset + i * 4, Math.Abs(((pixel >> 16) & 0xFF) - ((targetPixel >> 16) & 0xFF)));
				}
			}, InsertLargeScanline ? 2097152 : ((GlobalState.NumProcessorCores == 2) ? 32 : 16));
		}
		return derefDiff;
	}

	public Histogram GetHistogram()
	{
		return GetHistogram(new Rectangle(0, 0, width, height));
	}

	/// <summary>
	/// Counts grey levels over area into partial histograms, one per slot, with the slot chosen by
	/// GlobalState.ThreadId modulo the processor count. It then sums the partials into one
	/// histogram and records the area's pixel count.
	/// </summary>
	public Histogram GetHistogram(Rectangle area)
	{
		// Slots that no thread claims stay null and are skipped when the partials are merged.
		Histogram[] partials = new Histogram[Environment.ProcessorCount];
		Histogram grayHistogram = new Histogram(promotedHistogram: false);
		int left = area.Left;
		int right = area.Right;
		ParallelProcessScanlines(area.Top, area.Bottom - 1, delegate(int y)
		{
			int slot = GlobalState.ThreadId % partials.Length;
			// Threads whose ids share a slot share its histogram, so the slot is claimed and
			// counted atomically.
			if (System.Threading.Volatile.Read(ref partials[slot]) == null)
				System.Threading.Interlocked.CompareExchange(ref partials[slot], new Histogram(promotedHistogram: false), null);
			Histogram histogram = partials[slot];
			int rowOffset = y * stride;
			for (int i = left; i < right; i++)
			{
				// Reading through BitPtr honours a view's startOffset, and each pixel is taken as
				// 4 bytes.
				uint pixel = (uint)Marshal.ReadInt32(BitPtr + rowOffset + i * 4);
				// The weights 151, 28 and 77 sum to 256, so grey stays within 0..255.
				int grey = (int)((float)((int)((65280 & pixel) >> 8) * 151 + ((int)((16711680 & pixel) >> 16) * 28 + (255 & pixel) * 77)) / 256f);
				System.Threading.Interlocked.Increment(ref histogram.Values[grey]);
			}
		});
		// The merge runs after ParallelProcessScanlines has returned, which happens only once
		// every row is done.
		for (int i = 0; i < partials.Length; i++)
		{
			if (partials[i] != null)
			{
				for (int j = 0; j < 256; j++)
				{
					grayHistogram.Values[j] += partials[i].Values[j];
				}
			}
		}
		grayHistogram.SetPixelArea(area.Width * area.Height);
		return grayHistogram;
	}

	public Rectangle GetFullRectangle()
	{
		return new Rectangle(0, 0, width, height);
	}

	public void Clear(Color color)
	{
		Fill(color);
	}

	/// <summary>
	/// Clamps only negative edges to 0, and does not limit edges past the image. For example,
	/// (-5,-5,20,20) gives left 0, top 0, right 15 and bottom 15.
	/// </summary>
	private void ClampArea(Rectangle area, out int left, out int right, out int top, out int bottom)
	{
		left = ((area.X >= 0) ? area.X : 0);
		right = ((area.Right >= 0) ? area.Right : 0);
		top = ((area.Top >= 0) ? area.Top : 0);
		bottom = ((area.Bottom >= 0) ? area.Bottom : 0);
	}

	public void Fill(Color fill)
	{
		Rectangle area = new Rectangle(0, 0, width, height);
		Fill(area, fill);
	}

	/// <summary>
	/// Writes fill's ARGB as 4-byte pixels addressed from Bits. Rows are skipped when Bits is zero.
	/// </summary>
	public void Fill(Rectangle area, Color fill)
	{
		int ifill = fill.ToArgb();
		int left = area.Left;
		int right = area.Right;
		ParallelProcessScanlines(area.Top, area.Bottom - 1, delegate(int y)
		{
			if (Bits != IntPtr.Zero)
			{
				int rowOffset = y * stride;
				for (int i = left; i < right; i++)
				{
					Marshal.WriteInt32(Bits + rowOffset + i * 4, ifill);
				}
			}
		}, InsertLargeScanline ? 2097152 : ((GlobalState.NumProcessorCores == 2) ? 32 : 16));
	}

	/// <summary>
	/// Makes the clamped area transparent; the example above clears a 15x15 square at the origin.
	/// </summary>
	private void ClearArea(int x, int y, int areaWidth, int areaHeight)
	{
		Rectangle area = new Rectangle(x, y, areaWidth, areaHeight);
		ClampArea(area, out var left, out var right, out var top, out var bottom);
		Rectangle clamped = new Rectangle(left, top, right - left, bottom - top);
		Fill(clamped, Color.Transparent);
	}

	/// <summary>
	/// Turns the image half a turn: the pixel at (x,y) moves to (width-1-x, height-1-y).
	/// </summary>
	public void Rotate180()
	{
		// Swapping each pixel in the first half with its mirror covers every pair once. For
		// example, 3x3 runs i from 0 to 3, and the centre pixel (1,1) is its own mirror.
		for (int i = 0; i < width * height / 2; i++)
		{
			int pixel = GetPixel(i % width, i / width);
			SetPixel(i % width, i / width, GetPixel(width - 1 - i % width, height - 1 - i / width));
			SetPixel(width - 1 - i % width, height - 1 - i / width, pixel);
		}
	}

	/// <summary>
	/// Forwards to the overload that uses transparency and discards minx and miny.
	/// </summary>
	public EditableBitmap CreateView(Color backgroundColor)
	{
		int minx;
		int miny;
		return CreateView(backgroundColor, out minx, out miny);
	}

	public EditableBitmap CreateView(Color backgroundColor, out int minx, out int miny)
	{
		return CreateView(backgroundColor, out minx, out miny, useTransparency: true);
	}

	/// <summary>
	/// Works on rect shrunk by one pixel on each side. First it fills columns left..right-1 of rows
	/// top..bottom-1 with a fixed value. Next it sets the top row, bottom row, left column and
	/// right column each to their own average RGB, with the constant added. Finally, it doubles the
	/// alpha of every pixel in the image whose alpha is below 128; for example, 64 becomes 128.
	/// </summary>
	public void ExtractRectAndInterpolate(Rectangle rect)
	{
		int top = rect.Top + 1;
		int bottom = rect.Bottom - 1;
		int left = rect.Left + 1;
		int right = rect.Right - 1;
		for (int y = top; y < bottom; y++)
		{
			for (int x = left; x < right; x++)
			{
				int c = 1140850688;
				SetPixel(x, y, c);
			}
		}
		int topRed = 0;
		int topGreen = 0;
		int topBlue = 0;
		// The top row lies inside the filled block, so its average equals the fill's RGB. Row
		// bottom and column right lie outside the block and average the image's existing pixels.
		for (int x = left; x < right; x++)
		{
			int c = 1140850688;
			try
			{
				c = GetPixel(x, top);
			}
			catch
			{
			}
			topRed += (c >> 16) & 0xFF;
			topGreen += (c >> 8) & 0xFF;
			topBlue += c & 0xFF;
		}
		// The guards skip the division when rect leaves no interior columns or rows.
		if (right - left != 0)
		{
			topRed /= right - left;
			topGreen /= right - left;
			topBlue /= right - left;
		}
		for (int x = left; x < right; x++)
		{
			int topColor = (topRed << 16) + (topGreen << 8) + topBlue;
			SetPixel(x, top, 1140850688 + topColor);
		}
		int bottomRed = 0;
		int bottomGreen = 0;
		int bottomBlue = 0;
		for (int x = left; x < right; x++)
		{
			int c = 1140850688;
			try
			{
				c = GetPixel(x, bottom);
			}
			catch
			{
			}
			bottomRed += (c >> 16) & 0xFF;
			bottomGreen += (c >> 8) & 0xFF;
			bottomBlue += c & 0xFF;
		}
		if (right - left != 0)
		{
			bottomRed /= right - left;
			bottomGreen /= right - left;
			bottomBlue /= right - left;
		}
		for (int x = left; x < right; x++)
		{
			int bottomColor = (bottomRed << 16) + (bottomGreen << 8) + bottomBlue;
			SetPixel(x, bottom, 1140850688 + bottomColor);
		}
		int leftRed = 0;
		int leftGreen = 0;
		int leftBlue = 0;
		for (int y = top; y < bottom; y++)
		{
			int c = 1140850688;
			try
			{
				c = GetPixel(left, y);
			}
			catch
			{
			}
			leftRed += (c >> 16) & 0xFF;
			leftGreen += (c >> 8) & 0xFF;
			leftBlue += c & 0xFF;
		}
		if (bottom - top != 0)
		{
			leftRed /= bottom - top;
			leftGreen /= bottom - top;
			leftBlue /= bottom - top;
		}
		for (int y = top; y < bottom; y++)
		{
			int leftColor = (leftRed << 16) + (leftGreen << 8) + leftBlue;
			SetPixel(left, y, 1140850688 + leftColor);
		}
		int rightRed = 0;
		int rightGreen = 0;
		int rightBlue = 0;
		for (int y = top; y < bottom; y++)
		{
			int c = 1140850688;
			try
			{
				c = GetPixel(right, y);
			}
			catch
			{
			}
			rightRed += (c >> 16) & 0xFF;
			rightGreen += (c >> 8) & 0xFF;
			rightBlue += c & 0xFF;
		}
		if (bottom - top != 0)
		{
			rightRed /= bottom - top;
			rightGreen /= bottom - top;
			rightBlue /= bottom - top;
		}
		for (int y = top; y < bottom; y++)
		{
			int rightColor = (rightRed << 16) + (rightGreen << 8) + rightBlue;
			SetPixel(right, y, 1140850688 + rightColor);
		}
		int rowWidth = width;
		ParallelProcessScanlines(0, height - 1, delegate(int y)
		{
			int rowOffset = y * stride;
			for (int i = 0; i < rowWidth; i++)
			{
				uint pixel = (uint)Marshal.ReadInt32(Bits + rowOffset + i * 4);
				uint alphaBits = 4278190080u & pixel;
				// Alpha below 128 can be shifted left by one without overflowing the 32-bit value.
				if (alphaBits >> 24 < 128)
				{
					Marshal.WriteInt32(Bits + y * stride + i * 4, (int)((alphaBits << 1) | (pixel & 0xFFFFFF)));
				}
			}
		}, InsertLargeScanline ? 2097152 : ((GlobalState.NumProcessorCores == 2) ? 32 : 16));
	}

	/// <summary>
	/// Applies m to rows 1..height-2 and columns 1..width-2. The neighbours are read from
	/// sourceCopy, which is built from this image before the pass, and the centre term is read from
	/// this image. The sum is divided by Factor, Offset is added and negative results become 0.
	/// Then sum*65535 is added to each of the centre's R, G and B, each channel is capped at 255,
	/// and alpha is set opaque. For example, an all-black neighbourhood adds nothing but still
	/// makes the pixel opaque.
	/// </summary>
	public unsafe bool Convolve3x3(ConvMatrix m)
	{
		// m.Factor is changed in place when it is 0.
		if (m.Factor == 0)
		{
			m.Factor = 1;
		}
		EditableBitmap sourceCopy = new EditableBitmap(this, PixelFormat);
		int nWidth = width;
		int stride2 = stride;
		int twoPixelFormatSize = pixelFormatSize * 2;
		ParallelProcessScanlines(1, height - 2, delegate(int y)
		{
			if (y >= 1)
			{
				int rowOffset = y * stride;
				for (int i = 1; i < nWidth - 1; i++)
				{
					if (i >= 1)
					{
						int centreOffset = rowOffset + i * pixelFormatSize;
						int belowOffset = centreOffset + stride2;
						int belowRightOffset = belowOffset + pixelFormatSize;
						int aboveOffset = centreOffset - stride2;
						int aboveLeftOffset = aboveOffset - pixelFormatSize;
						// The neighbour offsets are built from the centre by ±stride and
						// ±pixelFormatSize. Dividing by 16711680 maps a 24-bit value to about
						// 0..1.004.
						float belowLeft = (Marshal.ReadInt32(sourceCopy.Bits + belowRightOffset - twoPixelFormatSize) & 0xFFFFFF) / 16711680f;
						float below = (Marshal.ReadInt32(sourceCopy.Bits + belowOffset) & 0xFFFFFF) / 16711680f;
						float belowRight = (Marshal.ReadInt32(sourceCopy.Bits + belowRightOffset) & 0xFFFFFF) / 16711680f;
						float left = (Marshal.ReadInt32(sourceCopy.Bits + centreOffset - pixelFormatSize) & 0xFFFFFF) / 16711680f;
						float aboveLeft = (Marshal.ReadInt32(sourceCopy.Bits + aboveLeftOffset) & 0xFFFFFF) / 16711680f;
						float aboveRight = (Marshal.ReadInt32(sourceCopy.Bits + aboveLeftOffset + twoPixelFormatSize) & 0xFFFFFF) / 16711680f;
						float right = (Marshal.ReadInt32(sourceCopy.Bits + centreOffset + pixelFormatSize) & 0xFFFFFF) / 16711680f;
						float above = (Marshal.ReadInt32(sourceCopy.Bits + aboveOffset) & 0xFFFFFF) / 16711680f;
						float sum = m.TopLeft * aboveLeft + m.MidTop * above + m.TopRight * aboveRight + m.MidLeft * left + m.Pixel * (float)(Marshal.ReadInt32(Bits + y * stride + i * 4) & 0xFFFFFF) / 16711680f + m.MidRight * right + m.BottomLeft * belowLeft + m.MidBottom * below + m.BottomRight * belowRight;
						sum /= m.Factor;
						sum += m.Offset;
						if (sum < 0f)
						{
							sum = 0f;
						}
						int centrePixel = (int)(*(uint*)(void*)(sourceCopy.Bits + centreOffset));
						uint red = (uint)(((centrePixel >> 16) & 0xFF) + sum * 65535f);
						uint green = (uint)(((centrePixel >> 8) & 0xFF) + sum * 65535f);
						uint blue = (uint)((centrePixel & 0xFF) + sum * 65535f);
						// A centre equal to 2130706432 in sourceCopy ends that row's delegate, so
						// the rest of the row is left unchanged.
						if (*(uint*)(void*)(sourceCopy.Bits + centreOffset) == 2130706432)
						{
							return;
						}
						Marshal.WriteInt32(Bits + centreOffset, -16777216 | ((red > 255) ? 16711680 : ((int)red << 16)) | ((green > 255) ? 65280 : ((int)green << 8)) | ((blue > 255) ? 255 : ((int)blue)));
					}
				}
			}
		});
		sourceCopy.Dispose();
		return true;
	}

	/// <summary>
	/// Returns 0 only when pixelFormatSize, width, height and every byte within each row's
	/// width*pixelFormatSize match; row padding is ignored. Null, a type other than EditableBitmap,
	/// or any difference gives -1, so this tests equality rather than an ordering.
	/// </summary>
	public int CompareTo(object obj)
	{
		if (obj == null)
		{
			return -1;
		}
		if (!(obj is EditableBitmap))
		{
			return -1;
		}
		EditableBitmap other = (EditableBitmap)obj;
		if (other.PixelFormatSize != pixelFormatSize || other.Width != width || other.Height != height)
		{
			return -1;
		}
		int rowLength = width * pixelFormatSize;
		for (int y = 0; y < height; y++)
		{
			int rowOffset = startOffset + y * stride;
			int otherRowOffset = other.StartOffset + y * other.Stride;
			for (int i = 0; i < rowLength; i++)
			{
				if (Marshal.ReadByte(Bits + rowOffset + i) != Marshal.ReadByte(other.Bits + otherRowOffset + i))
				{
					return -1;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Compares the overlapping region byte by byte over the smaller pixel size, and returns -1 if
	/// any channel differs by more than channelTolerance. For example, with tolerance 2, bytes 100
	/// and 103 differ by 3, so the result is -1.
	/// </summary>
	public int CompareTo(EditableBitmap ebmp, int channelTolerance)
	{
		EditableBitmap thisderefComp = this;
		int left = 0;
		int right = Math.Min(width, ebmp.Width);
		int channels = Math.Min(pixelFormatSize, ebmp.PixelFormatSize);
		bool differenceFound = false;
		// All rows share differenceFound; once it is set, rows that start later return
		// immediately.
		ParallelProcessScanlines(0, Math.Min(height, ebmp.Height) - 1, delegate(int y)
		{
			if (differenceFound)
			{
				return;
			}
			int rowOffset = y * stride;
			int otherRowOffset = y * ebmp.Stride;
			for (int i = left; i < right; i++)
			{
				// When OwnerTrim is set, columns outside it are skipped, and a row outside it is
				// abandoned.
				if (thisderefComp.OwnerTrim != Rectangle.Empty)
				{
					if (i < thisderefComp.OwnerTrim.Left || i >= thisderefComp.OwnerTrim.X + thisderefComp.OwnerTrim.Width)
					{
						continue;
					}
					if (y < thisderefComp.OwnerTrim.Top || y >= thisderefComp.OwnerTrim.Y + thisderefComp.OwnerTrim.Height)
					{
						return;
					}
				}
				for (int j = 0; j < channels; j++)
				{
					int difference = Math.Abs(Marshal.ReadByte(thisderefComp.Bits + rowOffset + i * pixelFormatSize + j) - Marshal.ReadByte(ebmp.Bits + otherRowOffset + i * ebmp.PixelFormatSize + j));
					if (difference > channelTolerance)
					{
						differenceFound = true;
						return;
					}
				}
			}
		}, InsertLargeScanline ? 2097152 : ((GlobalState.NumProcessorCores == 2) ? 64 : 32));
		if (differenceFound)
		{
			return -1;
		}
		return 0;
	}
}
