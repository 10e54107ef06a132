/*
 * Draws a horizontal slider on a double-buffered panel and keeps an integer value in sliderValue.
 * TickValue clamps each new value to [minValue, maxValue], turns it into the thumb position thumbX
 * through InvXlateSliderValue and XlateX, copies it into the text box, repaints and raises
 * PropertyChanged; XlateSliderValue maps a pixel back to a value. thumbX is recomputed on load and
 * whenever pictureBox changes size, because the mapping scales by pictureBox width. The panel's
 * Paint handler draws a gradient background, an edge line, the thumb and the label text, in that
 * order. Label presses and the text box commit values through TickValue, and the image boxes
 * forward mouse events to the public events.
 */
using System.Drawing.Imaging;
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace RenveNex
{
  [DesignerAttribute((typeof(RenveNex.SliderDesigner)))]
  public partial class Slider : UserControl, INotifyPropertyChanged
  {
    /// <summary>
    /// Read directly by DrawThumb; it is also exposed through ThumbType, whose setter repaints.
    /// </summary>
    public Slider.ThumbStyle thumbType = Slider.ThumbStyle.Circle;
    private int maxValue = 100;
    private int minValue = 0;
    private int sliderValue = 0;
    private string sliderTextValue = "Slider:";
    private Font textFont = new Font("Arial", 8, FontStyle.Regular);
    /// <summary>
    /// Horizontal pixel offset at which DrawSliderText draws the label text.
    /// </summary>
    private int textShift = 25;
    private Color textColor = Color.Black;
    private Color backColor = Color.White;
    private Color backColor2 = Color.Black;
    private LinearGradientMode gradMode = LinearGradientMode.ForwardDiagonal;
    private int thumbWidth = 12;
    private int thumbHeight = 10;
    private Color thumbColor = Color.White;
    private Color thumbColor2 = Color.Black;
    private string sliderTooltip = "Use the mouse to change the value.";
    /// <summary>
    /// When true, the next label press commits the value from thumbX even off the slider; that
    /// press sets it back to false.
    /// </summary>
    private bool plusButtonOverride = false;
    private Point p1;
    private Point p2;
    /// <summary>
    /// Backing delegate for the explicit PropertyChanged accessors; TickValue checks it for null
    /// before raising.
    /// </summary>
    private PropertyChangedEventHandler propertyChanged;
    private IContainer components;
    /// <summary>
    /// Surface the slider is painted on; its width and height also drive value mapping, hit testing
    /// and the thumb limits.
    /// </summary>
    private DoubleBufferPanel _panel1;
    private TableLayoutPanel tableLayoutPanel1;
    private TextBox valueTextBox;
    /// <summary>
    /// Not placed in any container in InitializeComponent. Its size, 119 by 6 at start, sets the
    /// gradient bitmap size and the pixel scale used by InvXlateSliderValue and XlateX.
    /// </summary>
    private PictureBox pictureBox;
    private Label tbSliderLabel;
    private ToolTip personalTooltip;
    private Panel customPanel;
    private PictureBox leftImageBox;
    private PictureBox rightImageBox;

    public Slider()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Because there is no setter, the designer serializes the panel's contents instead of a new
    /// reference.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Panel CustomPanel
    {
      get
      {
        return this.customPanel;
      }
    }

    /// <summary>
    /// Changing either bound neither re-clamps the current value nor moves thumbX; both follow only
    /// at the next TickValue assignment.
    /// </summary>
    [Description("The maximum allowed value.")]
    [Category("Custom")]
    public int MaxValue
    {
      get
      {
        return this.maxValue;
      }
      set
      {
        this.maxValue = value;
      }
    }

    [Category("Custom")]
    [Description("The minimum allowed value.")]
    public int MinValue
    {
      get
      {
        return this.minValue;
      }
      set
      {
        this.minValue = value;
      }
    }

    [Localizable(true)]
    [Category("Custom")]
    [Description("The text for the label.")]
    public string SliderText
    {
      get
      {
        return this.sliderTextValue;
      }
      set
      {
        this.sliderTextValue = value;
        this.Invalidate();
      }
    }

    [Category("Custom")]
    [Localizable(true)]
    [Description("The tooltip for the control.")]
    public string Tooltip
    {
      get
      {
        return this.sliderTooltip;
      }
      set
      {
        this.sliderTooltip = value;
        this.Invalidate();
      }
    }

    [Description("The font for the text label.")]
    [Category("Custom")]
    public Font TextFont
    {
      get
      {
        return this.textFont;
      }
      set
      {
        this.textFont = value;
        this.Invalidate();
      }
    }

    [Category("Custom")]
    [Description("The font text color")]
    public Color TextColor
    {
      get
      {
        return this.textColor;
      }
      set
      {
        this.textColor = value;
        this.Invalidate();
      }
    }

    [Description("The starting color for the gradient.")]
    [Category("Custom")]
    public Color StartGradientColor
    {
      get
      {
        return this.backColor;
      }
      set
      {
        this.backColor = value;
        this.Invalidate();
      }
    }

    [Category("Custom")]
    [Description("The ending color for the gradient.")]
    public Color EndGradientColor
    {
      get
      {
        return this.backColor2;
      }
      set
      {
        this.backColor2 = value;
        this.Invalidate();
      }
    }

    [Category("Custom")]
    [Description("The Thumb width.")]
    public int ThumbWidth
    {
      get
      {
        return this.thumbWidth;
      }
      set
      {
        this.thumbWidth = value;
        this.Invalidate();
      }
    }
    [Description("The Thumb Height.")]
    [Category("Custom")]
    public int ThumbHeight
    {
      get
      {
        return this.thumbHeight;
      }
      set
      {
        this.thumbHeight = value;
        this.Invalidate();
      }
    }

    [Description("The panel backcolor.")]
    [Category("Custom")]
    public Color PanelBackColor
    {
      get
      {
        return this._panel1.BackColor;
      }
      set
      {
        this._panel1.BackColor = value;
        this.Invalidate();
      }
    }

    [Category("Custom")]
    [Description("The control backcolor.")]
    public Color ControlBackColor
    {
      get
      {
        return this.BackColor;
      }
      set
      {
        this.BackColor = value;
        this.Invalidate();
      }
    }

    [Category("Custom")]
    [Description("The thumb starting color.")]
    public Color ThumbFromColor
    {
      get
      {
        return this.thumbColor;
      }
      set
      {
        this.thumbColor = value;
        this.Invalidate();
      }
    }

    [Category("Custom")]
    [Description("The thumb ending color.")]
    public Color ThumbToColor
    {
      get
      {
        return this.thumbColor2;
      }
      set
      {
        this.thumbColor2 = value;
        this.Invalidate();
      }
    }

    /// <summary>
    /// The width sets the scale in XlateSliderValue and the thumb limits, but thumbX is not
    /// recomputed here.
    /// </summary>
    [Category("Custom")]
    [Description("The slider width.")]
    public int SliderPanelWidth
    {
      get
      {
        return this._panel1.Width;
      }
      set
      {
        this._panel1.Width = value;
        this.Invalidate();
      }
    }

    [Category("Custom")]
    [Description("The slider Height.")]
    public int SliderPanelHeight
    {
      get
      {
        return this._panel1.Height;
      }
      set
      {
        this._panel1.Height = value;
        this.Invalidate();
      }
    }

    [Description("Set the control's border style.")]
    [Category("Custom")]
    public BorderStyle ControlBorderStyle
    {
      get
      {
        return this._panel1.BorderStyle;
      }
      set
      {
        this._panel1.BorderStyle = value;
        this.Invalidate();
      }
    }

    [Description("Shows or hides the text box.")]
    [Category("Custom")]
    public bool ShowTextBox
    {
      get
      {
        return this.valueTextBox.Visible;
      }
      set
      {
        this.valueTextBox.Visible = value;
        this.Invalidate();
      }
    }

    [Category("Custom")]
    [Description("Shows or hides the label.")]
    public bool ShowLabel
    {
      get
      {
        return this.tbSliderLabel.Visible;
      }
      set
      {
        this.tbSliderLabel.Visible = value;
        this.Invalidate();
      }
    }

    [Category("Custom")]
    [Description("Sets or gets the linear gradient mode.")]
    public LinearGradientMode GradientMode
    {
      get
      {
        return this.gradMode;
      }
      set
      {
        this.gradMode = value;
        this.Invalidate();
      }
    }

    [Category("Custom")]
    [Description("The slider thumb style.")]
    public Slider.ThumbStyle ThumbType
    {
      get
      {
        return this.thumbType;
      }
      set
      {
        this.thumbType = value;
        this.Invalidate();
      }
    }

    [Category("Custom")]
    [Description("The slider background image.")]
    public Image BackbroundImage
    {
      get
      {
        return this.pictureBox.Image;
      }
      set
      {
        this.pictureBox.Image = value;
        this.Invalidate();
      }
    }

    [Category("Custom")]
    [Description("The left image.")]
    public Image ImageLeft
    {
      get
      {
        return this.leftImageBox.Image;
      }
      set
      {
        this.leftImageBox.Image = value;
        this.Invalidate();
      }
    }

    [Description("The right image.")]
    [Category("Custom")]
    public Image ImageRight
    {
      get
      {
        return this.rightImageBox.Image;
      }
      set
      {
        this.rightImageBox.Image = value;
        this.Invalidate();
      }
    }

    [Category("Custom")]
    [Description("Shows or hides the right image.")]
    public bool ShowLeftImage
    {
      get
      {
        return this.leftImageBox.Visible;
      }
      set
      {
        this.leftImageBox.Visible = value;
        this.Invalidate();
      }
    }

    [Category("Custom")]
    [Description("Shows or hides the left image.")]
    public bool ShowRightImage
    {
      get
      {
        return this.rightImageBox.Visible;
      }
      set
      {
        this.rightImageBox.Visible = value;
        this.Invalidate();
      }
    }

    /// <summary>
    /// Kept only in personalTooltip for the control itself, not in a field.
    /// </summary>
    [Category("Custom")]
    [Description("FENDETO Tooltip.")]
    public string AccessibleDescription
    {
      get
      {
        return this.personalTooltip.GetToolTip(this);
      }
      set
      {
        this.personalTooltip.SetToolTip(this, value);
        this.Invalidate();
      }
    }

    /// <summary>
    /// Scales a pictureBox pixel to a panel pixel in integer arithmetic, multiplying first: with
    /// widths 119 and 170, x = 59 gives 10030 / 119 = 84.
    /// </summary>
    private int XlateX(int x)
    {
      return x * this._panel1.Width / this.pictureBox.Width;
    }

    /// <summary>
    /// The inverse of XlateSliderValue, in pictureBox pixels: the value's place in the range
    /// [minValue, maxValue] across the pictureBox width.
    /// </summary>
    private double InvXlateSliderValue(int value)
    {
      // Equal bounds give 0, so the range width is never used as a divisor; with the defaults and
      // pictureBox width 119, value 50 gives 59.5.
      return this.maxValue == this.minValue ? 0.0 : (double)(value - this.minValue) * this.pictureBox.Width / (this.maxValue - this.minValue);
    }

    /// <summary>
    /// Maps a panel pixel position to a value in the range [minValue, maxValue]. With the defaults
    /// and a panel 170 wide, x = 85 gives 50.
    /// </summary>
    private double XlateSliderValue(int x)
    {
      // The division is done in double and callers cast the result, which truncates: x = 84 gives
      // 49.41 and then 49.
      return this.minValue + (double)x * (this.maxValue - this.minValue) / this._panel1.Width;
    }

    [Category("Custom")]
    [Description("Fired when the slider value is changing (but hasn't finished changing.)")]
    public event TickValueChangingHandler OnTickValueChanging;

    [Category("Custom")]
    [Description("Fired when the slider value changes.")]
    public event TickValueChangedHandler OnTickValueChanged;

    [Category("Custom")]
    [Description("Fired when the mouse enters the control.")]
    public event MouseEnterPanelHandler OnMousePanelEnter;

    [Description("Fired when the mouse leaves the slider panel of the control.")]
    [Category("Custom")]
    public event MouseLeavePanelHandler OnMousePanelLeave;

    [Category("Custom")]
    [Description("Fired when the mouse enters the control.")]
    public event MouseEnterTakePictureButtonHandler OnMouseTakePictureButtonEnter;

    [Category("Custom")]
    [Description("Fired when the mouse leaves the slider panel of the control.")]
    public event MouseLeaveTakePictureButtonHandler OnMouseTakePictureButtonLeave;

    [Description("The slider value.")]
    [Category("Data")]
    public int TickValue
    {
      get
      {
        return this.sliderValue;
      }
      set
      {
        // With range 0 to 100, 130 becomes 100 and -5 becomes 0.
        this.sliderValue = value <= this.maxValue ? (value >= this.minValue ? value : this.minValue) : this.maxValue;
        // Value 50 becomes 59 in pictureBox pixels after the cast, then 84 on a panel 170 wide.
        this.thumbX = this.XlateX((int)this.InvXlateSliderValue(this.sliderValue));
        // Invariant formatting writes ASCII digits with a leading '-', the form that
        // valueTextBox_Leave accepts back.
        this.valueTextBox.Text = this.sliderValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
        this.Invalidate();
        // PropertyChanged is raised only when there is a subscriber, naming TickValue.
        if (this.propertyChanged == null)
          return;
        this.OnPropertyChanged("TickValue");
      }
    }

    private bool isOverSlider(object sender, MouseEventArgs e)
    {
      // True only strictly inside the half-thumb margins: with ThumbWidth 12 and a panel 170 wide,
      // X from 7 to 163.
      return e.X > this.ThumbWidth / 2 && e.X < this.SliderPanelWidth - this.ThumbWidth / 2;
    }

    /// <summary>
    /// The background is painted first, so the outline, thumb and text are drawn over it. While the
    /// mouse is down, the thumb is drawn at thumbX only when thumbX lies inside the half-thumb margins;
    /// otherwise at thumbX held inside those margins.
    /// </summary>
    private void slider_Paint(object sender, PaintEventArgs e)
    {
      this.DrawSliderBackground(e.Graphics);
      // With ThumbWidth 12, any thumbX above 6 draws the highlight from x = -6, and a lower one
      // draws the outline from x = 6.
      if (this.thumbX > (double)(this.ThumbWidth / 2))
        this.DrawHighLite(e.Graphics, (double)-(this.ThumbWidth / 2));
      else if (this.thumbX < (double)(this.SliderPanelWidth - this.ThumbWidth / 2))
        this.DrawSliderOutline(e.Graphics, (double)(this.ThumbWidth / 2));
      else
        this.DrawSliderOutline(e.Graphics, (double)(this.SliderPanelWidth / 2));
      if (this.isMouseDown)
      {
        if (this.thumbX > (double)(this.ThumbWidth / 2) && this.thumbX < (double)(this.SliderPanelWidth - this.ThumbWidth / 2))
          this.DrawThumb(e.Graphics, this.thumbX);
      }
      else
        this.DrawThumb(e.Graphics, System.Math.Min(System.Math.Max(this.thumbX, (double)(this.ThumbWidth / 2)), (double)(this.SliderPanelWidth - this.ThumbWidth / 2)));
      this.DrawSliderText(e.Graphics, this.sliderTextValue);
    }

    /// <summary>
    /// Builds the gradient in a new bitmap the size of pictureBox, fills the panel area with the
    /// table's background colour, clips the panel to a rounded shape, then draws the bitmap
    /// stretched over the panel rectangle. The bitmap, its Graphics and the brushes are disposed at
    /// the end of each paint.
    /// </summary>
    private void DrawSliderBackground(Graphics g)
    {
      Rectangle panelRect = new Rectangle(0, 0, this._panel1.Width, this._panel1.Height);
      using Image image = new Bitmap(this.pictureBox.Width, this.pictureBox.Height);
      using Graphics graphics = Graphics.FromImage(image);
      Rectangle imageRect = new Rectangle(0, 0, image.Width, image.Height);
      using LinearGradientBrush linearGradientBrush = new LinearGradientBrush(imageRect, this.backColor, this.backColor2, this.gradMode);
      int num = 0;
      // A 111-stop blend from the start to the end colour. Stops in the ranges 24-37, 63-68 and
      // 81-95 are overridden. num always equals index, because both start at 0 and advance
      // together.
      ColorBlend colorBlend = new ColorBlend(111);
      Color[] colors = new Color[111];
      for (int index = 0; index < 111; ++index)
      {
        // Positions run from 0 to 1 in steps of 1/110; GDI+ needs the first position to be 0 and
        // the last to be 1.
        colorBlend.Positions[index] = index / 110f;
        // Linear mix weighted by index: from white to black, index 55 gives 255 * 55 / 110 = 127
        // in each channel.
        colors[index] = Color.FromArgb((this.backColor.R * (110 - index) + this.backColor2.R * index) / 110, (this.backColor.G * (110 - index) + this.backColor2.G * index) / 110, (this.backColor.B * (110 - index) + this.backColor2.B * index) / 110);
      }
      for (int index = 0; index < 111; ++index)
      {
        if (index > 23 && index < 38)
          colors[index] = Color.FromArgb(53 - index + num, 100 - index * 3 + num, 230 - index + num);
        if (index > 62 && index < 69)
          colors[index] = Color.FromArgb(Channel(22 + index * num), Channel(220 - index * num), Channel(33 - num % 255));
        if (index > 80 && index < 96)
          colors[index] = Color.FromArgb(10 + (index - num), 32 - (index - num), 120 - (index - num));
        ++num;
      }
      colorBlend.Colors = colors;
      // Setting InterpolationColors replaces the brush's two-colour blend, so backColor and
      // backColor2 reach the fill only through this table.
      linearGradientBrush.InterpolationColors = colorBlend;
      graphics.FillRectangle(linearGradientBrush, imageRect);
      // Passes tableLayoutPanel1's current height and width to layout on every paint.
      layout.SetInnerRowHeight(0, tableLayoutPanel1.Height);
      layout.SetColumnWidth(0, tableLayoutPanel1.Width);
      using SolidBrush solidBrush = new SolidBrush(tableLayoutPanel1.BackColor);            
      g.FillRectangle(solidBrush, panelRect);
      using (System.Drawing.Drawing2D.GraphicsPath path = RoundedRectangle(panelRect, 5))
      {
        // The region is rebuilt on each paint with radius argument 5, so the rounded clip follows
        // any change in panel size.
        this._panel1.Region = new Region(path);
        g.FillPath(solidBrush, path);
      }
      // Drawn last among the background steps, so the gradient covers the solid fill inside the
      // panel rectangle.
      g.DrawImage(image, panelRect);
    }

    /// <summary>
    /// Uses two-pixel pens: a dark line along the top and a light one along the bottom, both from
    /// posX to the right edge, then a dark vertical line at posX and a light one at posX + 1.
    /// </summary>
    private void DrawSliderOutline(Graphics g, double posX)
    {
      using Pen pen1 = new Pen(Color.Black, 2f);
      using Pen pen2 = new Pen(Color.White, 2f);
      g.DrawLine(pen1, (float)posX, 0.0f, (float)this.SliderPanelWidth, 0.0f);
      g.DrawLine(pen2, (float)posX, (float)(this.SliderPanelHeight - 1), (float)this.SliderPanelWidth, (float)(this.SliderPanelHeight - 1));
      g.DrawLine(pen1, (float)posX, 0.0f, (float)posX, (float)(this.SliderPanelHeight - 1));
      g.DrawLine(pen2, (float)posX + 1f, 0.0f, (float)posX + 1f, (float)(this.SliderPanelHeight - 1));

    }

    /// <summary>
    /// Draws the same four lines as DrawSliderOutline with the colours swapped, giving a light top
    /// and a dark bottom.
    /// </summary>
    private void DrawHighLite(Graphics g, double posX)
    {
      using Pen pen1 = new Pen(Color.Black, 2f);
      using Pen pen2 = new Pen(Color.White, 2f);
      g.DrawLine(pen2, (float)posX, 0.0f, (float)this.SliderPanelWidth, 0.0f);
      g.DrawLine(pen1, (float)posX, (float)(this.SliderPanelHeight - 1), (float)this.SliderPanelWidth, (float)(this.SliderPanelHeight - 1));
      g.DrawLine(pen2, (float)posX, 0.0f, (float)posX, (float)(this.SliderPanelHeight - 1));
      g.DrawLine(pen1, (float)posX + 1f, 0.0f, (float)posX + 1f, (float)(this.SliderPanelHeight - 1));

    }

    /// <summary>
    /// The gradients span the pictureBox rectangle, so the thumb's colour depends on where it
    /// stands rather than on its own bounds; a value outside the three styles draws nothing.
    /// </summary>
    private void DrawThumb(Graphics g, double posX)
    {
      switch (this.thumbType)
      {
        case Slider.ThumbStyle.Hairline:
          using (Brush brush = new LinearGradientBrush(new Rectangle(0, 0, this.pictureBox.Width, this.pictureBox.Height), this.thumbColor, this.thumbColor2, LinearGradientMode.BackwardDiagonal))
          {
            using Pen pen = new Pen(brush);
            g.DrawLine(pen, (float)posX, 0.0f, (float)posX, (float)this.SliderPanelHeight);
            break;
          }
        case Slider.ThumbStyle.ThickHairline:
          using (Brush brush2 = new LinearGradientBrush(new Rectangle(0, 0, this.pictureBox.Width, this.pictureBox.Height), this.thumbColor, this.thumbColor2, LinearGradientMode.BackwardDiagonal))
          {
                using Pen pen1 = new Pen(brush2);
            using Pen pen2 = new Pen(Color.DarkGray);
            // Two one-pixel lines at posX - 1 and posX + 1 leave the centre column unpainted.
            g.DrawLine(pen1, (float)(posX - 1.0), 0.0f, (float)(posX - 1.0), (float)this.SliderPanelHeight);
            g.DrawLine(pen1, (float)(posX + 1.0), 0.0f, (float)(posX + 1.0), (float)this.SliderPanelHeight);
            break;
          }
        case Slider.ThumbStyle.Circle:
          using (Brush brush3 = new LinearGradientBrush(new Rectangle(0, 0, this.pictureBox.Width, this.pictureBox.Height), this.thumbColor, this.thumbColor2, LinearGradientMode.ForwardDiagonal))
          {
            using Pen pen = new Pen(brush3);
            // The left edge is posX minus half the thumb width: posX 84 with a 12 by 10 thumb
            // outlines and then fills an 11 by 9 ellipse at (78, 0).
            g.DrawEllipse(pen, (int)posX - this.ThumbWidth / 2, 0, this.ThumbWidth - 1, this.ThumbHeight - 1);
            g.FillEllipse(brush3, (int)posX - this.ThumbWidth / 2, 0, this.ThumbWidth - 1, this.ThumbHeight - 1);
            break;
          }
      }
    }

    private void DrawSliderText(Graphics g, string str)
    {
      g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
      g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
      using Brush brush = new SolidBrush(this.textColor);
      // Drawn textShift pixels across and 6 pixels above the vertical middle: a panel 25 high
      // gives y = 6.
      g.DrawString(str, this.textFont, brush, (float)this.textShift, (float)(this._panel1.Height / 2 - 6));
    }

    /// <summary>
    /// A press sets the dragging flag. The value is taken from the current thumb position only when
    /// the press is over the slider or plusButtonOverride is set, and that override is consumed.
    /// </summary>
    private void tbSliderLabel_MouseDown(object sender, MouseEventArgs e)
    {
      this.isMouseDown = true;
      this.pressedOverSlider = this.isOverSlider(sender, e);
      if (!this.pressedOverSlider && !this.plusButtonOverride)
        return;
      this.plusButtonOverride = false;
      // After a committing press, dragging stays on only while thumbX is at or outside the
      // margins; thumbX 84 on a panel 170 wide turns it off.
      this.isMouseDown = this.thumbX <= (double)(this.ThumbWidth / 2) || this.thumbX >= (double)(this.SliderPanelWidth - this.ThumbWidth / 2);
      this.pressedOverSlider = false;
      this.TickValue = (int)this.XlateSliderValue((int)this.thumbX);
    }

    /// <summary>
    /// Ends a drag, commits thumbX as the value, then rewrites the text with current-culture
    /// formatting.
    /// </summary>
    private void liftF_MouseDown(object sender, MouseEventArgs e)
    {
      this.isMouseDown = false;
      this.TickValue = (int)this.XlateSliderValue((int)this.thumbX);
      this.valueTextBox.Text = this.TickValue.ToString((IFormatProvider)null);
    }

    /// <summary>
    /// Does the same as liftF_MouseDown and also clears pressedOverSlider.
    /// </summary>
    private void pointF_MouseDown(object sender, MouseEventArgs e)
    {
      this.isMouseDown = false;
      this.pressedOverSlider = false;
      this.TickValue = (int)this.XlateSliderValue((int)this.thumbX);
      this.valueTextBox.Text = this.TickValue.ToString((IFormatProvider)null);
    }

    /// <summary>
    /// The label's MouseDown handler runs before this toggle of the slider panel's visibility.
    /// </summary>
    private void tbSliderLabel_Click(object sender, EventArgs e)
    {
      this._panel1.Visible = !this._panel1.Visible;
    }

    /// <summary>
    /// Both mappings use pictureBox width, so a resize needs a new thumbX even though the value is
    /// unchanged.
    /// </summary>
    private void pictureBox_SizeChanged(object sender, EventArgs e)
    {
      this.thumbX = this.XlateX((int)this.InvXlateSliderValue(this.sliderValue));
    }

    private void leftImageBox_MouseEnter(object sender, EventArgs e)
    {
      if (this.OnMousePanelEnter == null)
        return;
      this.OnMousePanelEnter(sender);
    }

    private void leftImageBox_MouseLeave(object sender, EventArgs e)
    {
      if (this.OnMousePanelLeave == null)
        return;
      this.OnMousePanelLeave(sender);
    }

    /// <summary>
    /// Places the thumb for the current value once the control loads.
    /// </summary>
    private void userControlDroneSlider_Load(object sender, EventArgs e)
    {
      this.thumbX = this.XlateX((int)this.InvXlateSliderValue(this.sliderValue));
    }

    /// <summary>
    /// A click on the right image raises OnMouseTakePictureButtonEnter, and only when a handler is
    /// attached.
    /// </summary>
    private void rightImageBox_Click(object sender, EventArgs e)
    {
      if (this.OnMouseTakePictureButtonEnter == null)
        return;
      this.OnMouseTakePictureButtonEnter(sender);
    }

    /// <summary>
    /// The accessors combine handlers into propertyChanged, the field that TickValue tests before
    /// raising.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged
    {
      add
      {
        this.propertyChanged = (PropertyChangedEventHandler) Delegate.Combine(this.propertyChanged, value);
      }
      remove
      {
        this.propertyChanged = (PropertyChangedEventHandler) Delegate.Remove(this.propertyChanged, value);
      }
    }

    private void valueTextBox_Leave(object sender, EventArgs e)
    {
      // Accepts an optional leading minus followed by digits: "-12" passes, while "", "3.5" and
      // "+4" leave both the text and the value unchanged.
      Regex regex = new Regex("^-{0,1}\\d+$");
      if (!regex.IsMatch(this.valueTextBox.Text))
        return;
      // The parsed number goes through TickValue, so "250" with range 0 to 100 becomes 100 and the
      // box then shows "100". A digit string beyond the int range passes the pattern, and
      // int.Parse then throws OverflowException.
      this.TickValue = int.Parse(this.valueTextBox.Text);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this.components != null)
          this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The BeginInit and SuspendLayout calls at the top pair with the EndInit and ResumeLayout
    /// calls at the end, deferring image initialization and layout until every child is configured.
    /// The table holds leftImageBox, the label and rightImageBox in columns 0 to 2.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof (Slider));
      this.leftImageBox = new PictureBox();
      this.valueTextBox = new TextBox();
      this.rightImageBox = new PictureBox();
      this.pictureBox = new PictureBox();
      this._panel1 = new DoubleBufferPanel();
      this.tbSliderLabel = new System.Windows.Forms.Label();
      this.personalTooltip = new ToolTip(this.components);
      this.tableLayoutPanel1 = new TableLayoutPanel();
      ((ISupportInitialize) this.leftImageBox).BeginInit();
      ((ISupportInitialize) this.rightImageBox).BeginInit();
      ((ISupportInitialize) this.pictureBox).BeginInit();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();

      // leftImageBox
      this.leftImageBox.Cursor = Cursors.Hand;
      this.leftImageBox.Image = (Image) resources.GetObject("leftImageBox.Image");
      this.leftImageBox.Location = new Point(0, 13);
      this.leftImageBox.Margin = new Padding(2);
      this.leftImageBox.Name = "leftImageBox";
      this.leftImageBox.Size = new Size(60, 14);
      this.leftImageBox.SizeMode = PictureBoxSizeMode.AutoSize;
      this.leftImageBox.TabIndex = 5;
      this.leftImageBox.Visible = false;
      this.leftImageBox.Click += new EventHandler(this.leftImageBox_Click);
      this.leftImageBox.MouseEnter += new EventHandler(this.leftImageBox_MouseEnter);
      this.leftImageBox.MouseLeave += new EventHandler(this.leftImageBox_MouseLeave);

      // valueTextBox
      this.valueTextBox.Cursor = Cursors.IBeam;
      this.valueTextBox.HideSelection = false;
      this.valueTextBox.Location = new Point(27, 3);
      this.valueTextBox.Margin = new Padding(2);
      this.valueTextBox.Name = "valueTextBox";
      this.valueTextBox.Size = new Size(6, 13);
      this.valueTextBox.TabIndex = 6;
      this.valueTextBox.Text = "0";
      this.valueTextBox.TextAlign = HorizontalAlignment.Center;
      this.valueTextBox.Visible = false;
      this.valueTextBox.Leave += new EventHandler(this.valueTextBox_Leave);

      // rightImageBox
      this.rightImageBox.Cursor = Cursors.Hand;
      this.rightImageBox.Image = (Image) resources.GetObject("rightImageBox.Image");
      this.rightImageBox.Location = new Point(63, 13);
      this.rightImageBox.Margin = new Padding(2);
      this.rightImageBox.Name = "rightImageBox";
      this.rightImageBox.Size = new Size(60, 14);
      this.rightImageBox.SizeMode = PictureBoxSizeMode.AutoSize;
      this.rightImageBox.TabIndex = 7;
      this.rightImageBox.Visible = false;
      this.rightImageBox.Click += new EventHandler(this.rightImageBox_Click);

      // pictureBox
      this.pictureBox.Anchor = AnchorStyles.Left;
      this.pictureBox.Cursor = Cursors.IBeam;
      this.pictureBox.Location = new Point(2, 17);
      this.pictureBox.Margin = new Padding(2);
      this.pictureBox.Name = "pictureBox";
      this.pictureBox.Size = new Size(119, 6);
      this.pictureBox.TabIndex = 8;
      this.pictureBox.TabStop = false;
      this.pictureBox.SizeChanged += new EventHandler(this.pictureBox_SizeChanged);

      // panel1
      this._panel1.BackColor = Color.White;
      this._panel1.BorderStyle = BorderStyle.FixedSingle;
      this._panel1.Cursor = Cursors.IBeam;
      this._panel1.Location = new Point(0, 0);
      this._panel1.Margin = new Padding(2);
      this._panel1.Name = "_panel1";
      this._panel1.Size = new Size(170, 25);
      this._panel1.TabIndex = 6;
      this._panel1.MouseDown += new MouseEventHandler(this.panel1_MouseDown);
      this._panel1.MouseMove += new MouseEventHandler(this.panel1_MouseMove);
      this._panel1.MouseUp += new MouseEventHandler(this.panel1_MouseUp);
      this._panel1.Paint += new PaintEventHandler(this.slider_Paint);
      this._panel1.Controls.Add(this.tableLayoutPanel1);

      // tbSliderLabel
      this.tbSliderLabel.AutoSize = true;
      this.tbSliderLabel.BackColor = Color.Black;
      this.tbSliderLabel.Dock = DockStyle.Fill;
      this.tbSliderLabel.Font = new Font("Segoe UI", 6.75f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
      this.tbSliderLabel.ForeColor = Color.White;
      this.tbSliderLabel.Location = new Point(3, 5);
      this.tbSliderLabel.Margin = new Padding(3, 5, 3, 5);
      this.tbSliderLabel.Name = "tbSliderLabel";
      this.tbSliderLabel.Size = new Size(92, 10);
      this.personalTooltip.SetToolTip(this.tbSliderLabel, "Label or button.");
      this.tbSliderLabel.Click += new EventHandler(this.tbSliderLabel_Click);
      this.tbSliderLabel.MouseDown += new MouseEventHandler(this.tbSliderLabel_MouseDown);

      //tableLayoutPanel
      this.tableLayoutPanel1.BackColor = Color.Transparent;
      this.tableLayoutPanel1.ColumnCount = 3;
      this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
      this.tableLayoutPanel1.Dock = DockStyle.Left;
      this.tableLayoutPanel1.Location = new Point(0, 0);
      this.tableLayoutPanel1.Margin = new Padding(0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 1;
      this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
      this.tableLayoutPanel1.Size = new Size(170, 25);
      this.tableLayoutPanel1.TabIndex = 0;


      // UserControlDroneSlider
      this.Cursor = Cursors.Hand;
      this.Location = new Point(202, 163);
      this.Margin = new Padding(2);
      this.Name = "UserControlDroneSlider";
      this.Size = new Size(170, 25);
      this.Load += new EventHandler(this.userControlDroneSlider_Load);
      this.tableLayoutPanel1.Controls.Add(leftImageBox, 0, 0);
      this.tableLayoutPanel1.Controls.Add(tbSliderLabel, 1, 0);
      this.tableLayoutPanel1.Controls.Add(rightImageBox, 2, 0);
      this.Controls.Add(this.valueTextBox);
      this.Controls.Add(this._panel1);
      ((ISupportInitialize) this.leftImageBox).EndInit();
      ((ISupportInitialize) this.rightImageBox).EndInit();
      ((ISupportInitialize) this.pictureBox).EndInit();
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.tableLayoutPanel1.AutoSize = true;
      this.ControlBackColor = System.Drawing.Color.Black;
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Each handler receives only the sender, so listeners read TickValue themselves.
    /// </summary>
    public delegate void TickValueChangingHandler(object sender);

    public delegate void TickValueChangedHandler(object sender);

    public delegate void MouseEnterPanelHandler(object sender);

    public delegate void MouseLeavePanelHandler(object sender);

    public delegate void MouseEnterTakePictureButtonHandler(object sender);

    public delegate void MouseLeaveTakePictureButtonHandler(object sender);

    /// <summary>
    /// Selects the drawing branch in DrawThumb; Circle is the default for new instances.
    /// </summary>
    public enum ThumbStyle
    {
      Hairline,
      ThickHairline,
      Circle,
    }
  }
}
