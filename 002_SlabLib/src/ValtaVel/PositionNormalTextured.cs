using SlimDX;
using SlimDX.Direct3D9;
using System.Runtime.InteropServices;

namespace ValtaVel
{
	/// <summary>
	/// Pack = 1 keeps the fields tightly packed, so Stride equals the byte size Direct3D expects
	/// for the vertex.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PositionNormalTextured
	{
		public static readonly VertexFormat Format;
		public static readonly int Stride;

		/// <summary>
		/// The constructor body is empty, so every field keeps its default value.
		/// </summary>
		public PositionNormalTextured (float x, float y, float z, float nx, float ny, float nz, float tu, float tv)
		{
		}

		/// <summary>
		/// Built once per type: position, normal and one texture coordinate set.
		/// </summary>
		static PositionNormalTextured()
		{
			VertexFormat format;

			// sets the initial vertex format to Position and Normal data
			format = VertexFormat.PositionNormal;
			// set the next texture's stage blend data
			format |= VertexFormat.Texture1;

			Format = format;

			// the vertex chunk size
			Stride = Marshal.SizeOf(typeof(PositionNormalTextured));
		}
	}
}
