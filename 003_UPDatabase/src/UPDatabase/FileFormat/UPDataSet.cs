/*
 * Loads a keyword-structured data set file into memory. Each line is checked for a known keyword,
 * and the lines from one keyword to the next are gathered into a UPKEYWORD section. Each finished
 * section goes to SetParameterFromKeyword, which passes it to the layout, pen, unit, alphabet,
 * lexicon and annotation handlers. .INCLUDE sections add resolved paths to upIncludeFiles, and
 * FillDataSetFromFile then reads those files in later rounds with the same section logic. The
 * current layout, component counter and current file name are fields shared across all these
 * files, so layouts and component numbering carry on from one file to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UPDatabase;
using UPUnipenLib.Common;
using UPUnipenLib.FileFormat;
using System.IO;
using System.Windows.Forms;
namespace UPDatabase.FileFormat
{
    public class UPDataSet : UPDataAnnotations
    {
        private string stName;//=> get name of the upk data set file
        private UPAlphabet alphabet;//=> get alphabet file name
        private UPLexicon lexicon;//=> get the lexicon file name

        private UPUnitSystem unitsystem;
        private List<UPDataLayout> datalayouts;

        /// <summary>
        /// Starts at the processor count; the setter copies each change into ParallelOption, which
        /// both keyword-matching Parallel.ForEach loops use.
        /// </summary>
        private int _maxDegreeOfParallelism = Environment.ProcessorCount;
        public int MaxDegreeOfParallelism
        {
            get
            {
                return _maxDegreeOfParallelism;
            }
            set
            {
                if (value != _maxDegreeOfParallelism)
                {
                    // Zero, or a value above the processor count, becomes -1, which
                    // ParallelOptions treats as no limit. With 8 processors, 4 stays 4 and 16
                    // becomes -1; other values pass through unchanged.
                    if (value == 0 || value > Environment.ProcessorCount)
                        _maxDegreeOfParallelism = -1;
                    else
                        _maxDegreeOfParallelism = value;
                    ParallelOption.MaxDegreeOfParallelism = _maxDegreeOfParallelism;
                }

            }
        }
        public ParallelOptions ParallelOption { get; private set; }




        /// <summary>
        /// Layout that pen sections and unlisted keywords are applied to. It is replaced at each
        /// .X_DIM section and created on demand if pen data comes first.
        /// </summary>
        UPDataLayout curr_datalayout;
        string initialDirectory;//=> the open file initial directory
        string filename;//=> the open file name
        public string Filename
        {
            get { return filename; }
            set
            {
                if (filename != value)
                {
                    filename = value;
                }
            }
        }
        /// <summary>
        /// Path of the file being read. GetIncludeFileNames resolves include names against it, so
        /// it must name the file whose .INCLUDE section is being applied.
        /// </summary>
        string currentopenfile;
        /// <summary>
        /// Resolved include paths waiting to be read; GetIncludeFileNames fills it and
        /// FillDataSetFromFile empties it in rounds.
        /// </summary>
        List<string> upIncludeFiles;
        /// <summary>
        /// Section being collected: its name plus each non-blank line from its keyword line up to
        /// the next keyword. When it is null or has an empty name, no section is open and lines are
        /// dropped.
        /// </summary>
        UPKEYWORD keyword;
        /// <summary>
        /// Pen component counter; it starts at -1 so the first pen section gets 0. Nothing resets
        /// it, so numbering continues across include files and across repeated loads on one
        /// instance.
        /// </summary>
        int CompID;


        public string InitialDirectory
        {
            get
            {
                return initialDirectory;
            }
            set
            {
                initialDirectory = value;
            }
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
                if (unitsystem != value)
                {
                    unitsystem = value;
                }
            }
        }
        /// <summary>
        /// Initial all variables
        /// </summary>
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

            ParallelOption = new ParallelOptions();
            ParallelOption.TaskScheduler = null;
            _maxDegreeOfParallelism = Environment.ProcessorCount;
            ParallelOption.MaxDegreeOfParallelism = _maxDegreeOfParallelism;
        }

        /// <summary>
        /// Reads fname, then the files named by .INCLUDE sections, applying each section as it
        /// closes. Returns true when all were read. It returns false after a message box if an
        /// include file is missing or any exception escapes; sections already applied stay in the
        /// data set.
        /// </summary>
        public bool FillDataSetFromFile(string fname)
        {
            try
            {
                {
                    stName = fname;
                    this.filename = fname;

                    currentopenfile = filename;
                    StreamReader reader;
                    string line;
                    using (reader = new StreamReader(filename))
                    {
                        while ((line = reader.ReadLine()) != null)
                        {
                            // Only lines containing a dot can start a section. The first
                            // space-separated word is compared with each known keyword name; for
                            // example, ".X_POINTS_PER_INCH 1000" gives ".X_POINTS_PER_INCH".
                            if (UpCommonLib.SubStringSearch(null, line, (".")))
                            {
                                string str;
                                line = UpCommonLib.ReplaceSubString(line, "\t", " ").Trim();
                                str = "";
                                // Tabs are turned into spaces and the line is trimmed first, so a
                                // tab-separated or indented keyword is split the same way as a
                                // space-separated one.
                                if (line.Trim().IndexOf(" ") > 0)
                                {
                                    str = line.Substring(0, line.IndexOf(" "));
                                }
                                else
                                {
                                    str = line;
                                }

                                // A match first applies the section that is still open, then opens
                                // a new one named by the word, and Stop ends the remaining
                                // iterations.
                                Parallel.ForEach(UpCommonLib.keyworkNames, ParallelOption, (st, loopState) =>
                                    {
                                        if (str.CompareTo(st) == 0)//"Unit System"
                                        {
                                            if (keyword != null && keyword.keyName != "")
                                            {
                                                SetParameterFromKeyword(keyword);
                                            }
                                            keyword = new UPKEYWORD();
                                            keyword.keyName = str;
                                            loopState.Stop();
                                        }
                                    });
                            }

                            // Runs after the match, so the keyword line itself becomes the first
                            // entry of its section; the unit and include handlers read their
                            // values from that line. Lines before the first keyword are dropped.
                            if (keyword != null && keyword.keyName != "")
                            {
                                if (!String.IsNullOrWhiteSpace(line))
                                {
                                    keyword.content_list.Add(line);
                                }
                            }



                        }
                    }
                    // The last section has no next keyword to apply it, so it is applied here,
                    // once: the field is cleared so the next file's first keyword does not repeat it.
                    if (keyword != null && keyword.keyName != "")
                    {
                        SetParameterFromKeyword(keyword);
                        keyword = null;
                    }


                    // Include files are read in rounds. Each round takes a copy of the list and
                    // clears it, because reading those files can add more includes; the loop ends
                    // when a round adds none. A file already read is skipped, so files that include
                    // each other, or themselves, are read once.
                    HashSet<string> readFiles = new HashSet<string> { new FileInfo(filename).FullName };
                    while (upIncludeFiles.Count > 0)
                    {
                        string[] tmpFilenames = new string[upIncludeFiles.Count];
                        upIncludeFiles.CopyTo(tmpFilenames);
                        upIncludeFiles.Clear();

                        foreach (string tmpst in tmpFilenames)
                        {
                            // Paths are compared after FileInfo expands them to full paths, so a
                            // file named once relatively and once absolutely is read once; the
                            // main file is in the set from the start.
                            if (!readFiles.Add(new FileInfo(tmpst).FullName))
                            {
                                continue;
                            }
                            // Set before reading, so that .INCLUDE sections in this file, whether
                            // applied during the loop or at its end, resolve against this file's
                            // folder.
                            currentopenfile = tmpst;
                            FileInfo existingFile = new FileInfo(currentopenfile);
                            if (existingFile.Exists)
                            {
                                using (reader = new StreamReader(tmpst))
                                {
                                    while ((line = reader.ReadLine()) != null)
                                    {
                                        // Here every line is tab-replaced and trimmed before the
                                        // dot test, so content lines from include files are stored
                                        // trimmed, while main-file lines without a dot are stored
                                        // as read.
                                        line = UpCommonLib.ReplaceSubString(line, "\t", " ").Trim();
                                        if (UpCommonLib.SubStringSearch(null, line, (".")))
                                        {
                                            string str;

                                            str = "";
                                            // As in the main file, the line is trimmed before the
                                            // space is looked for, so an indented keyword line
                                            // matches its name.
                                            if (line.IndexOf(" ") > 0)
                                            {
                                                str = line.Substring(0, line.IndexOf(" "));
                                            }
                                            else
                                            {
                                                str = line;
                                            }


                                            Parallel.ForEach(UpCommonLib.keyworkNames, ParallelOption, (st, loopState) =>
                                                {
                                                    if (str.CompareTo(st) == 0)////sections
                                                    {
                                                        if (keyword != null && keyword.keyName != "")
                                                        {
                                                            SetParameterFromKeyword(keyword);
                                                        }
                                                        keyword = new UPKEYWORD();
                                                        keyword.keyName = str;
                                                        loopState.Stop();
                                                    }
                                                });
                                        }
                                        if (keyword != null && keyword.keyName != "")
                                        {
                                            if (!String.IsNullOrWhiteSpace(line))
                                            {
                                                keyword.content_list.Add(line);
                                            }
                                        }
                                    }
                                }
                                // Each include file's final section is applied before the next
                                // file is opened, while currentopenfile still names this file.
                                if (keyword != null && keyword.keyName != "")
                                {
                                    SetParameterFromKeyword(keyword);
                                    keyword = null;
                                }

                            }
                            else
                            {
                                // A missing include ends the load with false; later files in this
                                // round and any further rounds are not read.
                                MessageBox.Show($"the:{currentopenfile} is not exits!");
                                return false;
                            }
                        }
                    }
                }


                return true;
            }
            catch (Exception e)
            {
                // Any exception from reading or from a section handler, such as an unparsable
                // number, ends the load here; sections applied before it remain.
                MessageBox.Show(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Passes one finished section on according to its name. Layout and pen sections update
        /// curr_datalayout and datalayouts; any name not listed goes through the default branch to
        /// the general handlers.
        /// </summary>
        private void SetParameterFromKeyword(UPKEYWORD kw)
        {
            switch (kw.keyName)
            {
                case ".INCLUDE":
                    // Queues the section's file names in upIncludeFiles; they are read only after
                    // the current file is finished.
                    GetIncludeFileNames(keyword);
                    break;
                // Each .X_DIM section starts a new layout and appends it to datalayouts. Later
                // unlisted keywords and pen data attach to that layout until the next .X_DIM.
                case ".X_DIM":
                    curr_datalayout = new UPDataLayout();
                    datalayouts.Add(curr_datalayout);
                    curr_datalayout.SetDataLayoutParameter(kw);
                    break;
                case ".PEN_DOWN":
                    // More than one line means the keyword line plus at least one data line. A
                    // bare pen keyword is ignored and uses no component number.
                    if (kw.content_list.Count > 1)
                    {
                        // Pre-increment: starting from -1, the first pen section is component 0,
                        // the next is 1, and so on.
                        CompID++;
                        if (curr_datalayout == null)
                        {
                            curr_datalayout = new UPDataLayout();
                            datalayouts.Add(curr_datalayout);

                        }
                        curr_datalayout.SetUPUnipen(kw, segments, CompID);
                    }
                    break;
                case ".PEN_UP":
                    if (kw.content_list.Count > 1)
                    {
                        CompID++;
                        if (curr_datalayout == null)
                        {
                            curr_datalayout = new UPDataLayout();
                            datalayouts.Add(curr_datalayout);

                        }
                        curr_datalayout.SetUPUnipen(kw, segments, CompID);
                    }
                    break;
                // These sections are matched so they close the previous one, and are then
                // discarded.
                case ".DT":
                    break;
                case ".START_SET"://start_set
                    break;
                default:
                    // The section is offered to each handler in turn. UPUnitSystem ignores names
                    // it does not list, and the layout handler runs only once a layout exists.
                    SetMandatoryDeclarations(kw);
                    SetDataDocument(kw);
                    SetDataAnnotations(kw);
                    this.alphabet.SetAlphabet(kw);
                    lexicon.SetLexicon(kw);
                    unitsystem.SetUPUnitSystem(kw);
                    if (curr_datalayout != null)
                    {
                        curr_datalayout.SetDataLayoutParameter(kw);
                    }
                    break;


            }
        }

        /// <summary>
        /// Turns each line of an .INCLUDE section into a path and queues it in upIncludeFiles,
        /// using the branches below. An exception on one line is shown, and the next line is still
        /// processed.
        /// </summary>
        private void GetIncludeFileNames(UPKEYWORD kw)
        {
            if (kw.keyName == ".INCLUDE")
            {
                string str;
                foreach (string st in kw.content_list)
                {
                    str = "";
                    // For ".INCLUDE lex/words.txt" the name becomes "lex/words.txt"; lines without
                    // the keyword are taken whole.
                    if (UpCommonLib.SubStringSearch(null, st, ".INCLUDE"))
                    {
                        str = st.Substring(st.IndexOf(".INCLUDE") + ".INCLUDE".Length).Trim();
                    }
                    else
                    {
                        str = st.Trim();
                    }

                    FileInfo fi = new FileInfo(currentopenfile);
                    DirectoryInfo tmpdir = fi.Directory;
                    string currdir = "";
                    // An empty InitialDirectory is replaced with UnipenData and kept in the field
                    // for later calls.
                    if (initialDirectory == "")
                    {
                        initialDirectory = "UnipenData";
                    }

                    try
                    {
                        // When the current file lies under <InitialDirectory>\data, includes come
                        // from the sibling include folder. For D:\UnipenData\data\a.dat and
                        // lex/words.txt, the prefix is D:\ and the joined path has a doubled
                        // backslash, which the replace turns into
                        // D:\UnipenData\include\lex\words.txt.
                        string search = $@"{initialDirectory}\data";
                        if (currentopenfile.Contains(search))
                        {
                            currdir = $@"{currentopenfile.Substring(0, currentopenfile.IndexOf(search))}\{initialDirectory}\include";
                            str = str.Replace("/", "\\");
                            string tmpStr = $@"{currdir}\{str}";
                            tmpStr = tmpStr.Replace(@"\\", @"\");
                            upIncludeFiles.Add(tmpStr);
                        }
                        else
                        {
                            // Otherwise names are resolved from the current file's folder, and
                            // each "../" removed moves up one folder: from C:\sets\a\f.dat,
                            // ../../inc/x.txt becomes C:\inc\x.txt. Climbing above the drive root
                            // makes Parent null, and the resulting exception is shown by the catch
                            // below.
                            currdir = tmpdir.FullName;
                            if (str.Contains(@"../"))
                            {
                                while (str.Contains(@"../"))
                                {
                                    tmpdir = tmpdir.Parent;
                                    currdir = tmpdir.FullName;
                                    str = str.Remove(str.IndexOf(@"../"), 3);
                                }
                                str = str.Replace("/", "\\");
                                string tmpStr = $@"{currdir}\{str}";
                                tmpStr = tmpStr.Replace(@"\\", @"\");
                                upIncludeFiles.Add(tmpStr);
                            }
                            else
                            {
                                if (str.StartsWith("/"))
                                {
                                    str = str.Remove(0, 1);
                                }
                                string sepStr = "";
                                if (str.Contains(@"/"))
                                {
                                    sepStr = str.Substring(0, str.IndexOf(@"/"));
                                }

                                if (sepStr != "")
                                {
                                    if (currdir.Contains(sepStr))
                                    {
                                        sepStr = currdir.Substring(0, currdir.IndexOf(sepStr));
                                        str = str.Replace(@"/", @"\");
                                        string tmpStr = $@"{sepStr}\{str}";
                                        tmpStr = tmpStr.Replace(@"\\", @"\");
                                        upIncludeFiles.Add(tmpStr);
                                    }
                                    else
                                    {
                                        // If that segment is not in the folder path, the name is
                                        // queued as written, so FileInfo later resolves it against
                                        // the process's current directory.
                                        str = str.Replace(@"/", @"\");
                                        str = str.Replace(@"\\", @"\");
                                        upIncludeFiles.Add(str);
                                    }
                                }
                                else
                                {
                                    // A name with no slash is taken as a file in the current
                                    // file's folder.
                                    string tmpStr = $@"{currdir}\{str}";
                                    tmpStr = tmpStr.Replace(@"\\", @"\");
                                    upIncludeFiles.Add(tmpStr);
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Shown for this line only; the loop goes on with the next include name.
                        MessageBox.Show(e.ToString());
                    }



                }
            }
        }
    }


}
