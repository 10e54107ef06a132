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

		public float X, Y, Z;
		public float Nx, Ny, Nz;
		public float Tu, Tv;

		public PositionNormalTextured (float x, float y, float z, float nx, float ny, float nz, float tu, float tv)
		{
			X = x; Y = y; Z = z;
			Nx = nx; Ny = ny; Nz = nz;
			Tu = tu; Tv = tv;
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
