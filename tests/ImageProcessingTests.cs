/*
 * Exercises the ImageProcessing helpers and InputPattern on small 8bpp gray bitmaps built from
 * row-major bytes. Gray paints a white image with black blocks, and At reads one pixel back
 * through the byte conversion. A found rectangle is one pixel narrower and shorter than its
 * painted block, because its width and height count from the first dark index to the last.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Xunit;
using UPImage;

/// <summary>Image processing on 8bpp gray images, and pattern search.</summary>
public class ImageProcessingTests
{
    /// <summary>A white gray image with black (0) blocks given as x, y, width, height.</summary>
    static Bitmap Gray(int width, int height, params Rectangle[] blocks)
    {
        // One byte per pixel with no row padding; ByteDataToBitmap is left to fit it into the
        // bitmap's padded rows.
        byte[] data = Enumerable.Repeat((byte)255, width * height).ToArray();
        foreach (Rectangle r in blocks)
            for (int y = r.Top; y < r.Bottom; y++)
                for (int x = r.Left; x < r.Right; x++)
                    data[y * width + x] = 0;
        return ImageProcessing.ByteDataToBitmap(data, new Size(width, height));
    }

    static byte At(Bitmap gray, int x, int y)
    {
        return ImageProcessing.ConvertGrayscaleBitmaptoBytes(gray)[y * gray.Width + x];
    }

    [Fact]
    public void ColorToIndexedGrayscaleWeightsRedGreenAndBlue()
    {
        Bitmap rgb = new Bitmap(4, 1, PixelFormat.Format24bppRgb);
        rgb.SetPixel(0, 0, Color.FromArgb(255, 0, 0));
        rgb.SetPixel(1, 0, Color.FromArgb(0, 255, 0));
        rgb.SetPixel(2, 0, Color.FromArgb(0, 0, 255));
        rgb.SetPixel(3, 0, Color.FromArgb(100, 100, 100));
        Bitmap argb = new Bitmap(2, 1, PixelFormat.Format32bppArgb);
        argb.SetPixel(0, 0, Color.FromArgb(255, 255, 0, 0));
        argb.SetPixel(1, 0, Color.FromArgb(0, 255, 255, 255));

        Bitmap gray = ImageProcessing.ColorToIndexedGrayscale(rgb);
        Bitmap grayFromArgb = ImageProcessing.ColorToIndexedGrayscale(argb);

        // Each pure channel gives its own level (red 76, green 149, blue 29), summing to 254,
        // while a neutral 100 keeps its value.
        Assert.Equal(new byte[] { 76, 149, 29, 100 }, ImageProcessing.ConvertGrayscaleBitmaptoBytes(gray));
        // A fully transparent white pixel is expected to come out 0, not 255, so alpha changes the
        // result.
        Assert.Equal(new byte[] { 76, 0 }, ImageProcessing.ConvertGrayscaleBitmaptoBytes(grayFromArgb));
        Assert.True(ImageProcessing.IsGrayscale(gray));
        Assert.False(ImageProcessing.IsGrayscale(rgb));
        Assert.Throws<InvalidOperationException>(() => ImageProcessing.ColorToIndexedGrayscale(new Bitmap(2, 2, PixelFormat.Format16bppRgb565)));
    }

    [Fact]
    public void BytesRoundTripThroughAPaddedBitmap()
    {
        // Width 10 is not a multiple of four, so the 8bpp rows are stored with a stride of 12. The
        // round trip shows that the two padding bytes per row are dropped.
        byte[] data = Enumerable.Range(0, 30).Select(i => (byte)(i * 8)).ToArray();

        Bitmap bmp = ImageProcessing.ByteDataToBitmap(data, new Size(10, 3));

        Assert.Equal(PixelFormat.Format8bppIndexed, bmp.PixelFormat);
        Assert.Equal(data, ImageProcessing.ConvertGrayscaleBitmaptoBytes(bmp));
    }

    [Fact]
    public void BoundaryByColorSpansTheContentRows()
    {
        Bitmap img = Gray(10, 8, new Rectangle(3, 2, 4, 4));

        // The 4x4 block covers x 3 to 6 and y 2 to 5, so the expected width is 6 - 3 = 3 and the
        // height 5 - 2 = 3.
        Assert.Equal(new Rectangle(3, 2, 3, 3), ImageProcessing.RectangeBoundarybyColor(img, 255));
    }

    [Fact]
    public void PatternBoundaryStartsTopOrLeftAndFillColorClearsIt()
    {
        Bitmap img = Gray(10, 10, new Rectangle(5, 1, 3, 3), new Rectangle(0, 6, 3, 3));
        img = ImageProcessing.FillColor(img, new Rectangle(0, 0, 0, 0), 254);

        // Searching from the top finds the block starting at y 1; searching from the left finds
        // the one starting at x 0.
        Rectangle top = ImageProcessing.PatternRectangeBoundary(img, 255, 1, 1, true);
        Rectangle left = ImageProcessing.PatternRectangeBoundary(img, 255, 1, 1, false);
        Bitmap filled = ImageProcessing.FillColor(img, top, 255);

        Assert.Equal(new Rectangle(5, 1, 2, 2), top);
        Assert.Equal(new Rectangle(0, 6, 2, 2), left);
        // Once the first box is filled white, a top search moves on to the lower-left block.
        Assert.Equal(new Rectangle(0, 6, 2, 2), ImageProcessing.PatternRectangeBoundary(filled, 255, 1, 1, true));
        Assert.Equal(Rectangle.Empty, ImageProcessing.PatternRectangeBoundary(Gray(4, 4), 255, 1, 1, true));
        // The fill rectangle runs past the 10x10 image; the pixels it covers inside the image turn
        // white, while column 7, outside it, stays black.
        Bitmap edge = ImageProcessing.FillColor(Gray(10, 10, new Rectangle(0, 0, 10, 10)), new Rectangle(8, 8, 5, 5), 255);
        Assert.Equal(255, At(edge, 9, 9));
        Assert.Equal(0, At(edge, 7, 9));
    }

    [Fact]
    public void ResizeAndColorPad()
    {
        Bitmap black = new Bitmap(4, 4, PixelFormat.Format24bppRgb);

        // The 4x4 image lands at x 2 to 5 and y 1 to 4 of a 9x7 pad. The 5 extra columns split 2
        // left and 3 right, and the 3 extra rows split 1 above and 2 below.
        Bitmap padded = ImageProcessing.CreateColorPad(black, Color.Red, 5, 3);

        Assert.Equal(new Size(20, 6), ImageProcessing.ResizeBitmap(Gray(10, 3), 20, 6).Size);
        Assert.Equal(new Size(9, 7), padded.Size);
        Assert.Equal(Color.Red.ToArgb(), padded.GetPixel(1, 1).ToArgb());
        Assert.Equal(Color.Black.ToArgb(), padded.GetPixel(2, 1).ToArgb());
        Assert.Equal(Color.Black.ToArgb(), padded.GetPixel(5, 4).ToArgb());
        Assert.Equal(Color.Red.ToArgb(), padded.GetPixel(6, 5).ToArgb());
    }

    [Fact]
    public void ContourKeepsOnlyContentTouchingBackground()
    {
        // The 5x5 block spans 1 to 5; its edge pixels stay black, while (2,2) and (3,3), with only
        // black neighbours, turn white.
        Bitmap contour = ImageProcessing.Contuor(Gray(7, 7, new Rectangle(1, 1, 5, 5)));

        Assert.Equal(0, At(contour, 1, 3));
        Assert.Equal(0, At(contour, 5, 5));
        Assert.Equal(255, At(contour, 2, 2));
        Assert.Equal(255, At(contour, 3, 3));
    }

    [Fact]
    public void MarkIndexedPatternDrawsALineInTheGapBetweenPatterns()
    {
        // Blocks cover x 2 to 6 and 12 to 16; the expected line sits in column 10 over every row,
        // and the gap columns 8, 9 and 11 around it stay white.
        Bitmap marked = ImageProcessing.MarkIndexedPattern(Gray(20, 10, new Rectangle(2, 0, 5, 10), new Rectangle(12, 0, 5, 10)), 2, 255);

        Assert.All(Enumerable.Range(0, 10), y => Assert.Equal(0, At(marked, 10, y)));
        Assert.All(new[] { 1, 8, 9, 11, 18 }, x => Assert.Equal(255, At(marked, x, 5)));
    }

    [Fact]
    public void PatternBoundariesKeepRectanglesOfTheMinimumSize()
    {
        // The 1x1 dot is below the 3x3 minimum and is dropped; the 7x7 block gives 6x6.
        InputPattern pattern = new InputPattern(Gray(20, 20, new Rectangle(2, 2, 7, 7), new Rectangle(15, 15, 1, 1)), 255, new Rectangle(0, 0, 20, 20));

        pattern.GetPatternBoundaries(1, 1, true, 3, 3);

        Assert.Equal(new Rectangle(2, 2, 6, 6), Assert.Single(pattern.PatternRects));
    }

    [Fact]
    public void ChildrenPatternsAreOffsetByTheParentRectangle()
    {
        InputPattern parent = new InputPattern(Gray(20, 20, new Rectangle(2, 2, 7, 7)), 255, new Rectangle(100, 50, 20, 20));

        InputPattern child = Assert.Single(ImageProcessing.GetChildrenPatterns(parent, 1, 1, true, 3, 3));

        Assert.Equal(new Rectangle(102, 52, 6, 6), child.OriginalRectangle);
        Assert.Equal(new Size(6, 6), child.OriginalBmp.Size);
        // With a 50x50 minimum no rectangle is left, and null is returned rather than an empty
        // list.
        Assert.Null(ImageProcessing.GetChildrenPatterns(parent, 1, 1, true, 50, 50));
    }

    [Fact]
    public void ChildBoundariesAreDrawnOneBoxPerRectangle()
    {
        // Box colours follow the KnownColor names starting with D, in enum order, one per
        // rectangle.
        Color[] colors = Enum.GetNames(typeof(KnownColor)).Where(n => n.StartsWith("D")).Select(Color.FromName).ToArray();
        InputPattern pattern = new InputPattern(Gray(20, 20, new Rectangle(2, 2, 4, 4), new Rectangle(12, 12, 4, 4)), 255, new Rectangle(0, 0, 20, 20));
        pattern.GetPatternBoundaries(1, 1, true, 2, 2);

        Bitmap drawn = pattern.DrawChildPatternBoundaries(null);

        Assert.Equal(2, pattern.PatternRects.Count);
        Assert.Equal(colors[0].ToArgb(), drawn.GetPixel(2, 2).ToArgb());
        Assert.Equal(colors[1].ToArgb(), drawn.GetPixel(12, 12).ToArgb());
        Assert.Equal(Color.White.ToArgb(), drawn.GetPixel(9, 9).ToArgb());
    }
}
