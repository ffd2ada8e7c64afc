using System;

namespace CyneRel.Filter
{
    /// <summary>
    /// The photo effects of the picture editor. Each returns a new Bitmap and leaves its source
    /// as it was; alpha is kept.
    /// </summary>
    public static class Filters
    {
        private delegate void ColorOp(ref double r, ref double g, ref double b);

        /// <summary>Grey of the same brightness.</summary>
        public static Bitmap BlackWhiteFilter(Bitmap src)
        {
            return Map(src, (ref double r, ref double g, ref double b) =>
            {
                r = g = b = Luma(r, g, b);
            });
        }

        /// <summary>Slide film: stronger contrast and saturation, shadows turned towards blue.</summary>
        public static Bitmap ReversalFilmFilter(Bitmap src)
        {
            return Map(src, (ref double r, ref double g, ref double b) =>
            {
                Saturate(ref r, ref g, ref b, 1.4);
                r = Contrast(r, 1.3);
                g = Contrast(g, 1.3);
                b = Contrast(b, 1.2) + 10;
            });
        }

        /// <summary>Miniature look: a sharp band across the middle third, blurred above and below.</summary>
        public static Bitmap TiltShiftFilter(Bitmap src)
        {
            Bitmap blurred = Blur(src, 2);
            Bitmap dst = Copy(src);
            int band = src.Height / 3;
            for (int y = 0; y < src.Height; y++)
            {
                int distance = y < band ? band - y : y >= 2 * band ? y - 2 * band + 1 : 0;
                if (distance == 0)
                    continue;
                double weight = Math.Min(1.0, distance / Math.Max(1.0, band / 2.0));
                for (int x = 0; x < src.Width; x++)
                {
                    int i = y * src.Width + x;
                    dst.Pixels[i] = Mix(src.Pixels[i], blurred.Pixels[i], weight);
                }
            }
            return dst;
        }

        /// <summary>Veiled in a pale grey haze: lighter, with less contrast.</summary>
        public static Bitmap FogFilter(Bitmap src)
        {
            return Map(src, (ref double r, ref double g, ref double b) =>
            {
                r = r * 0.6 + 230 * 0.4;
                g = g * 0.6 + 232 * 0.4;
                b = b * 0.6 + 235 * 0.4;
            });
        }

        /// <summary>Sepia toned.</summary>
        public static Bitmap OldPhotoFilter(Bitmap src)
        {
            return Map(src, (ref double r, ref double g, ref double b) =>
            {
                double nr = 0.393 * r + 0.769 * g + 0.189 * b;
                double ng = 0.349 * r + 0.686 * g + 0.168 * b;
                double nb = 0.272 * r + 0.534 * g + 0.131 * b;
                r = nr;
                g = ng;
                b = nb;
            });
        }

        /// <summary>Edges made crisper (3x3 sharpen kernel).</summary>
        public static Bitmap SharpenFilter(Bitmap src)
        {
            Bitmap dst = Copy(src);
            int w = src.Width, h = src.Height;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int c = src.Pixels[y * w + x];
                    int up = src.Pixels[Math.Max(0, y - 1) * w + x];
                    int down = src.Pixels[Math.Min(h - 1, y + 1) * w + x];
                    int left = src.Pixels[y * w + Math.Max(0, x - 1)];
                    int right = src.Pixels[y * w + Math.Min(w - 1, x + 1)];
                    double r = 5 * R(c) - R(up) - R(down) - R(left) - R(right);
                    double g = 5 * G(c) - G(up) - G(down) - G(left) - G(right);
                    double b = 5 * B(c) - B(up) - B(down) - B(left) - B(right);
                    dst.Pixels[y * w + x] = Pack(A(c), r, g, b);
                }
            }
            return dst;
        }

        /// <summary>Warm autumn tones: more red and yellow, less blue.</summary>
        public static Bitmap AutumnFilter(Bitmap src)
        {
            return Map(src, (ref double r, ref double g, ref double b) =>
            {
                r = r * 1.15 + 20;
                g = g * 1.05 + 5;
                b = b * 0.75;
            });
        }

        /// <summary>Toy-camera look: saturated and contrasty, with darkened corners.</summary>
        public static Bitmap LomoFilter(Bitmap src)
        {
            Bitmap dst = Map(src, (ref double r, ref double g, ref double b) =>
            {
                Saturate(ref r, ref g, ref b, 1.3);
                r = Contrast(r, 1.2);
                g = Contrast(g, 1.2);
                b = Contrast(b, 1.2);
            });
            double cx = (src.Width - 1) / 2.0, cy = (src.Height - 1) / 2.0;
            double max = Math.Sqrt(cx * cx + cy * cy);
            for (int y = 0; y < src.Height; y++)
            {
                for (int x = 0; x < src.Width; x++)
                {
                    double d = max == 0 ? 0 : Math.Sqrt((x - cx) * (x - cx) + (y - cy) * (y - cy)) / max;
                    double k = 1 - 0.7 * d * d;
                    int i = y * src.Width + x;
                    int c = dst.Pixels[i];
                    dst.Pixels[i] = Pack(A(c), R(c) * k, G(c) * k, B(c) * k);
                }
            }
            return dst;
        }

        /// <summary>Indigo cast: blue raised, red lowered.</summary>
        public static Bitmap IndigoFilter(Bitmap src)
        {
            return Map(src, (ref double r, ref double g, ref double b) =>
            {
                r = r * 0.75;
                g = g * 0.9 + 5;
                b = b * 1.15 + 35;
            });
        }

        /// <summary>Faded print film: lifted blacks, softer whites, a slight warm-green cast.</summary>
        public static Bitmap FilmFilter(Bitmap src)
        {
            return Map(src, (ref double r, ref double g, ref double b) =>
            {
                r = 28 + r * 0.8;
                g = 32 + g * 0.8;
                b = 20 + b * 0.75;
            });
        }

        private static Bitmap Map(Bitmap src, ColorOp op)
        {
            Bitmap dst = Copy(src);
            for (int i = 0; i < src.Pixels.Length; i++)
            {
                int c = src.Pixels[i];
                double r = R(c), g = G(c), b = B(c);
                op(ref r, ref g, ref b);
                dst.Pixels[i] = Pack(A(c), r, g, b);
            }
            return dst;
        }

        private static Bitmap Copy(Bitmap src)
        {
            Bitmap dst = new Bitmap(src.Width, src.Height);
            Array.Copy(src.Pixels, dst.Pixels, src.Pixels.Length);
            return dst;
        }

        /// <summary>Box blur of the given radius, clamped at the edges.</summary>
        private static Bitmap Blur(Bitmap src, int radius)
        {
            Bitmap dst = Copy(src);
            int w = src.Width, h = src.Height;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    double r = 0, g = 0, b = 0;
                    int n = 0;
                    for (int dy = -radius; dy <= radius; dy++)
                    {
                        for (int dx = -radius; dx <= radius; dx++)
                        {
                            int c = src.Pixels[Math.Min(h - 1, Math.Max(0, y + dy)) * w + Math.Min(w - 1, Math.Max(0, x + dx))];
                            r += R(c);
                            g += G(c);
                            b += B(c);
                            n++;
                        }
                    }
                    dst.Pixels[y * w + x] = Pack(A(src.Pixels[y * w + x]), r / n, g / n, b / n);
                }
            }
            return dst;
        }

        private static int Mix(int c1, int c2, double weight)
        {
            return Pack(A(c1),
                R(c1) + (R(c2) - R(c1)) * weight,
                G(c1) + (G(c2) - G(c1)) * weight,
                B(c1) + (B(c2) - B(c1)) * weight);
        }

        private static double Luma(double r, double g, double b)
        {
            return 0.299 * r + 0.587 * g + 0.114 * b;
        }

        private static void Saturate(ref double r, ref double g, ref double b, double amount)
        {
            double l = Luma(r, g, b);
            r = l + (r - l) * amount;
            g = l + (g - l) * amount;
            b = l + (b - l) * amount;
        }

        private static double Contrast(double v, double amount)
        {
            return 128 + (v - 128) * amount;
        }

        private static int A(int c) { return (c >> 24) & 0xFF; }
        private static int R(int c) { return (c >> 16) & 0xFF; }
        private static int G(int c) { return (c >> 8) & 0xFF; }
        private static int B(int c) { return c & 0xFF; }

        /// <summary>Rounds and clamps each channel to 0..alpha (the pixels are premultiplied).</summary>
        private static int Pack(int a, double r, double g, double b)
        {
            return (a << 24) | (Clamp(r, a) << 16) | (Clamp(g, a) << 8) | Clamp(b, a);
        }

        private static int Clamp(double v, int max)
        {
            int i = (int)Math.Round(v);
            return i < 0 ? 0 : i > max ? max : i;
        }
    }
}
