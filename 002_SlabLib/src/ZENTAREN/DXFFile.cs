/*
 * Reads and writes DXF drawings through a DxfModel held in _file. Writing follows a fixed order:
 * InitWrite creates a fresh model with layer "0"; WriteGeometry, WriteComment and WriteNote turn
 * items into entities on the current write layer and add them to Objects; FinishWrite saves the
 * model to the constructor path. The static WriteGeometry helpers run that whole sequence.
 * WriteLayer and WriteColor set state that later add calls read. Read loads the model from the
 * same path and passes each entity to the subscribed geometry handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarviZo;
using GarviZo.Unit;
using WW.Cad.IO;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Tables;
using PririRen;
using ValtaVel;
using ObveRex;

namespace ZENTAREN
{
    public partial class DXFFile
    {
        private bool _isMetric = true;
        private DxfModel _file = null;
        private string _name;
        private int _versionDXF;
        private bool _writing = false;
        private DxfLayer _writeLayer;
        private string _writeLayerName = "0";
        private System.Drawing.Color _color;
        private GeometryDelegate _geometryDelegate;
        private DataDelegate _dataDelegate;
        private bool _filtering = false;

        public bool IsMetric
        {
            get { return _isMetric; }
            set { _isMetric = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public int VersionDXF
        {
            get
            {
                return _versionDXF;
            }
            set
            {
                _versionDXF = value;
            }
        }

        public DXFFile(String filePath)
            : base()
        {
            _name = filePath;
        }
        public static void WriteGeometry(String filename, List<IBasicGeometry> geometry)
        {
            DXFFile f = new DXFFile(filename);
            if (f.InitWrite())
            {
                f.WriteGeometry(geometry);
                f.FinishWrite();
            }
        }
        public static void WriteGeometry(string filename, IBasicGeometry geometry, int version = 21)
        {
            DXFFile f = new DXFFile(filename);
            f.VersionDXF = version;
            if (f.InitWrite())
            {
                f.WriteGeometry(geometry);
                f.FinishWrite();
            }
        }
        public bool InitWrite()
        {
            // Each call builds a new model, so entities added but not yet saved by FinishWrite are
            // discarded.
            _file = new DxfModel();
            _file.Layers.Add(new DxfLayer("0"));
            _writing = true;
            // Only 12, 13 and 14 select a version. Any other value, including the static helper's
            // default of 21, leaves the model's own default.
            if (_versionDXF == 14)
                _file.Header.AcadVersion = DxfVersion.Dxf14;
            else if (_versionDXF == 12)
                _file.Header.AcadVersion = DxfVersion.Dxf12;
            else if (_versionDXF == 13)
                _file.Header.AcadVersion = DxfVersion.Dxf13;
            return true;
        }
        /// <summary>
        /// Builds a new layer in three cases: none is cached, WriteLayer has changed the name, or
        /// the current model lacks that name, as after a later InitWrite. The layer takes
        /// WriteColor only when it is created, so a later colour change does not recolour a layer
        /// already made.
        /// </summary>
        private void VerifyCurrentLayer()
        {
            if (_writeLayer == null || _writeLayer.Name != _writeLayerName ||
                !_file.Layers.Contains(_writeLayerName))
            {
                _writeLayer = new DxfLayer(_writeLayerName);
                _writeLayer.Color = Convert(_color);
                _file.Layers.Add(_writeLayer);
            }
        }
        /// <summary>
        /// Saves to the constructor path. InitWrite must have run first, or _file is null.
        /// </summary>
        public bool FinishWrite()
        {
            _writing = false;
            DxfWriter.Write(_name, _file, false);
            return true;
        }

        public bool FlattenOnWrite { get; set; }
        public bool ExplodeGeometry { get; set; }

        /// <summary>
        /// When FlattenOnWrite is set, every entry in Objects gets zero bulge, a Z-axis extrusion
        /// and level 0. This applies to all entries, not just the entity being written.
        /// </summary>
        void ApplyGeometricAttributes()
        {
            if (FlattenOnWrite)
            {
                Objects.ForEach(o =>
                {
                    o.Bulge = 0;
                    o.Extrusion = WW.Math.Vector3D.ZAxis;
                    if (o is DxfEntityWithLevel)
                        (o as DxfEntityWithLevel).Level = 0.ToM();
                });
            }
        }
        public string WriteLayer
        {
            set
            {
                _writeLayerName = value;
            }
        }
        public System.Drawing.Color WriteColor
        {
            set
            {
                _color = value;
            }
        }
        void AddGeometry(IBasicGeometry geometry)
        {
            // A point whose DXF import properties ask for DisplayAsPoint is written as a circle at
            // the point, coloured by its pen when there is one. It returns here, so it takes
            // neither the write layer nor WriteColor.
            if ((geometry as IEntity)?.Primitive == EntityPrimitive.Point)
            {
                var primitive = (geometry as Point)?.PrimitiveInterface as DXFPrimitiveInterface;
                var importProperties = primitive.GetPrimitiveType() as DXFPrimitiveInterface_DXFImportProperties;
                if (importProperties.DisplayAsPoint)
                {
                    var circle = new DxfCircle(ConvertBasicPoint2D(geometry.ToGeometryPainter2d().Point));
                    circle.Radius = importProperties.Diameter.ToM();
                    var pen = (geometry as enhancedGeometry).Pen;
                    if (pen != null)
                        circle.Color = Convert(pen.Color);
                    Objects.Add(circle);
                    return;
                }
            }
            // Other geometry converts itself, and a null entity is skipped. An unset WriteColor is
            // Color.Empty, which makes the entity follow its layer's colour.
            var entity = geometry.ToDXFEntity();
            if (entity != null)
            {
                if (!_color.IsEmpty)
                    entity.Color = Convert(_color);
                else
                    entity.Color = EntityColors.ByLayer;
                VerifyCurrentLayer();
                entity.Layer = _writeLayer;
                Objects.Add(entity);
            }
        }

        public bool WriteGeometry(List<IBasicGeometry> contour)
        {
            contour.ForEach(geometry =>
            {
                AddGeometry(geometry);
            });
            return true;
        }
        DxfLwPolyline CreatePolyline(BasicPoint point)
        {
            return new DxfLwPolyline(ConvertBasicPoint2D(point));
        }
        public bool WriteGeometry(IBasicGeometry g)
        {
            AddGeometry(g);
            return true;
        }
        /// <summary>
        /// The text sits at location offset by 0.1 in Z and is anchored at its bottom left. Its
        /// colour is set after it is added; this still takes effect because the added object is the
        /// same instance.
        /// </summary>
        public bool WriteComment(string comment, BasicPoint location)
        {
            DxfMText mtext = new DxfMText(ConvertBasicPoint2D(location + new BasicPoint(0, 0, 0.1)));
            mtext.Text = comment;
            mtext.AttachmentPoint = AttachmentPoint.BottomLeft;
            VerifyCurrentLayer();
            mtext.Layer = _writeLayer;
            if (Objects != null)
            {
                var o = Objects;
                o.Add(mtext);
                Objects = o;
            }
            if (!_color.IsEmpty)
                mtext.Color = Convert(_color);
            else
                mtext.Color = EntityColors.ByLayer;
            return true;
        }

        #region Private Implementation

        /// <summary>
        /// Draws a leader line from LeaderAnchor to TextAnchor and places only the first comment
        /// line at TextAnchor raised by 0.25 in Z. Unlike WriteComment, the text always takes
        /// _color with no ByLayer fallback, and the line gets no colour.
        /// </summary>
        public bool WriteNote(Note note)
        {
            VerifyCurrentLayer();
            DxfLine line = new DxfLine(ConvertBasicPoint2D(note.LeaderAnchor), ConvertBasicPoint2D(note.TextAnchor + new BasicPoint(0, 0, 0.1)));
            line.Layer = _writeLayer;
            Objects.Add(line);
            DxfMText mtext = new DxfMText(ConvertBasicPoint2D(note.TextAnchor + new BasicPoint(0, 0, 0.25)));
            mtext.Layer = _writeLayer;
            mtext.Text = note.Comment[0];
            mtext.AttachmentPoint = AttachmentPoint.BottomLeft;
            mtext.Color = Convert(_color);
            Objects.Add(mtext);
            return (true);
        }
        /// <summary>
        /// WriteLine and WritePolyline only apply the flattening attributes and add nothing to
        /// Objects. WriteArc is the only writer that assigns the write layer.
        /// </summary>
        private void WriteLine(DxfLine line)
        {
            ApplyGeometricAttributes();
        }

        private void WriteArc(DxfArc arc)
        {
            arc.ZAxis = WW.Math.Vector3D.ZAxis;
            ApplyGeometricAttributes();
            arc.Layer = _writeLayer;
            Objects.Add(arc);
        }
        private void WriteCircle(DxfCircle circle)
        {
            circle.ZAxis = WW.Math.Vector3D.ZAxis;
            ApplyGeometricAttributes();
            Objects.Add(circle);
        }
        private void WritePolyline(DxfEntity poly, IVertex2DCollection vertecies)
        {
            ApplyGeometricAttributes();
        }
        private void WriteText(DxfText text)
        {
            text.ZAxis = WW.Math.Vector3D.ZAxis;
            ApplyGeometricAttributes();
            Objects.Add(text);
        }
        private void WriteMText(DxfMText text)
        {
            text.ZAxis = WW.Math.Vector3D.ZAxis;
            ApplyGeometricAttributes();
            Objects.Add(text);
        }
        /// <summary>
        /// Dispatches each entity by type in this order. Any other type throws
        /// NotSupportedException naming the entity's DXF name. FlattenOnWrite is restored to its
        /// entry value after the loop.
        /// </summary>
        void WriteEntityCollection(DxfEntityCollection collection)
        {
            bool savedFlattenOnWrite = FlattenOnWrite; 
            for (int i = 0; i < collection.Count; i++)
            {
                DxfEntity entity = collection[i];

                {
                    if (entity is DxfLwPolyline)
                        WritePolyline(entity,
                            (entity as DxfLwPolyline).Vertices);
                    else if (entity is DxfPolyline2D)
                        WritePolyline(entity,
                            (entity as DxfPolyline2D).Vertices);
                    else if (entity is DxfLine)
                        WriteLine(entity as DxfLine);
                    else if (entity is DxfArc)
                        WriteArc(entity as DxfArc);
                    else if (entity is DxfCircle)
                        WriteCircle(entity as DxfCircle);
                    else if (entity is DxfText)
                        WriteText(entity as DxfText);
                    else if (entity is DxfMText)
                        WriteMText(entity as DxfMText);
                    else
                    {
                        throw new NotSupportedException("Unsupported entity: " + entity.ToString() + "(" + entity.DxfName + ").");
                    }
                }
            }
            FlattenOnWrite = savedFlattenOnWrite;
        }

        #endregion

        #region Reading
        /// <summary>
        /// Returns false when the file does not exist. Otherwise GeometryCollection is subscribed
        /// for this pass only. It is removed first, so it runs once per entity even if already
        /// attached. It is added after any GeometryHandler subscribers, so it runs last for each
        /// entity, and it is removed again at the end.
        /// </summary>
        public bool Read()
        {
            if (System.IO.File.Exists(_name))
            {
                _file = DxfReader.Read(_name);
                _geometryDelegate -= GeometryCollection;
                _geometryDelegate += GeometryCollection;
                Objects.ForEach(o =>
                {
                    if (_geometryDelegate != null)
                        _geometryDelegate(o);
                });
                _geometryDelegate -= GeometryCollection;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Removing before adding keeps each handler attached at most once, so subscribing the same
        /// method twice still calls it once per entity. Removing a handler that is not attached
        /// does nothing.
        /// </summary>
        public event GeometryDelegate GeometryHandler
        {
            add
            {
                _geometryDelegate -= value;
                _geometryDelegate += value;
            }
            remove
            {
                _geometryDelegate -= value;
            }
        }
        public event DataDelegate DataHandler
        {
            add
            {
                _dataDelegate -= value;
                _dataDelegate += value;
            }
            remove
            {
                _dataDelegate -= value;
            }
        }
        /// <summary>
        /// Checks run in this order, the first match wins, and the substrings are case-sensitive.
        /// So "dim_text" counts as an annotation layer because "dim" is tested first, "text_of"
        /// does not because "text" comes before "of", and "Roof" does because it contains "of".
        /// </summary>
        static bool IsAnnotationLayer(DxfLayer layer)
        {
            if (layer.Name.Contains("dim"))
                return true;
            if (layer.Name.Contains("text"))
                return false;
            if (layer.Name.Contains("tb"))
                return true;
            if (layer.Name.Contains("of"))
                return true;
            if (layer.Name.Contains("anno"))
                return true;
            if (layer.Name.Contains("label"))
                return false;
            if (layer.Name.Contains("number"))
                return false;
            return false;
        }
        #endregion
    }
}
