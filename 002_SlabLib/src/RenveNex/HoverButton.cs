using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace RenveNex
{
    /// <summary>
    /// Class Declaration
    /// </summary>
    ///  <remarks>
    /// An Hover button is a UserControl contains Icon, Button and label
    /// Based on mouse event, the button's background and label's text color will be changed.
    /// This Hover button is dispalyed as a button or a tab of tabcontrol	
    /// </remarks>
    public partial class HoverButton : UserControl
    {
        /// <summary>
        /// Hides Control.Click with its own event, raised only from sub-control clicks, and only
        /// while enabled and showing the default cursor.
        /// </summary>
        [Category("Custom")]
        [Description("Click event when mouse button pressed")]
        public new event OnClick Click;
        /// <summary>
        /// Raised when the mouse comes over the button.
        /// </summary>
        [Description("hover event")]
        [Category("Custom")]
        public event OnHover Hover;
        private int _ButtonBorder = 1;
        private bool _JustEntered = false;
        private string _buttonText;
        private Image mIconImage = null;
        private Image mDisabledIconImage = null;
        private Font mFontType ;
        /// <summary>
        /// Default gradient colours for hover; only the properties reach them.
        /// </summary>
        private Color _fromColor = Color.FromArgb(255, 228, 180);
        private Color _toColor = Color.FromArgb(225, 128, 124);

        private Color _TextColor = Color.FromArgb(255, 228, 180);
        private Color _DisabledTextColor = Color.FromArgb(255, 228, 180);
  
        private Point mLeftLabelPoint;
        private Point mRightLabelPoint;
        private bool mMouseOver;
        private int mTickCount;
        private double mFadeLevel;
        private IContainer components;
        private System.Windows.Forms.Timer mTimer;
        private ToolTip mToolTip;
        /// <summary>
        /// the custom property 
        /// the from color for the gradient background on hover.
        /// </summary>
        [Category("Custom")]
        [Description("The from color for the gradient background on hover.")]
        public Color FromColor
        {
            get { return _fromColor; }
            set { _fromColor = value; }
        }
        /// <summary>
        /// the custom property 
        /// the from color for the gradient background on hover.
        /// </summary>
         [Category("Custom")]
        [Description("The from color for the gradient background on hover.")]
        public Color ToColor
        {
            get { return _toColor; }
            set { _toColor = value; }
        }
        /// <summary>
        /// the custom property 
        /// the text on the button.
        /// </summary>
        [Category("Custom"),Description("The text on the button.")]
        [Localizable(true)]
        public string BtnText
        {
            get { return _buttonText; }
            set { _buttonText = value; TextLabel.Text = value; mToolTip.SetToolTip(TextLabel, value); }
        }
        /// <summary>
        /// the custom property 
        /// the border between the image and button edge.
        /// </summary>
        [Category("Custom")]
        [Description("The border between the image and button edge.")]
        public int IconBorder
        {
            get { return mIconBorder; }
            set { mIconBorder = value; IconLabel.Padding = new Padding(value); }
        }
        /// <summary>
        /// the custom property 
        /// The image associated with the control.
        /// </summary>
        [Category("Custom")]
        [Description("The image associated with the control")]
        public Image IconImage
        {
            get { return mIconImage; }
            set { mIconImage = value; IconLabel.Image = value; if (value != null) IconLabel.Width = value.Width + 2 * mIconBorder; }
        }
        /// <summary>
        /// the custom property 
        /// The image associated with the control when the control is disabled.
        /// </summary>
        [Category("Custom")]
        [Description("The image associated with the control when the control is disabled")]
        public Image DisabledIconImage
        {
            get { return mDisabledIconImage; }
            set { mDisabledIconImage = value; }
        }
        /// <summary>
        /// the custom property 
        /// The size of the control. Height is auto-sized to the icon image, width is adjustable in the designer.
        /// </summary>
        [Category("Custom")]
        [Description("The size of the control. Height is auto-sized to the icon image, width is adjustable in the designer.")]
        new public Size Size
        {
            get { return base.Size; }
            // Setting Size also reapplies the paint styles.
            set { base.Size = value; SetBehaviorData(); }
        }
        /// <summary>
        /// the custom property 
        /// Customize the font used for the button label.
        /// </summary>
        [Category("Custom")]
        [Description("Customize the font used for the button label.")]
        new public Font Font
        {
            // Hides Control.Font; the value is the text label's font.
            get { return mFontType ; }
            set { mFontType  = value; TextLabel.Font = value ?? base.Font; }
        }
        /// <summary>
        /// the custom property 
        /// the color of the button text.
        /// </summary>
        [Category("Custom")]
        [Description("The color of the button text.")]
        public Color TextColor
        {
            get { return _TextColor; }
            set { _TextColor = value; Invalidate(false); }
        }
        /// <summary>
        /// the custom property 
        /// the color of the button text.
        /// </summary>
        [Category("Custom")]
        [Description("The color of the button text.")]
        public Color DisabledTextColor
        {
            get { return _DisabledTextColor; }
            // Only this colour setter forces a repaint; the others take effect on the next paint.
            set
            {
                _DisabledTextColor = value;
                Invalidate(false);
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        new public int Bottom
        {
            get { return base.Bottom; }
        }

        /// <summary>
        /// the disigner
        /// </summary>
        public HoverButton()
        {

            InitializeComponent();

            // Assigns the current size back through the new Size setter so the paint styles are
            // applied during construction.
            this.Size = Size;

            SetBehaviorData();

            // Must run after InitializeComponent so the child controls exist; handlers go only on
            // direct children, so controls added later do not get them.
            SetSubControlBehavior();

        }


        /// <summary>
        /// set the behavior data for this HoverButton only
        /// </summary>
        private void SetBehaviorData()
        {
            // Double buffering with all painting in WM_PAINT and user paint stops flicker when the
            // hover state changes.
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            // Allows a transparent BackColor, which plain controls reject.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
        }
        /// <summary>
        /// Set the behavior data  to  all sub control of this HoverButton
        /// </summary>
        private void SetSubControlBehavior()
        {
            foreach (Control control in this.Controls)
            {
                //set the behavior data
                control.MouseEnter += new System.EventHandler(this.HoverButton_MouseEnter);

                control.MouseLeave += new System.EventHandler(this.HoverButton_MouseLeave);

                control.MouseDown += new MouseEventHandler(this.HoverButton_MouseDown);

                control.MouseUp += new MouseEventHandler(this.HoverButton_MouseUp);

                control.MouseMove += new MouseEventHandler(this.HoverButton_MouseMove);

                control.MouseClick += new MouseEventHandler(this.HoverButton_MouseClick);

                control.MouseDoubleClick += new MouseEventHandler(this.HoverButton_MouseDoubleClick);
            }
        }

        private int GetTextTop()
        {

            return (Height - TextLabel.PreferredHeight) / 2;
        }

        private void HoverButton_MouseMove(object sender, MouseEventArgs e)
        {
            // A move over the button without an enter (e.g. after a release elsewhere) still
            // highlights it.
            if (BtnState == Type_btnState.BTN_NORMAL && e.Button == MouseButtons.None)
                BtnState = Type_btnState.BTN_HOVER;
        }

        private void BringLabelsToFront()
        {
            IconLabel.BringToFront();
            TextLabel.BringToFront();
        }
        
        private void HoverButton_MouseClick(object sender, MouseEventArgs e)
        {
            // A click is only raised while the control shows the default cursor.
            if (this.Cursor == Cursors.Default)
            {
                if (this.Enabled != false)  
                {
                    if (Click != null)
                    {
                        Click(this, new EventArgs());
                    }
                }
            }

        }

        private void HoverButton_LostFocus(object sender, EventArgs e)
        {

            BtnHaveToSelect = false;

        }

        private void HoverButton_Leave(object sender, EventArgs e)
        {

            BtnHaveToSelect = false;

        }

        private void HoverButton_MouseUp(object sender, MouseEventArgs e)
        {
            BtnState = Type_btnState.BTN_HOVER;

        }

        private void HoverButton_MouseLeave(object sender, System.EventArgs e)
        {

            BtnState = Type_btnState.BTN_NORMAL;
        }

        private void HoverButton_MouseEnter(object sender, System.EventArgs e)
        {
            BtnState = Type_btnState.BTN_HOVER;
        }

        private void HoverButton_EnabledChanged(object sender, System.EventArgs e)
        {
            BtnState = Type_btnState.BTN_NORMAL;
            Invalidate();
        }

        private void HoverButton_MouseDown(object sender, MouseEventArgs e)
        {
            // A new press is ignored while the button must stay selected or is already pressed.
            if ((BtnHaveToSelect == false) && (BtnState != Type_btnState.BTN_PRESSED))
            {
                BtnState = Type_btnState.BTN_PRESSED;
            }
        }

        private void AutoSizeToContent()
        {
            // Width comes from the text label; height comes from the icon image, or from the icon
            // label when there is no image, plus the border.
            Size = new Size(ControlUtils.MeasureTextInt(this.TextLabel).Width, (this.IconImage == null) ? (this.IconLabel.Height + IconBorder) : (this.IconImage.Height + IconBorder));
        }
    }
}
