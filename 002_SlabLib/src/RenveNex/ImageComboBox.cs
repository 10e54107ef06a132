/*
 * Draws a combo box's entries itself, each with an optional image from an ImageList and indented
 * text, and passes the inner box's selection change on as this control's SelectedIndexChanged.
 * mItems holds one CboxItem per entry in comboBox.Items, and the draw handlers look both up by the
 * same index, so the two lists must be filled and cleared together. mFormat picks one drawing
 * style for every entry. AddHeaderImage builds a shaded strip bitmap from a pixel of the first
 * image and appends it to the list.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows;

using static GarviZo.Measurement;
using FENDETOHelperLib;

namespace RenveNex
{
    public partial class ImageComboBox : UserControl
    {
        #region Class members
        /// <summary>
        /// Drawing data for one entry: indent is a level, and each level shifts the image and text
        /// right by 17 pixels; a negative imageIndex means no image. Drawing reads only indent and
        /// imageIndex.
        /// </summary>
        public class CboxItem
        {
            public int indent;
            public int imageIndex;
            public string itemName;
            public string value;
            public CboxItem(int indentSpaces, int imageIndex, string iName, string value)
            {
                this.indent = indentSpaces;
                this.imageIndex = imageIndex;
                this.itemName = iName;
                this.value = value;
            }
        }
        List<CboxItem> mItems;
        /// <summary>
        /// Applies to every entry at once, not per item.
        /// </summary>
        private int mFormat = 0;    //0: regular, 1: section, 2: condition
        private IContainer components;
        private ComboBox comboBox;
        private ImageList imageList;
        #endregion

        #region Private functions
        public ImageComboBox()
        {
            InitializeComponent();
            InitializeItems();
        }
        void InitializeItems()
        {
            // Cleared together so that an index into comboBox.Items still matches mItems.
            mItems.Clear();
            comboBox.Items.Clear();
        }

        /// <summary>
        /// Draws a section or condition header to the image list
        /// </summary>
        private void AddHeaderImage()
        {
            // enable SetPixel for faster color changing
            int i;
            int y, x = 0;
            // A new bitmap starts fully transparent; only rows 7 to 12 of columns 0 to 8 are
            // painted below, and the rest stays clear.
            Bitmap headerImage = new Bitmap(10, 15);
            Color sampleColor = new Color();
            Color existingColor = new Color();
            int alpha;
            int red;
            int green;
            int blue;
            int existingAlpha;
            int existingRed;
            int existingGreen;
            int existingBlue;
            for (y = 7; y < 13; y++)// colors
            {

                // shade runs from 0 to 5, darkening each row by one more level: a sampled red of
                // 200 gives 200 at row 7 and 195 at row 12.
                var shade = y - 7;

                // Reads the same pixel of image 0 on every pass, so that image must exist and be
                // at least 13 pixels tall.
                sampleColor = ((Bitmap)imageList.Images[0]).GetPixel(0, 12);
				
                // A channel below the shade stays at 0.
                red = System.Math.Max(0, sampleColor.R - shade);
                green = System.Math.Max(0, sampleColor.G - shade);
                blue = System.Math.Max(0, sampleColor.B - shade);
                alpha = sampleColor.A;

                existingColor = headerImage.GetPixel(0, y);
                existingRed = existingColor.R;
                existingGreen = existingColor.G;
                existingBlue = existingColor.B;
                existingAlpha = existingColor.A;

                for (i = 0; i < 9; i++)
                {
                    headerImage.SetPixel(i, y,
                        Color.FromArgb(alpha, red, green, blue));
                }
            }
            // Appended at the end, so its index is the image count minus one after this call.
            imageList.Images.Add(headerImage);
        }
        #endregion

        #region Events
        private void comboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SelectedIndexChanged != null) SelectedIndexChanged(this, e);
        }
        private void comboBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Clears the item area with the state's back colour before drawing, so earlier drawing
            // does not show through.
            ControlUtils.CanvasClear(e.Graphics, e.Bounds, e.BackColor);

            // e.Index is -1 when there is no item to draw, as in an empty edit area.
            if ((e.Index >= 0) && (comboBox.Items.Count > 0))
            {
                if (mItems[e.Index].imageIndex >= 0)
                {
                    // Move the start of the text in to the image height. This accounts for section and condition headers too
                    e.Graphics.DrawImage(imageList.Images[mItems[e.Index].imageIndex], e.Bounds.X + (mItems[e.Index].indent * 17), e.Bounds.Y, imageList.Images[mItems[e.Index].imageIndex].Width, imageList.Images[mItems[e.Index].imageIndex].Height);
                }

                int extIndent = 0;
                // Example: at indent 1, text starts at X + 17 + 17 + 5 = X + 39 pixels, or at X +
                // 34 with the -5 adjustment.
                if (mFormat == 1)       //section headers don't have the extra 5 pixel indent
                {
                    extIndent = -5;
                }
                else if ((mFormat == 2) && (mItems[e.Index].indent == 2))        //Condition headers with section parents don't have the extra 5 pixel indent
                {
                    extIndent = -5;
                }


                Brush myBrush = Brushes.Black;
                Font textFont = new Font(e.Font, FontStyle.Regular);
                float textOffsetY = 0;
                switch (mFormat)
                {
                    case (0): textFont = new Font(e.Font, FontStyle.Regular); break;
                    case (1): textFont = new Font(e.Font, FontStyle.Bold); break;
                    case (2): textFont = new Font(e.Font, FontStyle.Regular);
                        // Example: an item height of 15 gives (17 - 1 - 15) / 2 + 1 = 1.5 pixels
                        // down.
                        if (mItems[e.Index].indent == 1 && mItems[e.Index].imageIndex == -1)     // Sections don't have text offsets
                            textOffsetY = ((float)17 - 1 - e.Bounds.Height) / 2f + 1; break;
                }



                // Each entry in comboBox.Items must be a string for this cast.
                e.Graphics.DrawString((string)comboBox.Items[e.Index], textFont, myBrush,
                    e.Bounds.X + 17 + mItems[e.Index].indent * 17 + 5 + extIndent,
                    e.Bounds.Y + textOffsetY
                    );
            }
        }
        private void comboBox_DrawItemHighlighted(object sender, DrawItemEventArgs e)
        {
            // The highlighted look ignores e.BackColor and uses a fixed pale fill with a blue
            // outline.
            e.Graphics.FillRectangle(new SolidBrush(Color.FromArgb(239, 243, 248)), e.Bounds);
            e.Graphics.DrawRectangle(new Pen(Color.Blue), e.Bounds);
            if ((e.Index >= 0) && (comboBox.Items.Count > 0))
            {
                var imageIndex = mItems[e.Index].imageIndex;
                if (imageIndex >= 0)
                {
                    // Move the start of the text in to the image height. This accounts for section and condition headers too
                    e.Graphics.DrawImage(imageList.Images[imageIndex], e.Bounds.X + (mItems[e.Index].indent * 17), e.Bounds.Y, imageList.Images[imageIndex].Width, imageList.Images[imageIndex].Height);
                }

                int extIndent = 0;
                if (mFormat == 1)       // section headers don't have the extra 5 pixel indent
                {
                    extIndent = -5;
                }
                else if ((mFormat == 2) && (mItems[e.Index].indent == 2))        //Condition headers with section parents don't have the extra 5 pixel indent
                {

                    extIndent = -5;
                }
                // The text is lowered by a quarter of its word-wrapped height within the item
                // bounds; a measured height of 16 moves it down 4 pixels.
                e.Graphics.DrawString((string)comboBox.Items[e.Index], new Font(mFonts[2], FontStyle.Regular)
                   , Brushes.Black,
                  e.Bounds.X + 17 + mItems[e.Index].indent * 17 + 5 + extIndent,
                  e.Bounds.Y + ControlUtils.CalculateStringSizeByPixel((string)comboBox.Items[e.Index], new Font(mFonts[2], FontStyle.Regular), e.Bounds.Width, e.Bounds.Height).Height / 4);

            }
        }
        #endregion
    }
}
