using System;
using System.Drawing;
using System.Windows.Forms;
using GarviZo.Unit;

namespace SlabLib
{
	/// <summary>
	/// The note editor's rotation state and its controls' handlers.
	/// </summary>
	public partial class NotesControl
	{
		internal const byte reRotate90 = PrivateData.ReRotate90;
		internal const byte reRotate270 = PrivateData.ReRotate270;

		Degree angle;
		bool exceptionalRotation = true;

		/// <summary>
		/// The note's rotation, shown in degrees in RotateCombo. Setting it fires no event.
		/// </summary>
		public Degree Angle {
			get { return angle; }
			set {
				angle = value;
				RotateCombo.Value = new GarviZo.Measurement (value.angle, RotateCombo.InternalUnits, RotateCombo.MeasurementType);
			}
		}

		/// <summary>
		/// A rotation typed in degrees.
		/// </summary>
		void RotateCombo_ValueChanged (object sender, EventArgs e)
		{
			if (RotateCombo.Value.Value == angle.angle)
				return;
			angle.angle = RotateCombo.Value.Value;
			OnParameterChange ();
		}

		/// <summary>
		/// While true, checking a rotate box turns an upside-down text a quarter (TransUpsideDown);
		/// cleared while a note is loaded, and set again by the rotate boxes.
		/// </summary>
		bool ExceptionalRotation {
			get { return exceptionalRotation; }
			set { exceptionalRotation = value; }
		}

		/// <summary>
		/// Upside-down text turned a quarter is drawn turned instead of flipped: the flip is cleared.
		/// </summary>
		void TransUpsideDown ()
		{
			UpsideDown.Checked = false;
		}

		void OnParameterChange ()
		{
			if (ParameterChange != null)
				ParameterChange (Note);
		}

		void TextArea_TextChanged (object sender, EventArgs e)
		{
			if (Change != null)
				Change (Note);
		}

		/// <summary>
		/// The rotate boxes exclude each other.
		/// </summary>
		void Rotate_CheckedChanged (object sender, EventArgs e)
		{
			CheckBox box = (CheckBox)sender;
			if (box.Checked) {
				(box == Rotate90 ? Rotate270 : Rotate90).Checked = false;
				if (ExceptionalRotation)
					TransUpsideDown ();
			}
			ExceptionalRotation = true;
			OnParameterChange ();
		}

		/// <summary>
		/// Upside-down text is flipped, not turned: the rotate boxes are cleared.
		/// </summary>
		void UpsideDown_CheckedChanged (object sender, EventArgs e)
		{
			if (UpsideDown.Checked) {
				Rotate90.Checked = false;
				Rotate270.Checked = false;
			}
			OnParameterChange ();
		}

		void Style_CheckedChanged (object sender, EventArgs e)
		{
			CurrentEditFontBold = BoldButton.Checked;
			CurrentEditFontItalic = ItalicButton.Checked;
			zoomedFontStyle = (CurrentEditFontBold ? FontStyle.Bold : FontStyle.Regular) | (CurrentEditFontItalic ? FontStyle.Italic : FontStyle.Regular);
			OnParameterChange ();
		}

		void SetColor (Color color)
		{
			TextColor = color;
			colorsPanel.BackColor = color;
			OnParameterChange ();
		}

		void TextColorDrop_SelectedIndexChanged (object sender, EventArgs e)
		{
			SetColor (Color.FromName ((string)TextColorDrop.SelectedItem));
		}

		void colorsPanel_Click (object sender, EventArgs e)
		{
			colorDialog.Color = TextColor;
			if (colorDialog.ShowDialog () == DialogResult.OK)
				SetColor (colorDialog.Color);
		}

		/// <summary>
		/// The chosen font becomes the edit font, its style the bold and italic boxes.
		/// </summary>
		void FontButtonIcon_Click (object sender, EventArgs e)
		{
			using (FontDialog dialog = new FontDialog { Font = CurrentFont }) {
				if (dialog.ShowDialog () != DialogResult.OK)
					return;
				CurrentEditFont = dialog.Font.LogicalFont ();
				CurrentFont = dialog.Font;
				BoldButton.Checked = dialog.Font.Bold;
				ItalicButton.Checked = dialog.Font.Italic;
				OnParameterChange ();
			}
		}

		void RemoveButton_Click (object sender, EventArgs e)
		{
			if (Remove != null)
				Remove (Note);
		}

		void SaveButton_Click (object sender, EventArgs e)
		{
			if (Change != null)
				Change (Note);
		}

		void DoneButton_Click (object sender, EventArgs e)
		{
			if (ExitNotes != null)
				ExitNotes (Note, true);
		}

		/// <summary>
		/// Leaves without the edits: the note as it was set.
		/// </summary>
		void CancelButton_Click (object sender, EventArgs e)
		{
			if (ExitNotes != null)
				ExitNotes (note, false);
		}
	}
}
