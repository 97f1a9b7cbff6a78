using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Temporary UNIPEN files for the tests, and a closer for the library's message boxes.</summary>
static class TestData
{
    public static string NewDir()
    {
        string dir = Path.Combine(Path.GetTempPath(), "uptests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    public static string Write(string dir, string name, params string[] lines)
    {
        string path = Path.Combine(dir, name);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllLines(path, lines);
        return path;
    }

    /// <summary>Runs call while a timer closes every form it opens, such as a MessageBox, on any thread.</summary>
    public static T ClosingDialogs<T>(Func<T> call)
    {
        using (new System.Threading.Timer(state =>
        {
            try
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                    f.BeginInvoke(new Action(f.Close));
            }
            catch (Exception)
            {
                // A form closed while the list was read; the next tick tries again.
            }
        }, null, 100, 100))
        {
            return call();
        }
    }
}
