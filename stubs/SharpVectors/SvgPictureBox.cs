// Stand-in for the SharpVectors SVG picture box (SharpVectors is served by no registry): it holds
// one SVG document, lets named text fields be filled, and reads, draws and writes the document
// through the NuGet package Svg. Only the members the project calls.
using System.Drawing;
using SharpVectors.Dom.Svg;
using Svg;

namespace SvgComponents
{
	public class SvgPictureBox
	{
		SvgDocument document;

		public void Load(string path)
		{
			document = SvgDocument.Open(path);
		}

		/// <summary>
		/// The document's width and height in pixels.
		/// </summary>
		public SizeF DocumentSize
		{
			get { return document.GetDimensions(); }
		}

		/// <summary>
		/// Replaces the text of the text element with that id; false when there is none.
		/// </summary>
		public bool SetElementText(string id, string text)
		{
			SvgTextBase element = document.GetElementById(id) as SvgTextBase;
			if (element == null)
				return false;
			element.Children.Clear();
			element.Text = text;
			return true;
		}

		/// <summary>
		/// The rectangle element with that id, or null.
		/// </summary>
		public SvgRectElement GetRectElement(string id)
		{
			SvgRectangle rect = document.GetElementById(id) as SvgRectangle;
			return rect == null ? null : new SvgRectElement(rect);
		}

		/// <summary>
		/// Draws the document at its own size onto the graphics.
		/// </summary>
		public void Render(Graphics g)
		{
			document.Draw(g);
		}

		public void Save(string path)
		{
			document.Write(path, false);
		}
	}
}
