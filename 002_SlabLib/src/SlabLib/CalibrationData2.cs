using System.Drawing;
using FenreLor;
using GarviZo.Unit;
using ValtaVel;
using EditableBitmap = global::Imaging.EditableBitmap;

namespace SlabLib.Imaging.Calibration
{
	/// <summary>
	/// The calibration of a digital slab's camera: the image of the dot-grid card, the correction
	/// grid found on it, the pixel size of the corrected image, and the background colour and
	/// origin of the photos taken with it. Its image is stored apart from the slab.
	/// </summary>
	public class CalibrationData2
	{
		public CalibrationData2(EditableBitmap image)
		{
			Image = image;
			float dpi = image.Bitmap.HorizontalResolution;
			PixelSize = new MillimetersPerPixel(new Millimeter(Inch.Millimeters), dpi > 0 ? dpi : 1);
		}

		/// <summary>
		/// The calibration of a dot grid of the given pitch done on the card; its corrected image
		/// has the grid's pixel spacing per pitch.
		/// </summary>
		public CalibrationData2(global::Imaging.Calibration calibration, Millimeter pitch, Color backgroundColor)
		{
			Image = calibration.CalibratedImage;
			Grid = calibration.CorrectionGrid;
			PixelSize = new MillimetersPerPixel(pitch, Grid.GridPixelSpacing);
			BackgroundColor = backgroundColor;
		}

		public EditableBitmap Image { get; set; }

		public Grid Grid { get; set; }

		public MillimetersPerPixel PixelSize { get; set; }

		public Color BackgroundColor { get; set; }

		/// <summary>
		/// The machine origin in the photo's pixels.
		/// </summary>
		public PointF Origin { get; set; }

		/// <summary>
		/// Writes the pixel size into the image as its resolution, which the stored image keeps.
		/// </summary>
		public void WriteToMeta()
		{
			float dpi = (float)(Inch.Millimeters / (double)PixelSize);
			Image.Bitmap.SetResolution(dpi, dpi);
		}

		public void SetImageType(bool db)
		{
			Image.SetImageType(db);
		}

		public static implicit operator EditableBitmap(CalibrationData2 calibration)
		{
			return calibration == null ? null : calibration.Image;
		}

		public static implicit operator CalibrationData2(EditableBitmap image)
		{
			return image == null ? null : new CalibrationData2(image);
		}
	}
}
