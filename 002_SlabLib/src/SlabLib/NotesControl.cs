using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GarviZo.Unit;

namespace SlabLib
{
	public partial class NotesControl : UserControl
	{
		FontFamily fontFamily;
		Inch fontSize;
		GraphicsUnit fontUnits;
		float fontScale;
		readonly float minFontSize;
		readonly float maxFontSize;
		GraphicsUnit zoomedFontUnit;

		FontStyle zoomedFontStyle;
		SlablibNote note;
		Font zoomedFont, CurrentEditFont;
		bool CurrentEditFontBold, CurrentEditFontItalic;

		///<summary>
		///This event is raised when the note is changed. </summary>
		public event ChangeHandler Change;
		///<summary>
		///This event is raised when the remove button in the interface is pressed. </summary>
		public event ChangeHandler Remove;
		///<summary>
		///This event is raised when a parameter other than text changes. </summary>
		public event ChangeHandler ParameterChange;


		///<summary>
		///Sets or gets the width of the note editing area </summary>
		public int ControlWidth {
			get {
				return Width;
			}
			set {
				Width = value;
				Invalidate ();
			}
		}

		///<summary>
		///The color of notes, gets or sets The note color using any valid .NET color </summary>
		///<Remarks>Seting TextColor will not fire off any events, and it assumes any working note is displayed at current zoom level with appropriate scaling</Remarks>
		public Color TextColor {
			get { return TextArea.ForeColor; }
			set {
				TextArea.ForeColor = value;
				Invalidate ();
			}
		}




		/// <summary>
		/// This event is called whenever the "Done" button is pressed.
		/// </summary>
		public event ExitNotesHandler ExitNotes;

		/// <summary>
		/// Gets or sets the note (SlabLib.SlablibActions.SlablibNote)
		/// </summary>
		[DesignerSerializationVisibilityAttribute (DesignerSerializationVisibility.Hidden)]
		public SlablibNote Note {
			// Each read builds a new SlablibNote from the controls, so changes made to the
			// returned object never reach this control.
			get {
				//Get a new SlablibNote from the user-changeable parameters.
				SlablibNote result = new SlablibNote ();
				PrivateData pd = new PrivateData ();
				pd.Angle = Angle;
				pd.FlipText = UpsideDown.Checked;
				// UpsideDownType is 0 when neither rotate box is checked; reRotate90 wins over
				// reRotate270 when both are checked, since Rotate90 is tested first.
				pd.UpsideDownType = (Rotate90.Checked == false ? (Rotate270.Checked == false ? (byte)0 : reRotate270) : reRotate90);
				pd.LogicalFontScale = fontScale;
				pd.FontSize = fontSize;
				pd.FontUnits = fontUnits;
				pd.CurrentFont = CurrentFont;
				pd.FontFamily = fontFamily;
				result.PrivateData = pd;

				result.Text = NoteText;
				result.Angle = Angle;
				result.Color = TextColor;
				// PathGUID is carried over only from a note that was set earlier; before that the
				// result keeps whatever SlablibNote's constructor gives it.
				if (note != null)
					result.PathGUID = note.PathGUID;
				return result;
			}
			set {
				//Set note equal to what has been passed in...
				note = value;

				//Set operating values
				// Text and Angle are applied before the font fields, and CurrentFont is set last
				// because its setter recomputes fontFamily, fontSize, fontUnits and fontScale,
				// overwriting the values just copied from PrivateData.
				NoteText = note.Text;
				Angle = note.Angle;
				TextColor = note.Color;
				fontFamily = note.PrivateData.FontFamily;
				fontSize = note.PrivateData.FontSize;
				fontUnits = note.PrivateData.FontUnits;
				fontScale = note.PrivateData.LogicalFontScale;
				CurrentFont = note.PrivateData.CurrentFont;

				UpsideDown.Checked = note.PrivateData.FlipText;
				Rotate90.Checked = false;
				Rotate270.Checked = false;

				// Cleared before the rotation checkboxes are set, so checking them here is not
				// taken as a fresh user rotation.
				ExceptionalRotation = false;//Don't want to reset the rotation due to the upside-down text, again!
				// An UpsideDownType of 0 or any other unmatched value leaves both rotate boxes
				// cleared.
				switch (note.PrivateData.UpsideDownType) {
					case reRotate270: {
						TransUpsideDown ();
						Rotate270.Checked = true;
						break;
					}
					case reRotate90: {
						TransUpsideDown ();
						Rotate90.Checked = true;
						break;
					}
				}


			}
		}

		/// <summary>
		/// Gets or sets the font.
		/// </summary>
		[Description("The text font")]
		[Category("Custom")]
		public Font CurrentFont {
			get {
				Font result;
				if (zoomedFontStyle != FontStyle.Regular)
					result = zoomedFont.ToNewStyle (zoomedFontStyle, zoomedFontUnit);
				else
					result = zoomedFont;
				return result;
			}
			set {
				//Reset the font size, units, and style 
				fontFamily = value.FontFamily;
				// Points are converted to inches at 72 points per inch; 18 pt gives 0.25 in.
				fontSize = new Inch (value.SizeInPoints / 72);//Displayed in pixels, stored in inches

				//the default zoom means there is not additional scaling for the DPI differences.
				//However, the display may still be scaled-up by the user (at 125-150%, for instance).  
				//That zoom is mitigated by a general zoom at the application level. 
				fontScale = value.Size / ((float)fontSize) * 72;
				fontUnits = GraphicsUnit.Pixel;
				// A non-null CurrentEditFont takes priority over the passed font's family, size and
				// style; otherwise value's family and style are taken at its size in points.
				Font sourceFont = (CurrentEditFont != null ? CurrentEditFont : value.LogicalFont (value.SizeInPoints));
				zoomedFont = new Font (sourceFont.FontFamily, sourceFont.Size, sourceFont.Style, GraphicsUnit.Pixel);
				// BoldButton is only updated for a styled font, so a regular font leaves its
				// previous checked state.
				if (zoomedFont.Style != FontStyle.Regular)
					BoldButton.Checked = zoomedFont.Bold;
				fontUnits = zoomedFont.Unit;
				// These reassignments replace the fontScale, fontSize and fontUnits computed from
				// value above, so the final values come from zoomedFont.
				fontScale = zoomedFont.SizeInPoints;
				fontSize = new Inch (zoomedFont.SizeInPoints / 72);

				zoomedFontStyle = zoomedFont.Style;
			}
		}
		/// <summary>
		/// Gets or sets the note text.
		/// </summary>
		[Category("Custom")]
		[Description("The text of the note")]
		public string NoteText {
			get { return TextArea.Text; }
			set { TextArea.Text = value; }
		}


		///<summary>Gets or sets the width of the note text container. </summary>
		[Description("The width of the notes text box")]
		[Category("Custom")]
		public int NoteTextboxWidth {
			get { return TextArea.Width; }
			set {
				TextArea.Width = value;
			}
		}

		///<summary>
		///Sets up a note editing user interface. </summary>   
		public NotesControl ()
		{
			CurrentEditFont = null;
			CurrentEditFontBold = false;
			CurrentEditFontItalic = false;
			InitializeComponent ();

			NoteText = "This is a new note";

			zoomedFont = TextArea.Font.LogicalFont ();
			fontFamily = zoomedFont.FontFamily;
			fontSize = new Inch (zoomedFont.SizeInPoints / 72);
			fontScale = zoomedFont.Size / ((float)fontSize) * 72;
			fontUnits = GraphicsUnit.Pixel;
			zoomedFontUnit = GraphicsUnit.Pixel;
			zoomedFontStyle = FontStyle.Regular;

			Angle = SlablibConstants.NotesAngle;
			maxFontSize = SlablibConstants.MaxFontSize;
			// The minimum is stored in inches (points / 72) while maxFontSize comes straight from
			// SlablibConstants.
			minFontSize = TextArea.Font.LogicalFont ().SizeInPoints / 72;
		}

		///<summary>
		///Starts the note editing control</summary> 
		public void EditNote ()
		{
			// Setting the events to null detaches every subscriber, so callers must subscribe
			// again after each call.
			Change = null;
			Remove = null;
			ExitNotes = null;
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
				if (TextArea.Font != null) TextArea.Font.Dispose ();
			base.Dispose (disposing);
		}

		//Hidden elements
		private System.ComponentModel.IContainer components;
		private ColorDialog colorDialog;
		private Label sizeText;
		private Label label1;
		private Label label2;
		private TextBox TextArea;
		private ToolTip toolTip1;
		private ComboBox TextColorDrop;
		private Button FontButtonIcon;
		private RenveNex.TextBoxUnits RotateCombo;
		private CheckBox Rotate90;
		private CheckBox Rotate270;
		private CheckBox UpsideDown;
		private Button RemoveButton;
		private Button DoneButton;
		private Button CancelButton;
		private Button SaveButton;
		private GroupBox groupBox1;
		private GroupBox groupBox2;
		private GroupBox groupBox3;
		private Panel colorsPanel;
		private Label label4;
		private CheckBox BoldButton;
		private CheckBox ItalicButton;
		TableLayoutPanel tableLayoutPanel2;
		TableLayoutPanel tableLayoutPanel1;
	}
}
