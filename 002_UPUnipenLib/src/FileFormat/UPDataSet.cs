/*
 * Loads a UNIPEN-style text file and the files it includes into one data set made of an alphabet,
 * a lexicon, a unit system and a list of data layouts. FillDataSetFromFile reads line by line and
 * groups the lines into keyword blocks, each starting at a recognised head. It hands each finished
 * block to SetParameterFromKeyword, which routes it by name. An .INCLUDE block only queues
 * resolved paths through GetIncludeFileNames, and FillDataSetFromFile reads those files
 * afterwards, round by round. The open block, the component counter and the current layout are
 * fields that carry over between blocks and files, and nothing here resets them between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using UPUnipenLib.Common;

namespace UPUnipenLib.FileFormat
{
    public class UPDataSet : UPDataAnnotations
    {
        private string stName = "";

        /// <summary>
        /// Starts at the processor count, and the constructor copies the same value into
        /// ParallelOption.
        /// </summary>
        private int _maxDegreeOfParallelism = Environment.ProcessorCount;
        public int MaxDegreeOfParallelism
        {
            get { return _maxDegreeOfParallelism; }
            // A value of 0, or anything above the processor count, becomes -1, which
            // ParallelOptions treats as no limit. For example, with 8 processors 16 gives -1 and 4
            // gives 4.
            set
            {
                if (value == _maxDegreeOfParallelism) return;
                if (value == 0 || value > Environment.ProcessorCount)
                    _maxDegreeOfParallelism = -1;
                else
                    _maxDegreeOfParallelism = value;
                // The keyword search loops in FillDataSetFromFile run with ParallelOption, so this
                // copy is what actually limits them.
                ParallelOption.MaxDegreeOfParallelism = _maxDegreeOfParallelism;
            }
        }

        private UPAlphabet alphabet;
        private UPLexicon lexicon;
        private UPUnitSystem unitsystem;
        private List<UPDataLayout> datalayouts = null;
        private UPDataLayout curr_datalayout;
        private string initialDirectory = "";
        private string filename = null;
        private string currentopenfile = null;
        private List<string> upIncludeFiles = null;
        /// <summary>
        /// The block being collected: its head name and every non-blank line from that head up to
        /// the next recognised head.
        /// </summary>
        private UPKEYWORD keyword = null;

        /// <summary>
        /// Component counter that starts at -1, so the first pen block that carries data gets id 0.
        /// </summary>
        private int CompID = -1;
        System.Threading.Tasks.ParallelOptions parallelOption;
        public System.Threading.Tasks.ParallelOptions ParallelOption { get => parallelOption; private set => parallelOption = value; }

        public string Filename
        {
            get { return filename; }
            set
            {
                if (filename == value)
                    return;
                filename = value;
            }
        }
        public string InitialDirectory
        {
            get { return initialDirectory; }
            set { initialDirectory = value; }
        }
        public List<UPDataLayout> Datalayouts
        {
            get { return datalayouts; }
        }

        public UPUnitSystem Unitsystem
        {
            get { return unitsystem; }
            set
            {
                if (unitsystem == value)
                    return;
                unitsystem = value;
            }
        }

        public UPDataSet()
        {
            stName = "";

            alphabet = new UPAlphabet();
            lexicon = new UPLexicon();
            unitsystem = new UPUnitSystem();
            datalayouts = new List<UPDataLayout>();
            curr_datalayout = null;


            initialDirectory = "";
            upIncludeFiles = new List<string>();

            keyword = null;
            CompID = -1;
            ParallelOption = new System.Threading.Tasks.ParallelOptions();
            ParallelOption.TaskScheduler = null;
            _maxDegreeOfParallelism = Environment.ProcessorCount;
            ParallelOption.MaxDegreeOfParallelism = _maxDegreeOfParallelism;
        }
        /// <summary>
        /// Returns true when the main file ended inside a keyword block and every queued include
        /// file existed. An exception, or a missing include, shows a message box and returns false.
        /// </summary>
        public bool FillDataSetFromFile(string fname)
        {
            bool flag = false;
            try
            {
                stName = fname;
                filename = fname;
                currentopenfile = filename;
                StreamReader sr = new StreamReader(filename);
                string str;
                using (sr)
                {
                    while ((str = sr.ReadLine()) != null)
                    {
                        // Only lines on which UpCommonLib.SubStringSearch finds "." can open a
                        // block. Other lines are added to the open block without trimming.
                        if (UpCommonLib.SubStringSearch(null, str, "."))
                        {
                            // Tabs become spaces and the line is trimmed, so the head can be cut at
                            // the first space.
                            str = UpCommonLib.ReplaceSubString(str, "\t", " ").Trim();
                            var head = "";
                            if (str.Trim().IndexOf(" ") > 0)
                            {
                                head = str.Substring(0, str.IndexOf(" "));
                            }
                            else
                            { head = str; }
                            // The head is compared with each keyword name in parallel. On a match,
                            // the previous block is applied before the new one replaces it, and
                            // the loop is stopped.
                            System.Threading.Tasks.Parallel.ForEach(UpCommonLib.keyworkNames, ParallelOption, (st, loopState) =>
                            {
                                if (head.CompareTo(st) == 0)
                                {
                                    if (keyword != null && keyword.keyName != "")
                                    {
                                        SetParameterFromKeyword(keyword);
                                    }
                                    keyword = new UPKEYWORD();
                                    keyword.keyName = head;
                                    loopState.Stop();
                                }
                            });
                        }
                        // Lines before the first recognised head have no block and are dropped.
                        // The head line itself becomes the first entry of its block.
                        if (keyword != null && keyword.keyName != "")
                        {
                            if (!string.IsNullOrWhiteSpace(str))
                            { keyword.content_list.Add(str); }
                        }
                    }
                }
                // The last block has no following head to trigger it, so it is applied here,
                // once: the field is cleared so the first include's first head does not repeat it.
                if (keyword != null && keyword.keyName != "")
                {
                    SetParameterFromKeyword(keyword);
                    keyword = null;
                    flag = true;
                }

                // Include files may add more include files, so the list is snapshotted and cleared
                // each round until no new names appear. A file already read is skipped, so files
                // that include each other, or themselves, are read once.
                HashSet<string> readFiles = new HashSet<string> { new FileInfo(filename).FullName };
                while (upIncludeFiles.Count > 0)
                {
                    string[] temp = new string[upIncludeFiles.Count];
                    upIncludeFiles.CopyTo(temp);
                    upIncludeFiles.Clear();
                    foreach (string str2 in temp)
                    {
                        // FullName makes relative and absolute spellings of one path compare
                        // equal.
                        if (!readFiles.Add(new FileInfo(str2).FullName))
                        {
                            continue;
                        }
                        // currentopenfile tells GetIncludeFileNames which file's folder the nested
                        // include paths start from.
                        currentopenfile = str2;
                        FileInfo fi = new FileInfo(currentopenfile);
                        if (fi.Exists)
                        {
                            sr = new StreamReader(str2);
                            using (sr)
                            {
                                while ((str = sr.ReadLine()) != null)
                                {
                                    // Unlike the main file, every line here is trimmed before the
                                    // "." check, so lines added to a block are always trimmed.
                                    str = UpCommonLib.ReplaceSubString(str, "\t", " ").Trim();
                                    if (UpCommonLib.SubStringSearch(null, str, "."))
                                    {

                                        var head = "";
                                        // As in the main file, the line is trimmed before the head
                                        // is cut at its first space.
                                        if (str.IndexOf(" ") > 0)
                                        {
                                            head = str.Substring(0, str.IndexOf(" "));
                                        }
                                        else
                                        { head = str; }
                                        System.Threading.Tasks.Parallel.ForEach(UpCommonLib.keyworkNames, ParallelOption, (st, loopState) =>
                                        {
                                            if (head.CompareTo(st) == 0)
                                            {
                                                if (keyword != null && keyword.keyName != "")
                                                {
                                                    SetParameterFromKeyword(keyword);
                                                }
                                                keyword = new UPKEYWORD();
                                                keyword.keyName = head;
                                                loopState.Stop();
                                            }
                                        });
                                    }
                                    if (keyword != null && keyword.keyName != "")
                                    {
                                        if (!string.IsNullOrWhiteSpace(str))
                                        { keyword.content_list.Add(str); }
                                    }
                                }
                                // Each include file's last block is applied when that file ends,
                                // so a block never runs on into the next file.
                                if (keyword != null && keyword.keyName != "")
                                {
                                    SetParameterFromKeyword(keyword);
                                    keyword = null;
                                }
                            }
                        }
                        else
                        {
                            // A missing file stops the whole load, and files still queued are not
                            // read.
                            MessageBox.Show(string.Format("the:{0} is not exits!", currentopenfile));
                            return false;
                        }
                    }
                }
                return flag;
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.ToString());
                return false;
            }
        }

        //解析UPUnipen中字符串对应的dataset
        private void SetParameterFromKeyword(UPKEYWORD kw)
        {
            switch(kw.keyName)
            {
                // Only queues file names; the files themselves are read after the current file has
                // been read to its end.
                case ".INCLUDE":
                    GetIncludeFileNames(keyword);
                    break;
                case ".X_DIM":
                    {
                        // Each .X_DIM starts a new layout, and later pen and parameter blocks go
                        // to it until the next .X_DIM.
                        curr_datalayout = new UPDataLayout();
                        datalayouts.Add(curr_datalayout);
                        curr_datalayout.SetDataLayoutParameter(kw);
                    }
                    break;
                case ".PEN_DOWN":
                case ".PEN_UP":
                    // A count above 1 means the head line plus at least one more non-blank line. A
                    // bare pen head uses no component id.
                    if (kw.content_list.Count > 1)
                    {
                        CompID++;
                        // Pen data seen before any .X_DIM gets a default layout, so that it is not
                        // lost.
                        if (curr_datalayout == null)
                        {
                            curr_datalayout = new UPDataLayout();
                            datalayouts.Add(curr_datalayout);
                        }
                        curr_datalayout.SetUPUnipen(kw, segments, CompID);
                    }
                    break;
                case ".DT":
                case ".START_SET":
                    break;
                default:
                    SetMandatoryDeclarations(kw);
                    SetDataDocument(kw);
                    SetDataAnnotations(kw);
                    alphabet.SetAlphabet(kw);
                    lexicon.SetLexicon(kw);
                    unitsystem.SetUPUnitSystem(kw);
                    // Unrouted blocks also reach the current layout, if one exists, as layout
                    // parameters.
                    if (curr_datalayout != null)
                    {
                        curr_datalayout.SetDataLayoutParameter(kw);
                    }
                    break;
            }
        }
        //从需要INCLude的文件描述中，得到对应的INCLUDE文件名
        private void GetIncludeFileNames(UPKEYWORD kw)
        {
            if (kw.keyName == ".INCLUDE")
            {
                string fname_path;
                foreach (string str in kw.content_list)
                {
                    fname_path = "";
                    if (UpCommonLib.SubStringSearch(null, str, ".INCLUDE"))
                    {
                        fname_path = str.Substring(str.IndexOf(".INCLUDE") + ".INCLUDE".Length).Trim();

                    }
                    else
                    {
                        fname_path = str.Trim();
                    }
                    FileInfo fi = new FileInfo(currentopenfile);
                    DirectoryInfo di = fi.Directory;
                    string currdir = "";
                    // When no initial directory is set, it defaults to "UnipenData", the folder
                    // name that the data/include rule below looks for.
                    if (initialDirectory == "")
                    {
                        initialDirectory = "UnipenData";
                    }
                    try
                    {
                        String search = string.Format("{0}\\{1}", initialDirectory, "data");
                        // Files under "<initial>\data" take includes from the sibling
                        // "<initial>\include" folder.
                        if (currentopenfile.Contains(search))
                        {
                            // For example, current file D:\x\UnipenData\data\a\b.dat and name
                            // lex/w.inc give D:\x\UnipenData\include\lex\w.inc. The doubled
                            // backslash that Format leaves after D:\x\ is collapsed by the
                            // Replace.
                            currdir = string.Format("{0}\\{1}\\{2}", currentopenfile.Substring(0, currentopenfile.IndexOf(search)), initialDirectory, "include");
                            fname_path = fname_path.Replace("/", "\\");
                            string addfilename = string.Format("{0}\\{1}", currdir, fname_path);
                            addfilename = addfilename.Replace(@"\\", @"\");
                            upIncludeFiles.Add(addfilename);
                        }
                        else
                        {
                            currdir = di.FullName;
                            if (fname_path.Contains("../"))
                            {
                                // Each "../" moves one folder up and is removed from the name. For
                                // example, from folder C:\d\a\b the name ../../inc/x becomes
                                // C:\d\inc\x.
                                while (fname_path.Contains("../"))
                                {
                                    di = di.Parent;
                                    currdir = di.FullName;
                                    fname_path = fname_path.Remove(fname_path.IndexOf("../"), 3);
                                }
                                fname_path = fname_path.Replace("/", "\\");
                                string addfilename = string.Format("{0}\\{1}", currdir, fname_path);
                                addfilename = addfilename.Replace(@"\\", @"\");
                                upIncludeFiles.Add(addfilename);
                            }
                            else
                            {
                                // A leading slash is dropped, so the name is handled as relative.
                                if (fname_path.StartsWith("/"))
                                {
                                    fname_path = fname_path.Remove(0, 1);
                                }
                                string sepStr = "";
                                if (fname_path.Contains("/"))
                                {
                                    sepStr = fname_path.Substring(0, fname_path.IndexOf("/"));
                                }
                                // The first path segment anchors the name inside the current
                                // folder path. For example, folder C:\d\train\sub and name
                                // train/x.inc give C:\d\train\x.inc. The match is on text, so the
                                // first occurrence of the segment counts.
                                if (sepStr != "")
                                {
                                    if (currdir.Contains(sepStr))
                                    {
                                        sepStr = currdir.Substring(0, currdir.IndexOf(sepStr));
                                        fname_path = fname_path.Replace("/", "\\");
                                        string addfilename = string.Format("{0}\\{1}", sepStr, fname_path);
                                        addfilename = addfilename.Replace(@"\\", @"\");
                                        upIncludeFiles.Add(addfilename);
                                    }
                                    else
                                    {
                                        // When the segment is not in the current folder, the name
                                        // stays relative. FileInfo later resolves it against the
                                        // process working directory.
                                        fname_path = fname_path.Replace("/", "\\");
                                        fname_path = fname_path.Replace("\\\\", "\\");
                                        upIncludeFiles.Add(fname_path);
                                    }
                                }
                                else
                                {
                                    // A bare name with no slash is taken from the current file's
                                    // folder.
                                    string addfilename = string.Format("{0}\\{1}", currdir, fname_path);
                                    addfilename = addfilename.Replace(@"\\", @"\");
                                    upIncludeFiles.Add(addfilename);
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // A failure on one name is shown, and the next line of the block is still
                        // processed.
                        MessageBox.Show(exc.ToString());
                    }

                }
            }
        }

    }
}
