using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenveNex
{
    /// <summary>
    /// The owner-drawn combo box, its image list and the item API.
    /// </summary>
    public partial class ImageComboBox
    {
        private Font[] mFonts;

        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// The images the items name by index.
        /// </summary>
        public ImageList Images
        {
            get { return imageList; }
        }

        /// <summary>
        /// Display style: 0 regular, 1 section (bold), 2 condition.
        /// </summary>
        public int ItemFormat
        {
            get { return mFormat; }
            set { mFormat = value; comboBox.Invalidate(); }
        }

        public int SelectedIndex
        {
            get { return comboBox.SelectedIndex; }
            set { comboBox.SelectedIndex = value; }
        }

        public CboxItem SelectedItem
        {
            get { return comboBox.SelectedIndex < 0 ? null : mItems[comboBox.SelectedIndex]; }
        }

        public string SelectedValue
        {
            get { return SelectedItem == null ? null : SelectedItem.value; }
        }

        public IList<CboxItem> Items
        {
            get { return mItems.AsReadOnly(); }
        }

        public void AddItem(int indent, int imageIndex, string name, string value)
        {
            mItems.Add(new CboxItem(indent, imageIndex, name, value));
            comboBox.Items.Add(name);
        }

        /// <summary>
        /// A section or condition header: an item with the header image made from the first image.
        /// </summary>
        public void AddHeader(int indent, string name, string value)
        {
            AddHeaderImage();
            AddItem(indent, imageList.Images.Count - 1, name, value);
        }

        public void ClearItems()
        {
            InitializeItems();
        }

        private void comboBox_DrawAnyItem(object sender, DrawItemEventArgs e)
        {
            if ((e.State & DrawItemState.Selected) != 0)
                comboBox_DrawItemHighlighted(sender, e);
            else
                comboBox_DrawItem(sender, e);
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
            this.imageList = new ImageList(this.components) { ImageSize = new Size(16, 16), ColorDepth = ColorDepth.Depth32Bit };
            this.comboBox = new ComboBox
            {
                Dock = DockStyle.Fill,
                DrawMode = DrawMode.OwnerDrawFixed,
                DropDownStyle = ComboBoxStyle.DropDownList,
                ItemHeight = 17
            };
            this.comboBox.DrawItem += comboBox_DrawAnyItem;
            this.comboBox.SelectedIndexChanged += comboBox_SelectedIndexChanged;
            this.mItems = new List<CboxItem>();
            this.mFonts = new[] { new Font(Font.FontFamily, 7), new Font(Font.FontFamily, 8), Font };
            this.Controls.Add(this.comboBox);
            this.Size = new Size(200, 21);
        }
    }
}
