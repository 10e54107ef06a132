using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace RenveNex
{
    public delegate void OnClick(object sender, EventArgs e);

    public delegate void OnHover(object sender, EventArgs e);

    /// <summary>
    /// The icon and text labels, the button state and the hover fade.
    /// </summary>
    public partial class HoverButton
    {
        public enum Type_btnState
        {
            BTN_NORMAL,
            BTN_HOVER,
            BTN_PRESSED
        }

        private Label IconLabel;
        private Label TextLabel;
        private Type_btnState mBtnState = Type_btnState.BTN_NORMAL;
        private int mIconBorder;

        /// <summary>
        /// While set, a press does not change the state (the button stays selected).
        /// </summary>
        [Browsable(false)]
        public bool BtnHaveToSelect { get; set; }

        [Browsable(false)]
        public Type_btnState BtnState
        {
            get { return mBtnState; }
            set
            {
                if (mBtnState == value)
                    return;
                bool entered = mBtnState == Type_btnState.BTN_NORMAL && value == Type_btnState.BTN_HOVER;
                mBtnState = value;
                mTimer.Start();
                Invalidate();
                if (entered && Hover != null)
                    Hover(this, EventArgs.Empty);
            }
        }

        private void HoverButton_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            HoverButton_MouseClick(sender, e);
        }

        /// <summary>
        /// Fades the highlight in while hovered or pressed and out when normal.
        /// </summary>
        private void mTimer_Tick(object sender, EventArgs e)
        {
            double target = mBtnState == Type_btnState.BTN_NORMAL ? 0 : 1;
            mFadeLevel = target > mFadeLevel ? System.Math.Min(target, mFadeLevel + 0.25) : System.Math.Max(target, mFadeLevel - 0.25);
            if (mFadeLevel == target)
                mTimer.Stop();
            Invalidate();
        }

        static Color Blend(Color from, Color to, double level)
        {
            return Color.FromArgb((int)(from.R + (to.R - from.R) * level), (int)(from.G + (to.G - from.G) * level), (int)(from.B + (to.B - from.B) * level));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle r = ClientRectangle;
            if (r.Width <= 0 || r.Height <= 0)
                return;
            Color back = BackColor == Color.Transparent ? Parent.BackColor : BackColor;
            Color from = Blend(back, _fromColor, mFadeLevel), to = Blend(back, _toColor, mFadeLevel);
            if (mBtnState == Type_btnState.BTN_PRESSED)
            {
                Color swap = from;
                from = to;
                to = swap;
            }
            using (var brush = new LinearGradientBrush(r, from, to, LinearGradientMode.Vertical))
                e.Graphics.FillRectangle(brush, r);
            if (mFadeLevel > 0 && _ButtonBorder > 0)
                using (var pen = new Pen(Blend(back, _toColor, mFadeLevel), _ButtonBorder))
                    e.Graphics.DrawRectangle(pen, 0, 0, r.Width - 1, r.Height - 1);
            TextLabel.ForeColor = Enabled ? _TextColor : _DisabledTextColor;
            IconLabel.Image = Enabled || mDisabledIconImage == null ? mIconImage : mDisabledIconImage;
            base.OnPaint(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.mTimer = new Timer(this.components) { Interval = 30 };
            this.mTimer.Tick += mTimer_Tick;
            this.mToolTip = new ToolTip(this.components);
            this.IconLabel = new Label { Dock = DockStyle.Left, Width = 24, BackColor = Color.Transparent, ImageAlign = ContentAlignment.MiddleCenter };
            this.TextLabel = new Label { Dock = DockStyle.Fill, BackColor = Color.Transparent, TextAlign = ContentAlignment.MiddleLeft };
            this.Controls.Add(this.TextLabel);
            this.Controls.Add(this.IconLabel);
            this.LostFocus += HoverButton_LostFocus;
            this.Leave += HoverButton_Leave;
            this.EnabledChanged += HoverButton_EnabledChanged;
            this.MouseEnter += HoverButton_MouseEnter;
            this.MouseLeave += HoverButton_MouseLeave;
            this.Size = new Size(150, 32);
        }
    }
}
