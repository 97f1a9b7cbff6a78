using System.IO;
using Xunit;
using UPUnipenLib.FileFormat;

public class SmokeTests
{
    [Fact]
    public void Reads()
    {
        var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "upsmoke")).FullName;
        var f = Path.Combine(dir, "a.dat");
        File.WriteAllText(f, ".COORD X Y T\n.HIERARCHY PAGE WORD CHARACTER\n.X_DIM 100\n.SEGMENT CHARACTER 0 OK \"a\"\n.PEN_DOWN\n10 10 0\n20 30 1\n");
        var ds = new UPDataSet();
        Assert.True(ds.FillDataSetFromFile(f));
        Assert.Equal(3, ds.m_coord.NrOfCoords);
        Assert.Single(ds.Datalayouts[0].UpUnipens);
        var ub = new UPUnipenLib.UnipenBitmap(ds.Datalayouts[0].UpUnipens[0]);
        var b = ub.GetBitmap(2, new System.Drawing.Size(32, 32), true);
        Assert.Equal(System.Drawing.Imaging.PixelFormat.Format8bppIndexed, b.PixelFormat);
    }
}
