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
        /// so the value comes only from code at run time.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Rotate
        {
            get
            {
                return true;
            }
            set
            {
            }
        }

        public FileHelper FileHelper
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Parameterless constructor, so the Forms designer can create the control.
        /// </summary>
        public CustomFormControl()
        {
        }

        public CustomFormControl(bool rotate, FileHelper fileHelper)
        {
        }

        public void SetData(Dictionary<string, object> data)
        {
        }
        
         private void InitializeComponent()
        {
        }

        private void CustomFormControl_Paint(object sender, PaintEventArgs e)
        {
        }

        private void CustomFormControl_Resize(object sender, EventArgs e)
        {
        }

        public void SaveAs(string text)
        {
        }

        public int NaturalWidth
        {
            get
            {
                return 0;
            }
        }

        public int NaturalHeight
        {
            get
            {
                return 0;
            }
        }

        void RefreshBitmap()
        {
        }

        static void DecorateWithIcc(Graphics g, EditableBitmap bmp, SvgRectElement iccrect)
        {
        }

        static void CreateIccFrom(Graphics g, EditableBitmap bmp, SvgRectElement iccrect, bool renderMask)
        {
        }

        public void Render(Graphics g)
        {
        }

        public void OpenFile(string filePath)
        {
        }

        protected override void Dispose(bool disposing)
        {
        }
        private void RefreshSVG()
        {
        }
    }
}
