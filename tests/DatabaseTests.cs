/*
 * Writes small UNIPEN files to temporary folders and checks three things: UPFile, the folder tree
 * that FillFolderTree builds, and the images GetImageData collects for one level. Sample has a
 * WORD segment over components 0-1, one CHARACTER segment per component, and two strokes.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Xunit;
using UPDatabase.Data;

/// <summary>One file, a scanned folder tree, and the images of one level in a tree.</summary>
public class DatabaseTests
{
    /// <summary>
    /// The labels "a" and "?" let the letter-and-digit filter in
    /// ImageDataHoldsEverySampleOfTheLevel be told apart.
    /// </summary>
    static readonly string[] Sample =
    {
        ".COORD X Y", ".HIERARCHY WORD CHARACTER",
        ".SEGMENT WORD 0-1 OK \"ab\"", ".SEGMENT CHARACTER 0 OK \"a\"", ".SEGMENT CHARACTER 1 OK \"?\"",
        ".PEN_DOWN", "10 10", "20 30", ".PEN_DOWN", "30 10", "40 30"
    };

    [Fact]
    public void FileTellsWhetherItHoldsSamplesAndFillsItsDataSet()
    {
        string dir = TestData.NewDir();
        TestData.Write(dir, "a.dat", Sample);
        TestData.Write(dir, "notes.txt", "Plain text. Nothing to draw.");
        UPFolder folder = new UPFolder("dir", dir);
        UPFile unipen = new UPFile("a.dat", folder);

        Assert.False(unipen.IsDataEmply);
        Assert.True(new UPFile("notes.txt", folder).IsDataEmply);
        Assert.True(unipen.FillupDataSet());
        // Three samples, one for each .SEGMENT line, the WORD segment included.
        Assert.Equal(3, unipen.Dataset.Datalayouts[0].UpUnipens.Count);
    }

    [Fact]
    public void FolderTreeKeepsFoldersWithSamplesUnderTheirOwnParent()
    {
        string dir = TestData.NewDir();
        TestData.Write(dir, "single.dat", ".COORD X Y", ".HIERARCHY CHARACTER", ".SEGMENT CHARACTER 0 OK \"z\"", ".PEN_DOWN", "10 10", "20 30");
        TestData.Write(dir, "set1/a.dat", Sample);
        TestData.Write(dir, "set1/inner/a.dat", Sample);
        TestData.Write(dir, "set2/a.dat", Sample);
        TestData.Write(dir, "set2/empty/readme.txt", "Plain text. Nothing to draw.");
        TestData.Write(dir, "notes/readme.txt", "Plain text. Nothing to draw.");
        UPFolder root = new UPFolder { IsDataStop = false };

        // Wrapped so any message box raised while the plain-text files are looked at is closed
        // instead of blocking the test.
        TestData.ClosingDialogs(() => { root.FillFolderTree(dir); return 0; });

        Assert.Equal("single.dat", Assert.Single(root.Files).SafeFileName);
        // The notes folder, holding only a text file, is left out; set2 is kept for its a.dat
        // while its empty subfolder is dropped.
        Assert.Equal(new[] { "set1", "set2" }, root.KidFolders.Select(f => f.SafeName).OrderBy(n => n));
        Assert.All(root.KidFolders, f => Assert.Equal("a.dat", Assert.Single(f.Files).SafeFileName));
        Assert.Empty(root.KidFolders.Single(f => f.SafeName == "set2").KidFolders);
        UPFolder inner = Assert.Single(root.KidFolders.Single(f => f.SafeName == "set1").KidFolders);
        // DirectoryInfo normalises the path so it compares equal to the one built by Path.Combine.
        Assert.Equal(Path.Combine(dir, "set1", "inner"), new DirectoryInfo(inner.FullName).FullName);
        Assert.Equal("a.dat", Assert.Single(inner.Files).SafeFileName);
    }

    [Fact]
    public void StoppedFolderScansNoSubfolders()
    {
        string dir = TestData.NewDir();
        TestData.Write(dir, "set1/a.dat", Sample);
        UPFolder root = new UPFolder();

        root.FillFolderTree(dir);

        // IsDataStop keeps its default here, so even set1/a.dat is not found.
        Assert.Empty(root.KidFolders);
        Assert.Empty(root.Files);
    }

    [Fact]
    public void ImageDataHoldsEverySampleOfTheLevel()
    {
        string dir = TestData.NewDir();
        TestData.Write(dir, "a.dat", Sample);
        TestData.Write(dir, "sub/deeper/a.dat", Sample);
        List<ImageData> all = new List<ImageData>();
        List<ImageData> lettersAndDigits = new List<ImageData>();

        new UPFolder { IsDataStop = false }.GetImageData(dir, "CHARACTER", all, new Size(16, 16), 1, false, false);
        new UPFolder { IsDataStop = false }.GetImageData(dir, "CHARACTER", lettersAndDigits, new Size(16, 16), 1, true, true);

        // Two files with two CHARACTER segments each give four images, since the WORD segment is
        // not of this level. The labels are sorted because the traversal order is not part of the
        // test.
        Assert.Equal(new[] { "\"?\"", "\"?\"", "\"a\"", "\"a\"" }, all.Select(d => d.Label).OrderBy(l => l));
        Assert.All(all, d => Assert.Equal(new Size(16, 16), d.Image.Size));
        Assert.Equal(new[] { "\"a\"", "\"a\"" }, lettersAndDigits.Select(d => d.Label));
    }
}
