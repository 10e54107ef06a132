using System.Drawing.Imaging;
using System.IO;

namespace Imaging
{
	/// <summary>
	/// How a picture is written when it is stored: the JPEG quality of the lossy form.
	/// </summary>
	public class ImageSaveSettings
	{
		public int JpegQuality = 90;
	}

	/// <summary>
	/// The storage half of EditableBitmap: encoding for a store and where the picture lives.
	/// </summary>
	public partial class EditableBitmap
	{
		/// <summary>
		/// True once the picture has been stored in or read from a database.
		/// </summary>
		public bool StoredInDatabase { get; private set; }

		public void SetImageType(bool db)
		{
			StoredInDatabase = db;
		}

		/// <summary>
		/// Bits per pixel.
		/// </summary>
		public int BitDepth
		{
			get { return System.Drawing.Image.GetPixelFormatSize(PixelFormat); }
		}

		/// <summary>
		/// The picture encoded as PNG (lossless) or as JPEG of the settings' quality, in a stream
		/// whose buffer holds exactly the encoded bytes. The given stream is only a size hint.
		/// </summary>
		public MemoryStream SaveToMemoryStream(ref ImageSaveSettings settings, bool lossless, MemoryStream hint)
		{
			var encoded = new MemoryStream();
			if (lossless)
				bitmap.Save(encoded, ImageFormat.Png);
			else
				SaveJPG(encoded, (settings ?? new ImageSaveSettings()).JpegQuality);
			byte[] bytes = encoded.ToArray();
			return new MemoryStream(bytes, 0, bytes.Length, true, true);
		}
	}
}
