/*
 * Keeps contrast and sharpness settings for an image and holds an enhanced copy of a source bitmap
 * that follows them. When built with a source, the filter listens to its own change notifications
 * and to the source's. Each change rebuilds Convolved: it clones the source, applies contrast
 * through ContrastBrightnessFilter, then sharpens through UnsharpMask. A setting of -1 or less
 * turns that step off. BuildEnhanced runs the same steps on a caller's bitmap without keeping any
 * state, and the two settings can be saved to XML or to a dictionary.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

namespace Imaging
{
    /// <summary>
    /// Implements an image filter
    /// </summary>
    public class Filter : IDisposable, IXmlSerializable, INotifyPropertyChanged
    {
        /// <summary>
        /// Output from the image processor
        /// </summary>
        [XmlIgnore]
        public EditableBitmap Convolved
        {
            get
            {
                // Stays null until the first change notification after construction with a source;
                // the filter owns this bitmap and disposes it on every rebuild and in Dispose, so
                // callers should not hold it across changes.
                return convolved;
            }
        }

        /// <summary>
        /// Original image
        /// </summary>
        [XmlIgnore]
        public EditableBitmap SourceImage
        {
            // Only this class reads the source; setting it after construction attaches no change
            // handlers, since the constructor wires them only for a non-null source.
            private get;
            set;
        }

        /// <summary>
        /// Contrast parameter
        /// </summary>
        public int Contrast
        {
            get
            {
                return contrast;
            }
            set
            {
                // Set raises PropertyChanged only when the value differs, and that event is what
                // triggers reprocessing when a source is attached.
                Set(ref contrast, value, "Contrast");
            }
        }

        /// <summary>
        /// Sharpness parameter
        /// </summary>
        public Int32 Sharpness
        {
            get
            {
                return sharpness;
            }
            set
            {
                Set(ref sharpness, value, "Sharpness");
            }
        }

        /// <summary>
        /// A filter with no source, as XmlSerializer builds it before reading.
        /// </summary>
        public Filter()
            : this(null)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public Filter(
            EditableBitmap source = null,
            int sharpness = -1,
            int contrast = -1)
        {
            this.SourceImage = source;
            if (source != null)
            {
                // Listening to its own event is how a Contrast or Sharpness change rebuilds the
                // output; with no source nothing is subscribed, so a default-constructed or
                // deserialized filter never processes.
                this.PropertyChanged += Filter_PropertyChanged;
                source.PropertyChanged += Filter_PropertyChanged;
            }
            // Fields are assigned directly, bypassing Set, so construction raises no event and
            // Convolved is not built yet.
            this.sharpness = sharpness;
            this.contrast = contrast;
        }

        void Filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var source = this.SourceImage;
            // The null check protects BuildConvolved, which clones the source without checking.
            if (source != null)
            {
                ProcessImage();
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Dispose of the filter
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Indicates if the object has been disposed
        /// </summary>
        public bool Disposed
        {
            get
            {
                return disposed;
            }
        }

        /// <summary>
        /// Dispose of the filter
        /// </summary>
        /// <param name="disposing">true if Dispose was called explicitly</param>
        protected void Dispose(
            bool disposing)
        {
            if (!disposed)
            {
                // Removes both subscriptions made in the constructor so later changes cannot
                // rebuild into a disposed filter; the source itself is not disposed, only the
                // output this filter owns.
                this.PropertyChanged -= Filter_PropertyChanged;
                var source = this.SourceImage;
                if (source != null)
                {
                    source.PropertyChanged -= Filter_PropertyChanged;
                }
                if (convolved != null)
                {
                    convolved.Dispose();
                    convolved = null;
                }
                // The flag makes repeated Dispose calls do nothing.
                disposed = true;
            }
        }
        #endregion

        /// <summary>
        /// Apply the filter
        /// </summary>
        /// <param name="source">Source image</param>
        /// <param name="sharpness">Sharpness amount</param>
        /// <param name="contrast">Contrast amount</param>
        public static EditableBitmap BuildEnhanced(
            EditableBitmap source,
            int sharpness,
            int contrast)
        {
            // Consumes its argument: each step disposes its input, so the caller's bitmap is
            // disposed whenever at least one step runs, and it is returned unchanged when both
            // settings are -1 or less.
            if (contrast > -1)
            {
                var bc = new ContrastBrightnessFilter();
                // Example: contrast 600 gives ContrastPercent 1.6, while contrast 400 gives 0.4.
                if (contrast > 500)
                {
                    bc.ContrastPercent = 1f + contrast / 1000f;
                }
                else
                {
                    bc.ContrastPercent = contrast / 1000f;
                }
                var result = bc.Apply(source);
                source.Dispose();
                source = result;
            }
            // There may or may not be more processing to do
            if (sharpness > -1)
            {
                GarviZo.Unit.TParameter percent = sharpness / 1000f;
                // Radius grows linearly with the sharpness fraction, from 1 to 3 normally and from
                // 3 to 5 while Ctrl is held; sharpness 500 gives percent 0.5 and radius 2, or 4
                // with Ctrl.
                float radius = (GarviZo.Unit.TParameter)((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control ? 3 + percent * (5-3) : 1 + percent * (3-1));
                var sharpened = UnsharpMask.ProcessImage(source, radius, percent);
                source.Dispose();
                source = sharpened;
            }
            return source;
        }

        void ProcessImage()
        {
            // The new output is built before the old one is disposed, so if building throws, the
            // previous image stays in place.
            var previous = this.convolved;
            this.convolved = BuildConvolved();
            if (previous != null)
            {
                previous.Dispose();
            }
        }

        EditableBitmap BuildConvolved()
        {
            var source = this.SourceImage;
            // Working on a clone keeps SourceImage intact, since each step below disposes its
            // input; unlike BuildEnhanced, the radius here ignores the Ctrl key.
            var result = source.Clone();
            // Apply the constrast first
            if (contrast > -1)
            {
                var bc = new ContrastBrightnessFilter();
                if (contrast > 500)
                {
                    bc.ContrastPercent = 1f + contrast / 1000f;
                }
                else
                {
                    bc.ContrastPercent = contrast / 1000f;
                }
                var r = bc.Apply(result);
                result.Dispose();
                result = r;
            }
            // There may or may not be more processing to do
            if (sharpness > -1)
            {
                GarviZo.Unit.TParameter percent = sharpness/1000f;
                // Example: sharpness 1000 gives percent 1 and radius 3.
                float radius = (GarviZo.Unit.TParameter)(1+percent*(3.0f-1.0f));
                var sharpened = UnsharpMask.ProcessImage(result, radius, percent);
                result.Dispose();
                result = sharpened;
            }
            return result;
        }

        #region Serialization

        /// <summary>
        /// Serialize to a dictionary
        /// </summary>
        /// <param name="dictionary">Destination dictionary</param>
        public void SerializeTo(PelleVio.SerializableDictionary<string, object> dictionary)
        {
            dictionary["Contrast"] = contrast;
            dictionary["Sharpness"] = sharpness;
        }

        /// <summary>
        /// Serialize from a dictionary
        /// </summary>
        /// <param name="dictionary">Source dictionary</param>
        public void SerializeFrom(PelleVio.SerializableDictionary<string, object> dictionary)
        {
            // Fields are assigned directly, so no change event fires and Convolved is not rebuilt;
            // each stored value must be a boxed int for the unboxing casts to succeed.
            contrast = (int)dictionary["Contrast"];
            sharpness = (int)dictionary["Sharpness"];
        }

        /// <summary>
        /// Serializer schema
        /// </summary>
        /// <returns></returns>
        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return new System.Xml.Schema.XmlSchema();
        }

        /// <summary>
        /// Serialization from XML
        /// </summary>
        /// <param name="reader">Source reader</param>
        public void ReadXml(XmlReader reader)
        {
            reader.MoveToContent();
            // Read before ReadStartElement because the reader then moves past the start tag; an
            // empty element has no end tag, so returning early avoids calling ReadEndElement.
            Boolean isEmptyElement = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmptyElement)
                return;
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                var property = reader.Name;
                switch (property)
                {
                    case "Contrast":
                        // Goes through the property setters, so a filter with handlers attached
                        // reprocesses after each of the two values.
                        Contrast = reader.ReadElementContentAsInt();
                        break;
                    case "Sharpness":
                        Sharpness = reader.ReadElementContentAsInt();
                        break;
                    default:
                        // Unknown child elements are skipped so extra data does not stop the read.
                        reader.ReadInnerXml();
                        break;
                }
            }
            reader.ReadEndElement();
        }

        /// <summary>
        /// Serialization to XML
        /// </summary>
        /// <param name="writer">Destination writer</param>
        public void WriteXml(XmlWriter writer)
        {
            // Only the two settings are written, as child elements; the source and output bitmaps
            // are not saved.
            writer.WriteElementString("Contrast", contrast.ToString());
            writer.WriteElementString("Sharpness", sharpness.ToString());
        }

        /// <summary>
        /// Raised when a property changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        void Set<T>(ref T field, T value, String property)
        {
            // Because of this check, assigning the current value raises nothing and causes no
            // rebuild.
            if (!field.Equals(value))
            {
                field = value;
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(property));
                }
            }
        }


        private EditableBitmap convolved;
        private int contrast;
        private int sharpness;
        private bool disposed;
        #endregion
    }
}
