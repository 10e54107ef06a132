using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TelbeRo.RenveNex
{
    /// <summary>
    /// Tab control that draws its own tab headers through DrawItem, painting a divider stripe and a
    /// colour band beside each tab.
    /// </summary>
    public class TabsOnLeft : TabControl
    {
        private Color activeTabBackColor;
        private SolidBrush dividerForeBrush;
        private SolidBrush dividerBackBrush;
        private IContainer components;

        public TabsOnLeft()
            : base()
        {
            InitializeComponent();
        }

        public System.Drawing.Color DividerForeColor { get; set; }
        public Color DividerBackColor { get; set; }

        public Color ActiveTabBackColor
        {
            get { return activeTabBackColor; }
            set
            {
                activeTabBackColor = value;
            }
        }

        private void TabControl1_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Brushes are cached and rebuilt only when the colour property changed since the last
            // paint; the replaced brush is not disposed here.
            if (dividerForeBrush == null || dividerForeBrush.Color != this.DividerForeColor)
                dividerForeBrush = new SolidBrush(this.DividerForeColor);
            if (dividerBackBrush == null || dividerBackBrush.Color != this.DividerBackColor)
                dividerBackBrush = new SolidBrush(this.DividerBackColor);

            // The first tab fills its whole bounds with the fore divider colour; later tabs fill
            // only the strip left of the tab, from x 0 to Bounds.X, inset one pixel top and
            // bottom.
            if (e.Index == 0)
                e.Graphics.FillRectangle(dividerForeBrush, e.Bounds);
            else
                e.Graphics.FillRectangle(dividerBackBrush, 0, e.Bounds.Y + 1, e.Bounds.X, e.Bounds.Height - 2);

            // Paints a band in the page's back colour (the active tab's colour for the selected tab
            // when set) from x 0 to two pixels past the page's display area, inset one pixel top
            // and bottom, so the divider colours show as lines between the tabs.
            Color band = e.Index == this.SelectedIndex && !this.activeTabBackColor.IsEmpty ? this.activeTabBackColor : this.TabPages[e.Index].BackColor;
            e.Graphics.FillRectangle(new SolidBrush(band), 0, e.Bounds.Y + 1, this.DisplayRectangle.X + 2, e.Bounds.Height - 2);
            // The text goes over the band. A new 10-point font and brush are created on every
            // paint and not disposed.
            e.Graphics.DrawString(this.TabPages[e.Index].Text, new Font(this.Font.Name, 10), new SolidBrush(this.TabPages[e.Index].ForeColor), e.Bounds.X + 2, e.Bounds.Y + 3);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                if (dividerForeBrush != null)
                    dividerForeBrush.Dispose();
                if (dividerBackBrush != null)
                    dividerBackBrush.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Alignment = TabAlignment.Left;
            this.SizeMode = TabSizeMode.Fixed;
            this.ItemSize = new Size(25, 120);
            this.DrawMode = TabDrawMode.OwnerDrawFixed;
            this.DrawItem += new DrawItemEventHandler(this.TabControl1_DrawItem);
        }
    }
}
