using System;
using System.Linq;
using System.Windows.Media.Imaging;
using CyneRel.Filter;
using Xunit;

namespace CyneRel.Tests.App
{
    public class FilterTests
    {
        /// <summary>
        /// Alpha 255 goes in the top byte, so the int is negative. For (200, 120, 60) the value is
        /// 0xFFC8783C.
        /// </summary>
        private static int Argb(int r, int g, int b) { return (255 << 24) | (r << 16) | (g << 8) | b; }
        /// <summary>
        /// The mask is needed because shifting a negative int fills the top with ones.
        /// </summary>
        private static int R(int c) { return (c >> 16) & 0xFF; }
        private static int G(int c) { return (c >> 8) & 0xFF; }
        private static int B(int c) { return c & 0xFF; }

        /// <summary>A w x h picture, each pixel from (x, y), through WriteableBitmap as the editor hands it over.</summary>
        private static Bitmap Picture(int w, int h, Func<int, int, int> pixel)
        {
            var source = new WriteableBitmap(w, h);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    source.Pixels[y * w + x] = pixel(x, y);
            return new Bitmap(source);
        }

        private static int[] Apply(Func<Bitmap, Bitmap> filter, Bitmap src)
        {
            return filter(src).ToWriteableBitmap().Pixels;
        }

        [Fact]
        public void Each_filter_changes_the_pixels_as_its_name_says()
        {
            Bitmap grey = Picture(9, 9, (x, y) => Argb(128, 128, 128));
            Bitmap colour = Picture(9, 9, (x, y) => Argb(200, 120, 60));
            Bitmap edge = Picture(9, 9, (x, y) => x < 4 ? Argb(100, 100, 100) : Argb(150, 150, 150));
            Bitmap stripes = Picture(9, 9, (x, y) => x % 2 == 0 ? Argb(0, 0, 0) : Argb(255, 255, 255));
            Bitmap blackWhite = Picture(2, 1, (x, y) => x == 0 ? Argb(0, 0, 0) : Argb(255, 255, 255));

            int[] bw = Apply(Filters.BlackWhiteFilter, colour);
            Assert.All(bw, p => Assert.True(R(p) == G(p) && G(p) == B(p)));

            // Index 40 is the centre of a 9 x 9 picture: row 4, column 4.
            int c = Apply(Filters.ReversalFilmFilter, colour)[40];
            // The input's red-minus-blue spread is 140, and the filter must widen it.
            Assert.True(R(c) - B(c) > 200 - 60, "reversal film saturates");

            int[] tilt = Apply(Filters.TiltShiftFilter, stripes);
            // Rows 3 to 5 (indices 27 to 53) must come out untouched: the middle band stays sharp.
            Assert.Equal(stripes.Pixels.Skip(3 * 9).Take(3 * 9), tilt.Skip(3 * 9).Take(3 * 9));
            // Neighbouring stripes differ by 255 in the input, so any smaller gap means the row
            // was blurred. Indices 79 and 80 are the last row's final two pixels.
            Assert.True(Math.Abs(R(tilt[1]) - R(tilt[0])) < 255, "tilt-shift blurs the top");
            Assert.True(Math.Abs(R(tilt[80]) - R(tilt[79])) < 255, "tilt-shift blurs the bottom");

            int[] fog = Apply(Filters.FogFilter, blackWhite);
            Assert.True(R(fog[0]) > 0 && R(fog[1]) - R(fog[0]) < 255, "fog lightens and lowers contrast");

            Assert.All(Apply(Filters.OldPhotoFilter, grey), p => Assert.True(R(p) > G(p) && G(p) > B(p)));

            int[] sharp = Apply(Filters.SharpenFilter, edge);
            // The edge lies between columns 3 and 4, and sharpening must push each side past its
            // original value.
            Assert.True(R(sharp[3]) < 100 && R(sharp[4]) > 150, "sharpen steepens the edge");

            int autumn = Apply(Filters.AutumnFilter, grey)[40];
            Assert.True(R(autumn) > 128 && B(autumn) < 128);

            int[] lomo = Apply(Filters.LomoFilter, grey);
            // Pixel 0 is a corner and pixel 40 is the centre.
            Assert.True(R(lomo[0]) < R(lomo[40]), "lomo darkens the corners");

            int indigo = Apply(Filters.IndigoFilter, grey)[40];
            Assert.True(B(indigo) > 128 && R(indigo) < 128);

            int[] film = Apply(Filters.FilmFilter, blackWhite);
            Assert.True(R(film[0]) > 0 && R(film[1]) < 255, "film lifts blacks and softens whites");

            // No filter may write into its source bitmap.
            Assert.Equal(Argb(200, 120, 60), colour.Pixels[40]);
        }
    }
}
