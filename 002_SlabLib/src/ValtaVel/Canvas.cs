using System;
using System.Collections.Generic;
using System.Drawing;
using GarviZo;
using GarviZo.Unit;
using System.Xml.Serialization;

namespace ValtaVel
{
    /// <summary>
    /// XmlSerializer only handles the element subclasses listed here when they sit in the list of
    /// the base type; a new element type needs its own XmlInclude, or serializing or reading the
    /// canvas fails.
    /// </summary>
    [XmlInclude(typeof(ImageElement))]
    [XmlInclude(typeof(TextElement))]
    [XmlInclude(typeof(ShapeElement))]
    [Serializable]
    public class Canvas
    {

        private SizeF naturalSize;
        private List<CustomElementBase> elements;

        public SizeF NaturalSize
        {
            get
            {
                return new SizeF(0, 0);
            }
            set
            {
            }
        }

        public List<CustomElementBase> Elements
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public void Render(Graphics g)
        {
        }

        public void SetElementData(string id, object value)
        {
        }
    }
}
