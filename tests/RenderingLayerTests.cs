using System;
using System.Drawing;
using System.Linq;
using GarviZo;
using Imaging;
using PririRen;
using SlimDX.Direct3D9;
using ValtaVel;
using Xunit;

namespace Tests
{
    public class RenderingLayerTests
    {
        [Fact]
        public void LargeTextureTilesBandsAndDrawsEachPiece()
        {
            var bmp = ImagingTests.Filled(300, 600, Color.White);
            bmp.SetPixel(10, 300, Color.Blue);
            var device = new Device();
            var texture = new LargeTexture(device);
            texture.Load(bmp, 1f);

            // One tile per 256-row band, each no larger than its texture, holding the band's rows.
            Assert.Equal(3, texture.Children.Count);
            Texture band1 = texture.GetTexture(1);
            Assert.True(band1.Width >= 300 && band1.Height >= 256 && band1.Height < 600);
            Assert.Equal(Color.Blue.ToArgb(), band1.GetPixel(10, 44));
            Assert.Equal(Color.White.ToArgb(), band1.GetPixel(10, 45));
            Assert.Equal(false, device.RenderStates[RenderState.Lighting]);

            var identity = new BasicMatrix();
            var pieces = texture.CreateTexturedTriangles(new BasicTriangle(new BasicPoint(0, 100, 0), new BasicPoint(200, 100, 0), new BasicPoint(100, 500, 0)), ref identity);
            // Above the band line at 256 the cut leaves a quadrilateral (two triangles), below it one.
            Assert.Equal(new[] { 0, 0, 1 }, pieces.Select(p => p.texture).ToArray());
            Assert.Equal(200 * 400 / 2.0, pieces.Sum(p => p.Area()), 6);
            foreach (var p in pieces)
            {
                foreach (var c in new[] { p.p0, p.p1, p.p2 })
                {
                    Assert.InRange(c.y, p.texture * 256, (p.texture + 1) * 256);
                    Assert.Equal(c.x, c.u, 9);
                    Assert.Equal(c.y - p.texture * 256, c.v, 9);
                }
            }

            texture.Render();
            Assert.Equal(3, device.DrawCalls.Count);
            for (int i = 0; i < 3; i++)
            {
                Assert.Same(texture.GetTexture(pieces[i].texture), device.DrawCalls[i].Texture);
                Assert.Equal(pieces[i].p2.p, (BasicPoint)device.DrawCalls[i].Vertices[2]);
            }
        }
    }
}
