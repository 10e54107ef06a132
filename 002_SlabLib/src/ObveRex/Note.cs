/*
 * A text annotation placed at TextAnchor, with an optional leader drawn from LeaderAnchor to the
 * text-box corner nearest it and an optional diamond marker at the leader's start. Render draws it
 * through an IGeometryRenderer. Font and Color are excluded from XML, and the strings XMLFont and
 * XMLColor are serialized under those element names instead. This class does not convert between
 * the two forms.
 */
using System;
using System.Xml.Serialization;
using GarviZo;
using GarviZo.Unit;
using ValtaVel;
using System.Drawing;
using PririRen;

namespace ObveRex
{
	[Serializable()]
	public class Note
	{
		#region Constructors

		public Note()
		{
		}

		/// <summary>
		/// A member-by-member copy: the Font object and importedNote are shared with the source,
		/// not duplicated.
		/// </summary>
		public Note(Note note)
		{
		    importedNote = note.importedNote;
		    LeaderAnchor = note.LeaderAnchor;
		    TextAnchor = note.TextAnchor;
		    Text = note.Text;
		    Arrow = note.Arrow;
		    Leader = note.Leader;
		    Rotation = note.Rotation;
		    Font = note.Font;
		    Color = note.Color;
		    XMLimportedNote = note.XMLimportedNote;
		    XMLColor = note.XMLColor;
		    XMLFont = note.XMLFont;
		}

		#endregion
		#region Attributes

		[XmlIgnore()]
		public object importedNote;

		private BasicPoint _LeaderAnchor;
		public BasicPoint LeaderAnchor 		{ 			get{return this._LeaderAnchor;} 			set{this._LeaderAnchor=value;} 		}

		private BasicPoint _TextAnchor;
		public BasicPoint TextAnchor { get { return this._TextAnchor; } set { this._TextAnchor = value; } }

		private string _Text;
		public string Text		{			get { return this._Text; }			set { this._Text = value; }		}

		private bool _Arrow;
		public bool Arrow		{			get { return this._Arrow; }			set { this._Arrow = value; }		}

		private bool _Leader;
		public bool Leader		{			get { return this._Leader; }			set { this._Leader = value; }		}

		private Degree _Rotation;
		public Degree Rotation		{			get { return this._Rotation; }			set { this._Rotation = value; }		}

		private Font _Font;
        [XmlIgnore()]
		public Font Font
		{
			get { return this._Font; }
			set { this._Font = value; }
		}

		private System.Drawing.Color _Color;
        [XmlIgnore()]
		public System.Drawing.Color Color
		{
			get { return this._Color; }
			set { this._Color = value; }
		}

		/// <summary>
		/// The text's lines, as the DXF export writes them.
		/// </summary>
		[XmlIgnore()]
		public string[] Comment
		{
			// A null Text gives one empty line. Example: "a\nb" gives ["a", "b"]. With "\r\n" line
			// ends, each line keeps a trailing '\r'.
			get { return (Text ?? "").Split('\n'); }
		}
		#endregion
		#region XML Serialization

		[XmlElement("ImportedNote")]
		public string XMLimportedNote
		{
			get;
			set;
		} 
       [XmlElement("Color")]		public string XMLColor 		{ 			get; 			set;		} 		[XmlElement("Font")]		public string XMLFont { get; set; }
		#endregion
		#region Methods

		protected BoundingBox GetTextBox()
		{
		    // The text's box from its anchor, measured with GDI+ in the note's font.
		    BoundingBox box = new BoundingBox();
		    box.Add(TextAnchor);
		    // The 1×1 bitmap exists only to obtain a Graphics for measuring, and both are disposed
		    // after use.
		    using (Bitmap scratch = new Bitmap(1, 1))
		    using (Graphics g = Graphics.FromImage(scratch))
		    {
		        // A null Font falls back to the system default font so measuring still works.
		        SizeF size = g.MeasureString(Text ?? "", Font ?? SystemFonts.DefaultFont);
		        box.Add(new BasicPoint(TextAnchor.X + size.Width, TextAnchor.Y + size.Height, TextAnchor.Z));
		    }
		    return box;
		}

		protected virtual BasicPoint TextLeaderPosition
		{
			get
			{
			    // The corner of the text box nearest the leader's anchor.
			    BoundingBox box = GetTextBox();
			    BasicPoint min = box.Min, max = box.Max;
			    // Picks the min or max side on each axis, depending on which side of the box
			    // centre the leader anchor lies. Example: box (0,0)–(10,4) with anchor (-5,8)
			    // gives x: -5 < 5 so 0, and y: 8 < 2 fails so 4, giving the corner (0,4).
			    return new BasicPoint(LeaderAnchor.X < (min.X + max.X) / 2 ? min.X : max.X, LeaderAnchor.Y < (min.Y + max.Y) / 2 ? min.Y : max.Y, TextAnchor.Z);
			}
		}

		#endregion
		#region Render

		protected void DrawLeaderLine(IGeometryRenderer device, BasicLine leaderLine)
		{
		    device.Render(leaderLine);
		    // The marker goes at the leader line's start, which Render builds from LeaderAnchor.
		    if (Arrow)
		        device.Render(leaderLine.StartPoint, 4f, 1f, Styles.PointStyle.Diamond);
		}

		public virtual void Render(IGeometryRenderer device)
		{
		    // The colour is set before the leader is drawn, so the leader uses the note's colour
		    // too.
		    device.SetColor(Color);
		    if (Leader)
		        DrawLeaderLine(device, new BasicLine(LeaderAnchor, TextLeaderPosition));
		    device.Render(TextAnchor, Text, Font, Color, ValtaVel.TextAnchor.LowerLeft);
		}

		#endregion
		#region Comparison Methods

		/// <summary>
		/// Rotations are compared by their angle field, and Font by the static Equals so that two
		/// nulls count as equal. importedNote and the XML strings are not compared.
		/// </summary>
		public virtual bool IsEqual(Note note)
		{
		    return note != null && note.LeaderAnchor == LeaderAnchor && note.TextAnchor == TextAnchor && note.Text == Text
		        && note.Arrow == Arrow && note.Leader == Leader && note.Rotation.angle == Rotation.angle && note.Color == Color
		        && Equals(note.Font, Font);
		}

		#endregion
	}
}
