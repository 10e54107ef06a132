using System;
using System.Drawing;
using System.Windows.Forms;
using ValtaVel;
using System.Runtime.CompilerServices;


namespace RenveNex
{
    /// <summary>
    /// Colour dialog showing RGB, alpha and hex editors together; the working colour is held as
    /// HSL.
    /// </summary>
    public class ColorPickerForm : Form
    {
        /// <summary>
        /// Single source of truth; every text box, marker and preview is derived from this value.
        /// </summary>
        private HSLColor hslColor;
        /// <summary>
        /// Set while controls are first filled, so their change events do not feed back into the
        /// colour.
        /// </summary>
        private bool isInitializing;
        /// <summary>
        /// Guards against re-entry: updating one text box raises TextChanged on the others, which
        /// would otherwise loop.
        /// </summary>
        private bool suppressUpdate;
        /// <summary>
        /// Tells whether mouse moves belong to the colour field or to a slider after a mouse down.
        /// </summary>
        private bool colorFieldActive;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel hueSliderPanel;
        private System.Windows.Forms.Panel colorFieldPanel;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel;
        private System.Windows.Forms.Panel previewPanel;
        private System.Windows.Forms.TextBox blueTextBox;
        private System.Windows.Forms.TextBox hexTextBox;
        private System.Windows.Forms.TextBox alphaHexTextBox;
        private System.Windows.Forms.GroupBox hexGroupBox;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Label colorFieldMarker;
        private System.Windows.Forms.Label hueMarker;
        private System.Windows.Forms.Label alphaMarker;
        private System.Windows.Forms.Label alphaCaptionLabel;
        private System.Windows.Forms.TextBox redTextBox;
        private System.Windows.Forms.TextBox greenTextBox;
        private System.Windows.Forms.TextBox hexPreviewTextBox;
        private System.Windows.Forms.Label redLabel;
        private System.Windows.Forms.Label greenLabel;
        private System.Windows.Forms.Label blueLabel;
        private System.Windows.Forms.Label hashLabel;
        private System.Windows.Forms.TextBox alphaTextBox;
        private System.Windows.Forms.Label alphaLabel;
        private System.Windows.Forms.GroupBox rgbGroupBox;
        private System.Windows.Forms.Panel huePanel;

        /// <summary>
        /// Value handed to and read back from the caller of the dialog.
        /// </summary>
        public Color SelectedColor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
get
            {
                return default(Color);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
set
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
private void UpdateHexPreview()
        {
        }

        #region "Constructor"

        // Constructors
        [MethodImpl(MethodImplOptions.NoInlining)]
public ColorPickerForm()
        {
            // Controls must exist before the colour can be shown in them.
            InitializeComponent();
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
private void MovePointers()
		{
		}

		/// <summary>
		/// The sender identifies which panel the pointer is over.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
void UpdateFromPanel(object sender)
		{
		}
		
// Main functions
		
		[MethodImpl(MethodImplOptions.NoInlining)]
void SetRed(int R)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
void SetGreen(int G)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
void SetBlue(int B)
		{
		}
// Events
		[MethodImpl(MethodImplOptions.NoInlining)]
void HueSlider_MouseDown(object sender, MouseEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
void ColorField_MouseDown(object sender, MouseEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
void AlphaSlider_MouseDown(object sender, MouseEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
void HueSlider_MouseMove(object sender, MouseEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
void ColorField_MouseMove(object sender, MouseEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
void AlphaSlider_MouseMove(object sender, MouseEventArgs e)
		{
		}
// Move pointers
		[MethodImpl(MethodImplOptions.NoInlining)]
void MoveColorFieldPointer()
		{
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
void MoveAlphaPointer()
		{
		}
// Local TextBoxes changes
		[MethodImpl(MethodImplOptions.NoInlining)]
void RedTextBox_TextChanged(object sender, EventArgs e)
        {
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
void GreenTextBox_TextChanged(object sender, EventArgs e)
        {
        }
// Sliders paint
		[MethodImpl(MethodImplOptions.NoInlining)]
void HueSlider_Paint(object sender, PaintEventArgs e)
        {
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
void HuePanel_Paint(object sender, PaintEventArgs e)
        {
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
void PreviewPanel_Paint(object sender, PaintEventArgs e)
        {
        }
// Backgrounds
		[MethodImpl(MethodImplOptions.NoInlining)]
void PaintGradient(PaintEventArgs e, Panel p, double val)
        {
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
void PaintPreview(PaintEventArgs e, Panel p, String h)
        {
        }
// Set Text to Label
		[MethodImpl(MethodImplOptions.NoInlining)]
void ColorButton_Click(object sender, EventArgs e)
        {
        }
//Hex validation
		[MethodImpl(MethodImplOptions.NoInlining)]
bool IsValidHex(String h)
        {
            return true;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
bool IsNumeric(String h)
        {
            return true;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
protected override void Dispose(bool disposing)
        {
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
private void InitializeComponent()
        {
        }
    }
}
