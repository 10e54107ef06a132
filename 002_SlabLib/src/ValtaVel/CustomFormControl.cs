using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PririRen;
using GarviZo;
using CalvoTia;
using Imaging;
using System.Drawing.Imaging;
using SvgComponents;
using SharpVectors.Model;
using SharpVectors.Model.Css;
using SharpVectors.Model.Css.Values;
using SharpVectors.Dom.Css;
using SharpVectors.Dom.Svg;
using SharpVectors.Renderer.Gdi;
using PelleVio;
using System.Drawing.Drawing2D;
using SnapshotDemos;



namespace ValtaVel
{
    public class CustomFormControl : UserControl
    {
        private SvgPictureBox svgPictureBox;
        private Dictionary<string, object> data;
        private bool showCustomBkgnd;
        private bool rotate;
        private string fullSvgFilePath;
        private Bitmap svgImage;
        private int naturalWidth;
        private int naturalHeight;
        private System.ComponentModel.IContainer components;
        private FileHelper fileHelper;

        /// <summary>
        /// Hidden keeps the Forms designer from writing Rotate into generated initialization code,
        /// so the value comes only from code at run time. A rotated label is drawn turned a
        /// quarter clockwise, its natural height across.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Rotate
        {
            get
            {
                return rotate;
            }
            set
            {
                rotate = value;
                RefreshBitmap();
            }
        }

        /// <summary>
        /// Resolves a label file given without a folder to the label directory.
        /// </summary>
        public FileHelper FileHelper
        {
            get
            {
                return fileHelper;
            }
            set
            {
                fileHelper = value;
            }
        }

        /// <summary>
        /// Parameterless constructor, so the Forms designer can create the control.
        /// </summary>
        public CustomFormControl()
        {
            InitializeComponent();
        }

        public CustomFormControl(bool rotate, FileHelper fileHelper)
            : this()
        {
            this.rotate = rotate;
            this.fileHelper = fileHelper;
        }

        /// <summary>
        /// The values to fill in, by the id of the template's element: text elements take the
        /// value's text; a rectangle given a Bitmap or EditableBitmap shows that picture.
        /// </summary>
        public void SetData(Dictionary<string, object> data)
        {
            this.data = data;
            RefreshSVG();
        }
        
         private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.svgPictureBox = new SvgPictureBox();
            this.BackColor = Color.White;
            this.DoubleBuffered = true;
            this.Paint += new PaintEventHandler(this.CustomFormControl_Paint);
            this.Resize += new EventHandler(this.CustomFormControl_Resize);
        }

        /// <summary>
        /// Shows the filled label as large as the control allows, keeping its proportions.
        /// </summary>
        private void CustomFormControl_Paint(object sender, PaintEventArgs e)
        {
            if (svgImage == null)
                return;
            float scale = System.Math.Min((float)ClientSize.Width / svgImage.Width, (float)ClientSize.Height / svgImage.Height);
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            e.Graphics.DrawImage(svgImage, 0, 0, svgImage.Width * scale, svgImage.Height * scale);
        }

        private void CustomFormControl_Resize(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// Writes the label, as filled, to an SVG file.
        /// </summary>
        public void SaveAs(string filePath)
        {
            svgPictureBox.Save(filePath);
            fullSvgFilePath = filePath;
        }

        public int NaturalWidth
        {
            get
            {
                return rotate ? naturalHeight : naturalWidth;
            }
        }

        public int NaturalHeight
        {
            get
            {
                return rotate ? naturalWidth : naturalHeight;
            }
        }

        /// <summary>
        /// Draws the filled label at its natural size for the preview.
        /// </summary>
        void RefreshBitmap()
        {
            if (fullSvgFilePath == null)
                return;
            if (svgImage != null)
                svgImage.Dispose();
            svgImage = new Bitmap(System.Math.Max(1, NaturalWidth), System.Math.Max(1, NaturalHeight));
            using (Graphics g = Graphics.FromImage(svgImage))
            {
                g.Clear(Color.White);
                Render(g);
            }
            Invalidate();
        }

        static void DecorateWithIcc(Graphics g, EditableBitmap bmp, SvgRectElement iccrect)
        {
            CreateIccFrom(g, bmp, iccrect, true);
        }

        /// <summary>
        /// Draws the picture as large as fits in the rectangle, centred, keeping its proportions;
        /// with renderMask nothing of it falls outside the rectangle.
        /// </summary>
        static void CreateIccFrom(Graphics g, EditableBitmap bmp, SvgRectElement iccrect, bool renderMask)
        {
            RectangleF area = iccrect.Bounds;
            float scale = System.Math.Min(area.Width / bmp.Width, area.Height / bmp.Height);
            SizeF size = new SizeF(bmp.Width * scale, bmp.Height * scale);
            Region clip = g.Clip;
            if (renderMask)
                g.SetClip(area, CombineMode.Intersect);
            // RenderToScaled takes the rectangle's size as the scale factors.
            bmp.RenderToScaled(g, new RectangleF(area.X + (area.Width - size.Width) / 2, area.Y + (area.Height - size.Height) / 2, scale, scale));
            g.Clip = clip;
        }

        /// <summary>
        /// Draws the filled label at its natural size onto the graphics (a page, a bitmap).
        /// </summary>
        public void Render(Graphics g)
        {
            if (fullSvgFilePath == null)
                return;
            GraphicsState state = g.Save();
            if (rotate)
            {
                g.TranslateTransform(naturalHeight, 0);
                g.RotateTransform(90);
            }
            svgPictureBox.Render(g);
            if (data != null)
                foreach (KeyValuePair<string, object> item in data)
                {
                    SvgRectElement rect = item.Value is Bitmap || item.Value is EditableBitmap ? svgPictureBox.GetRectElement(item.Key) : null;
                    if (rect == null)
                        continue;
                    if (item.Value is EditableBitmap)
                        DecorateWithIcc(g, (EditableBitmap)item.Value, rect);
                    else
                        using (EditableBitmap bmp = new EditableBitmap((Bitmap)item.Value))
                            DecorateWithIcc(g, bmp, rect);
                }
            g.Restore(state);
        }

        /// <summary>
        /// Opens an SVG label template; a name without a folder is looked for in the label
        /// directory.
        /// </summary>
        public void OpenFile(string filePath)
        {
            if (fileHelper != null && !System.IO.Path.IsPathRooted(filePath))
                filePath = System.IO.Path.Combine(fileHelper.GetLabelDirectory(), filePath);
            svgPictureBox.Load(filePath);
            fullSvgFilePath = filePath;
            SizeF size = svgPictureBox.DocumentSize;
            naturalWidth = (int)System.Math.Ceiling(size.Width);
            naturalHeight = (int)System.Math.Ceiling(size.Height);
            RefreshSVG();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                if (svgImage != null)
                    svgImage.Dispose();
                svgImage = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Fills the template's text elements from the data, then redraws the preview.
        /// </summary>
        private void RefreshSVG()
        {
            if (fullSvgFilePath == null)
                return;
            if (data != null)
                foreach (KeyValuePair<string, object> item in data)
                    if (!(item.Value is Bitmap || item.Value is EditableBitmap))
                        svgPictureBox.SetElementText(item.Key, item.Value == null ? "" : item.Value.ToString());
            RefreshBitmap();
        }
    }
}
