/*
 * Checks the unit value types. Lengths convert and compare across inches, millimetres and metres,
 * and pixel counts convert through millimetres-per-pixel or pixels-per-millimetre ratios. Pixels
 * compare and handle null, and TParameter keeps double precision and clamps. Degree is built from
 * radians, but it compares and adds in degrees.
 */
using GarviZo;
using GarviZo.Unit;
using ValtaVel;
using Xunit;

namespace Tests
{
    public class UnitsTests
    {
        [Fact]
        public void LengthsConvertAndCompareAcrossUnits()
        {
            Assert.Equal(25.4, new Inch(1).InMillimeters().Value, 9);
            Assert.Equal(2, new Millimeter(50.8).InInches().value, 9);
            Assert.True(new Meter(1) == new Millimeter(1000));
            // Comparisons convert across units: one inch is 25.4 mm, which is more than 25.
            Assert.True(new Inch(1) > new Millimeter(25));
            Assert.True(new Millimeter(25) < new Inch(1));
            // Comparing with null gives false rather than throwing.
            Assert.False(new Millimeter(1) == null);
            Assert.Equal(-3.0, (double)(-new Millimeter(3)));
            Assert.Equal(2.0, (new Millimeter(10) / 5).value);
        }

        [Fact]
        public void PixelsTurnIntoMillimetresAndBack()
        {
            // Here one pixel is 0.5 mm, so the cast gives 0.5 and 10 pixels come to 5 mm.
            var mpp = new MillimetersPerPixel(new Millimeter(0.5), 1);
            Assert.Equal(0.5, (double)mpp);
            Assert.Equal(5.0, (double)mpp.GetMM(10));
            Assert.Equal(5.0, (double)Pixel.GetWorld(10, mpp));
            Assert.Equal(10.0, mpp.GetPixels(new Millimeter(5)));
            Assert.Equal(10.0, new Pixel(new Millimeter(5), mpp).value);
            // Ten millimetres over a hundred pixels, and a y counted down from 100 pixels.
            var tenth = new MillimetersPerPixel(new Millimeter(10), 100);
            // With 0.1 mm per pixel, 5 mm is 50 pixels and 50 pixels is 5 mm.
            Assert.Equal((50.0, 5.0), (new Pixel(new Millimeter(5), tenth).value, (double)Pixel.GetWorld(50, tenth)));
            // With a height of 100 pixels, 5 mm still maps to 50 pixels, and pixel 70 maps to (100
            // - 70) × 0.1 = 3 mm.
            Assert.Equal((50.0, 3.0), (new Pixel(new Millimeter(5), tenth, 100).value, (double)new Pixel(70).GetWorld(tenth, 100)));

            // At two pixels per millimetre, 10 pixels are 5 mm and 5 mm is 10 pixels.
            var ppm = new PixelsPerMillimeter(2, new Millimeter(1));
            Assert.Equal(5.0, (double)ppm.GetMM(10));
            Assert.Equal(10.0, ppm.GetPixels(new Millimeter(5)));
            // Multiplying by Ratio(3, 1) scales 4 pixels to 12.
            Assert.Equal(12.0, (new Pixel(4) * new Ratio(3, 1)).value);
        }

        [Fact]
        public void PixelComparisonsAndNulls()
        {
            Assert.True(new Pixel(2) > new Pixel(1));
            Assert.True(new Pixel(1) <= new Pixel(1));
            Assert.True(new Pixel(3) == new Pixel(3));
            Assert.True((Pixel)null == null);
            // Arithmetic with a null operand yields null.
            Assert.Null(new Pixel(1) + null);
            Assert.Equal(-2.0, (-new Pixel(2)).value);
            // Ceiling rounds 1.2 up to 2.
            Assert.Equal(2.0, Pixel.Ceiling(new Pixel(1.2)).value);
        }

        [Fact]
        public void TParameterKeepsDoublePrecision()
        {
            // A gap of 1e-12 survives TParameter comparisons but vanishes once both values are
            // cast to float.
            TParameter a = 0.1 + 1e-12, b = 0.1;
            Assert.True(a > b);
            Assert.True(a != b);
            Assert.False((float)a > (float)b);
            TParameter t = 1.5;
            // Clamp changes t in place, pulling 1.5 down to Maximum.
            t.Clamp();
            Assert.Equal(TParameter.Maximum, t);
            Assert.True(TParameter.NaN.IsNaN);
        }

        [Fact]
        public void DegreeComparesInDegreesAndConvertsToRadians()
        {
            var d = new Degree(System.Math.PI / 2);
            Assert.Equal(90, d.angle, 9);
            Assert.True(d < 91.0 && d >= 90.0 - 1e-9);
            Assert.Equal(System.Math.PI, (double)(d + d), 9);
            Assert.Equal(450, (d + 360.0).angle, 9);
        }
    }
}
