/*
 * Reads a UNIPEN text file and its include files into this object. Lines are grouped into keyword
 * blocks: a block starts at a line whose first word equals one of UpCommonLib.keyworkNames and
 * takes every following non-blank line up to the next such line. Each finished block goes through
 * SetParameterFromKeyword, which sends pen blocks to the current data layout with a running stroke
 * number and the segment list, starts a new layout at .X_DIM, collects include names, and offers
 * every other keyword to the inherited and helper setters. The keyword and CompID fields carry
 * state across the main file and its includes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using UPUnipenLib.Common;
using System.IO;

namespace UPUnipenLib
{
    public class UPDataSet : UPDataAnnotations
    {
        string stName;
        UPAlphabet alphabet;
        UPLexicon lexicon;
        UPUnitSystem unitsystem;

        /// <summary>
        /// Layouts in file order; curr_datalayout is the last one added and receives later pen and
        /// layout keywords.
        /// </summary>
        List<UPDataLayout> datalayouts;
        UPDataLayout curr_datalayout;

        /// <summary>
        /// When empty, the include base is worked out from the file path.
        /// </summary>
        string initialDirectory;
        string filename;

        /// <summary>
        /// Include names in first-seen order, without duplicates; read after the main file.
        /// </summary>
        List<string> upIncludeFiles;
        /// <summary>
        /// Block being gathered; null between files and before the first keyword line, when lines
        /// are dropped.
        /// </summary>
        UPKEYWORD keyword;
        /// <summary>
        /// Number of the last stroke handed to a layout; starts at -1 so the first pen block gets
        /// 0, and FillDataSetFromFile does not reset it between files.
        /// </summary>
        int CompID;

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
            set { 
                if (unitsystem == value)
                    return;
                unitsystem = value; }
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
        }

        /// <summary>
        /// Errors in the main file are shown and swallowed, keeping what was parsed so far; an
        /// include that fails is shown and rethrown, so later includes are not read.
        /// </summary>
        public void FillDataSetFromFile(string fname)
        {
            try
            {
                stName = fname;
                filename = fname;
                using (StreamReader rd = new StreamReader(filename))
                {
                    string tmpLine;
                    while ((tmpLine = rd.ReadLine()) != null)
                    {
                        // Only lines holding a dot are checked for a keyword. The first word is
                        // cut at the first space; a line starting with a space has that space at
                        // index 0, so the whole line, leading space included, is compared. A
                        // number line such as "12.5 40" holds a dot but matches no name, so it
                        // stays content.
                        if (UpCommonLib.SubStringSearch(null, tmpLine, "."))
                        {
                            string str = "";
                            if (tmpLine.IndexOf(" ") > 0)
                            {
                                str = tmpLine.Substring(0, tmpLine.IndexOf(" "));
                            }
                            else
                            {
                                str = tmpLine;
                            }
                            foreach (string kwName in UpCommonLib.keyworkNames)
                            {
                                string tmpName = kwName;
                                if (str.CompareTo(tmpName) == 0)
                                {
                                    //处理keywords
                                    if (keyword != null)
                                    {
                                        // A new keyword line closes the block in progress, which
                                        // is applied before the new block replaces it.
                                        if (keyword.keyName != "")
                                        {
                                            SetParameterFromKeyword(keyword);
                                        }
                                    }
                                    keyword = new UPKEYWORD();
                                    keyword.keyName = str;
                                    break;
                                }
                            }
                        }
                        // The keyword line itself is stored as the block's first content line, so
                        // content_list[0] is always the header and a block with Count 1 has no
                        // data lines.
                        if (keyword != null)
                        {
                            if (keyword.keyName != "")
                            {
                                if (!string.IsNullOrWhiteSpace(tmpLine))
                                {
                                    keyword.content_list.Add(tmpLine);
                                }
                            }
                        }
                    }
                }
                // The last block of the file has no following keyword line, so it is applied here.
                if (keyword != null)
                {
                    if (keyword.keyName != "")
                    {
                        SetParameterFromKeyword(keyword);
                    }
                    keyword = null;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

            // Include names were collected while reading the main file. Includes are read after
            // it, so their keywords apply later and can overwrite values from the main file. An
            // include may name more includes; they are appended to the list and read in turn.
            if (upIncludeFiles.Count > 0)
            {
                for (int i = 0; i < upIncludeFiles.Count; i++)
                {
                    // Slashes in an include name become backslashes, and the file is opened under
                    // an include folder below initDir.
                    string incf = upIncludeFiles[i].Replace("/", "\\");
                    string initDir = "";
                    if (initialDirectory == "")
                    {
                        // With no InitialDirectory set, the base is the part of the path before
                        // "\UnipenData\data"; a file outside that folder uses its own folder.
                        int dataIndex = filename.IndexOf("\\UnipenData\\data");
                        initDir = dataIndex < 0 ? Path.GetDirectoryName(filename) : string.Format("{0}\\{1}", filename.Substring(0, dataIndex), "UnipenData");
                    }
                    else
                    {
                        initDir = initialDirectory;
                    }
                    string inclpath = string.Format("{0}\\{1}\\{2}", initDir, "\\include",incf);
                    try
                    {
                        using (StreamReader rd = new StreamReader(inclpath))
                        {
                            string tmpLine;
                            while((tmpLine = rd.ReadLine()) != null)
                            {
                                if (UpCommonLib.SubStringSearch(null, tmpLine, "."))
                                {
                                    string str = "";
                                    if (tmpLine.IndexOf(" ") > 0)
                                    {
                                        str = tmpLine.Substring(0, tmpLine.IndexOf(" "));
                                    }
                                    else
                                    {
                                        str = tmpLine;
                                    }
                                    foreach (string kwName in UpCommonLib.keyworkNames)
                                    {
                                        string tmpName = kwName;
                                        if (str.CompareTo(tmpName) == 0)
                                        {
                                            //处理keywords
                                            if (keyword != null)
                                            {
                                                if (keyword.keyName != "")
                                                {
                                                    SetParameterFromKeyword(keyword);
                                                }
                                            }
                                            keyword = new UPKEYWORD();
                                            keyword.keyName = str;
                                            break;
                                        }
                                    }
                                }
                                if (keyword != null)
                                {
                                    if (keyword.keyName != "")
                                    {
                                        if (!string.IsNullOrWhiteSpace(tmpLine))
                                        {
                                            keyword.content_list.Add(tmpLine);
                                        }
                                    }
                                }


                            }
                            // The keyword field is shared between files, so it is cleared after the
                            // flush and no block is applied again at the next file's start.
                            if (keyword != null)
                            {
                                if (keyword.keyName != "")
                                {
                                    SetParameterFromKeyword(keyword);
                                }
                                keyword = null;
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.ToString());
                        throw;
                    }
                }
            }


        }

        /// <summary>
        /// Routes a finished block. Keywords handled in a case stop there; all others are offered
        /// to each setter in turn, and the inherited, alphabet, lexicon and unit setters ignore
        /// names they do not list.
        /// </summary>
        private void SetParameterFromKeyword(UPKEYWORD kw)
        {
            switch (kw.keyName)
            {
                case ".INCLUDE":
                    GetIncludeFileNames(keyword);
                    break;
                // A .X_DIM block opens a new layout; later pen blocks and layout keywords go to
                // it.
                case ".X_DIM":
                    curr_datalayout = new UPDataLayout();
                    datalayouts.Add(curr_datalayout);
                    curr_datalayout.SetDataLayoutParameter(kw);
                    break;
                case ".PEN_DOWN":
                case ".PEN_UP":
                    // A pen block needs a data line after its header to count as a stroke.
                    // Pen-down and pen-up blocks share one numbering: .PEN_UP, .PEN_DOWN, .PEN_UP
                    // gives strokes 0, 1 and 2. Without a prior .X_DIM, a layout is created here.
                    if (kw.content_list.Count > 1)
                    {
                        CompID++;
                        if (curr_datalayout == null)
                        {
                            curr_datalayout = new UPDataLayout();
                            datalayouts.Add(curr_datalayout);
                        }
                        curr_datalayout.SetUPUnipen(kw, segments,CompID);
                    }
                    break;
                // .DT and .START_SET blocks are dropped.
                case ".DT": 
                    break;
                case ".START_SET": 
                    break;
                default:
                    SetMandatoryDeclarations(kw);
                    SetDataDocument(kw);
                    SetDataAnnotations(kw);
                    alphabet.SetAlphabet(kw);
                    lexicon.SetLexicon(kw);
                    unitsystem.SetUPUnitSystem(kw);

                    // Layout parameters seen before the first layout exists are not kept by any
                    // layout.
                    if (curr_datalayout != null)
                    {
                        curr_datalayout.SetDataLayoutParameter(kw);
                     }
                    break;
            }
        }
        //.INCLUDE <filename> ;...
        private void GetIncludeFileNames(UPKEYWORD kw)
        {
            if (kw.keyName == ".INCLUDE")
            {
                // Each line gives one name: the text after .INCLUDE on the header line, else the
                // whole trimmed line; a bare .INCLUDE header yields an empty name, which is listed
                // too.
                foreach (string s in kw.content_list)
                {
                    string val = "";
                    if (UpCommonLib.SubStringSearch(null,s,".INCLUDE"))
                    {
                        val = s.Substring(s.IndexOf(".INCLUDE") + ".INCLUDE".Length).Trim();
                    }
                    else
                    {
                        val = s.Trim();
                    }
                    // A name already listed is read once, so includes that name each other end.
                    if (!upIncludeFiles.Contains(val))
                    {
                        upIncludeFiles.Add(val);
                    }
                }
            }
        }
    }

}
