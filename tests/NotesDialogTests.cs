/*
 * Tests notes through a renderer that records them and through the notes editing control. Recorder
 * keeps a world matrix with a push and pop stack. It logs each text draw as its position and the
 * direction its x axis maps to, counts lines and points, and ignores everything else. The render
 * tests compare those logs for a note's rotation, flip, leader, anchors and working transform. The
 * pick test moves anchors, and the control test drives NotesControl's boxes and buttons, then
 * reads the events and the note it hands back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CalvoTia;
using GarviZo;
using GarviZo.Unit;
using PririRen;
using SlabLib;
using ValtaVel;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Notes: edited through NotesControl, drawn through a renderer.
	/// </summary>
	[Collection("Forms alone")]
	public class NotesDialogTests
	{
		/// <summary>
		/// Records the text drawn and where the world matrix puts its anchor.
		/// </summary>
		class Recorder : IGeometryRenderer
		{
			/// <summary>
			/// PushWorldMatrix saves the current matrix here and PopWorldMatrix restores it, so
			/// transforms multiplied in between are undone on pop.
			/// </summary>
			readonly Stack<BasicMatrix> stack = new Stack<BasicMatrix>();
			public BasicMatrix WorldMatrix { get; set; } = new BasicMatrix();
			public readonly List<string> Drawn = new List<string>();
			public int Lines, Points;
			public Color Color;

			public void PushWorldMatrix() { stack.Push(WorldMatrix); }
			public void PopWorldMatrix() { WorldMatrix = stack.Pop(); }
			public void MultWorldMatrix(ref BasicMatrix m)
			{
				// The product WorldMatrix × m is built in a new matrix, so no entry is read after
				// being overwritten, and the matrix saved by PushWorldMatrix is left as it was.
				var r = new BasicMatrix();
				for (int i = 0; i < 4; i++)
					for (int j = 0; j < 4; j++)
					{
						double sum = 0;
						for (int k = 0; k < 4; k++)
							sum += WorldMatrix.m[i, k] * m.m[k, j];
						r.m[i, j] = sum;
					}
				WorldMatrix = r;
			}
			public void Render(BasicPoint location, string s, Font font, Color color, ValtaVel.TextAnchor anchor)
			{
				// Mapping the location and a point one unit along x gives the text's position and
				// direction; under a quarter turn the difference is 0,1, printed rounded to whole
				// numbers with the font style.
				BasicPoint at = WorldMatrix.Apply(location), along = WorldMatrix.Apply(new BasicPoint(location.X + 1, location.Y, 0));
				Drawn.Add(string.Format("{0} at {1:0},{2:0} towards {3:0},{4:0} in {5}", s, at.X, at.Y, along.X - at.X, along.Y - at.Y, font.Style));
			}
			/// <summary>
			/// Only lines and points are counted; a leader draws one line, and an editing note's
			/// anchors show as points.
			/// </summary>
			public bool Render(BasicLine l) { Lines++; return true; }
			public bool Render(BasicPoint p, float size, float thickness, Styles.PointStyle style) { Points++; return true; }
			public void SetColor(Color c) { Color = c; }
			public Rectangle GetRenderedStringRect(BasicPoint location, string s, Font font, Color color, ValtaVel.TextAnchor anchor) { return new Rectangle((int)location.X, (int)location.Y, 10, 5); }
			public BasicPoint GetWorldCoordinate(BasicPoint screenCoordinate) { return screenCoordinate; }
			public void StartRender() { }
			public void StopRender() { }
			public void ForceInvalidate() { }
			public bool Render(BasicArc a) { return true; }
			public bool Render(IBasicGeometry e) { return true; }
			public bool Render(IBasicGeometry e, float thickness) { return true; }
			public void SetSubtexture(int textureIndex) { }
			public void LoadTexture(TextureHandle handle) { }
			public TextureHandle BuildTexture(Imaging.EditableBitmap texture, float texelSize) { return null; }
			public bool Render(TexturedTriangle t) { return true; }
			public bool Render(List<TexturedTriangle> t) { return true; }
			public bool Render(int textureIndex, TexturedTriangle t) { return true; }
			public bool Render(BasicTriangle t) { return true; }
			public bool Render(List<BasicTriangle> triangles) { return true; }
			public bool Render(List<BasicPoint> polygon) { return true; }
			public bool Render(List<BasicLine> lineList) { return true; }
			public void RenderRectangle(BasicPoint a, BasicPoint b, BasicPoint c, BasicPoint d, int argb) { }
			public void RenderLine(BasicPoint from, BasicPoint to, double width, Color color) { }
			public void Render(BoundingBox boundingBox) { }
			public float PixelSize { get { return 1; } }
			public BasicVector GetScreenZAxis() { return new BasicVector(0, 0, 1); }
			public IVisibilityManager VisibilityManager { get; set; }
		}

		static SlablibNote Note(string text)
		{
			// Text anchor at 10,20, leader anchor at the origin, red, and a 12 point regular font:
			// the positions and style the render and pick tests assert.
			return new SlablibNote
			{
				Text = text,
				TextAnchor = new BasicPoint(10, 20, 0),
				LeaderAnchor = new BasicPoint(0, 0, 0),
				Color = Color.Red,
				PrivateData = new PrivateData { CurrentFont = new Font(FontFamily.GenericSansSerif, 12) }
			};
		}

		[Fact]
		public void SlablibNote_DrawsItsTextTurned_ItsLeader_AndItsAnchorsWhileEditing()
		{
			SlablibNote note = Note("N1");
			note.Leader = true;
			note.Rotation = new Degree(System.Math.PI / 2);
			var device = new Recorder();
			// With a quarter turn the text stays at its anchor 10,20 and runs along +y; the leader
			// gives the one line, and a note not being edited draws no anchor points.
			note.Render(device);
			Assert.Equal(new[] { "N1 at 10,20 towards 0,1 in Regular" }, device.Drawn);
			Assert.Equal(Color.Red, device.Color);
			Assert.Equal(1, device.Lines);
			Assert.Equal(0, device.Points);

			// Upside down adds half a turn; a working transform moves the whole note.
			note.PrivateData.FlipText = true;
			note.Editing = true;
			var shift = new BasicMatrix();
			// m[0,3] is this matrix's x translation, so the note shifts 100 along x and 10,20
			// becomes 110,20; the flip turns 0,1 into 0,-1, and editing adds the two anchor
			// points.
			shift.m[0, 3] = 100;
			note.SetWorkingTransform(shift);
			device = new Recorder();
			note.Render(device);
			Assert.Equal(new[] { "N1 at 110,20 towards 0,-1 in Regular" }, device.Drawn);
			Assert.Equal(2, device.Points);
		}

		[Fact]
		public void SlablibNote_PicksTheNearerAnchor_AndMovesIt()
		{
			SlablibNote note = Note("N1");
			note.Leader = true;
			double distance = 5;
			// A ray along z through 1,1 passes √2 from the leader anchor, within the limit 5, so
			// the leader is picked; moving it by 3,4 from the origin places it at 3,4.
			Assert.True(note.Pick(ref distance, new BasicInfiniteLine(new BasicPoint(1, 1, 0), new BasicVector(0, 0, 1))));
			Assert.Equal(SlablibNote.LastPickedType.Leader, note.LastPicked);
			note.MovePickedAnchor(new BasicVector(3, 4, 0));
			Assert.Equal(new BasicPoint(3, 4, 0), note.LeaderAnchor);
			distance = 5;
			// The ray through 12,22 hits the text, so the text is picked and the distance becomes
			// 0.
			Assert.True(note.Pick(ref distance, new BasicInfiniteLine(new BasicPoint(12, 22, 0), new BasicVector(0, 0, 1))));
			Assert.Equal(0, distance);
			Assert.Equal(SlablibNote.LastPickedType.Text, note.LastPicked);
			// 500,500 is far from both anchors, so nothing is picked.
			Assert.False(note.Pick(ref distance, new BasicInfiniteLine(new BasicPoint(500, 500, 0), new BasicVector(0, 0, 1))));
		}

		[Fact]
		public void NotesControl_EditsANote_RaisesItsEvents_AndHandsBackTheEdits()
		{
			using (var control = new NotesControl())
			{
				SlablibNote original = Note("first");
				original.PathGUID = Guid.NewGuid();
				// A note turned 270 shows with the Rotate270 box checked.
				original.PrivateData.UpsideDownType = PrivateData.ReRotate270;
				control.Note = original;
				Assert.True(LabelTests.Find<CheckBox>(control, "Rotate270").Checked);
				control.EditNote();
				var events = new List<string>();
				SlablibNote exited = null;
				// Handlers are attached after EditNote, so only the edits below are recorded.
				control.Change += n => events.Add("change " + n.Text);
				control.ParameterChange += n => events.Add("parameter");
				control.Remove += n => events.Add("remove " + n.Text);
				control.ExitNotes += (n, keep) => { exited = n; events.Add("exit " + keep); };

				LabelTests.Find<TextBox>(control, "TextArea").Text = "second";
				LabelTests.Find<CheckBox>(control, "BoldButton").Checked = true;
				LabelTests.Find<ComboBox>(control, "TextColorDrop").SelectedItem = "Blue";
				LabelTests.Find<CheckBox>(control, "UpsideDown").Checked = true;
				var rotate = LabelTests.Find<RenveNex.TextBoxUnits>(control, "RotateCombo");
				rotate.Value = new Measurement(45, rotate.InternalUnits, rotate.MeasurementType);
				LabelTests.Find<Button>(control, "DoneButton").PerformClick();
				// Editing the text raises change first; Done raises exit with true last and hands
				// back a note with the edits and the original's PathGUID.
				Assert.Equal("change second", events[0]);
				Assert.Equal("exit True", events[events.Count - 1]);
				Assert.Equal(5, events.Count(e => e == "parameter")); // bold, colour, upside down (and the 270 box it clears), rotation
				Assert.Equal("second", exited.Text);
				Assert.Equal(original.PathGUID, exited.PathGUID);
				Assert.Equal(Color.Blue.ToArgb(), exited.Color.ToArgb());
				Assert.True(exited.PrivateData.CurrentFont.Bold);
				Assert.True(exited.PrivateData.FlipText);
				// Checking UpsideDown set the flip and cleared the 270 turn to 0.
				Assert.Equal(0, exited.PrivateData.UpsideDownType);
				Assert.Equal(45, exited.Rotation.angle);

				// A quarter turn replaces the flip.
				LabelTests.Find<CheckBox>(control, "Rotate90").Checked = true;
				Assert.False(control.Note.PrivateData.FlipText);
				Assert.Equal(PrivateData.ReRotate90, control.Note.PrivateData.UpsideDownType);
				// Cancel hands back the original object itself, while the control's note keeps the
				// edited text, as the remove event then shows.
				LabelTests.Find<Button>(control, "CancelButton").PerformClick();
				Assert.Same(original, exited);
				LabelTests.Find<Button>(control, "RemoveButton").PerformClick();
				Assert.Equal("remove second", events[events.Count - 1]);

				// A note without a quarter turn clears the box left checked; its bold font of
				// another family comes back as it was set.
				SlablibNote plain = Note("third");
				plain.PrivateData.CurrentFont = new Font(FontFamily.GenericMonospace, 12, FontStyle.Bold);
				control.Note = plain;
				// Loading the note must not let the still checked Rotate90 box write ReRotate90
				// back into it.
				Assert.Equal(0, control.Note.PrivateData.UpsideDownType);
				Assert.Equal(FontFamily.GenericMonospace.Name, control.Note.PrivateData.CurrentFont.FontFamily.Name);
				Assert.True(control.Note.PrivateData.CurrentFont.Bold);
			}
		}
	}
}
