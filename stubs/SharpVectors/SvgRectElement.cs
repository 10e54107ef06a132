// Stand-in for the SharpVectors SVG rect element (see SvgPictureBox.cs): a rectangle of a
// document held by the NuGet package Svg. Only the members the project calls.
using System.Drawing;
using Svg;

namespace SharpVectors.Dom.Svg
{
	public class SvgRectElement
	{
		readonly SvgRectangle rect;

		public SvgRectElement(SvgRectangle rect)
		{
			this.rect = rect;
		}

		/// <summary>
		/// Where the rectangle lies in the document, in pixels, with its transforms applied.
		/// </summary>
		public RectangleF Bounds
		{
			get { return rect.Bounds; }
		}
	}
}
