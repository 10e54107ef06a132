using System.Collections.Generic;
using System.Drawing;
using PririRen;
using GarviZo;
using CalvoTia;

namespace ValtaVel
{
	/// <summary>
	/// Anchor location of rendered text relative to its position
	/// </summary>
	public enum TextAnchor
	{
		/// <summary>
		/// The anchor is the point of the text block placed at the given location; Center anchors
		/// it at its middle.
		/// </summary>
		LowerLeft,
		LowerCenter,
		LowerRight,
		CenterRight,
		UpperRight,
		UpperCenter,
		UpperLeft,
		CenterLeft,
		Center
	}

	/// <summary>
	/// Renders geometry, textures and text to a drawing surface
	/// </summary>
	public interface IGeometryRenderer
	{
		/// <summary>
		/// Drawing calls are meant to sit between StartRender and StopRender.
		/// </summary>
		void StartRender();

		void StopRender();

		void ForceInvalidate();

		void SetColor(Color c);

		/// <summary>
		/// Current world transformation
		/// </summary>
		BasicMatrix WorldMatrix { get; set; }

		/// <summary>
		/// Each push needs a matching pop; otherwise the world matrix stays changed for later
		/// drawing.
		/// </summary>
		void PushWorldMatrix();

		void PopWorldMatrix();

		/// <summary>
		/// Multiplies the given matrix into the current world matrix, so it composes with it
		/// instead of replacing it.
		/// </summary>
		void MultWorldMatrix(ref BasicMatrix m);

		bool Render(BasicLine l);

		bool Render(BasicArc a);

		bool Render(IBasicGeometry e);

		/// <summary>
		/// Thickness is a float, like PixelSize, which is measured in world units.
		/// </summary>
		bool Render(IBasicGeometry e, float thickness);

		void SetSubtexture(int textureIndex);

		void LoadTexture(TextureHandle handle);

		/// <summary>
		/// texelSize gives the world size of one texel of the bitmap.
		/// </summary>
		TextureHandle BuildTexture(Imaging.EditableBitmap texture, float texelSize);

		bool Render(TexturedTriangle t);

		bool Render(List<TexturedTriangle> t);

		/// <summary>
		/// textureIndex names a subtexture, as SetSubtexture does.
		/// </summary>
		bool Render(int textureIndex, TexturedTriangle t);

		bool Render(BasicTriangle t);

		bool Render(List<BasicTriangle> triangles);

		/// <summary>
		/// The point list is drawn as one polygon, not as separate points.
		/// </summary>
		bool Render(List<BasicPoint> polygon);

		bool Render(List<BasicLine> lineList);

		bool Render(BasicPoint p, float size, float thickness, Styles.PointStyle style);

		void Render(BasicPoint location, string s, Font font, Color color, TextAnchor anchor);

		/// <summary>
		/// Fills the quadrilateral a-b-c-d with the ARGB colour.
		/// </summary>
		void RenderRectangle(BasicPoint a, BasicPoint b, BasicPoint c, BasicPoint d, int argb);

		/// <summary>
		/// Draws a line of the given width in pixels.
		/// </summary>
		void RenderLine(BasicPoint from, BasicPoint to, double width, Color color);

		void Render(BoundingBox boundingBox);

		/// <summary>
		/// Size of a pixel in world units
		/// </summary>
		float PixelSize { get; }

		/// <summary>
		/// Returns the screen's Z axis in world space, which GetOffset can use as a view normal.
		/// </summary>
		BasicVector GetScreenZAxis();

		Rectangle GetRenderedStringRect(BasicPoint location, string s, Font font, Color color, TextAnchor anchor);

		BasicPoint GetWorldCoordinate(BasicPoint screenCoordinate);

		/// <summary>
		/// Decides which identified objects are visible
		/// </summary>
		IVisibilityManager VisibilityManager { get; set; }
	}

	/// <summary>
	/// A geometry that can render itself
	/// </summary>
	public interface IRenderableBasicGeometry : IBasicGeometry
	{
		bool Render(IGeometryRenderer renderer);
	}
}
