/*
 * Reads one-sample files with the UPUnipenLib reader and checks how UnipenBitmap draws them. The
 * tests cover a scaled 8bpp bitmap and its bytes, and the preview Image with its margin and
 * flipped Y. They also cover the Pie and Uppen options, and centring that keeps the aspect ratio.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Xunit;
using UPUnipenLib;
using UPUnipenLib.FileFormat;

/// <summary>A sample drawn as a preview, as a scaled bitmap and as bytes.</summary>
public class UnipenBitmapTests
{
    static UPUnipen Sample(params string[] lines)
    {
        string path = TestData.Write(TestData.NewDir(), "s.dat", lines);
        UPDataSet ds = new UPDataSet();
        Assert.True(TestData.ClosingDialogs(() => ds.FillDataSetFromFile(path)));
        return ds.Datalayouts[0].UpUnipens[0];
    }

    // An L: down the left side, then along the bottom (file Y grows upward).
    static UPUnipen L()
    {
        // The box runs x 10 to 40 and y 10 to 50, 30 wide and 40 tall.
        return Sample(".SEGMENT CHARACTER 0 OK \"L\"", ".PEN_DOWN", "10 50", "10 10", "40 10");
    }

    [Fact]
    public void GrayscaleBitmapAndItsBytes()
    {
        UnipenBitmap ub = new UnipenBitmap(L());

        Bitmap b = ub.GetBitmap(2, new Size(32, 32), true);

        Assert.Equal(new Size(32, 32), b.Size);
        Assert.Equal(PixelFormat.Format8bppIndexed, b.PixelFormat);
        byte[] bytes = ub.ConvertGrayscaleBitmaptoBytes(b);
        // 32 x 32 pixels at one byte each give 1024 bytes.
        Assert.Equal(1024, bytes.Length);
        Assert.Equal(255, bytes[0]);
        Assert.Contains(bytes, v => v < 128);
    }

    [Fact]
    public void PreviewIsTheBoxWithAMarginAndFlippedY()
    {
        Color first = Color.FromName(Enum.GetNames(typeof(KnownColor)).First(n => n.StartsWith("D")));
        UnipenBitmap ub = new UnipenBitmap(L(), 2);

        Bitmap image = ub.Image;

        // The L's box, 30 by 40, gets 10 extra on each side. Image y is 10 + (50 - file y), so the
        // bottom stroke at file y 10 is row 50, and (25, 10) maps to the empty file point (25,
        // 50).
        Assert.Equal(new Size(20 + 30, 20 + 40), image.Size);
        Assert.Equal(first.ToArgb(), image.GetPixel(25, 50).ToArgb());
        Assert.Equal(first.ToArgb(), image.GetPixel(10, 30).ToArgb());
        Assert.Equal(0, image.GetPixel(25, 10).A);
        // A sample with no points has no preview.
        Assert.Null(new UnipenBitmap(new UPUnipen()).Image);
    }

    [Fact]
    public void PieAndUppenChangeWhatIsDrawn()
    {
        UnipenBitmap ub = new UnipenBitmap(L(), 4);
        ub.Drawtype = DrawType.Pie;
        Bitmap pie = ub.Image;
        Assert.Equal(0, pie.GetPixel(25, 50).A);
        // With Pie the middle of the bottom stroke is blank, but its end point, file (40, 10), is
        // drawn.
        Assert.NotEqual(0, pie.GetPixel(40, 50).A);

        UPUnipen withUp = Sample(".SEGMENT CHARACTER 0-1 OK \"i\"",
            ".PEN_DOWN", "10 10", "10 40", ".PEN_UP", "30 10", "30 40");
        UnipenBitmap up = new UnipenBitmap(withUp, 4);
        // (30, 40) lies on the pen-up stroke, which is drawn only once Uppen is set.
        Assert.Equal(0, up.Image.GetPixel(30, 40).A);
        up.Uppen = true;
        Assert.NotEqual(0, up.Image.GetPixel(30, 40).A);
    }

    [Fact]
    public void ScaledBitmapKeepsAspectRatioAndIsCentred()
    {
        // A closed 200 by 100 rectangle, twice as wide as it is tall.
        UPUnipen wide = Sample(".SEGMENT CHARACTER 0 OK \"-\"", ".PEN_DOWN", "100 100", "300 100", "300 200", "100 200", "100 100");

        Bitmap b = new UnipenBitmap(wide).GetBitmap(2, new Size(64, 64), false);

        var dark = (from x in Enumerable.Range(0, 64) from y in Enumerable.Range(0, 64)
                    where b.GetPixel(x, y).R < 128 select new Point(x, y)).ToList();
        int left = dark.Min(p => p.X), right = dark.Max(p => p.X);
        int top = dark.Min(p => p.Y), bottom = dark.Max(p => p.Y);
        Assert.InRange(right - left, 56, 63);
        Assert.InRange(bottom - top, (right - left) / 2 - 3, (right - left) / 2 + 3);
        // The dark span nearly fills the width, its height is about half that, and a top plus
        // bottom near 64 puts it in the vertical middle.
        Assert.InRange(top + bottom, 62, 66);
    }
}
