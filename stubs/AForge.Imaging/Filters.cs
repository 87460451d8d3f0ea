// A replacement for AForge.NET's AForge.Imaging filters, which no registry here serves: only the two
// filters, and the members of them, that src/SystemPrinting.cs calls.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging.Filters
{
    public class Grayscale
    {
        private readonly double cr, cg, cb;

        public Grayscale(double cr, double cg, double cb)
        {
            this.cr = cr;
            this.cg = cg;
            this.cb = cb;
        }

        /// <summary>
        /// Reads any pixel format through GetPixel, whereas AForge's Grayscale accepts only colour
        /// formats and throws UnsupportedImageFormatException for others.
        /// </summary>
        public Bitmap Apply(Bitmap image)
        {
            byte[] gray = new byte[image.Width * image.Height];
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    Color c = image.GetPixel(x, y);
                    gray[y * image.Width + x] = (byte)(cr * c.R + cg * c.G + cb * c.B);
                }
            }
            return ToBitmap(gray, image);
        }

        // An 8-bit grayscale bitmap of the source's size and resolution.
        internal static Bitmap ToBitmap(byte[] gray, Bitmap source)
        {
            Bitmap result = new Bitmap(source.Width, source.Height, PixelFormat.Format8bppIndexed);
            ColorPalette palette = result.Palette;
            for (int i = 0; i < 256; i++)
            {
                palette.Entries[i] = Color.FromArgb(i, i, i);
            }
            result.Palette = palette;
            BitmapData data = result.LockBits(new Rectangle(0, 0, result.Width, result.Height), ImageLockMode.WriteOnly, result.PixelFormat);
            for (int y = 0; y < result.Height; y++)
            {
                Marshal.Copy(gray, y * result.Width, data.Scan0 + y * data.Stride, result.Width);
            }
            result.UnlockBits(data);
            result.SetResolution(source.HorizontalResolution, source.VerticalResolution);
            return result;
        }
    }

    public class BurkesDithering
    {
        // Burkes' weights, in 32nds, as (dx, dy, weight).
        private static readonly int[,] spread = { { 1, 0, 8 }, { 2, 0, 4 }, { -2, 1, 2 }, { -1, 1, 4 }, { 0, 1, 8 }, { 1, 1, 4 }, { 2, 1, 2 } };

        /// <summary>
        /// Reads the red channel of any pixel format, whereas AForge's BurkesDithering accepts only
        /// 8-bit indexed grayscale images and throws for others.
        /// </summary>
        public Bitmap Apply(Bitmap image)
        {
            int w = image.Width, h = image.Height;
            int[] level = new int[w * h];
            byte[] result = new byte[w * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int i = y * w + x;
                    int value = level[i] + image.GetPixel(x, y).R;
                    result[i] = (byte)(value < 128 ? 0 : 255);
                    int error = value - result[i];
                    for (int k = 0; k < spread.GetLength(0); k++)
                    {
                        int nx = x + spread[k, 0], ny = y + spread[k, 1];
                        if (nx >= 0 && nx < w && ny < h)
                        {
                            level[ny * w + nx] += error * spread[k, 2] / 32;
                        }
                    }
                }
            }
            return Grayscale.ToBitmap(result, image);
        }
    }
}
