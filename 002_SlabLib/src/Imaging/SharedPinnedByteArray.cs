using System;
using System.Runtime.InteropServices;

namespace Imaging
{
	/// <summary>
	/// A byte array pinned in memory, so native code (GDI+) and managed code can share it through
	/// Bits. An owner unpins it when disposed; a non-owner leaves that to the owner.
	/// </summary>
	public class SharedPinnedByteArray : IDisposable
	{
		readonly byte[] bytes;
		GCHandle handle;
		readonly bool owner;

		internal SharedPinnedByteArray(int byteLength, bool owner, int padding)
		{
			bytes = new byte[byteLength + padding];
			handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
			ByteLength = byteLength;
			this.owner = owner;
		}

		public IntPtr Bits
		{
			get { return handle.IsAllocated ? handle.AddrOfPinnedObject() : IntPtr.Zero; }
		}

		public int ByteLength { get; }

		public void Dispose()
		{
			if (owner && handle.IsAllocated)
				handle.Free();
		}
	}

	/// <summary>
	/// Hands out pinned byte arrays for pixel buffers.
	/// </summary>
	public class FENDETOMemoryPool
	{
		public static readonly FENDETOMemoryPool Instance = new FENDETOMemoryPool();

		/// <summary>
		/// A zeroed, pinned array of the given length, with padding spare bytes after it.
		/// </summary>
		public SharedPinnedByteArray GetPinnedByteArray(int byteLength, bool owner, int padding)
		{
			return new SharedPinnedByteArray(byteLength, owner, padding);
		}
	}
}
