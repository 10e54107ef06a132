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
        private List<CustomElementBase> elements = new List<CustomElementBase>();

        public SizeF NaturalSize
        {
            get
            {
                return naturalSize;
            }
            set
            {
                naturalSize = value;
            }
        }

        public List<CustomElementBase> Elements
        {
            get
            {
                return elements;
            }
            set
            {
                elements = value;
            }
        }

        /// <summary>
        /// Draws the elements in list order, so a later element lies over an earlier one.
        /// </summary>
        public void Render(Graphics g)
        {
            foreach (CustomElementBase element in elements)
                element.Render(g);
        }

        /// <summary>
        /// Hands the value to every element with that ID.
        /// </summary>
        public void SetElementData(string id, object value)
        {
            foreach (CustomElementBase element in elements)
                if (element.ID == id)
                    element.SetContents(value);
        }
    }
}
