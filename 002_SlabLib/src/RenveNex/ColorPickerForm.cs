/*
 * A colour-picker dialog that holds the current colour as an HSLColor. It shows that colour
 * through a saturation-lightness field, a hue slider, an alpha slider, RGBA text boxes, hex boxes
 * and a preview panel. Mouse drags on the panels change one HSL component, and typed text rebuilds
 * the HSL colour from RGB; both paths end in ShowColor, which rewrites the text boxes and moves
 * the markers. suppressUpdate keeps ShowColor's own writes from re-entering the TextChanged
 * handlers. OK and Cancel close the dialog with the matching DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValtaVel;
using System.Drawing.Drawing2D;
using System.Globalization;


namespace RenveNex
{
    public class ColorPickerForm : Form
    {
        private HSLColor hslColor;
        private bool isInitializing;
        private bool suppressUpdate;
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
        private System.Windows.Forms.Panel alphaSliderPanel;

        /// <summary>
        /// The getter converts from HSL on each read, and the setter replaces the HSL colour and
        /// refreshes every view.
        /// </summary>
        public Color SelectedColor
        {
            get
            {
                return hslColor.ToColor();
            }
            set
            {
                hslColor = HSLColor.FromColor(value);
                ShowColor();
            }
        }

        /// <summary>
        /// Fills the text boxes from the colour and moves the markers.
        /// </summary>
        private void ShowColor()
        {
            Color c = hslColor.ToColor();
            // The previous flag is saved and restored rather than cleared, so a call made while an
            // outer caller holds the flag leaves it set.
            bool was = suppressUpdate;
            suppressUpdate = true;
            redTextBox.Text = c.R.ToString();
            greenTextBox.Text = c.G.ToString();
            blueTextBox.Text = c.B.ToString();
            alphaTextBox.Text = c.A.ToString();
            // Each channel becomes two uppercase hex digits; for opaque red the boxes read
            // "FF0000" and "FF".
            hexTextBox.Text = c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
            alphaHexTextBox.Text = c.A.ToString("X2");
            suppressUpdate = was;
            // This runs after the flag is restored, because the preview is built from the hex
            // boxes just written.
            UpdateHexPreview();
            MovePointers();
        }

        private void UpdateHexPreview()
        {
            // Alpha goes first, as in "FFFF0000", which is the AARRGGBB order that
            // Color.FromArgb(int) expects when the text is parsed back.
            hexPreviewTextBox.Text = alphaHexTextBox.Text + hexTextBox.Text;
            previewPanel.Invalidate();
        }

        #region "Constructor"

        // Constructors
        public ColorPickerForm()
        {
            InitializeComponent();
            // Red is the starting colour. UpdateFromPanel does nothing while the flag is set.
            isInitializing = true;
            SelectedColor = Color.Red;
            isInitializing = false;
        }

        #endregion

        private void MovePointers()
        {
            // Hue, from 0 to 360, is mapped onto the panel's pixel rows, and half the marker
            // height is subtracted so the marker is centred on its row.
            hueMarker.Top = (int)(hslColor.Hue / 360 * (hueSliderPanel.Height - 1)) - hueMarker.Height / 2;
            MoveColorFieldPointer();
            MoveAlphaPointer();
            hueSliderPanel.Invalidate();
            colorFieldPanel.Invalidate();
            alphaSliderPanel.Invalidate();
        }

		void UpdateFromPanel(object sender)
		{
			// Panel drags have already changed hslColor, so only the displays need refreshing.
			if (isInitializing) return;
			ShowColor();
		}
		
// Main functions
		
		void SetRed(int red)
		{
			Color c = SelectedColor;
			SetColor(Color.FromArgb(c.A, red, c.G, c.B));
		}

		void SetGreen(int green)
		{
			Color c = SelectedColor;
			SetColor(Color.FromArgb(c.A, c.R, green, c.B));
		}

		void SetBlue(int blue)
		{
			Color c = SelectedColor;
			SetColor(Color.FromArgb(c.A, c.R, c.G, blue));
		}

		void SetAlpha(int alpha)
		{
			// Alpha is set on the HSL colour, which is then rebuilt through SetColor so every box
			// shows the new value.
			hslColor.Alpha = alpha;
			SetColor(hslColor.ToColor());
		}

		/// <summary>
		/// A colour typed in one box: the other boxes follow, the typed box is left as typed.
		/// </summary>
		void SetColor(Color c)
		{
			hslColor = HSLColor.FromColor(c);
			ShowColor();
		}
// Events
		void HueSlider_MouseDown(object sender, MouseEventArgs e)
		{
			// Pressing on a slider clears colorFieldActive, so later moves stop changing the
			// colour field until it is pressed again.
			colorFieldActive = false;
			HueSlider_MouseMove(sender, e);
		}

		void ColorField_MouseDown(object sender, MouseEventArgs e)
		{
			colorFieldActive = true;
			ColorField_MouseMove(sender, e);
		}

		void AlphaSlider_MouseDown(object sender, MouseEventArgs e)
		{
			colorFieldActive = false;
			AlphaSlider_MouseMove(sender, e);
		}

		void HueSlider_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left) return;
			// Clamp keeps drags beyond the panel on its edge. With a height of 256, e.Y 255 gives
			// 255 * 360 / 255 = 360, and % 360 turns that into 0, so the bottom is red like the
			// top.
			hslColor.Hue = Clamp(e.Y, hueSliderPanel.Height - 1) * 360.0 / (hueSliderPanel.Height - 1) % 360;
			UpdateFromPanel(sender);
		}

		void ColorField_MouseMove(object sender, MouseEventArgs e)
		{
			// Moves change the field only with the left button held and after a press in the field
			// since the last press on a slider.
			if (e.Button != MouseButtons.Left || !colorFieldActive) return;
			// Saturation rises left to right and lightness falls top to bottom; with a width of
			// 256, e.X 128 gives 128 / 255, about 0.502.
			hslColor.Saturation = Clamp(e.X, colorFieldPanel.Width - 1) / (double)(colorFieldPanel.Width - 1);
			hslColor.Lightness = 1 - Clamp(e.Y, colorFieldPanel.Height - 1) / (double)(colorFieldPanel.Height - 1);
			UpdateFromPanel(sender);
		}

		void AlphaSlider_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left) return;
			// With a width of 242, e.X 120 gives 120 * 255 / 241, about 126.97, which rounds to
			// 127.
			hslColor.Alpha = (int)System.Math.Round(Clamp(e.X, alphaSliderPanel.Width - 1) * 255.0 / (alphaSliderPanel.Width - 1));
			UpdateFromPanel(sender);
		}

		static int Clamp(int v, int max)
		{
			// The value is limited to the range from 0 to max inclusive.
			return v < 0 ? 0 : (v > max ? max : v);
		}
// Move pointers
		void MoveColorFieldPointer()
		{
			colorFieldMarker.Left = (int)(hslColor.Saturation * (colorFieldPanel.Width - 1)) - colorFieldMarker.Width / 2;
			colorFieldMarker.Top = (int)((1 - hslColor.Lightness) * (colorFieldPanel.Height - 1)) - colorFieldMarker.Height / 2;
		}
		
		void MoveAlphaPointer()
		{
			// With a width of 242, alpha 128 gives 128 / 255 * 241, about 120.97, truncated to
			// 120, then minus 1 for the centring: 119.
			alphaMarker.Left = (int)(hslColor.Alpha / 255.0 * (alphaSliderPanel.Width - 1)) - alphaMarker.Width / 2;
		}
// Local TextBoxes changes
		void RedTextBox_TextChanged(object sender, EventArgs e)
        {
            // IsNumeric skips empty, signed or out-of-range text, so a half-typed entry leaves the
            // colour alone.
            if (!suppressUpdate && IsNumeric(redTextBox.Text)) SetRed(int.Parse(redTextBox.Text));
        }

		void GreenTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!suppressUpdate && IsNumeric(greenTextBox.Text)) SetGreen(int.Parse(greenTextBox.Text));
        }

		void BlueTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!suppressUpdate && IsNumeric(blueTextBox.Text)) SetBlue(int.Parse(blueTextBox.Text));
        }

		void AlphaTextBox_TextChanged(object sender, EventArgs e)
        {
            if (!suppressUpdate && IsNumeric(alphaTextBox.Text)) SetAlpha(int.Parse(alphaTextBox.Text));
        }

		void HexTextBox_TextChanged(object sender, EventArgs e)
        {
            // Both hex boxes share this handler. Eight hex digits with the top bit set parse to a
            // negative int whose bits still give the ARGB channels.
            if (suppressUpdate || hexTextBox.Text.Length != 6 || !IsValidHex(alphaHexTextBox.Text + hexTextBox.Text)) return;
            SetColor(Color.FromArgb(int.Parse(alphaHexTextBox.Text + hexTextBox.Text, NumberStyles.HexNumber)));
        }
// Sliders paint
		void HueSlider_Paint(object sender, PaintEventArgs e)
        {
            Rectangle r = hueSliderPanel.ClientRectangle;
            using (var brush = new LinearGradientBrush(r, Color.Red, Color.Red, LinearGradientMode.Vertical))
            {
                // The seven stops run through hue 0, 60 and so on up to 360 % 360 = 0, so the
                // strip is red at both ends, matching the wrap in HueSlider_MouseMove.
                var blend = new ColorBlend(7);
                for (int i = 0; i < 7; i++)
                {
                    blend.Positions[i] = i / 6f;
                    blend.Colors[i] = new HSLColor(i * 60 % 360, 1, 0.5).ToColor();
                }
                brush.InterpolationColors = blend;
                e.Graphics.FillRectangle(brush, r);
            }
        }

		/// <summary>
		/// The alpha slider: the colour from transparent to opaque.
		/// </summary>
		void AlphaSlider_Paint(object sender, PaintEventArgs e)
        {
            Color c = SelectedColor;
            // FromArgb(alpha, c) keeps the colour's RGB and replaces its alpha.
            using (var brush = new LinearGradientBrush(alphaSliderPanel.ClientRectangle, Color.FromArgb(0, c), Color.FromArgb(255, c), LinearGradientMode.Horizontal))
                e.Graphics.FillRectangle(brush, alphaSliderPanel.ClientRectangle);
        }

		void PreviewPanel_Paint(object sender, PaintEventArgs e)
        {
            PaintPreview(e, previewPanel, hexPreviewTextBox.Text);
        }
// Backgrounds
		/// <summary>
		/// The colour field of a hue: saturation across, lightness down.
		/// </summary>
		void PaintGradient(PaintEventArgs e, Panel p, double hue)
        {
            // Every pixel is set one at a time with its own HSL conversion, 65536 of them for the
            // 256 by 256 field. The field repaints on each marker move, because MovePointers
            // invalidates it.
            int w = p.Width, h = p.Height;
            using (var bitmap = new Bitmap(w, h))
            {
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        bitmap.SetPixel(x, y, new HSLColor(hue, x / (double)(w - 1), 1 - y / (double)(h - 1)).ToColor());
                e.Graphics.DrawImage(bitmap, 0, 0);
            }
        }

		void PaintPreview(PaintEventArgs e, Panel p, String hex)
        {
            // Text that is not valid hex leaves the panel unpainted.
            if (!IsValidHex(hex)) return;
            using (var brush = new SolidBrush(Color.FromArgb(int.Parse(hex, NumberStyles.HexNumber))))
                e.Graphics.FillRectangle(brush, p.ClientRectangle);
        }
// Set Text to Label
		/// <summary>
		/// A colour button hands its colour to the picker.
		/// </summary>
		void ColorButton_Click(object sender, EventArgs e)
        {
            // The colour is taken from the BackColor of whichever control raised the click.
            SelectedColor = ((Control)sender).BackColor;
        }
//Hex validation
		bool IsValidHex(String hex)
        {
            int v;
            // The text must be exactly six or eight characters that parse as hex under the
            // invariant culture.
            return (hex.Length == 6 || hex.Length == 8) && int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v);
        }

		/// <summary>
		/// A whole number from 0 to 255.
		/// </summary>
		bool IsNumeric(String text)
        {
            int v;
            // NumberStyles.None accepts digits only, with no sign or white space, so the text must
            // be a plain number no larger than 255.
            return int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out v) && v <= 255;
        }

		protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

		private TextBox Box(Control parent, int x, int y, int width, EventHandler changed)
		{
			// Every box is 20 pixels high. The handler is attached only when one is given, and the
			// box is added to parent.
			var box = new TextBox { Location = new Point(x, y), Size = new Size(width, 20) };
			if (changed != null) box.TextChanged += changed;
			parent.Controls.Add(box);
			return box;
		}

		private Label Caption(Control parent, string text, int x, int y)
		{
			var label = new Label { Text = text, Location = new Point(x, y), AutoSize = true };
			parent.Controls.Add(label);
			return label;
		}

		/// <summary>
		/// The colour field is 256 by 256 and the hue slider 256 high, so the mouse mappings above
		/// have 255 steps on each of those axes. The read-only preview box gets no handler.
		/// </summary>
		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.toolTip = new ToolTip(this.components);
            this.hueSliderPanel = new Panel { Location = new Point(272, 8), Size = new Size(20, 256), BorderStyle = BorderStyle.FixedSingle };
            this.hueSliderPanel.Paint += HueSlider_Paint;
            this.hueSliderPanel.MouseDown += HueSlider_MouseDown;
            this.hueSliderPanel.MouseMove += HueSlider_MouseMove;
            this.hueMarker = new Label { Size = new Size(20, 3), BackColor = Color.Black, Enabled = false };
            this.hueSliderPanel.Controls.Add(this.hueMarker);
            this.colorFieldPanel = new Panel { Location = new Point(8, 8), Size = new Size(256, 256), BorderStyle = BorderStyle.FixedSingle };
            this.colorFieldPanel.Paint += (s, e) => PaintGradient(e, this.colorFieldPanel, hslColor.Hue);
            this.colorFieldPanel.MouseDown += ColorField_MouseDown;
            this.colorFieldPanel.MouseMove += ColorField_MouseMove;
            this.colorFieldMarker = new Label { Size = new Size(5, 5), BackColor = Color.White, BorderStyle = BorderStyle.FixedSingle, Enabled = false };
            this.colorFieldPanel.Controls.Add(this.colorFieldMarker);
            this.alphaCaptionLabel = Caption(this, "Alpha", 8, 274);
            this.alphaSliderPanel = new Panel { Location = new Point(50, 272), Size = new Size(242, 16), BorderStyle = BorderStyle.FixedSingle };
            this.alphaSliderPanel.Paint += AlphaSlider_Paint;
            this.alphaSliderPanel.MouseDown += AlphaSlider_MouseDown;
            this.alphaSliderPanel.MouseMove += AlphaSlider_MouseMove;
            this.alphaMarker = new Label { Size = new Size(3, 16), BackColor = Color.Black, Enabled = false };
            this.alphaSliderPanel.Controls.Add(this.alphaMarker);
            this.previewPanel = new Panel { Location = new Point(300, 8), Size = new Size(120, 50), BorderStyle = BorderStyle.FixedSingle };
            this.previewPanel.Paint += PreviewPanel_Paint;

            this.rgbGroupBox = new GroupBox { Text = "RGB", Location = new Point(300, 64), Size = new Size(120, 124) };
            this.tableLayoutPanel = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 4 };
            this.redLabel = new Label { Text = "R", AutoSize = true };
            this.greenLabel = new Label { Text = "G", AutoSize = true };
            this.blueLabel = new Label { Text = "B", AutoSize = true };
            this.alphaLabel = new Label { Text = "A", AutoSize = true };
            this.redTextBox = new TextBox { Width = 50 };
            this.greenTextBox = new TextBox { Width = 50 };
            this.blueTextBox = new TextBox { Width = 50 };
            this.alphaTextBox = new TextBox { Width = 50 };
            this.redTextBox.TextChanged += RedTextBox_TextChanged;
            this.greenTextBox.TextChanged += GreenTextBox_TextChanged;
            this.blueTextBox.TextChanged += BlueTextBox_TextChanged;
            this.alphaTextBox.TextChanged += AlphaTextBox_TextChanged;
            this.tableLayoutPanel.Controls.AddRange(new Control[] { redLabel, redTextBox, greenLabel, greenTextBox, blueLabel, blueTextBox, alphaLabel, alphaTextBox });
            this.rgbGroupBox.Controls.Add(this.tableLayoutPanel);

            this.hexGroupBox = new GroupBox { Text = "Hex", Location = new Point(300, 192), Size = new Size(120, 72) };
            this.hashLabel = Caption(this.hexGroupBox, "#", 4, 20);
            this.alphaHexTextBox = Box(this.hexGroupBox, 16, 18, 26, HexTextBox_TextChanged);
            this.hexTextBox = Box(this.hexGroupBox, 44, 18, 66, HexTextBox_TextChanged);
            this.hexPreviewTextBox = Box(this.hexGroupBox, 16, 42, 94, null);
            this.hexPreviewTextBox.ReadOnly = true;
            this.toolTip.SetToolTip(this.alphaHexTextBox, "Alpha");
            this.toolTip.SetToolTip(this.hexTextBox, "Red, green and blue");

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(264, 296) };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(345, 296) };
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            this.Controls.AddRange(new Control[] { hueSliderPanel, colorFieldPanel, alphaSliderPanel, previewPanel, rgbGroupBox, hexGroupBox, ok, cancel });
            this.ClientSize = new Size(428, 328);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Text = "Color";
        }
    }
}
