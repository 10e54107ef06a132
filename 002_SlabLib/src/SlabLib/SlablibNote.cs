using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing;
using System.Diagnostics;
using GarviZo;
using ObveRex;
using PririRen;
using ValtaVel;

namespace SlabLib
{
	/// <summary>
	/// The debugger shows the note text, then ", editing" only while Editing is true, then which
	/// part was last picked and both anchors.
	/// </summary>
	[DebuggerDisplay("{Text}{(Editing)?, editing:}, pick:{LastPicked}, txt:{TextAnchor}, lead:{LeaderAnchor}")]
	[Serializable]
	public class SlablibNote : Note
	{
		/// <summary>
		/// Marked XmlIgnore, so the working transform is not written with the note and must be set
		/// again after the note is read back.
		/// </summary>
		private BasicMatrix workingTransform;
		private bool editing;
		private SlablibNote.LastPickedType lastPicked;

		[XmlIgnore]
		public BasicMatrix WorkingTransform
		{
			get
			{
				return workingTransform;
			}
			set
			{
				workingTransform = value;
			}
		}

		/// <summary>
		/// Editing state belongs to the session only; XmlIgnore keeps it out of saved XML.
		/// </summary>
		[XmlIgnore]
		public bool Editing
		{
			get
			{
				return editing;
			}
			set
			{
				editing = value;
			}
		}

		/// <summary>
		/// XmlIgnore keeps the last pick out of saved XML, so it is not restored when a note is
		/// read back.
		/// </summary>
		[XmlIgnore]
		public SlablibNote.LastPickedType LastPicked
		{
			get
			{
				return lastPicked;
			}
			set
			{
				lastPicked = value;
			}
		}

		/// <summary>
		/// The note editor's settings (font, upside-down state); not written to XML.
		/// </summary>
		[XmlIgnore]
		public PrivateData PrivateData { get; set; }

		/// <summary>
		/// The path the note belongs to.
		/// </summary>
		public Guid PathGUID { get; set; }

		/// <summary>
		/// The note's rotation, under the name the note editor uses.
		/// </summary>
		[XmlIgnore]
		public GarviZo.Unit.Degree Angle
		{
			get { return Rotation; }
			set { Rotation = value; }
		}

		public SlablibNote()
		{
		}

		public SlablibNote(Note note)
			: base(note)
		{
		}

		public SlablibNote(SlablibNote note)
			: base(note)
		{
			workingTransform = note.workingTransform;
			editing = note.editing;
			lastPicked = note.lastPicked;
			PrivateData = note.PrivateData;
			PathGUID = note.PathGUID;
		}

		public void SetWorkingTransform(BasicMatrix transform)
		{
			workingTransform = transform;
		}

		public static void DrawEditingAnchor(IGeometryRenderer device, BasicPoint anchor)
		{
			device.Render(anchor, 8f, 1f, Styles.PointStyle.Square);
		}

		/// <summary>
		/// Marks the anchors, and in debug builds the text's drawn rectangle.
		/// </summary>
		private void RenderEditing(IGeometryRenderer device)
		{
			System.Drawing.Rectangle drawn = device.GetRenderedStringRect(TextAnchor, Text ?? "", NoteFont, Color, ValtaVel.TextAnchor.LowerLeft);
			DrawRenderedRectangle(device, GetRenderedRectangle(device, drawn));
			DrawEditingAnchor(device, TextAnchor);
			if (Leader)
				DrawEditingAnchor(device, LeaderAnchor);
		}

		/// <summary>
		/// The corners of a screen rectangle in world coordinates.
		/// </summary>
		private List<BasicPoint> GetRenderedRectangle(IGeometryRenderer device, System.Drawing.Rectangle rectangle)
		{
			return new List<BasicPoint>
			{
				device.GetWorldCoordinate(new BasicPoint(rectangle.Left, rectangle.Top, 0)),
				device.GetWorldCoordinate(new BasicPoint(rectangle.Right, rectangle.Top, 0)),
				device.GetWorldCoordinate(new BasicPoint(rectangle.Right, rectangle.Bottom, 0)),
				device.GetWorldCoordinate(new BasicPoint(rectangle.Left, rectangle.Bottom, 0))
			};
		}

		/// <summary>
		/// Conditional("DEBUG") drops every call to this method from release builds, so nothing it
		/// draws may be relied on outside debug builds.
		/// </summary>
		[Conditional("DEBUG")]
		private static void DrawRenderedRectangle(IGeometryRenderer device, List<BasicPoint> renderedRect)
		{
			renderedRect.Add(renderedRect[0]);
			for (int i = 1; i < renderedRect.Count; i++)
				device.Render(new BasicLine(renderedRect[i - 1], renderedRect[i]));
		}

		private void RenderLeader(IGeometryRenderer device, Font font, ref BasicLine leader)
		{
			DrawLeaderLine(device, leader);
		}

		/// <summary>
		/// The editor's font when it has one, else the note's.
		/// </summary>
		private Font NoteFont
		{
			get { return PrivateData != null && PrivateData.CurrentFont != null ? PrivateData.CurrentFont : Font ?? SystemFonts.DefaultFont; }
		}

		/// <summary>
		/// The angle the text is drawn at: the rotation, half a turn more when upside down, and
		/// the editor's quarter turns.
		/// </summary>
		private GarviZo.Unit.Degree TextAngle
		{
			get
			{
				GarviZo.Unit.Degree angle = Rotation;
				if (PrivateData == null)
					return angle;
				if (PrivateData.FlipText)
					angle += 180;
				if (PrivateData.UpsideDownType == PrivateData.ReRotate90)
					angle += 90;
				else if (PrivateData.UpsideDownType == PrivateData.ReRotate270)
					angle += 270;
				return angle;
			}
		}

		/// <summary>
		/// Draws the leader and the text turned by TextAngle about the text anchor, through the
		/// working transform when one is set; marks the anchors while editing.
		/// </summary>
		public override void Render(IGeometryRenderer device)
		{
			if (workingTransform != null)
			{
				device.PushWorldMatrix();
				device.MultWorldMatrix(ref workingTransform);
			}
			Font font = NoteFont;
			device.SetColor(Color);
			if (Leader)
			{
				BasicLine leader = new BasicLine(LeaderAnchor, TextLeaderPosition);
				RenderLeader(device, font, ref leader);
			}
			BasicMatrix turn = BasicMath.RotationTransform2D(TextAngle);
			BasicPoint turned = turn.Apply(TextAnchor);
			turn.m[0, 3] = TextAnchor.X - turned.X;
			turn.m[1, 3] = TextAnchor.Y - turned.Y;
			device.PushWorldMatrix();
			device.MultWorldMatrix(ref turn);
			device.Render(TextAnchor, Text, font, Color, ValtaVel.TextAnchor.LowerLeft);
			device.PopWorldMatrix();
			if (editing)
				RenderEditing(device);
			if (workingTransform != null)
				device.PopWorldMatrix();
		}

		/// <summary>
		/// Picks the text (the pick falls in its box) or the leader's anchor when nearer than
		/// distance, which then becomes the new distance; LastPicked tells which.
		/// </summary>
		public bool Pick(ref double distance, BasicInfiniteLine pick)
		{
			BasicPoint at = pick.source;
			BoundingBox box = GetTextBox();
			double toText = System.Math.Max(System.Math.Max(box.Min.X - at.X, at.X - box.Max.X), System.Math.Max(box.Min.Y - at.Y, at.Y - box.Max.Y));
			double toLeader = Leader ? at.DistanceToPoint(LeaderAnchor.X, LeaderAnchor.Y) : double.MaxValue;
			double nearest = System.Math.Min(System.Math.Max(toText, 0), toLeader);
			if (nearest >= distance)
				return false;
			distance = nearest;
			lastPicked = toLeader < System.Math.Max(toText, 0) ? LastPickedType.Leader : LastPickedType.Text;
			return true;
		}

		public void MovePickedAnchor(BasicVector deltaVector)
		{
			if (lastPicked == LastPickedType.Text)
				TextAnchor = TextAnchor + deltaVector;
			else if (lastPicked == LastPickedType.Leader)
				LeaderAnchor = LeaderAnchor + deltaVector;
		}

		public override string ToString()
		{
			return Text;
		}

		/// <summary>
		/// None is the first member, so default(LastPickedType) is None.
		/// </summary>
		public enum LastPickedType
		{
			None,
			Text,
			Leader
		}
	}
}
