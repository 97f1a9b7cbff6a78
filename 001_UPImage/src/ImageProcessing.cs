/*
 * Converts bitmaps between color, 32bpp ARGB and 8-bit indexed gray formats, and works on gray
 * images as byte buffers to find, fill, outline and mark regions whose gray levels differ from a
 * background index. Most pixel methods first make sure they hold an 8bpp indexed gray bitmap,
 * calling ColorToIndexedGrayscale when IsGrayscale or a format check fails. They then lock the
 * bits, copy them into a managed array with Marshal.Copy, and address pixel (x, y) as y times
 * Stride plus x. PatternRectangeBoundary and FillColor are meant to run in turn: the first finds
 * one region, and the second paints it with the background so the next search finds another.
 * GetChildrenPatterns relies on that loop, through InputPattern, and crops each rectangle it finds
 * into a new InputPattern.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using System.Runtime.InteropServices;

namespace UPImage
{
    /// <summary>
    /// Has only static methods and no fields, so no state is shared between calls; each method gets
    /// everything it needs from its arguments.
    /// </summary>
    public class ImageProcessing
    {
        /// <summary>
        /// convert the brayscale image to byte array
        /// </summary>
        /// <param name="original">the original gray-scale image</param>
        /// <returns>the result of converting</returns>
        public static byte[] ConvertGrayscaleBitmaptoBytes(Bitmap original)
        {
            // The clone is disposed and replaced when the input is not 8bpp indexed, so the format
            // check below looks at the original, not the clone.
            Bitmap origianl8bppBmp = (Bitmap)original.Clone();

            if (original.PixelFormat != PixelFormat.Format8bppIndexed)
            { //if not 8bpp indexed image, do conversion
                origianl8bppBmp.Dispose();
                // ColorToIndexedGrayscale throws InvalidOperationException for any format other
                // than 8bpp indexed, 24bpp RGB, 32bpp ARGB and 32bpp RGB, so such inputs fail
                // here.
                origianl8bppBmp = ImageProcessing.ColorToIndexedGrayscale(original);
            }

            // The result is packed with no row padding: Width times Height bytes, one gray index
            // per pixel, row after row, the layout ByteDataToBitmap reads back.
            int srcByteSize = origianl8bppBmp.Width * origianl8bppBmp.Height;
            byte[] srcBytes = new byte[srcByteSize];

            //following lines convert ordinary 8-bit indexed grayscale image to byte array for further processing
            BitmapData srcBmpDataSrc = origianl8bppBmp.LockBits(new Rectangle(0, 0, origianl8bppBmp.Width,
                origianl8bppBmp.Height),
                ImageLockMode.ReadOnly, origianl8bppBmp.PixelFormat);
            // Stride includes padding to a multiple of four bytes, so for a 10-pixel-wide 8bpp
            // image it is 12 and this buffer holds 12 bytes per row.
            int byteSize = Math.Abs(srcBmpDataSrc.Stride) * origianl8bppBmp.Height;
            byte[] tempSrcBytes = new byte[byteSize];
            Marshal.Copy(srcBmpDataSrc.Scan0, tempSrcBytes, 0, byteSize);
            // The bits are unlocked once the copy is made; srcBmpDataSrc.Stride is still read from
            // the BitmapData object in the loop below.
            origianl8bppBmp.UnlockBits(srcBmpDataSrc);
            //following lines handle the problem of Stride != width*BitsPerPixel/8
            for (int i = 0; i < origianl8bppBmp.Height; i++)
            {
                for (int k = 0; k < origianl8bppBmp.Width; k++)
                {
                    // Each row is read from offset i times Stride, and only its first Width bytes
                    // are kept; with Width 10 and Stride 12, source row 1 starts at byte 12 and
                    // lands at index 10 of the result.
                    srcBytes[i * origianl8bppBmp.Width + k] = tempSrcBytes[i * srcBmpDataSrc.Stride + k];
                }
            }
            // Disposing here never touches the caller's bitmap, since origianl8bppBmp is either
            // the clone or the converted copy.
            origianl8bppBmp.Dispose();

            return srcBytes;
        }

        /// <summary>
        /// convert a color image (24bpp or 32bpp) to gray-scale image (ColorMatrix is used)
        /// </summary>
        /// <param name="original">origianl 24bpp/32bpp (rgb) color image</param>
        /// <returns>gray-scale image</returns>
        public static Bitmap ColorToGrayscale(Bitmap original)
        {
            // This constructor gives a 32bpp ARGB bitmap, so the result is a color-format image
            // whose three channels are equal, not an indexed one.
            Bitmap newBitmap = new Bitmap(original.Width, original.Height);
            // Rows are the R, G, B, A and offset inputs and columns the outputs, so every color
            // channel gets 0.3R + 0.59G + 0.11B while alpha passes through; a pixel with R 200, G
            // 100 and B 50 becomes 60 + 59 + 5.5, about 124, in all three channels.
            ColorMatrix colorMatrix = new ColorMatrix(new float[][] 
            {
                new float[]{0.3f, 0.3f, 0.3f, 0, 0},
                new float[]{0.59f, 0.59f, 0.59f, 0, 0},
                new float[]{0.11f, 0.11f, 0.11f, 0, 0},
                new float[]{0, 0, 0, 1, 0},
                new float[]{0, 0, 0, 0, 1}
            });
            using (Graphics g = Graphics.FromImage(newBitmap))
            using (ImageAttributes attributes = new ImageAttributes())
            {
                attributes.SetColorMatrix(colorMatrix);
                // The source is drawn at the same pixel size, and the matrix is applied to each
                // pixel as it is copied.
                g.DrawImage(original, new Rectangle(0, 0, original.Width, original.Height), 0, 0, original.Width, original.Height, GraphicsUnit.Pixel, attributes);
            }
            return newBitmap;
        }
        /// <summary>
        /// convert a color image (24bpp or 32bpp) to gray-scale image of 256 indexed colors
        /// </summary>
        /// <param name="original">colro image</param>
        /// <returns>gray-scale image of 256 indexed colors</returns>
        public static Bitmap ColorToIndexedGrayscale(Bitmap original)
        {
            // Width and height are taken once, and both the source and destination locks use them.
            int width = original.Width;
            int height = original.Height;
            // make an empty bitmap the same size as orignal
            Bitmap newBitmap = new Bitmap(width, height, PixelFormat.Format8bppIndexed);

            PixelFormat originaPF = original.PixelFormat;
            int i, j, k;
            // originalPixelSize stays 0 only on paths that return or throw before the pixel loops.
            int originalStride, newStride, originalPixelSize = 0;
            ColorPalette colorPalette;
            BitmapData originaldata, newdata;
            //following lines generate a 256 gray-scale color palette
            colorPalette = newBitmap.Palette;
            // Entry l is the gray level l, so a pixel index can be read directly as its
            // brightness; IsGrayscale tests for exactly this palette.
            for (int l = 0; l < 256; l++)
            {
                colorPalette.Entries[l] = Color.FromArgb(255, l, l, l);
            }
            // Palette returns a copy, so the edited palette has to be assigned back to take
            // effect.
            newBitmap.Palette = colorPalette;//assign the color palette to output bitmap

            // An input that is already 8bpp indexed is cloned and given the gray palette, so its
            // indices are kept and are then read as gray levels, whatever colors its old palette
            // held.
            if (originaPF == PixelFormat.Format8bppIndexed)
            {
                newBitmap.Dispose();
                newBitmap = (Bitmap)original.Clone();
                newBitmap.Palette = colorPalette;
                return newBitmap;
            }
            // The byte count per source pixel picks the loop below: 3 bytes for 24bpp, 4 for both
            // 32bpp formats.
            switch (originaPF)
            {
                case PixelFormat.Format24bppRgb:
                    originalPixelSize = 3;
                    break;
                case PixelFormat.Format32bppArgb:
                    originalPixelSize = 4;
                    break;
                case PixelFormat.Format32bppRgb:
                    originalPixelSize = 4;
                    break;
                default:
                    throw new InvalidOperationException("Image format not supported");
            }
            // Create and init bitmap data of original bitmap
            originaldata = original.LockBits(
                    new Rectangle(0, 0, width, height),
                    ImageLockMode.ReadOnly,
                    originaPF);
            // Create and init bitmap for writing new bmp data
            newdata = newBitmap.LockBits(
                    new Rectangle(0, 0, width, height),
                    ImageLockMode.WriteOnly,
                    PixelFormat.Format8bppIndexed);

            // Two strides are kept because the source row pitch, 3 or 4 bytes per pixel plus
            // padding, differs from the 1-byte-per-pixel pitch of the output.
            originalStride = originaldata.Stride;
            newStride = newdata.Stride;
            int originalBufferSize = Math.Abs(originaldata.Stride) * original.Height;
            byte[] originalBuffer = new byte[originalBufferSize];
            int newBufferSize = Math.Abs(newStride) * height;
            byte[] newBuffer = new byte[newBufferSize];

            // The whole source, padding included, is copied in one call before any pixel is
            // converted.
            Marshal.Copy(originaldata.Scan0, originalBuffer, 0, originalBufferSize);

            // Memory order is B, G, R, A: the weights are applied to R, G and B and scaled by A
            // divided by 255. For a pixel with bytes (100, 100, 100, 255) this gives 100; when A is
            // 0 the result is 0.
            if (4 == originalPixelSize)
            {
                for (i = 0; i < height; i++)
                {
                    // j steps through source bytes by the pixel size while k steps through output
                    // pixels, and both restart at 0 on each row.
                    j = k = 0;
                    for (; k < width; j += 4, k++)
                    {
                        // The weights add up to 1.0 and the alpha factor is at most 1, so the
                        // product stays within 0 to 255 before the cast truncates it to a byte.
                        newBuffer[i * newStride + k] = (byte)(originalBuffer[i * originalStride + j + 3] / 255.0f * (0.299f * originalBuffer[i * originalStride + j + 2] + 0.587f * originalBuffer[i * originalStride + j + 1] + 0.114f * originalBuffer[i * originalStride + j]));
                    }
                }
            }
            else if (originalPixelSize == 3)
            {
                for (i = 0; i < height; i++)
                {
                    j = k = 0;
                    for (; k < width; j += 3, k++)
                    {
                        // Memory order is B, G, R: pure red (B=0, G=0, R=255) gives 0.299 * 255,
                        // which truncates to 76.
                        newBuffer[i * newStride + k] = (byte)(0.299f * originalBuffer[i * originalStride + j + 2] + 0.587f * originalBuffer[i * originalStride + j + 1] + 0.114f * originalBuffer[i * originalStride + j]);
                    }
                }
            }

            // The full output buffer, row padding included, is written back before either bitmap
            // is unlocked.
            Marshal.Copy(newBuffer, 0, newdata.Scan0, newBuffer.Length);
            original.UnlockBits(originaldata);
            newBitmap.UnlockBits(newdata);
            return newBitmap;
        }

        /// <summary>
        /// resize an image
        /// </summary>
        /// <param name="original">the original image</param>
        /// <param name="newWidth">new width</param>
        /// <param name="newHeight">new height</param>
        /// <returns>the resized image</returns>
        public static Bitmap ResizeBitmap(Bitmap original, int newWidth, int newHeight)
        {
            // The new bitmap has the default 32bpp ARGB format, so an indexed input comes back as
            // a color-format bitmap.
            Bitmap resizedbitmap = new Bitmap(newWidth, newHeight);

            using (Graphics g = Graphics.FromImage(resizedbitmap))
            {
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                // The whole source is stretched to the target size without keeping its aspect
                // ratio; a 200 by 100 image drawn to 50 by 50 is squeezed four times in width and
                // two times in height.
                g.DrawImage(original, 0, 0, resizedbitmap.Width, resizedbitmap.Height);
            }
            return resizedbitmap;
        }

        /// <summary>
        /// determine whether an image is indexed grayscale, only for 8bpp indexed images
        /// </summary>
        /// <param name="original"> the original image</param>
        /// <returns>true (grayscale) or false (not)</returns>
        public static bool IsGrayscale(Bitmap original)
        {
            // Any format other than 8bpp indexed gives false, even a color image whose pixels are
            // all gray.
            bool yesno = false;
            if (original.PixelFormat == PixelFormat.Format8bppIndexed)
            {
                yesno = true;
                ColorPalette colorPalette = original.Palette;
                Color color;
                // The palette must be the exact identity ramp: entry i has R, G and B all equal to
                // i, for all 256 entries; alpha is not checked.
                for (int i = 0; i < 256; i++)
                {
                    color = colorPalette.Entries[i];
                    if (color.R != i || color.G != i || color.B != i)
                    {
                        yesno = false;
                        break;
                    }
                }
            }
            return yesno;
        }

        /// <summary>
        /// Acquire the rectangle boundary by a specific color index, this function is condsider for AOI pattern match
        /// usage, the boundaru rectangle must be given by which color, if not present, use ColorToIndexedGrayscale convert
        /// it to greyscale image first
        /// </summary>
        /// <param name="original">the orignal image</param>
        /// <param name="colorIndex">a specific color index</param>
        /// <returns>the boundary rectangle</returns>
        public static Rectangle RectangeBoundarybyColor(Bitmap original, int colorIndex)
        {
            // All four fields stay 0 when every pixel equals colorIndex, since no scan then finds
            // a differing pixel.
            Rectangle boundayRect = new Rectangle(0, 0, 0, 0);
            Bitmap bitmap;
            // A bitmap that fails IsGrayscale is converted into a new gray copy, so the caller's
            // bitmap is only read.
            if (!IsGrayscale(original))
            {
                bitmap = ColorToIndexedGrayscale(original);
            }
            else
            {
                bitmap = original;
            }

            BitmapData srcData = bitmap.LockBits(new Rectangle(0, 0,
                bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly,
                bitmap.PixelFormat);
            IntPtr src = srcData.Scan0;
            // Math.Abs keeps the buffer size positive when Stride is negative, as it can be for
            // bottom-up bitmaps.
            int byteSize = Math.Abs(srcData.Stride) * bitmap.Height;
            byte[] srcBuffer = new byte[byteSize];
            Marshal.Copy(src, srcBuffer, 0, byteSize);
            int i;
            //scan row by row
            for (i = 0; i < bitmap.Height; i++)
            {
                for (int j = 0; j < bitmap.Width; j++)
                {
                    // The first row holding any pixel other than colorIndex sets Y, and goto
                    // leaves both loops at once.
                    if (srcBuffer[i * srcData.Stride + j] != colorIndex)
                    {
                        boundayRect.Y = i;
                        goto scan0;
                    }
                }
            }
        // Columns are scanned left to right, each from top to bottom, and the first one with a
        // differing pixel sets X.
        scan0:
            for (i = 0; i < bitmap.Width; i++)
            {
                for (int j = 0; j < bitmap.Height; j++)
                {
                    if (srcBuffer[j * srcData.Stride + i] != colorIndex)
                    {
                        boundayRect.X = i;
                        goto scan1;
                    }
                }
            }
        // Rows are scanned upward from the bottom, and Height is the distance from Y to the last
        // differing row, so a region on rows 5 to 9 gives Height 4.
        scan1:
            for (i = bitmap.Height - 1; i > 0; i--)
            {
                for (int j = bitmap.Width - 1; j >= 0; j--)
                {
                    if (srcBuffer[i * srcData.Stride + j] != colorIndex)
                    {
                        boundayRect.Height = i - boundayRect.Y;
                        goto scan2;
                    }
                }
            }
        // Columns are scanned leftward from the right edge in the same way, so a region on columns
        // 3 to 7 gives X 3 and Width 4.
        scan2:
            for (i = bitmap.Width - 1; i > 0; i--)
            {
                for (int j = bitmap.Height - 1; j >= 0; j--)
                {
                    if (srcBuffer[j * srcData.Stride + i] != colorIndex)
                    {
                        boundayRect.Width = i - boundayRect.X;
                        goto scan3;
                    }
                }
            }
        scan3:

            bitmap.UnlockBits(srcData);
            // Only a bitmap made by the conversion above is disposed; the caller keeps ownership
            // of its own.
            if (!object.ReferenceEquals(bitmap, original))
            {
                bitmap.Dispose();
            }

            return boundayRect;
        }

        /// <summary>
        /// get the boundary of anything with specific color index on an image
        /// </summary>
        /// <param name="original">the original image</param>
        /// <param name="colorIndex">a specific color index</param>
        /// <param name="hStep">horizontal step used to find neighbors (pannel rows)</param>
        /// <param name="vStep">vertical step used to find neighbors(pannel columns)</param>
        /// <param name="bTopStart">true or false</param>
        /// <returns>found boundary rectangle</returns>
        public static Rectangle PatternRectangeBoundary(Bitmap original, int colorIndex, int hStep, int vStep, bool bTopStart)
        {
            // Steps below 1 are raised to 1, so each growth loop probes at least one position next
            // to the rectangle.
            if (hStep <= 0)
                hStep = 1;
            if (vStep <= 0)
                vStep = 1;

            // Returned all zeros when no pixel outside the tolerance band exists;
            // GetPatternBoundaries stops its loop on that zero width.
            Rectangle rectPattern = new Rectangle(0, 0, 0, 0);
            Bitmap bmp = null;
            if (!IsGrayscale(original))
            {
                bmp = ColorToIndexedGrayscale(original);
            }
            else
            {
                bmp = original;
            }

            if (bmp != null)
            {
                BitmapData data = bmp.LockBits(new Rectangle(0, 0,
                    bmp.Width, bmp.Height), ImageLockMode.ReadOnly,
                    bmp.PixelFormat);
                IntPtr src = data.Scan0;
                int byteSize = Math.Abs(data.Stride) * bmp.Height;
                byte[] buffer = new byte[byteSize];
                Marshal.Copy(src, buffer, 0, byteSize);
                // The bits are unlocked right after the copy; data.Stride is still read from the
                // BitmapData object afterwards.
                bmp.UnlockBits(data);
                bool bStart = false;
                int i, j;
                byte color;

                if (bTopStart)
                {
                    //start from the top left
                    for (i = 0; i < bmp.Height; i++)
                    {
                        for (j = 0; j < bmp.Width; j++)
                        {
                            color = buffer[i * data.Stride + j];
                            // A pixel counts as foreground when it is at least 2 levels from
                            // colorIndex: with colorIndex 255, anything at 253 or below counts,
                            // while 254 and 255 are treated as background.
                            if ((color <= (colorIndex - 2) || color >= (colorIndex + 2)))
                            {
                                // The seed is a 1 by 1 rectangle at the first foreground pixel
                                // found in row-major order.
                                rectPattern.X = j;
                                rectPattern.Y = i;
                                rectPattern.Width = 1;
                                rectPattern.Height = 1;
                                bStart = true;
                                goto end0;
                            }
                        }
                    }
                end0:
                    if (bStart)
                    {
                        //grow the rectangle until no more neighbors are found
                        bool bDone = false;
                        int step, pos;
                        // Each pass tries to grow down, then left, then right, and passes repeat
                        // until one adds nothing; no upward probe is needed because the seed lies
                        // in the topmost row that holds any foreground pixel.
                        while (!bDone)
                        {
                            bDone = true;
                            for (step = 1; step <= vStep; step++)
                            {
                                for (j = rectPattern.X; j < (rectPattern.X + rectPattern.Width); j++)
                                {
                                    // Y + Height is the first row below the rectangle and step is
                                    // added to it; with Y 10, Height 3 and step 2 the probe is row
                                    // 15, and a hit adds 2 to Height.
                                    pos = rectPattern.Y + rectPattern.Height + step;
                                    if (pos < bmp.Height)
                                    {
                                        color = buffer[pos * data.Stride + j];
                                        if ((color <= (colorIndex - 2) || color >= (colorIndex + 2)))
                                        {
                                            rectPattern.Height += step;
                                            bDone = false;
                                            // Resetting j and step rescans the new bottom edge
                                            // from the start with the grown size; because the for
                                            // loop then increments j, the rescan begins at column
                                            // X + 1.
                                            j = rectPattern.X;
                                            step = 1;
                                        }
                                    }
                                }
                            }

                            for (step = 1; step <= hStep; step++)
                            {
                                for (i = rectPattern.Y; i < (rectPattern.Y + rectPattern.Height); i++)
                                {
                                    // pos is step columns left of the left edge; a hit moves X
                                    // left and widens the rectangle by the same amount, so the
                                    // right edge stays where it was.
                                    pos = rectPattern.X - step;
                                    if (pos >= 0)
                                    {
                                        color = buffer[i * data.Stride + pos];
                                        if ((color <= (colorIndex - 2) || color >= (colorIndex + 2)))
                                        {
                                            // X and Width change together, so X + Width, the
                                            // column just past the right edge, does not move.
                                            rectPattern.X -= step;
                                            rectPattern.Width += step;
                                            bDone = false;
                                            i = rectPattern.Y;
                                            step = 1;
                                        }
                                    }
                                }
                            }

                            for (step = 1; step <= hStep; step++)
                            {
                                for (i = rectPattern.Y; i < (rectPattern.Y + rectPattern.Height); i++)
                                {
                                    // X + Width is the first column past the rectangle and step is
                                    // added to it, the same way the downward probe offsets its
                                    // row.
                                    pos = rectPattern.X + rectPattern.Width + step;
                                    if (pos < bmp.Width)
                                    {
                                        color = buffer[i * data.Stride + pos];
                                        if ((color <= (colorIndex - 2) || color >= (colorIndex + 2)))
                                        {
                                            rectPattern.Width += step;
                                            bDone = false;
                                            i = rectPattern.Y;
                                            step = 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    //start from the left, column by column
                    for (j = 0; j < bmp.Width; j++)
                    {
                        // Column-major search: the seed is the topmost foreground pixel in the
                        // leftmost column that has one.
                        for (i = 0; i < bmp.Height; i++)
                        {
                            color = buffer[i * data.Stride + j];
                            if ((color <= (colorIndex - 2) || color >= (colorIndex + 2)))
                            {
                                rectPattern.X = j;
                                rectPattern.Y = i;
                                rectPattern.Width = 1;
                                rectPattern.Height = 1;
                                bStart = true;
                                goto end1;
                            }
                        }
                    }
                end1:
                    if (bStart)
                    {
                        //grow the rectangle until no more neighbors are found
                        bool bDone = false;
                        int step, pos;
                        // Growth order here is right, down, then up; nothing lies left of the seed
                        // column, so there is no left probe.
                        while (!bDone)
                        {
                            bDone = true;
                            for (step = 1; step <= hStep; step++)
                            {
                                for (i = rectPattern.Y; i < (rectPattern.Y + rectPattern.Height); i++)
                                {
                                    // The right probe works as in the top-start branch, offsetting
                                    // from the first column past the right edge.
                                    pos = rectPattern.X + rectPattern.Width + step;
                                    if (pos < bmp.Width)
                                    {
                                        color = buffer[i * data.Stride + pos];
                                        if ((color <= (colorIndex - 2) || color >= (colorIndex + 2)))
                                        {
                                            rectPattern.Width += step;
                                            bDone = false;
                                            i = rectPattern.Y;
                                            step = 1;
                                        }
                                    }
                                }
                            }

                            for (step = 1; step <= vStep; step++)
                            {
                                for (j = rectPattern.X; j < (rectPattern.X + rectPattern.Width); j++)
                                {
                                    // The downward probe uses the same offset from the first row
                                    // below the rectangle as in the top-start branch.
                                    pos = rectPattern.Y + rectPattern.Height + step;
                                    if (pos < bmp.Height)
                                    {
                                        color = buffer[pos * data.Stride + j];
                                        if ((color <= (colorIndex - 2) || color >= (colorIndex + 2)))
                                        {
                                            rectPattern.Height += step;
                                            bDone = false;
                                            j = rectPattern.X;
                                            step = 1;
                                        }
                                    }
                                }
                            }

                            for (step = 1; step <= vStep; step++)
                            {
                                for (j = rectPattern.X; j < (rectPattern.X + rectPattern.Width); j++)
                                {
                                    // pos is step rows above the top edge; a hit moves Y up and
                                    // adds the same amount to Height, so the bottom edge stays
                                    // where it was.
                                    pos = rectPattern.Y - step;
                                    if (pos >= 0)
                                    {
                                        color = buffer[pos * data.Stride + j];
                                        if ((color <= (colorIndex - 2) || color >= (colorIndex + 2)))
                                        {
                                            rectPattern.Y -= step;
                                            rectPattern.Height += step;
                                            bDone = false;
                                            j = rectPattern.X;
                                            step = 1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Only a gray copy made by this method is disposed; the caller's bitmap is left open.
            if (!object.ReferenceEquals(bmp, original))
            {
                bmp.Dispose();
            }
            return rectPattern;
        }

        /// <summary>
        /// convert byte to gray-scale bitmap image
        /// </summary>
        /// <param name="data">byte array</param>
        /// <param name="size">image size</param>
        /// <returns>gray-scale bitmap</returns>
        public static Bitmap ByteDataToBitmap(byte[] data, Size size)
        {
            Bitmap bmp;
            BitmapData bmpData ;
            byte[] rgbValues ;
            int bufferSize, i;
            int bmpWidth, bmpHeight;

            // data must hold at least Width times Height bytes in packed row order, as
            // ConvertGrayscaleBitmaptoBytes produces, and each byte becomes a gray level through
            // the identity palette.
            bmp = new Bitmap(size.Width, size.Height, PixelFormat.Format8bppIndexed);
            ColorPalette colorPalette = bmp.Palette;
            for (i = 0; i < 256; i++)
                colorPalette.Entries[i] = Color.FromArgb(255, i, i, i);
            bmp.Palette = colorPalette;
            // Lock the bitmap's bits.  
            bmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, bmp.PixelFormat);
            bufferSize = Math.Abs(bmpData.Stride) * bmp.Height;
            rgbValues = new byte[bufferSize];
            // Every byte, row padding included, is set to 255 first; the pixel copy below then
            // overwrites only the first Width bytes of each row.
            for (i = 0; i < bufferSize; i++)
            {
                rgbValues[i] = 255;
            }
            bmpWidth = bmp.Width;
            bmpHeight = bmp.Height;

            // Rows are filled in parallel; row h writes only bytes h times Stride through h times
            // Stride plus Width minus 1, so no two rows write the same bytes.
            System.Threading.Tasks.Parallel.For(0, bmpHeight, (h, loopstate) =>
            {
                for (int w = 0; w < bmpWidth; w++)
                {
                    // Source index h times Width plus w undoes the packing, while destination
                    // index h times Stride plus w restores the padded layout.
                    rgbValues[h * bmpData.Stride + w] = data[h * bmpWidth + w];
                }
            });

            // Copy the RGB values back to the bitmap 
            System.Runtime.InteropServices.Marshal.Copy(rgbValues, 0, bmpData.Scan0, rgbValues.Length);
            // Unlock the bits.
            bmp.UnlockBits(bmpData);

            return bmp;
        }

        /// <summary>
        /// Mark the pattern explicitly with lines
        /// </summary>
        /// <param name="original">teh original image</param>
        /// <param name="pendWidth">specified the width of the "pen" to mark the pattern</param>
        /// <param name="colorBackground">background color</param>
        /// <returns>the marked image</returns>
        public static Bitmap MarkIndexedPattern(Bitmap original, int pendWidth, byte colorBackground)
        {
            // A null input returns null and no bitmap is created.
            if (original != null)
            {
                Bitmap orgBmp = (Bitmap)original.Clone();
                if (original.PixelFormat != PixelFormat.Format8bppIndexed)
                {   //if not 8bpp indexed image, do conversion
                    orgBmp.Dispose();
                    orgBmp = ImageProcessing.ColorToIndexedGrayscale(original);
                }

                // buffer is packed, Width times Height bytes with no row padding, so it can be
                // passed straight to ByteDataToBitmap.
                int byteSize = orgBmp.Width * orgBmp.Height;
                byte[] buffer = new byte[byteSize];
                //we need to use direct image opearation to improve the loopup speed
                BitmapData orgData = orgBmp.LockBits(new Rectangle(0, 0, orgBmp.Width, orgBmp.Height),
                    ImageLockMode.ReadOnly, orgBmp.PixelFormat);
                int tempBufferSize = Math.Abs(orgData.Stride) * orgBmp.Height;
                byte[] tempBuffer = new byte[tempBufferSize];
                Marshal.Copy(orgData.Scan0, tempBuffer, 0, tempBufferSize);
                orgBmp.UnlockBits(orgData);

                // results[x] becomes 1 when column x holds more than 2 times pendWidth pixels that
                // differ from colorBackground, and stays 0 otherwise; with pendWidth 3 a column
                // needs 7 such pixels.
                int[] results = new int[orgBmp.Width];
                int i0, j0;
                for (i0 = 0; i0 < orgBmp.Width; i0++)
                {
                    results[i0] = 0;
                }

                for (i0 = 0; i0 < orgBmp.Width; i0++)
                {
                    int count = 0;
                    for (j0 = 0; j0 < orgBmp.Height; j0++)
                    {
                        // Walking down each column also repacks the stride-padded source rows into
                        // the packed buffer.
                        buffer[i0 + orgBmp.Width * j0] = tempBuffer[j0 * orgData.Stride + i0];
                        if (buffer[i0 + orgBmp.Width * j0] != colorBackground)
                            count++;
                    }

                    if (count > 2 * pendWidth)
                    {
                        results[i0] = 1;
                    }
                }

                bool bInPattern = false;
                int pattern_start_index = 0;
                int pattern_end_index = 0;
                int half_pattern_width_position;

                // bInPattern is true while the scan is inside a run of 0 columns, those with too
                // few foreground pixels: it starts true when column 0 is such a column, and each
                // change between neighbors flips it.
                if (results.First() == 0)
                    bInPattern = true;

                for (i0 = 1; i0 < results.Count(); i0++)
                {
                    if (results[i0] != results[i0 - 1])
                    {
                        bInPattern = !bInPattern;
                        if (bInPattern == false)
                        {
                            // A run of 0 columns has just ended at i0; for results 1, 1, 0, 0, 0,
                            // 0, 1 the run starts at 2, ends at 6, and column 2 + ceil(4 / 2) = 4
                            // is its middle.
                            pattern_end_index = i0;
                            half_pattern_width_position = pattern_start_index + (int)(Math.Ceiling((double)(pattern_end_index - pattern_start_index) / 2));
                            // A middle column closer than 2 times pendWidth to the left edge is
                            // not marked.
                            if (half_pattern_width_position >= 2 * pendWidth)
                                for (j0 = 0; j0 < orgBmp.Height; j0++)
                                {
                                    // The middle column is drawn as a full-height line of index 0,
                                    // black under the identity palette; a 0 run that reaches the
                                    // last column has no closing change and gets no line.
                                    buffer[half_pattern_width_position + orgBmp.Width * j0] = 0;
                                }
                        }
                        else
                        {
                            // A 0 run starts here; pattern_start_index keeps its first column
                            // until the run ends.
                            pattern_start_index = i0;
                            pattern_end_index = i0;
                        }
                    }
                }

                // The result is a new gray bitmap. The clone or conversion made above is disposed,
                // not returned.
                Bitmap markedBmp = ByteDataToBitmap(buffer, new Size(orgBmp.Width, orgBmp.Height));
                // Only the clone or converted copy is disposed; markedBmp is a new bitmap for the
                // caller.
                orgBmp.Dispose();
                return markedBmp;
            }
            else
                return null;
        }

        /// <summary>
        /// for none indexed images (all of them are color images), we convert them to 32bppARGB for fill color 
        /// and child boundaruy drawing at graphics level
        /// </summary>
        /// <param name="original">orginal color image</param>
        /// <returns>converted 32bppARGB image</returns>
        public static Bitmap CreateNoneIndexedImage(Bitmap original)
        {
            // Graphics.FromImage does not accept indexed bitmaps, so gray images are drawn onto
            // this 32bpp ARGB surface before boxes or fills are drawn on them.
            Bitmap bitmap = new Bitmap(original.Width, original.Height, PixelFormat.Format32bppArgb);
            using (Graphics grfx = Graphics.FromImage(bitmap))
            {
                grfx.DrawImage(original, 0, 0);
            }
            return bitmap;
        }
        /// <summary>
        /// fill a rectange with a color, this function consider for inner child pattern remove (AOI search usage)
        /// </summary>
        /// <param name="original">the original image</param>
        /// <param name="rect">the rectangle to be filled</param>
        /// <param name="colorIndex">color index</param>
        /// <returns>the result image</returns>
        public static Bitmap FillColor(Bitmap original, Rectangle rect, int colorIndex)
        {
            Bitmap bitmap;
            // A gray input is changed in place and the same object is returned; any other input is
            // left alone, and a new gray copy is filled and returned for the caller to own.
            if (IsGrayscale(original))
            {
                bitmap = original;
            }
            else
            {
                bitmap = ColorToIndexedGrayscale(original);
            }

            BitmapData srcData = bitmap.LockBits(new Rectangle(0, 0,
                bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite,
                bitmap.PixelFormat);
            IntPtr src = srcData.Scan0;
            int byteSize = Math.Abs(srcData.Stride) * bitmap.Height;
            byte[] srcBuffer = new byte[byteSize];
            Marshal.Copy(src, srcBuffer, 0, byteSize);
            //following lines protect the rect.width and rect.height from exceeding image boundary
            if ((rect.X + rect.Width) >= bitmap.Width)
            {
                rect.Width = bitmap.Width - rect.X - 1;
            }
            // Height is clamped against the bottom edge the same way.
            if ((rect.Y + rect.Height) >= bitmap.Height)
            {
                rect.Height = bitmap.Height - rect.Y - 1;
            }

            // Both bounds are inclusive, so a rectangle with X 3 and Width 4 fills columns 3 to 7;
            // this covers every column PatternRectangeBoundary counts for a region of that size.
            for (int i = rect.X; i <= (rect.Width + rect.X); i++)
            {
                for (int j = rect.Y; j <= (rect.Height + rect.Y); j++)
                {
                    // Only bytes that differ are rewritten; Convert.ToByte throws
                    // OverflowException if such a write is needed and colorIndex lies outside 0 to
                    // 255.
                    if (srcBuffer[j * srcData.Stride + i] != colorIndex)
                    {
                        srcBuffer[j * srcData.Stride + i] = Convert.ToByte(colorIndex);
                    }
                }
            }
            // The changed buffer goes back into the locked bits before they are unlocked; this
            // write is what changes the bitmap.
            Marshal.Copy(srcBuffer, 0, src, byteSize);
            bitmap.UnlockBits(srcData);

            return bitmap;
        }
        /// <summary>
        /// create a color pad for an original image, for manual template creation usage
        /// </summary>
        /// <param name="original">the original image</param>
        /// <param name="color">the pad color</param>
        /// <param name="padWidth">pad width</param>
        /// <param name="padHeight">pad height</param>
        /// <returns>the padded image</returns>
        public static Bitmap CreateColorPad(Bitmap original, Color color, int padWidth, int padHeight)
        {
            //we fill the new bitmap with pad color and draw the image in the 
            //center of the bitmap
            Bitmap originalImage = CreateNoneIndexedImage(original);
            // padWidth and padHeight are the total extra size, not the size added on each side.
            int paddedWidth = originalImage.Width + padWidth;
            int paddedHeight = originalImage.Height + padHeight;
            Bitmap bmpPaded = new Bitmap(paddedWidth, paddedHeight, originalImage.PixelFormat);

            Graphics gImage = Graphics.FromImage(bmpPaded);
            Brush padbrush = new SolidBrush(color);
            gImage.FillRectangle(padbrush, new Rectangle(0, 0, paddedWidth, paddedHeight));
            // The image is placed at half of each pad, rounded down, so an odd pad leaves the
            // extra pixel on the right or bottom: padWidth 5 gives 2 columns on the left and 3 on
            // the right.
            gImage.DrawImage(originalImage, (int)(Math.Floor((double)padWidth / 2)), (int)(Math.Floor((double)padHeight / 2)));
            gImage.Dispose();
            padbrush.Dispose();
            // Only the 32bpp copy made above is disposed; the caller's original stays open.
            originalImage.Dispose();
            return bmpPaded;
        }

        /// <summary>
        /// Finds the separate regions inside parentPattern and crops each one into its own
        /// InputPattern.
        /// </summary>
        public static List<InputPattern> GetChildrenPatterns(InputPattern parentPattern,
            int hStep, int vStep, bool isTopStart, int minWidth, int minHeight)
        {
            List<InputPattern> childrenList = null;

            // This call replaces parentPattern.PatternRects with newly found rectangles, in
            // coordinates of the parent's own bitmap.
            parentPattern.GetPatternBoundaries(hStep, vStep, isTopStart, minWidth, minHeight);
            // When no rectangle met the minimum size, null is returned, not an empty list.
            if (parentPattern.PatternRects.Count > 0)
            {
                childrenList = new List<InputPattern>();

                foreach (Rectangle patRect in parentPattern.PatternRects)
                {
                    Bitmap bmp = new Bitmap(patRect.Width, patRect.Height);
                    Graphics g = Graphics.FromImage(bmp);
                    // Copies the patRect area of the parent's bitmap into the new bitmap's
                    // top-left corner at pixel scale.
                    g.DrawImage(parentPattern.OriginalBmp, 0, 0, patRect, GraphicsUnit.Pixel);
                    // The child's rectangle is shifted by the parent's offset into the parent's
                    // enclosing frame; a parent at (50, 20) and a child at (5, 8) give (55, 28).
                    int x = parentPattern.OriginalRectangle.X + patRect.X;
                    int y = parentPattern.OriginalRectangle.Y + patRect.Y;
                    Rectangle rect = new Rectangle(x, y, patRect.Width, patRect.Height);
                    // Each child gets background 255, whatever the parent's Background, and takes
                    // ownership of bmp, which its Dispose releases.
                    InputPattern pat = new InputPattern(bmp, 255, rect);
                    childrenList.Add(pat);
                    g.Dispose();
                }
            }

            return childrenList;
        }

        public static Bitmap Contuor(Bitmap original)
        {
            // The result is always a new bitmap, a conversion or a clone, so the caller's image is
            // not changed.
            Bitmap bitmap = null;
            if (!IsGrayscale(original))
            {
                bitmap = ColorToIndexedGrayscale(original);
            }
            else
            {
                bitmap = (Bitmap)original.Clone();
            }
            BitmapData srcData = bitmap.LockBits(new Rectangle(0, 0,
                bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite,
                bitmap.PixelFormat);
            IntPtr src = srcData.Scan0;
            int byteSize = Math.Abs(srcData.Stride) * bitmap.Height;
            byte[] srcBuffer = new byte[byteSize];
            byte[] dstBuffer = new byte[byteSize];
            Marshal.Copy(src, srcBuffer, 0, byteSize);
            // Tests read srcBuffer and writes go to dstBuffer, so pixels turned white earlier in
            // the pass do not change the test for their neighbors.
            Marshal.Copy(src, dstBuffer, 0, byteSize);
            //the following lines only handle matrix size equal or bigger than 3x3
            for (int h = 1; h < (bitmap.Height - 1); h++)
            {
                for (int w = 1; w < (bitmap.Width - 1); w++)
                {
                    // An interior pixel whose whole 3 by 3 neighborhood holds no 0xFF is set to
                    // white, so solid regions are hollowed out and only pixels that touch white
                    // keep their value.
                    if (srcBuffer[((h - 1) * srcData.Stride) + (w - 1)] != 0xFF
                        && srcBuffer[((h - 1) * srcData.Stride) + (w)] != 0xFF
                        && srcBuffer[((h - 1) * srcData.Stride) + (w + 1)] != 0xFF
                        && srcBuffer[((h) * srcData.Stride) + (w - 1)] != 0xFF
                        && srcBuffer[((h) * srcData.Stride) + (w)] != 0xFF
                        && srcBuffer[((h) * srcData.Stride) + (w + 1)] != 0xFF
                        && srcBuffer[((h + 1) * srcData.Stride) + (w - 1)] != 0xFF
                        && srcBuffer[((h + 1) * srcData.Stride) + (w)] != 0xFF
                        && srcBuffer[((h + 1) * srcData.Stride) + (w + 1)] != 0xFF)
                    {
                        dstBuffer[(h * srcData.Stride) + w] = 0xFF;
                    }
                }
            }

            // Column 0 pixels are tested on the 2 by 3 block that exists, made of columns 0 and 1.
            for (int h = 1; h < (bitmap.Height - 1); h++)
            {
                if (srcBuffer[((h - 1) * srcData.Stride) + 0] != 0xFF
                    && srcBuffer[((h - 1) * srcData.Stride) + (1)] != 0xFF
                    && srcBuffer[((h) * srcData.Stride) + 0] != 0xFF
                    && srcBuffer[((h) * srcData.Stride) + (1)] != 0xFF
                    && srcBuffer[((h + 1) * srcData.Stride) + 0] != 0xFF
                    && srcBuffer[((h + 1) * srcData.Stride) + (1)] != 0xFF)
                {
                    dstBuffer[(h * srcData.Stride) + 0] = 0xFF;
                }
            }

            // Row 0 uses its 3 by 2 block made of rows 0 and 1; the corners, the last row and the
            // last column are never changed.
            for (int w = 1; w < (bitmap.Width - 1); w++)
            {
                if (srcBuffer[((0) * srcData.Stride) + (w - 1)] != 0xFF
                    && srcBuffer[((0) * srcData.Stride) + (w)] != 0xFF
                    && srcBuffer[((0) * srcData.Stride) + (w + 1)] != 0xFF
                    && srcBuffer[((1) * srcData.Stride) + (w - 1)] != 0xFF
                    && srcBuffer[((1) * srcData.Stride) + (w)] != 0xFF
                    && srcBuffer[((1) * srcData.Stride) + (w + 1)] != 0xFF)
                {
                    dstBuffer[w] = 0xFF;
                }
            }
            // The result goes back into the locked bits of the new bitmap before they are
            // unlocked.
            Marshal.Copy(dstBuffer, 0, src, byteSize);
            bitmap.UnlockBits(srcData);

            return bitmap;
        }
    }
}
