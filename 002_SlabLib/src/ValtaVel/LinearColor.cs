/*
 * Holds a colour as linear-light R, G and B floats and converts to and from 8-bit sRGB channels
 * with the sRGB transfer curve. Converting from a Color drops its alpha; converting back clamps
 * each channel to 0..255 and yields a fully opaque Color.
 */
using GarviZo;
using PririRen;
using System;
using System.Drawing;
using System.Linq;
using Math = System.Math;

namespace ValtaVel
{
    public class LinearColor
    {
        private float _r;
        private float _g;
        private float _b;

        private static float kAlphaConstant = 0.055f;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static float ConvertToLinear(float color)
        {
            var sRGB = color / 255.0f;
            // Below the 0.04045 knee the curve is linear; above it a 2.4 power applies, so 128
            // gives 0.502, then ((0.502 + 0.055) / 1.055)^2.4 = 0.216.
            return sRGB <= 0.04045f ? sRGB / 12.92f : (float)Math.Pow((sRGB + kAlphaConstant) / (1.0f + kAlphaConstant), 2.4);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static float ConvertToLinear(int color)
        {
            var sRGB = color / 255.0f;
            return sRGB <= 0.04045f ? sRGB / 12.92f : (float)Math.Pow((sRGB + kAlphaConstant) / (1.0f + kAlphaConstant), 2.4);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static int ConvertFromLinear(float color)
        {
            // The inverse curve scaled to 0..255, where adding 0.5 before the int cast rounds:
            // 0.216 gives 0.502 * 255 + 0.5 = 128.5, which truncates to 128.
            return (int)((color > 0.0031308f
                ? (1.0f + kAlphaConstant) * (float)Math.Pow(color, 1.0f / 2.4f) - kAlphaConstant
                : 12.92f * color) * 255.0f + 0.5f);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LinearColor(System.Drawing.Color sRGB)
        {
            R = ConvertToLinear(sRGB.R);
            G = ConvertToLinear(sRGB.G);
            B = ConvertToLinear(sRGB.B);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static implicit operator LinearColor(System.Drawing.Color sRGB) { return new LinearColor(sRGB); }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static implicit operator System.Drawing.Color(LinearColor lc)
        {
            // Linear values above 1 or below 0 map outside 0..255, so each channel is clamped
            // before FromArgb, which would otherwise throw.
            return System.Drawing.Color.FromArgb(
                Math.Min(255, Math.Max(0, ConvertFromLinear(lc.R))),
                Math.Min(255, Math.Max(0, ConvertFromLinear(lc.G))),
                Math.Min(255, Math.Max(0, ConvertFromLinear(lc.B)))
            );
        }

        public float R
        {
            get { return _r; }
            set { _r = value; }
        }

        public float G
        {
            get { return _g; }
            set { _g = value; }
        }

        public float B
        {
            get { return _b; }
            set { _b = value; }
        }
    }
}
