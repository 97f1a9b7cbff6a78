// Stand-in for the AForge.Imaging library, which the package registry does not serve. It holds
// only what UnipenBitmap calls: the filter interfaces and the grayscale filter.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging
{
    public interface IFilter
    {
        Bitmap Apply(Bitmap image);
    }

    public interface IFilterInformation
    {
        /// <summary>The pixel formats Apply reads, each with the format it returns.</summary>
        Dictionary<PixelFormat, PixelFormat> FormatTranslations { get; }
    }
}

namespace AForge.Imaging.Filters
{
    /// <summary>
    /// Weights the red, green and blue channels of a 24bpp or 32bpp colour bitmap into one 8bpp
    /// indexed bitmap whose palette entry i is gray level i.
    /// </summary>
    public class Grayscale : IFilter, IFilterInformation
    {
        public static class CommonAlgorithms
        {
            /// <summary>ITU-R BT.709 luma weights.</summary>
            public static readonly Grayscale BT709 = new Grayscale(0.2126, 0.7152, 0.0722);
        }

        private readonly double redCoefficient;
        private readonly double greenCoefficient;
        private readonly double blueCoefficient;

        private readonly Dictionary<PixelFormat, PixelFormat> formatTranslations = new Dictionary<PixelFormat, PixelFormat>
        {
            { PixelFormat.Format24bppRgb, PixelFormat.Format8bppIndexed },
            { PixelFormat.Format32bppRgb, PixelFormat.Format8bppIndexed },
            { PixelFormat.Format32bppArgb, PixelFormat.Format8bppIndexed },
        };

        public Dictionary<PixelFormat, PixelFormat> FormatTranslations
        {
            get { return formatTranslations; }
        }

        public Grayscale(double cr, double cg, double cb)
        {
            redCoefficient = cr;
            greenCoefficient = cg;
            blueCoefficient = cb;
        }

        public Bitmap Apply(Bitmap image)
        {
            if (!formatTranslations.ContainsKey(image.PixelFormat))
            {
                throw new ArgumentException("Unsupported pixel format of the source image.");
            }
            int pixelSize = Image.GetPixelFormatSize(image.PixelFormat) / 8;
            int width = image.Width;
            int height = image.Height;
            Rectangle rect = new Rectangle(0, 0, width, height);

            BitmapData srcData = image.LockBits(rect, ImageLockMode.ReadOnly, image.PixelFormat);
            byte[] src = new byte[srcData.Stride * height];
            Marshal.Copy(srcData.Scan0, src, 0, src.Length);
            image.UnlockBits(srcData);

            Bitmap result = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            ColorPalette palette = result.Palette;
            for (int i = 0; i < 256; i++)
            {
                palette.Entries[i] = Color.FromArgb(255, i, i, i);
            }
            result.Palette = palette;

            BitmapData dstData = result.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            byte[] dst = new byte[dstData.Stride * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // Memory order is blue, green, red (then alpha).
                    int s = y * srcData.Stride + x * pixelSize;
                    double gray = blueCoefficient * src[s] + greenCoefficient * src[s + 1] + redCoefficient * src[s + 2];
                    dst[y * dstData.Stride + x] = (byte)Math.Min(255, Math.Round(gray));
                }
            }
            Marshal.Copy(dst, 0, dstData.Scan0, dst.Length);
            result.UnlockBits(dstData);
            return result;
        }
    }
}
