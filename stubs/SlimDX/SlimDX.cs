// Stand-in for SlimDX (Direct3D9), a renderer these machines lack: only the members the project
// calls. Textures and vertex buffers are plain memory that holds what is written to them; the
// device keeps its render states and records each draw call for a reader (a test) to inspect.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SlimDX
{
    /// <summary>
    /// A stream over unmanaged memory that someone else owns (a locked texture or buffer).
    /// </summary>
    public class DataStream : IDisposable
    {
        readonly long length;
        long position;

        public DataStream(IntPtr pointer, long length)
        {
            DataPointer = pointer;
            this.length = length;
        }

        public IntPtr DataPointer { get; private set; }

        public void Write(byte[] data, int offset, int count)
        {
            if (position + count > length)
                throw new ArgumentOutOfRangeException("count", "Writing past the end of the locked memory.");
            Marshal.Copy(data, offset, new IntPtr(DataPointer.ToInt64() + position), count);
            position += count;
        }

        public void Close() { }

        public void Dispose() { }
    }

    /// <summary>
    /// A locked area: its memory and the bytes from one row to the next.
    /// </summary>
    public class DataRectangle
    {
        public DataRectangle(int pitch, DataStream data)
        {
            Pitch = pitch;
            Data = data;
        }

        public int Pitch { get; private set; }
        public DataStream Data { get; private set; }
    }
}

namespace SlimDX.Direct3D9
{
    [Flags]
    public enum VertexFormat { Position = 2, Normal = 0x10, PositionNormal = Position | Normal, Texture1 = 0x100, Texture2 = 0x200 }
    public enum Usage { None = 0 }
    public enum Pool { Managed }
    [Flags]
    public enum LockFlags { None = 0 }
    public enum Format { A8R8G8B8 = 21 }
    public enum PrimitiveType { TriangleList = 4 }
    public enum FogMode { None }
    public enum RenderState { Lighting = 137, DitherEnable = 26, SpecularEnable = 29, FogTableMode = 35, FogVertexMode = 140, Clipping = 136 }

    /// <summary>
    /// Memory that a device resource owns until it is disposed.
    /// </summary>
    public abstract class Resource : IDisposable
    {
        protected byte[] memory;
        GCHandle pin;

        protected Resource(int bytes)
        {
            memory = new byte[bytes];
            pin = GCHandle.Alloc(memory, GCHandleType.Pinned);
        }

        public bool Disposed { get; private set; }

        protected DataStream Stream(int offset, int size)
        {
            if (Disposed)
                throw new ObjectDisposedException(GetType().Name);
            return new DataStream(pin.AddrOfPinnedObject() + offset, size == 0 ? memory.Length - offset : size);
        }

        public void Dispose()
        {
            if (!Disposed)
                pin.Free();
            Disposed = true;
        }
    }

    /// <summary>
    /// A 32-bit texture of one level: Width x Height pixels, rows Width * 4 bytes apart.
    /// </summary>
    public class Texture : Resource
    {
        public Texture(Device device, int width, int height, int levelCount, Usage usage, Format format, Pool pool)
            : base(width * height * 4)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }

        public DataRectangle LockRectangle(int level, LockFlags flags)
        {
            return new DataRectangle(Width * 4, Stream(0, 0));
        }

        public void UnlockRectangle(int level) { }

        /// <summary>
        /// The pixel at x, y as A8R8G8B8.
        /// </summary>
        public int GetPixel(int x, int y)
        {
            return BitConverter.ToInt32(memory, (y * Width + x) * 4);
        }
    }

    public class VertexBuffer : Resource
    {
        public VertexBuffer(Device device, int sizeInBytes, Usage usage, VertexFormat format, Pool pool)
            : base(sizeInBytes)
        {
        }

        public DataStream Lock(int offset, int size, LockFlags flags)
        {
            return Stream(offset, size);
        }

        public void Unlock() { }
    }

    /// <summary>
    /// One recorded draw: what was drawn, with which texture on stage 0.
    /// </summary>
    public class DrawCall
    {
        public PrimitiveType PrimitiveType;
        public int PrimitiveCount;
        public Texture Texture;
        public object[] Vertices;
    }

    /// <summary>
    /// A device that draws nothing: it keeps the render states and textures set on it and
    /// records each draw call in DrawCalls.
    /// </summary>
    public class Device
    {
        public readonly Dictionary<RenderState, object> RenderStates = new Dictionary<RenderState, object>();
        public readonly Dictionary<int, Texture> Textures = new Dictionary<int, Texture>();
        public readonly List<DrawCall> DrawCalls = new List<DrawCall>();

        public void SetRenderState(RenderState state, bool value) { RenderStates[state] = value; }

        public void SetRenderState<T>(RenderState state, T value) where T : struct { RenderStates[state] = value; }

        public void SetTexture(int sampler, Texture texture) { Textures[sampler] = texture; }

        public void DrawUserPrimitives<T>(PrimitiveType primitiveType, int primitiveCount, T[] data) where T : struct
        {
            Texture texture;
            Textures.TryGetValue(0, out texture);
            DrawCalls.Add(new DrawCall { PrimitiveType = primitiveType, PrimitiveCount = primitiveCount, Texture = texture, Vertices = Array.ConvertAll(data, v => (object)v) });
        }
    }
}
