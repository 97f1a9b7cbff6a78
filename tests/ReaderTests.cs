/*
 * Feeds temporary UNIPEN files to the two readers, UPUnipenLib.FileFormat.UPDataSet and
 * UPDatabase.FileFormat.UPDataSet, and checks the data set each one fills. Theories take the
 * reader's name and hold the data set as dynamic, so one set of assertions runs against both
 * classes. Every read goes through ClosingDialogs, so a message box cannot stall the run.
 */
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xunit;
using UPUnipenLib.FileFormat;

/// <summary>Both readers turn a UNIPEN file and its includes into a data set.</summary>
public class ReaderTests
{
    /// <summary>
    /// The two classes share member names, so dynamic lets them be used the same way.
    /// </summary>
    static dynamic NewDataSet(string reader)
    {
        if (reader == "UPUnipenLib")
            return new UPDataSet();
        return new UPDatabase.FileFormat.UPDataSet();
    }

    static bool Read(dynamic ds, string path)
    {
        return TestData.ClosingDialogs(() => (bool)ds.FillDataSetFromFile(path));
    }

    [Fact]
    public void ReadsHeaderSegmentsAndStrokesIntoSamples()
    {
        // Continuation lines add to the block before them: T joins .COORD and CHARACTER joins
        // .HIERARCHY. The first segment has no quality word, and a comment sits between two
        // strokes of i.
        string path = TestData.Write(TestData.NewDir(), "hi.dat",
            ".COORD X Y", "T", ".HIERARCHY", "PAGE WORD", "CHARACTER", ".X_POINTS_PER_INCH 1000", ".X_DIM 4000",
            ".SEGMENT CHARACTER 0 \"h\"", ".SEGMENT CHARACTER 1-2 OK \"i\"",
            ".PEN_DOWN", "10 40 0", "10 10 1", "25 25 2", "25 10 3",
            ".PEN_DOWN", "40 10 4", "40 25 5",
            ".COMMENT the dot of the i",
            ".PEN_DOWN", "40 32 6", "40 33 7");
        UPDataSet ds = new UPDataSet();

        Assert.True(Read(ds, path));

        // X, Y and T make three coordinates; -1 marks that Z is absent.
        Assert.Equal(3, ds.m_coord.NrOfCoords);
        Assert.Equal(1, ds.m_coord.has_t);
        Assert.Equal(-1, ds.m_coord.has_z);
        Assert.Equal(new[] { "PAGE", "WORD", "CHARACTER" }, ds.m_hierachy.hieachies);
        Assert.Equal(3, ds.m_hierachy.nrOfHierachies);
        Assert.Equal("", ds.m_Segments[0].QualityLevel);
        UPSEGMENT i = ds.m_Segments[1];
        Assert.Equal("CHARACTER", i.Hierachy);
        Assert.Equal("\"i\"", i.Label);
        Assert.Equal(new[] { 1, 2 }, i.ComponentValues.Select(c => c.ComponentID));
        Assert.Equal(1000, ds.Unitsystem.DpiX);
        UPDataLayout layout = Assert.Single(ds.Datalayouts);
        Assert.Equal(4000, layout.X_Dim);

        Assert.Equal(new[] { "\"h\"", "\"i\"" }, layout.UpUnipens.Select(u => u.Label));
        UPUnipen h = layout.UpUnipens[0];
        // Top takes the smallest X and Y of the points and Bottom the largest: x runs 10 to 25 and
        // y 10 to 40.
        Assert.Equal(4, Assert.Single(h.PenTrajectories).Points.Count);
        Assert.Equal(new System.Drawing.Point(10, 10), h.Top);
        Assert.Equal(new System.Drawing.Point(25, 40), h.Bottom);
        UPUnipen iSample = layout.UpUnipens[1];
        // The comment block between strokes 1 and 2 does not break the i sample; each stroke keeps
        // its two points.
        Assert.Equal(new[] { 2, 2 }, iSample.PenTrajectories.Select(t => t.Points.Count));
        Assert.Equal(new System.Drawing.Point(40, 10), iSample.Top);
        Assert.Equal(new System.Drawing.Point(40, 33), iSample.Bottom);
    }

    /// <summary>
    /// Delineations list components as single values, ranges or comma lists, and a point can follow
    /// a colon. Results read component:start:end, with start 0 and end -1 when no point is given.
    /// In a range the start point belongs to the first component and the end point to the last, so
    /// 2:1-4:3 gives 2:1:-1 3:0:-1 4:0:3.
    /// </summary>
    [Theory]
    [InlineData("3", "3:0:-1")]
    [InlineData("3:5", "3:5:-1")]
    [InlineData("2-4", "2:0:-1 3:0:-1 4:0:-1")]
    [InlineData("2:1-4:3", "2:1:-1 3:0:-1 4:0:3")]
    [InlineData("2:1-4", "2:1:-1 3:0:-1 4:0:-1")]
    [InlineData("2-4:3", "2:0:-1 3:0:-1 4:0:3")]
    [InlineData("1,3", "1:0:-1 3:0:-1")]
    public void SegmentDelineationGivesComponents(string delineation, string expected)
    {
        string path = TestData.Write(TestData.NewDir(), "s.dat", ".SEGMENT CHARACTER " + delineation + " OK \"x\"");
        UPDataSet ds = new UPDataSet();

        Assert.True(Read(ds, path));

        UPSEGMENT segment = Assert.Single(ds.m_Segments);
        Assert.Equal(delineation, segment.Delineation);
        Assert.Equal(expected, string.Join(" ", segment.ComponentValues.Select(c => c.ComponentID + ":" + c.startpoint + ":" + c.endpoint)));
    }

    [Theory]
    [InlineData("UPUnipenLib")]
    [InlineData("UPDatabase")]
    public void ReadsUnitsLayoutsAndStartBoxes(string reader)
    {
        // .START_BOX, written with a trailing space, falls between the first and second strokes.
        string path = TestData.Write(TestData.NewDir(), "box.dat",
            ".X_POINTS_PER_INCH 1000", ".Y_POINTS_PER_INCH 500", ".POINTS_PER_SECOND 100.5",
            ".X_DIM 4000", ".Y_DIM 3000", ".H_LINE 0 46 92", ".V_LINE 0 120",
            ".SEGMENT CHARACTER 0 OK \"a\"", ".SEGMENT CHARACTER 1 OK \"b\"", ".SEGMENT CHARACTER 2 OK \"c\"",
            ".PEN_DOWN", "1 1", "2 2",
            ".START_BOX ",
            ".PEN_DOWN", "3 3", "4 4",
            ".PEN_DOWN", "5 5", "6 6");
        dynamic ds = NewDataSet(reader);
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE uses a comma decimal separator; the thread default is set too, so code on other
        // threads sees the same culture.
        CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("de-DE");
        try
        {
            // A comma decimal separator in the current culture does not change how the file's
            // dot decimals are read.
            Assert.True(Read(ds, path));
        }
        finally
        {
            // Restored so later tests, which run one after another in this assembly, keep the
            // original culture.
            CultureInfo.CurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = null;
        }

        Assert.Equal(1000.0, (double)ds.Unitsystem.DpiX);
        Assert.Equal(500.0, (double)ds.Unitsystem.DpiY);
        Assert.Equal(100.5, (double)ds.Unitsystem.DpSecond);
        Assert.Equal(1, (int)ds.Datalayouts.Count);
        dynamic layout = ds.Datalayouts[0];
        Assert.Equal(4000, (int)layout.X_Dim);
        Assert.Equal(3000, (int)layout.Y_Dim);
        Assert.Equal(new[] { 0, 46, 92 }, (System.Collections.Generic.List<int>)layout.H_Line);
        Assert.Equal(new[] { 0, 120 }, (System.Collections.Generic.List<int>)layout.V_Line);
        var samples = ((System.Collections.Generic.List<UPUnipen>)layout.UpUnipens)
            .Select(u => u.Label + u.StartBoxID + u.UnipenID);
        // Each entry is label, start box and sample number. a is sample 0 of box 0; after
        // .START_BOX the numbering restarts, giving b sample 0 and c sample 1 of box 1.
        Assert.Equal(new[] { "\"a\"00", "\"b\"10", "\"c\"11" }, samples);
    }

    [Theory]
    [InlineData("UPUnipenLib")]
    [InlineData("UPDatabase")]
    public void PenBlockWithoutPointsUsesNoComponentNumber(string reader)
    {
        string path = TestData.Write(TestData.NewDir(), "up.dat",
            ".SEGMENT CHARACTER 0 OK \"a\"", ".SEGMENT CHARACTER 1 OK \"b\"",
            ".PEN_UP", ".PEN_DOWN", "10 10", "10 20",
            ".PEN_UP", ".PEN_DOWN", "20 10", "20 20");
        dynamic ds = NewDataSet(reader);

        Assert.True(Read(ds, path));

        var samples = ((System.Collections.Generic.List<UPUnipen>)ds.Datalayouts[0].UpUnipens);
        Assert.Equal(new[] { "\"a\"", "\"b\"" }, samples.Select(u => u.Label));
        Assert.All(samples, u => Assert.Equal(2, Assert.Single(u.PenTrajectories).Points.Count));
        // Every .PEN_DOWN follows a pointless .PEN_UP; sample b, component 1, still gets the
        // stroke at x 20, so those empty blocks took no component numbers.
        Assert.Equal(20, samples[1].Top.X);
    }

    [Theory]
    [InlineData("UPUnipenLib")]
    [InlineData("UPDatabase")]
    public void MissingIncludeFileFailsTheRead(string reader)
    {
        string path = TestData.Write(TestData.NewDir(), "main.dat",
            ".INCLUDE nothere.inc", ".SEGMENT CHARACTER 0 OK \"a\"", ".PEN_DOWN", "1 1", "2 2");

        // A missing include file makes the whole read return false.
        Assert.False(Read(NewDataSet(reader), path));
    }

    [Theory]
    [InlineData("UPUnipenLib")]
    [InlineData("UPDatabase")]
    public async Task IncludesComeFromTheInitialDirectoryAndAreReadOnce(string reader)
    {
        string dir = TestData.NewDir();
        TestData.Write(dir, "MyData/data/x.dat", ".INCLUDE head.inc", ".SEGMENT CHARACTER 0 OK \"x\"", ".PEN_DOWN", "1 1", "2 2");
        // head.inc includes units.inc, which includes head.inc and itself, so the includes form a
        // loop.
        TestData.Write(dir, "MyData/include/head.inc", ".COORD X Y", ".HIERARCHY CHARACTER", ".INCLUDE units.inc");
        TestData.Write(dir, "MyData/include/units.inc", ".X_POINTS_PER_INCH 300", ".INCLUDE head.inc", ".INCLUDE units.inc");
        dynamic ds = NewDataSet(reader);
        // The includes sit in MyData/include, while the data file is under MyData\data, which the
        // reader matches by this name.
        ds.InitialDirectory = "MyData";

        // The path is joined with backslashes, as the reader matches "<initial directory>\data".
        Task<bool> read = Task.Run(() => (bool)Read(ds, dir + "\\MyData\\data\\x.dat"));

        // The read must end before a 20-second delay, so a reader stuck in the include loop fails
        // the test instead of hanging it.
        Assert.Same(read, await Task.WhenAny(read, Task.Delay(20000)));
        Assert.True(await read);
        Assert.Equal(300.0, (double)ds.Unitsystem.DpiX);
        // A single CHARACTER entry shows head.inc was applied once despite being included again.
        Assert.Equal(new[] { "CHARACTER" }, (System.Collections.Generic.List<string>)ds.m_hierachy.hieachies);
    }

    [Theory]
    [InlineData("UPUnipenLib")]
    [InlineData("UPDatabase")]
    public void AppliesTheLastBlockOfEveryFileOnce(string reader)
    {
        // xy.dat ends with a stroke block, inc.dat has one stroke for a 0-1 segment, and ab.dat
        // puts its segments after the strokes, so each file's last block differs.
        string dir = TestData.NewDir();
        string xy = TestData.Write(dir, "xy.dat",
            ".SEGMENT CHARACTER 0 OK \"x\"", ".SEGMENT CHARACTER 2 OK \"y\"",
            ".PEN_DOWN", "10 10", "20 30", ".PEN_DOWN", "15 15", "25 35", ".PEN_DOWN", "30 30", "40 50");
        TestData.Write(dir, "head.inc", ".COORD X Y", ".HIERARCHY CHARACTER", ".X_POINTS_PER_INCH 300");
        string inc = TestData.Write(dir, "inc.dat",
            ".INCLUDE head.inc", ".SEGMENT CHARACTER 0-1 OK \"w\"", ".PEN_DOWN", "10 10", "20 30");
        string segmentsLast = TestData.Write(dir, "ab.dat",
            ".INCLUDE head.inc", ".PEN_DOWN", "10 10", "20 30", ".PEN_UP",
            ".SEGMENT CHARACTER 0 OK \"a\"", ".SEGMENT CHARACTER 1 OK \"b\"");
        dynamic withoutInclude = NewDataSet(reader);
        dynamic withInclude = NewDataSet(reader);
        dynamic withSegmentsLast = NewDataSet(reader);

        Assert.True(Read(withoutInclude, xy));
        Assert.True(Read(withInclude, inc));
        Assert.True(Read(withSegmentsLast, segmentsLast));

        var samples = (System.Collections.Generic.List<UPUnipen>)withoutInclude.Datalayouts[0].UpUnipens;
        Assert.Equal(new[] { "\"x\"", "\"y\"" }, samples.Select(u => u.Label));
        // x takes component 0 and y component 2, the last stroke; the middle stroke belongs to
        // neither.
        Assert.Equal(new[] { 1, 1 }, samples.Select(u => u.PenTrajectories.Count));
        Assert.Equal(300.0, (double)withInclude.Unitsystem.DpiX);
        // One hierarchy level shows the included header was not applied twice.
        Assert.Equal(1, (int)withInclude.m_hierachy.nrOfHierachies);
        var w = Assert.Single((System.Collections.Generic.List<UPUnipen>)withInclude.Datalayouts[0].UpUnipens);
        // Only one stroke exists, so the 0-1 segment gets just that one.
        Assert.Single(w.PenTrajectories);
        var segments = (System.Collections.Generic.List<UPSEGMENT>)withSegmentsLast.m_Segments;
        // Both segments are read even though the final .SEGMENT is the file's last block, and the
        // included header still applies.
        Assert.Equal(new[] { "\"a\"", "\"b\"" }, segments.Select(s => s.Label));
        Assert.Equal(300.0, (double)withSegmentsLast.Unitsystem.DpiX);
        Assert.Equal(2, (int)withSegmentsLast.m_coord.NrOfCoords);
    }
}
