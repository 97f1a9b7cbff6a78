/*
 * Command-line example that takes a folder, a hierarchy level and an output folder. It scans the
 * folder twice with separate UPFolder objects. The first scan uses FillFolderTree, and the
 * recursive Print writes that tree out. The second uses GetImageData to gather every sample of the
 * level drawn at 64 by 64, and each sample is then saved as a PNG.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using UPDatabase.Data;

namespace UPExample
{
    /// <summary>
    /// Scans a folder of UNIPEN files, prints its tree, and writes every sample of one hierarchy
    /// level as a PNG. Usage: Example FOLDER LEVEL OUTPUT_FOLDER
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("usage: Example FOLDER LEVEL OUTPUT_FOLDER   (e.g. example/data/UnipenData/data CHARACTER out)");
                return 1;
            }

            UPFolder tree = new UPFolder();
            // Cleared before each scan; the tests show that a UPFolder left at its default scans
            // no subfolders and lists no files.
            tree.IsDataStop = false;
            tree.FillFolderTree(args[0]);
            Print(tree, "");

            List<ImageData> images = new List<ImageData>();
            UPFolder scan = new UPFolder();
            scan.IsDataStop = false;
            scan.GetImageData(args[0], args[1], images, new Size(64, 64), 2, false, false);

            Directory.CreateDirectory(args[2]);
            for (int i = 0; i < images.Count; i++)
            {
                // The index keeps samples with the same label apart: label "a" at index 3 becomes
                // a_3.png.
                string name = string.Format("{0}_{1}.png", images[i].Label.Trim('"'), i);
                images[i].Image.Save(Path.Combine(args[2], name), ImageFormat.Png);
            }
            Console.WriteLine("wrote {0} images of level {1} to {2}", images.Count, args[1], args[2]);
            return 0;
        }

        private static void Print(UPFolder folder, string indent)
        {
            // Each level of the recursion indents two more spaces, and a folder's files sit two
            // spaces deeper than the folder line.
            Console.WriteLine("{0}{1}/", indent, folder.SafeName);
            foreach (UPFile file in folder.Files)
            {
                Console.WriteLine("{0}  {1}", indent, file.SafeFileName);
            }
            foreach (UPFolder kid in folder.KidFolders)
            {
                Print(kid, indent + "  ");
            }
        }
    }
}
