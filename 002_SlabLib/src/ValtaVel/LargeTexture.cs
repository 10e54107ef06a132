/*
 * Turns a bitmap into Direct3D textures and draws triangles from them. CreateTexture either copies
 * a bitmap no taller than childEnlargementSize into textureList, TexWidth columns per texture, or
 * builds one child LargeTexture per band of childEnlargementSize rows. CreateTexturedTriangles
 * needs hint.TexSize from CreateTexture; it cuts a triangle at band edges into pieces tagged with
 * their band number and keeps them, sorted by it, as the order Render draws, using the texture
 * GetTexture picks for each. Render sets drawnOnce, and only while it is set are new pieces
 * entered in _mouseMappingMap; setting PreloadedTexture clears it again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

using SlimDX;
using SlimDX.Direct3D9;

using GarviZo;
using PririRen;
using Math = System.Math;

namespace ValtaVel
{
    public partial class LargeTexture : GenericLargeTexture, IDisposable
    {
        /// <summary>
        /// Device that every texture, vertex buffer and child texture is created on and drawn with.
        /// </summary>
        Device _d3dDevice;

        /// <summary>
        /// Textures laid side by side across the bitmap: texture i holds source columns i*TexWidth
        /// up to (i+1)*TexWidth-1, at the same row numbers as the source. It stays empty when the
        /// bitmap is split into child bands.
        /// </summary>
        List<Texture> textureList = new List<Texture>();

        VertexBuffer quadVertexBuffer = null; // for fast rendering of textured images

        TextureHandle _preloadedTexture = null;
        public TextureHandle PreloadedTexture
        {
            get { return _preloadedTexture; }
            // Resets drawnOnce, which turns mouse-map lookups off until the next Render. It also
            // releases and empties textureList, so GetTexture then returns the preloaded texture
            // for any index.
            set
            {
                _preloadedTexture = value; drawnOnce = false;

                textureList.ForEach(t => t.Dispose());
                textureList.Clear();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LargeTexture(Device d3ddevice)
        {
            _d3dDevice = d3ddevice;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void fillVertexBuffer()
        {
            byte[] quadBuffer = new byte[4 * 10 * sizeof(float)];

            using (MemoryStream ms = new MemoryStream(quadBuffer))
            {
                BinaryWriter writer = new BinaryWriter(ms);
                writer.Write((float)-0.5); writer.Write((float)-0.5); writer.Write((float)0); // x,y,z
                writer.Write((float)1.0); writer.Write((float)0.0); writer.Write((float)0.0); // normal x,y,z 
                writer.Write((float)0.0); writer.Write((float)0);   // u,v
                // TexWidth cancels, so the second u is 1 / textureList.Count (0.333 with three
                // textures) and the second v is 1 whenever TexHeight is non-zero. With an empty
                // textureList the float division yields a non-finite value rather than an
                // exception.
                writer.Write((float)(TexWidth) / (float)(textureList.Count * TexWidth)); writer.Write((float)(TexHeight) / (float)TexHeight); // max u,v

                writer.Write((float)0.5); writer.Write((float)-0.5); writer.Write((float)0); // x,y,z
                writer.Write((float)1.0); writer.Write((float)0.0); writer.Write((float)0.0); // normal x,y,z 
                writer.Write((float)0); writer.Write((float)0);   // u,v
                writer.Write((float)(TexWidth) / (float)(textureList.Count * TexWidth)); writer.Write((float)(TexHeight) / (float)TexHeight);  // max u,v

                writer.Write((float)-0.5); writer.Write((float)0.5); writer.Write((float)0); // x,y,z
                writer.Write((float)1.0); writer.Write((float)0.0); writer.Write((float)0.0); // normal x,y,z 
                writer.Write((float)0); writer.Write((float)0); // u,v
                writer.Write((float)(TexWidth) / (float)(textureList.Count * TexWidth)); writer.Write((float)(TexHeight) / (float)TexHeight);  // max u,v

                writer.Write((float)0.5); writer.Write((float)0.5); writer.Write((float)0); // x,y,z
                writer.Write((float)1.0); writer.Write((float)0.0); writer.Write((float)0.0); // normal x,y,z 
                writer.Write((float)0); writer.Write((float)0);  // u,v
                writer.Write((float)(TexWidth) / (float)(textureList.Count * TexWidth)); writer.Write((float)(TexHeight) / (float)TexHeight);  // max u,v

                writer.Flush();
            }

            quadVertexBuffer = new VertexBuffer(_d3dDevice, quadBuffer.Length, Usage.None, VertexFormat.Position | VertexFormat.Normal | VertexFormat.Texture2, Pool.Managed);

            // Lock(0, 0) locks the whole buffer, which is unlocked as soon as the bytes are
            // written.
            using (DataStream ds = quadVertexBuffer.Lock(0, 0, LockFlags.None))
            {
                // Copy the data
                ds.Write(quadBuffer, 0, quadBuffer.Length);
                quadVertexBuffer.Unlock();
                ds.Close();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void ModifyTexture(Imaging.EditableBitmap target)
        {
            if (target != null)
            {
                if ((TexWidth != target.Width) || (TexHeight != target.Height))
                    CreateTexture(target);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void DisposeTextures()
        {
            while (textureList.Count > 0)
            {
                var t = textureList[textureList.Count - 1];
                t.Dispose();
                textureList.RemoveAt(textureList.Count - 1);
            }
            _preloadedTexture = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override unsafe void CreateTexture(Imaging.EditableBitmap target)
        {
            DisposeTextures();

            DisposeChildObjects();
            children.Clear();

            if (target != null)
            {
                // Records the source size; LockBits reads it, and CreateTexturedTriangles uses its
                // height as the bottom of the last band.
                hint.TexSize = new Size(target.Width, target.Height);

                int yshift = 256;  //TexHeight needs to be powers of 2.  256 seems like a sweet spot
                TexWidth = 2048;   //TexWidth needs to be powers of 2 to get maximum image quality, 2048 seems like a sweet spot

                // TexWidth doubles from 2048 until it covers the bitmap, so a 3000-pixel width
                // gives 4096; TexHeight doubles from whatever value it already holds.
                while (TexWidth < target.Width)
                    TexWidth <<= 1;
                while (TexHeight < target.Height)
                    TexHeight <<= 1;

                int sourceBitmapWidth = target.Width;
                int sourceBitmapHeight = target.Height;
                IntPtr sourceBitmapBits = IntPtr.Zero;


                // The lock covers the whole source and is held until the copy is done, before any
                // child band is built from target.
                BitmapData bData = target.Bitmap.LockBits(new Rectangle(new Point(0, 0), hint.TexSize), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
                sourceBitmapBits = bData.Scan0;

                // These render states are changed on the shared device and stay that way after
                // this method returns.
                _d3dDevice.SetRenderState(RenderState.DitherEnable, false);
                _d3dDevice.SetRenderState(RenderState.SpecularEnable, false);
                _d3dDevice.SetRenderState(RenderState.Clipping, false);
                _d3dDevice.SetRenderState(RenderState.Lighting, false);
                _d3dDevice.SetRenderState(RenderState.FogTableMode, FogMode.None);
                _d3dDevice.SetRenderState(RenderState.FogVertexMode, FogMode.None);

                // A bitmap taller than one band is drawn from its children's textures alone.
                bool banded = target.Height > childEnlargementSize;

                // TexWidth was already raised to at least target.Width, so this adds exactly one
                // texture for any non-empty bitmap that is not banded.
                while (!banded && textureList.Count * TexWidth < target.Width)
                    textureList.Add(new Texture(_d3dDevice, TexWidth, TexHeight, 0, Usage.None, Format.A8R8G8B8, Pool.Managed));

                // Copies in passes of yshift rows; each pass locks level 0 of every texture,
                // writes its rows and unlocks them again. A 300-row bitmap takes passes at rows 0
                // and 256, the second stopping at row 299.
                for (int yoffset = 0; !banded && yoffset < target.Height; yoffset += yshift)
                {
                    DataRectangle[] textureDataList = new DataRectangle[textureList.Count];
                    for (int ti = 0; ti < textureList.Count; ti++)
                        textureDataList[ti] = textureList[ti].LockRectangle(0, LockFlags.None);

                    // Stride is in bytes and each 32-bit pixel is one int, so offsetIn below is
                    // the index of the row's first pixel in int units.
                    int strideOverInt = bData.Stride / sizeof(int);

                    for (int oy = 0; oy < yshift && yoffset + oy < sourceBitmapHeight; ++oy)
                    {
                        int offsetIn = (yoffset + oy) * strideOverInt;

                        for (int ox = 0; ox < target.Width; ++ox)
                        {
                            // When hollow, only pixels inside changeAreaHint are copied.
                            if (IsImageHollow == false || (ox >= changeAreaHint.X && ox < changeAreaHint.Right) && (yoffset + oy) >= changeAreaHint.Y && yoffset + oy < changeAreaHint.Bottom)
                            {
                                // The shifts take blue from the low byte and alpha from the high
                                // byte: 0x80FF0000 splits into alpha 0x80, red 0xFF, green 0 and
                                // blue 0, and is packed back into the same value for the A8R8G8B8
                                // texture.
                                int sourcePixelInt = *((int*)sourceBitmapBits + offsetIn + ox);

                                byte blue = (byte)(sourcePixelInt & 0xff);
                                byte green = (byte)((sourcePixelInt & 0xff00) >> 8);
                                byte red = (byte)((sourcePixelInt & 0xff0000) >> 16);
                                byte alpha = (byte)((sourcePixelInt >> 24));

                                for (int ti = 0; ti < textureList.Count; ti++)
                                {
                                    // Texture ti covers this column when 0 <= ox - ti*TexWidth <
                                    // TexWidth; with TexWidth 2048, column 2100 lands in texture 1
                                    // at column 52.
                                    int textureOffset = ox - ti * TexWidth;

                                    if (textureOffset >= 0 && textureOffset < TexWidth)
                                    {
                                        unsafe
                                        {
                                            int* textureData = (int*)(textureDataList[ti].Data.DataPointer);
                                            // Pitch is in bytes, so it is divided by 4 to index
                                            // ints; the texture row is the absolute source row,
                                            // not the row within the pass.
                                            textureData[(yoffset + oy) * (textureDataList[ti].Pitch / sizeof(int)) + textureOffset] = blue | (green << 8) | (red << 16) | (alpha << 24);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    for (int ti = 0; ti < textureList.Count; ti++)
                        textureList[ti].UnlockRectangle(0);
                }

                target.Bitmap.UnlockBits(bData);


                // One child per childEnlargementSize-row band of a bitmap taller than one band. With
                // height 1000 and size 256 this gives four children, the last with 232 rows.
                while (banded && children.Count * childEnlargementSize < target.Height)
                {
                    LargeTexture child = new LargeTexture(_d3dDevice);

                    // The child gets a new 32bpp bitmap made from a full-width view of target over
                    // this band's rows.
                    Imaging.EditableBitmap bmp = new Imaging.EditableBitmap(target.CreateView(new Rectangle(0, children.Count * childEnlargementSize, target.Width, Math.Min(childEnlargementSize, target.Height - children.Count * childEnlargementSize))), PixelFormat.Format32bppArgb);

                    child.CreateTexture(bmp);
                    child.IsImageHollow = this.IsImageHollow;
                    // The change area is moved into the child's own row numbers: with 256-row
                    // bands, a Y of 600 becomes 88 for the third child.
                    child.changeAreaHint = new Rectangle(changeAreaHint.X, changeAreaHint.Y - children.Count * childEnlargementSize, changeAreaHint.Width, changeAreaHint.Height);
                    // Every child shares this object's mouse-mapping map rather than getting its
                    // own.
                    child._mouseMappingMap = _mouseMappingMap;
                    // Setting it empties the child's textures, which only a preloaded texture replaces.
                    if (_preloadedTexture != null)
                        child.PreloadedTexture = _preloadedTexture;

                    children.Add(child);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool getPrecalculatedCollisionSlot(BasicPoint p, out int x, out int y, out double ox, out double oy)
        {
            x = 0; y = 0; ox = 0; oy = 0;

            if (drawnOnce && _mouseMappingMap != null)
            {
                x = (int)Math.Floor(p.x + _mouseMappingMap.Width / 2.0);
                y = (int)Math.Floor(p.y + _mouseMappingMap.Height / 2.0);

                if (x >= _mouseMappingMap.Width || y >= _mouseMappingMap.Height || x < 0 || y < 0)
                    return false;

                setSlotData(p, x, y, out ox, out oy);

                return true;
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void setSlotData(BasicPoint p, int x, int y, out double ox, out double oy)
        {
            ox = (p.x - x + _mouseMappingMap.Width / 2.0) - (_mouseMappingMap.Width / 2);
            oy = _mouseMappingMap.Height - p.y - y - _mouseMappingMap.Height / 2;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void setPrecalculatedCollisionSlot(LargeTextureTriangle t)
        {
            foreach (var c in new BasicPoint[] { t.p0.p, t.p1.p, t.p2.p })
            {
                int x; int y;
                double ox;
                double oy;

                if (getPrecalculatedCollisionSlot(c, out x, out y, out ox, out oy))
                {
                    _mouseMappingMap[x, y] = t;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Texture GetTexture(int index)
        {
            if (_preloadedTexture != null)
                return _preloadedTexture.MyTexture;
            // A bitmap taller than one band is drawn from the texture of the band's child.
            if (children.Count > 0)
                return children[index].GetTexture(0);

            return textureList[index];
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public List<LargeTextureTriangle> CreateTexturedTriangles(BasicTriangle triangle, ref BasicMatrix textureTransform)
        {
            List<BasicTriangle> splitList = new List<BasicTriangle>();
            splitList.Add(triangle);
            List<LargeTextureTriangle> output = new List<LargeTextureTriangle>();

            int bandBottom = 0;
            // bandBottom is clamped to the bitmap height, so with 256-row bands and a height of
            // 1000 the last band runs from 768 to 1000.
            for (int bandTop = triangle.p0.y.Floori(triangle.p1.y.Floori(triangle.p2.y.Floori(0, childEnlargementSize), childEnlargementSize), childEnlargementSize); bandTop < hint.TexSize.Height; bandTop += childEnlargementSize)
            {
                bandBottom = Math.Min(bandTop + childEnlargementSize, hint.TexSize.Height);

                // i only advances past a piece lying wholly below bandBottom. An emitted piece is
                // removed and a split one is replaced in place, so the same index is tested again
                // and its upper half then fits.
                for (int i = 0; i < splitList.Count;)
                {
                    // A piece is emitted when all three corners lie on or above bandBottom.
                    if (splitList[i].p0.y <= bandBottom && splitList[i].p1.y <= bandBottom && splitList[i].p2.y <= bandBottom)
                    {
                        LargeTextureTriangle t = new LargeTextureTriangle(splitList[i]);
                        // Flat pieces are moved to a depth of NestedTextureLevel *
                        // DepthValueIncrement; a piece whose corners differ in z throws.
                        if (t.p0.p.z == t.p1.p.z && t.p0.p.z == t.p2.p.z)
                            t.p0.p.z = t.p1.p.z = t.p2.p.z = NestedTextureLevel * OpenGlExtensionHandler.DepthValueIncrement;
                        else
                            throw new Exception();


                        // The caller's transform is applied after the depth is set, so it can
                        // still move z.
                        t.Transform(ref textureTransform);
                        // Integer division gives the band number: with 256-row bands, a band
                        // starting at row 512 is texture 2, which GetTexture maps to children[2].
                        t.texture = bandTop / childEnlargementSize;
                        // v counts from the top of the band's texture.
                        t.Transform(0, -bandTop);

                        // Nothing is entered in the map unless Render has run since the last
                        // PreloadedTexture change.
                        setPrecalculatedCollisionSlot(t);

                        output.Add(t);
                        splitList.RemoveAt(i);
                    }
                    else if (splitList[i].p0.y < bandBottom || splitList[i].p1.y < bandBottom || splitList[i].p2.y < bandBottom)
                    {
                        // The piece crosses bandBottom and is split there; the pieces above it are
                        // emitted in this band, those below are tested again on the next band.
                        SplitTriangle(splitList, new TextureSplitState(triangle, bandBottom), i, bandBottom);
                    }
                    else
                        i++;
                }
            }

            // Pieces left here reach past hint.TexSize.Height, or no band was walked at all
            // because the first bandTop was already at or past it.
            if (splitList.Count > 0)
                throw new Exception();

            // Sorting groups pieces by texture index so Render switches textures in band order;
            // List.Sort is not stable, so the order of pieces within one band is not kept.
            output.Sort();
            // Replaces any earlier render order, so Render draws only the latest call's pieces.
            guaranteedRenderOrder = output;

            return output;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        void SplitTriangle(List<BasicTriangle> splitList, TextureSplitState state, int index, int line)
        {
            BasicTriangle rest = new BasicTriangle();
            // The upper half replaces the original in place and the lower half is inserted right
            // after it. Where one side is a quadrilateral its second triangle comes back in rest.
            var halves = splitList[index].SplitToTwoByHorizontalLine(line, ref rest);
            splitList[index] = halves.Item1;
            splitList.Insert(index + 1, halves.Item2);
            // A degenerate rest, with collinear corners, is dropped rather than inserted.
            if (!rest.IsDegenerate())
                splitList.Insert(index + 2, rest);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Render()
        {
            drawnOnce = true;

            foreach (LargeTextureTriangle t in guaranteedRenderOrder)
            {
                _d3dDevice.SetTexture(0, GetTexture(t.texture));
                _d3dDevice.DrawUserPrimitives(PrimitiveType.TriangleList, 1, new BasicPoint[] { t.p0.p, t.p1.p, t.p2.p });
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return "LargeTexture";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (quadVertexBuffer != null)
            {
                quadVertexBuffer.Dispose();
                quadVertexBuffer = null;
                DisposeTextures();
            }
            base.Dispose(disposing);
            GC.SuppressFinalize(this);
        }
    }
}
