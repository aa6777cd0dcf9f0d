/*
 * Converts a colour from HSL to 8-bit RGB, with hue in degrees and saturation and lightness as
 * fractions of 1. HSLToRGB handles grey directly and otherwise calls HueToRGB once per channel,
 * each with the hue shifted by a third of a turn. Both small structs are plain value holders.
 */
using System;

namespace TELSAZO.Grade.Extensions
{
    internal static class ColorTranslator_ExtensionMethods
    {
        public static RGB HSLToRGB(HSL hsl)
        {
            byte r = 0; byte g = 0; byte b = 0;
            if (hsl.S == 0)
            {
                // With no saturation every channel is the lightness scaled to 0–255, and the byte
                // cast truncates: L = 0.5 gives 127.5, stored as 127.
                byte l = (byte)(hsl.L * 255);
                r = l; g = l; b = l;
            }
            else
            {
                float v1; float v2;
                float hf = hsl.H / 360f;
                // v2 is the channel maximum and v1 the minimum. For pure red (H 0, S 1, L 0.5), v2
                // = 1 and v1 = 0, so r comes out 255 and g and b come out 0.
                v2 = hsl.L < 0.5 ? hsl.L * (1 + hsl.S) : hsl.L + hsl.S - hsl.L * hsl.S;
                v1 = 2 * hsl.L - v2;
                r = (byte)(255 * HueToRGB(v1, v2, hf + (1f / 3f)));
                g = (byte)(255 * HueToRGB(v1, v2, hf));
                b = (byte)(255 * HueToRGB(v1, v2, hf - (1f / 3f)));
            }
            return new RGB(r, g, b);
        }

        /// <summary>
        /// Wraps vH back into 0–1, then reads a piecewise ramp: it rises from v1 over the first
        /// sixth, holds v2 until one half, falls back over the next sixth, and stays at v1 after
        /// that.
        /// </summary>
        private static float HueToRGB(float v1, float v2, float vH)
        {
            if (vH < 0)
                vH += 1;

            if (vH > 1)
                vH -= 1;

            if ((6 * vH) < 1)
                return (v1 + (v2 - v1) * 6 * vH);

            if ((2 * vH) < 1)
                return v2;

            if ((3 * vH) < 2)
                return (v1 + (v2 - v1) * (2f / 3f - vH) * 6);

            return v1;
        }

        public struct RGB
        {
            private Byte _r;
            private Byte _g;
            private Byte _b;

            public RGB(Byte r, Byte g, Byte b)
            {
                _r = r;
                _g = g;
                _b = b;
            }

            public byte R { get => _r; set => _r = value; }
            public byte G { get => _g; set => _g = value; }
            public byte B { get => _b; set => _b = value; }

            /// <summary>
            /// Compares the three channels one by one.
            /// </summary>
            public bool Equals(RGB rgb)
            {
                return (R == rgb.R && G == rgb.G && B == rgb.B);
            }
        }

        public struct HSL
        {
            private int _h;
            private float _s;
            private float _l;

            public HSL(int h, float s, float l)
            {
                _h = h; _s = s; _l = l;
            }

            public int H { get => _h; set => _h = value; }
            public float S { get => _s; set => _s = value; }
            public float L { get => _l; set => _l = value; }

            /// <summary>
            /// Uses exact float equality on S and L, so values that differ only by rounding do not
            /// match.
            /// </summary>
            public bool Equals(HSL hsl)
            {
                return (H == hsl.H && S == hsl.S && L == hsl.L);
            }
        }
    }
}
