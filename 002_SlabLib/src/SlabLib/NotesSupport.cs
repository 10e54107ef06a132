using System.Drawing;
using GarviZo.Unit;

namespace SlabLib
{
	/// <summary>
	/// Raised by NotesControl with the note as the control holds it.
	/// </summary>
	public delegate void ChangeHandler(SlablibNote note);

	/// <summary>
	/// Raised by NotesControl when editing ends: keep is true for Done, false for Cancel.
	/// </summary>
	public delegate void ExitNotesHandler(SlablibNote note, bool keep);

	/// <summary>
	/// What the note editor keeps of a note beside its text: the rotation, the upside-down state
	/// and the font.
	/// </summary>
	public class PrivateData
	{
		public Degree Angle;
		public bool FlipText;
		/// <summary>
		/// 0, ReRotate90 or ReRotate270: the quarter turns applied on top of Angle.
		/// </summary>
		public byte UpsideDownType;
		public const byte ReRotate90 = 1;
		public const byte ReRotate270 = 2;
		public float LogicalFontScale;
		public Inch FontSize;
		public GraphicsUnit FontUnits;
		public Font CurrentFont;
		public FontFamily FontFamily;
	}

	public static class SlablibConstants
	{
		/// <summary>
		/// The rotation of a new note.
		/// </summary>
		public static readonly Degree NotesAngle = new Degree(0);
		/// <summary>
		/// The largest note font, in inches.
		/// </summary>
		public const float MaxFontSize = 1f;
	}

	public static class FontExtensions
	{
		/// <summary>
		/// The font in pixels at the logical 96 pixels an inch.
		/// </summary>
		public static Font LogicalFont(this Font font)
		{
			return font.LogicalFont(font.SizeInPoints);
		}

		/// <summary>
		/// The font's family and style at the given size in points, in pixels at the logical 96
		/// pixels an inch.
		/// </summary>
		public static Font LogicalFont(this Font font, float sizeInPoints)
		{
			return new Font(font.FontFamily, sizeInPoints * 96f / 72f, font.Style, GraphicsUnit.Pixel);
		}

		public static Font ToNewStyle(this Font font, FontStyle style, GraphicsUnit unit)
		{
			return new Font(font.FontFamily, font.Size, style, unit);
		}
	}
}
