using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

using FENDETOMath;
using GarviZo;
using FenreLor;
using NWDCADCommandFunctions;
using NWDCADObjectDB;
using FENDETOLanguage.FENDETOLanguage;
using ValtaVel;
using Imaging;

using ServiceContracts;
using SlabLib.SlabProcessor;
using SlabLib.Slabtributes;

namespace SlabLib
{
    #region Map Indicators

    public class MapIndicators : DrawnLayer
    {
        /// <summary>
        /// Grid settings stored by SetGrid for later use when dimensions are drawn.
        /// </summary>
        private Grid grid;

        private int gridProperLevel;
        private bool gridForDistortion;
        private MillimetersPerPixel gridMillimetersPerPixel;
        private bool gridExists;

        public MapIndicators(): base()
        {
        }

        #region Overridden methods

        /// <summary>
        /// Always reports the button event as handled, whichever button is pressed and wherever the
        /// cursor is.
        /// </summary>
        public override bool MouseButtonDown(MouseButtons buttons, System.Drawing.PointF cursorBitmapLocation)
        {
            return true;
        }

        /// <summary>
        /// Always reports the button release as handled, in the same way as MouseButtonDown.
        /// </summary>
        public override bool MouseButtonUp(MouseButtons buttons, System.Drawing.PointF cursorBitmapLocation)
        {
            return true;
        }
        #endregion
        #region Dimension drawing
        public void SetGrid(Grid grid, int properLevel, bool forDistortion, MillimetersPerPixel mpp)
        {
            this.grid = grid;
            gridProperLevel = properLevel;
            gridForDistortion = forDistortion;
            gridMillimetersPerPixel = mpp;
            gridExists = grid != null && grid.FinalGrid != null && grid.FinalGrid.Length > 0;
        }

        /// <summary>
        /// Draws the span of len pixels to the right of (x, y) with its length in millimetres
        /// above it; returns the height of the text.
        /// </summary>
        private int DrawDimensionX(Graphics g, Font font, Pen pen, Pen axisPen, int x, int y, float len, BasicPoint startLocation)
        {
            g.DrawLine(axisPen, x, y, x + len, y);
            g.DrawLine(pen, x, y - 4, x, y + 4);
            g.DrawLine(pen, x + len, y - 4, x + len, y + 4);
            string text = string.Format("{0:0.#} mm", (double)gridMillimetersPerPixel.GetMM(len));
            SizeF size = g.MeasureString(text, font);
            DrawText(g, font, text, new BasicPoint(x + (len - size.Width) / 2, y - size.Height - 4), Brushes.Yellow);
            return (int)size.Height;
        }

        /// <summary>
        /// Writes the text at the left of (x, y); returns the width of the text.
        /// </summary>
        private int DrawDimensionY(Graphics g, Font font, int x, int y, ref string text, BasicPoint startLocation)
        {
            SizeF size = g.MeasureString(text, font);
            DrawText(g, font, text, new BasicPoint(x - size.Width - 4, y), Brushes.Yellow);
            return (int)size.Width;
        }

        /// <summary>
        /// Draws each grid dot where it was found and, for distortion, a line to where it is
        /// corrected to; with a millimetre scale, the grid's width and height along its first row
        /// and column.
        /// </summary>
        public override void Composite(RenderLayerTarget target, bool allowImmediate)
        {
            if (!gridExists)
                return;
            target.Bitmap.WithGraphics(g =>
            {
                using (Pen pen = new Pen(Color.Lime), axisPen = new Pen(Color.Red))
                using (Font font = new Font(FontFamily.GenericSansSerif, 8))
                {
                    foreach (GridPoint point in grid.FinalGrid)
                    {
                        PointF at = ToPointF(point.location);
                        if (gridForDistortion)
                            g.DrawLine(axisPen, at, ToPointF(point.correctedLocation));
                        g.FillEllipse(Brushes.Lime, at.X - 2, at.Y - 2, 4, 4);
                    }
                    if (gridMillimetersPerPixel == null)
                        return;
                    BasicPoint first = grid.FinalGrid[0, 0].location;
                    BasicPoint lastX = grid.FinalGrid[grid.FinalGrid.GetLength(0) - 1, 0].location;
                    BasicPoint lastY = grid.FinalGrid[0, grid.FinalGrid.GetLength(1) - 1].location;
                    DrawDimensionX(g, font, pen, axisPen, (int)first.x, (int)first.y, (float)(lastX.x - first.x), first);
                    string height = string.Format("{0:0.#} mm", (double)gridMillimetersPerPixel.GetMM(System.Math.Abs(lastY.y - first.y)));
                    DrawDimensionY(g, font, (int)first.x, (int)((first.y + lastY.y) / 2), ref height, first);
                }
            });
        }


        #endregion 

        #region Helper functions

        private PointF ToPointF(BasicPoint source)
        {
            return new PointF((float)source.x, (float)source.y);
        }

        /// <summary>
        /// Always returns the zero vector as shown.
        /// </summary>
        private BasicVector ToBasicVector(SizeF source)
        {
            return default(BasicVector);
        } 

        private void DrawText(Graphics g, Font font, string s, BasicPoint location, Brush brush)
        {
            g.DrawString(s, font, brush, ToPointF(location));
        }
        #endregion

    }

    #endregion



    #region Presentation directory

    public partial class PresentationDirectory : INotifyPropertyChanged
    {
        /// <summary>
        /// Fixed display name for the master slab view. Anything that matches it by text must use
        /// exactly this string.
        /// </summary>
        public const string MasterSlabViewSynonym = "All data";

        private string targetDir;
        private string slabDir;
        private string view;
        private string slabFileView;
        private string enabled;
        private string filename;
        private bool saveSlabFile;
        /// <summary>
        /// Kept as a field so one serializer instance can be reused instead of being rebuilt for
        /// each save or load.
        /// </summary>
        private XmlSerializer serializer;
        private SlabtributeDefinitionSet slabtributeDefinitions;
        private CalibrationSet calibrations;
        private List<PresentationOptions> presentations;

        #region PresentationOptions

        /// <summary>
        /// Settings for one presentation image: canvas size, margins, background, overlay, drop
        /// shadow and enhancement. Plain fields hold the values, so the class can be saved with
        /// XmlSerializer.
        /// </summary>
        public class PresentationOptions : INotifyPropertyChanged
        {
            private string name;
            private Color background;
            private string overlay;
            private string tag;
            /// <summary>
            /// Drop shadow starts on, so new options draw a shadow until it is switched off.
            /// </summary>
            private bool dropShadow = true;
            private int offset;
            private int blur;
            private int opacity;
            private int contrast;
            private int sharpness;
            private int height;
            private int width;
            private int marginLeft;
            private int marginTop;
            private int marginRight;
            private int marginBottom;

            /// <summary>
            /// Background, overlay and enhancement also start enabled, so a freshly built options
            /// object applies all three.
            /// </summary>
            private bool backgroundEnabled = true;
            private bool overlayEnabled = true;
            private bool enhanceEnabled = true;
            private EditableBitmap overlayImage = null;

            public event PropertyChangedEventHandler PropertyChanged;
            private void NotifyPropertyChanged(string name)
            {
                // The null check stops a NullReferenceException when nothing has subscribed.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
            }

            public PresentationOptions()
            {
            }

            /// <summary>
            /// An optional name property.
            /// </summary>
            /// <remarks>Application defined, may be null.</remarks>
            public string Name { get { return name; } set { name = value; } }

            /// <summary>
            /// The width of the image to be produced.
            /// </summary>
            public int Width { get { return width; } set { width = value; } }
            /// <summary>
            /// The height of the image to be produced.
            /// </summary>
            public int Height { get { return height; } set { height = value; } }

            /// <summary>
            /// Margins are in the same units as Width and Height. ImageWidth and ImageHeight
            /// subtract them from the canvas size.
            /// </summary>
            public int MarginLeft { get { return marginLeft; } set { marginLeft = value; } }
            public int MarginRight { get { return marginRight; } set { marginRight = value; } }
            public int MarginTop { get { return marginTop; } set { marginTop = value; } }
            public int MarginBottom { get { return marginBottom; } set { marginBottom = value; } }

            /// <summary>
            /// The color used for the background.
            /// </summary>
            [XmlIgnore]
            public Color BackgroundColor { get { return background; } set { background = value; } }
            public bool BackgroundEnabled
            {
                get { return backgroundEnabled; }
                set
                {
                    backgroundEnabled = value;
                }
            }

            public string Overlay { get { return overlay; } set { overlay = value; } }
            public bool OverlayEnabled
            {
                get { return overlayEnabled; }
                set
                {
                    overlayEnabled = value;
                }
            }

            public string Tag { get { return tag; } set { tag = value; } }
            public bool DropShadow { get { return dropShadow; } set { dropShadow = value; } }

            /// <summary>
            /// Nothing clamps these values. For example, Width 800 with MarginLeft 20 and
            /// MarginRight 30 gives 750, but margins wider than the canvas give a negative size.
            /// </summary>
            public int ImageWidth { get { return width - (marginLeft + marginRight); } }
            public int ImageHeight { get { return height - (marginTop + marginBottom); } }

            public int Offset { get { return offset; } set { offset = value; } }
            /// <summary>
            /// Opacity, declared next, must stay within 0 to 100. CurrentColor scales it by 255/100
            /// to get the alpha for Color.FromArgb, which throws if alpha falls outside 0 to 255.
            /// For example, 100 gives 255, and 50 gives 127 because 127.5 is truncated.
            /// </summary>
            public int Blur { get { return blur; } set { blur = value; } }
            /// <summary>
            /// The opacity percentage (zero to 100)
            /// </summary>
            public int Opacity { get { return opacity; } set { opacity = value; } }
            public bool EnhanceEnabled
            {
                get { return enhanceEnabled; }
                set
                {
                    enhanceEnabled = value;
                }
            }
            public int Contrast { get { return contrast; } set { contrast = value; } }
            public int Sharpness { get { return sharpness; } set { sharpness = value; } }

            // Background color with the opacity applied as alpha
            public Color CurrentColor { get { return Color.FromArgb(opacity * 255 / 100, background); } }

            /// <summary>
            /// The bitmap is kept out of the XML, so a saved and reloaded options object has no
            /// overlay image until one is assigned again.
            /// </summary>
            [XmlIgnore]
            public EditableBitmap OverlayImage
            {
                get
                {
                    return overlayImage;
                }
                set
                {
                    overlayImage = value;
                }
            }

            /// <summary>
            /// Color does not serialize directly with XmlSerializer. BackgroundColor is therefore
            /// ignored, and this string property stands in for it under the element name
            /// "BackgroundColor".
            /// </summary>
            [XmlElement("BackgroundColor")]
            public string XMLColor
            {
                get
                {
                    return background.ToArgb().ToString("X8");
                }
                set
                {
                    background = Color.FromArgb(int.Parse(value, System.Globalization.NumberStyles.HexNumber));
                }
            }

            public override string ToString()
            {
                return name ?? "";
            }
        }

        #endregion

        #region PresentationSlab

        public class PresentationSlab
        {
            /// <summary>
            /// Tells the presentation server what to do with the item identified by UniqueID.
            /// </summary>
            public enum Commands
            {
                /// <summary>
                /// Do nothing
                /// </summary>
                Nothing,
                /// <summary>
                /// Update the associated image or regenerate the image if it is missing
                /// </summary>
                Update,
                /// <summary>
                /// Remove the image and clear the database
                /// </summary>
                Delete
            }

            private Guid uniqueID;
            private string source;
            private Commands command;
            public Guid UniqueID
            {
                get { return uniqueID; }
                set
                {
                    uniqueID = value;
                }
            }

            /// <summary>
            /// If no command is passed, the slab is queued as Update.
            /// </summary>
            public PresentationSlab(Guid uniqueID, string source, Commands command = Commands.Update)
            {
                this.uniqueID = uniqueID;
                this.source = source;
                this.command = command;
            }

            /// <summary>
            /// The original source of the Slab. Used for reporting various conditions.
            /// </summary>
            public string Source { get { return source; } set { source = value; } }
            /// <summary>
            /// Directive to the presentation server on how to handle the item referenced by the UniqueID.
            /// </summary>
            public Commands Command { get { return command; } set { command = value; } }

        }

        #endregion

        /// <summary>
        /// The names sent in change notifications differ from the property names ("target", "mode",
        /// "slabDirectory" and so on). Listeners must test for these strings, and renaming a
        /// property does not change them.
        /// </summary>
        public string TargetDirectory { get { return targetDir; } set { targetDir = value; NotifyPropertyChanged("target"); } }
        public string SlabDirectory { get { return slabDir; } set { slabDir = value; NotifyPropertyChanged("slabDirectory"); } }
        public string View { get { return view; } set { view = value; NotifyPropertyChanged("mode"); } }
        public string SlabFileView { get { return slabFileView; } set { slabFileView = value; NotifyPropertyChanged("slabFileView"); } }
        public string Enabled { get { return enabled; } set { enabled = value; NotifyPropertyChanged("enabled"); } }
        public List<PresentationOptions> Presentations { get { return presentations; } set { presentations = value; NotifyPropertyChanged("presentations"); } }
        public string FileName { get { return filename; } set { filename = value; NotifyPropertyChanged("filename"); } }
        public bool SaveSlabFile { get { return saveSlabFile; } set { saveSlabFile = value; NotifyPropertyChanged("saveSlabFile"); } }

        /// <summary>
        /// The event uses explicit add and remove with a private backing delegate, so notifications
        /// go through the propertyChanged field.
        /// </summary>
        private PropertyChangedEventHandler propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                propertyChanged += value;
            }
            remove
            {
                propertyChanged -= value;
            }
        }
        private void NotifyPropertyChanged(string name)
        {
            if (propertyChanged != null)
                propertyChanged(this, new PropertyChangedEventArgs(name));
        }

        private void NotifySettingChanged(string name)
        {
            NotifyPropertyChanged(name);
        }

        #region Preview support

        /// <summary>
        /// The view the slab files are made from; the master slab view stands for its synonym
        /// and for no view.
        /// </summary>
        public string GetSlabFileView(bool includeSchema = true)
        {
            return ViewName(slabFileView, includeSchema);
        }

        public string GetImageView(bool includeSchema = true)
        {
            return ViewName(view, includeSchema);
        }

        #endregion
        #region Clone

        private void CopyFrom(PresentationDirectory pd)
        {
            targetDir = pd.targetDir;
            slabDir = pd.slabDir;
            view = pd.view;
            slabFileView = pd.slabFileView;
            enabled = pd.enabled;
            filename = pd.filename;
            saveSlabFile = pd.saveSlabFile;
            presentations = pd.presentations;
        }

        private void InitObject()
        {
            presentations = new List<PresentationOptions>();
            serializer = new XmlSerializer(typeof(PresentationDirectory));
        }
        #endregion

        public PresentationDirectory()
        {
            InitObject();
        }

        public PresentationDirectory(SlabsmithDBDataContext database)
        {
            InitObject();
            this.database = database;
            slabtributeDefinitions = new SlabtributeDefinitionSet(database as GallevanDBDataContext ?? new GallevanDBDataContext(database.Connection));
            InitFromCollection();
        }

        /// <summary>
        /// Reads the settings saved in the database, if any.
        /// </summary>
        private void InitFromCollection()
        {
            string settings = database.PresentationOptions;
            if (!string.IsNullOrEmpty(settings))
                using (var reader = new System.IO.StringReader(settings))
                    CopyFrom((PresentationDirectory)serializer.Deserialize(reader));
        }

        public void SaveSettings()
        {
            using (var writer = new System.IO.StringWriter())
            {
                serializer.Serialize(writer, this);
                database.PresentationOptions = writer.ToString();
            }
        }

        #region Update

        private string GetLicenseFilename(PresentationSlab slab)
        {
            return null;
        }

        /// <summary>
        /// Stands in for a slab whose image is not at hand: a plain light grey slab.
        /// </summary>
        private EditableBitmap LoadTestPattern(PresentationSlab slab)
        {
            EditableBitmap pattern = new EditableBitmap(400, 300);
            pattern.Fill(Color.LightGray);
            return pattern;
        }

        /// <summary>
        /// The slab's image as the image view holds it; null when the slab or its image is not
        /// there.
        /// </summary>
        private EditableBitmap LoadFromStorage(PresentationSlab slab, PresentationOptions po)
        {
            using (DatabaseSlab stored = OpenSlab(slab, GetImageView(false)))
                return stored == null || stored.TrimmedBitmap == null ? null : stored.TrimmedBitmap.Clone();
        }

        /// <summary>
        /// The presentation image of the slab (or, without one, of a test pattern) made with the
        /// options.
        /// </summary>
        public EditableBitmap MakePreview(PresentationSlab element, PresentationOptions options)
        {
            EditableBitmap slabImage = element == null ? null : LoadFromStorage(element, options);
            return Present(slabImage ?? LoadTestPattern(element), options);
        }

        /// <summary>
        /// statusReporter is optional and defaults to null. Returns false when a slab to update is
        /// not in the database (or has no image); true otherwise, for an empty list too.
        /// </summary>
        public bool PerformUpdates(List<PresentationSlab> targets, ShowStatus statusReporter = null)
        {
            bool allDone = true;
            for (int i = 0; i < targets.Count; i++)
            {
                PresentationSlab target = targets[i];
                if (statusReporter != null)
                    statusReporter(target.Source, targets.Count, i);
                // The slab is read once for all its presentations.
                EditableBitmap slabImage = null;
                if (target.Command == PresentationSlab.Commands.Update && presentations.Count > 0)
                {
                    slabImage = LoadFromStorage(target, null);
                    if (slabImage == null)
                    {
                        allDone = false;
                        continue;
                    }
                }
                using (slabImage)
                    foreach (PresentationOptions po in presentations)
                    {
                        string file = GetPresentationFileName(target, po);
                        if (target.Command == PresentationSlab.Commands.Delete)
                        {
                            if (System.IO.File.Exists(file))
                                System.IO.File.Delete(file);
                        }
                        else if (target.Command == PresentationSlab.Commands.Update)
                        {
                            System.IO.Directory.CreateDirectory(GetWorkingFileName(po));
                            using (EditableBitmap presentation = Present(slabImage.Clone(), po))
                                presentation.Save(file);
                        }
                    }
            }
            if (statusReporter != null)
                statusReporter("", targets.Count, targets.Count);
            if (saveSlabFile)
                UpdateSlabFiles(targets);
            return allDone;
        }

        private void AlterTextLayer(PresentationSlab element, PresentationOptions po)
        {
        }

        /// <summary>
        /// Writes the slabtributes of each slab to update, as the slab file view holds them, to
        /// an XML file in the slab directory; removes the file of each slab to delete.
        /// </summary>
        public void UpdateSlabFiles(List<PresentationSlab> items)
        {
            System.IO.Directory.CreateDirectory(slabDir);
            XmlSerializer slabFile = new XmlSerializer(typeof(SerializedSlabtributes));
            foreach (PresentationSlab item in items)
            {
                string file = System.IO.Path.Combine(slabDir, item.UniqueID.ToString("N") + ".xml");
                if (item.Command == PresentationSlab.Commands.Delete && System.IO.File.Exists(file))
                    System.IO.File.Delete(file);
                if (item.Command != PresentationSlab.Commands.Update)
                    continue;
                using (DatabaseSlab stored = OpenSlab(item, GetSlabFileView(false)))
                {
                    if (stored == null)
                        continue;
                    using (var writer = new System.IO.StreamWriter(file))
                        slabFile.Serialize(writer, new SerializedSlabtributes { Slabtributes = stored.SlabtributeList.ToArray() });
                }
            }
        }

        /// <summary>
        /// The folder of the target directory that holds the images of one presentation.
        /// </summary>
        private string GetWorkingFileName(PresentationOptions po)
        {
            return System.IO.Path.Combine(targetDir, po.Name ?? "");
        }

        private  void AssignBackgroundOnly(PresentationSlab element, PresentationOptions options)
        {
        }
        
        #endregion
    }

    #endregion
}
