/*
 * Base of the declaration chain: keeps a file's coordinate and hierarchy declarations, which the
 * constructor creates empty and which are exposed read-only. SetMandatoryDeclarations dispatches
 * by key name, sending .COORD to SetCoord and .HIERARCHY to SetHierachies; the other three named
 * keys change nothing. Both readers join the words of every line in the block, dropping the
 * keyword itself, into a fresh list and store its count.
 */
using System;
using System.Collections.Generic;
using UPUnipenLib.Common;

namespace UPUnipenLib.FileFormat
{
    public class UPMandatoryDeclarations
    {
        /// <summary>
        /// These objects keep their identity, but each .HIERARCHY or .COORD keyword gives them a
        /// new list.
        /// </summary>
        protected UPHIERACHY hierachy;
        protected UPCOORD coord;

        public string m_version;
        public string m_datasource;
        public string m_dataID;

        public UPCOORD m_coord
        {
            get { return coord; }
        }

        public UPHIERACHY m_hierachy
        {
            get { return hierachy; }
        }

        public UPMandatoryDeclarations()
        {
            coord = new UPCOORD();
            hierachy = new UPHIERACHY();
        }

        protected void SetMandatoryDeclarations(UPKEYWORD kw)
        {
            switch (kw.keyName)
            {
                case ".VERSION":
                    break;
                case ".DATA_SOURCE":
                    break;
                case ".DATA_ID":
                    break;
                case ".COORD":
                    SetCoord(kw);
                    break;
                case ".HIERARCHY":
                    SetHierachies(kw);
                    break;                
            }
               
        }

        /// <summary>
        /// Each call discards the previous list. For the lines ".HIERARCHY PAGE LINE" and "WORD",
        /// the list becomes PAGE, LINE, WORD and nrOfHierachies is 3.
        /// </summary>
        private void SetHierachies(UPKEYWORD kw)
        {
            string str;
            string strHierachy;
            if (kw.keyName == ".HIERARCHY")
            {
                    // The words of every line are joined, so a list may run over several lines.
                    hierachy.hieachies = new List<string>();
                    foreach (var each_line in kw.content_list)
                    {
                        str = each_line;

                        if (UpCommonLib.SubStringSearch(null, str, ".HIERARCHY"))
                        {
                            // The line is cut at the keyword itself rather than at the first
                            // space, so leading whitespace on the line does no harm.
                            strHierachy = str.Substring(str.IndexOf(".HIERARCHY") + ".HIERARCHY".Length).Trim();

                        }
                        else
                        {
                            strHierachy = str.Trim();
                        }
                        // Blank lines, and a keyword line with nothing after the keyword, add no
                        // words.
                        if (!string.IsNullOrWhiteSpace(strHierachy))
                        {
                            UpCommonLib.GetWordsFromString(null, strHierachy, out List<string> words);
                            hierachy.hieachies.AddRange(words);
                        }
                    }
                
                hierachy.nrOfHierachies = hierachy.hieachies.Count;

            }
        }

        /// <summary>
        /// Each call rebuilds the name list and count. The has_ flags are only ever set to 1 here,
        /// so flags from an earlier .COORD stay set.
        /// </summary>
        private void SetCoord(UPKEYWORD kw)
        {
            string st;
            string strCoord;

            if (kw.keyName == ".COORD")
            {
                // The names of every line are joined, as for .HIERARCHY.
                coord.Coords = new List<string>();
                foreach (var each_line in kw.content_list)
                {
                    st = each_line;

                    if (UpCommonLib.SubStringSearch(null, st, ".COORD"))
                    {
                        strCoord = st.Substring(st.IndexOf(".COORD") + ".COORD".Length).Trim();
                    }
                    else
                    {
                        strCoord = st.Trim();
                    }
                    if (!string.IsNullOrWhiteSpace(strCoord))
                    {
                        UpCommonLib.GetWordsFromString(null, strCoord, out List<string> names);
                        coord.Coords.AddRange(names);
                    }
                }
            }
            coord.NrOfCoords = coord.Coords.Count;
            // Flags are checked only when more than two names are given: ".COORD X Y T" sets
            // has_t, while ".COORD X Y" sets none. Matching is exact and case-sensitive, so "t"
            // sets nothing.
            if (coord.NrOfCoords > 2)
            {
                foreach (var str in coord.Coords)
                {
                    switch (str)
                    {
                        case "T":
                            coord.has_t = 1;
                            break;
                        case "P":
                            coord.has_p = 1;
                            break;
                        case "Z":
                            coord.has_z = 1;
                            break;
                        case "B":
                            coord.has_b = 1;
                            break;
                        case "RHO":
                            coord.has_rho = 1;
                            break;
                        case "THETA":
                            coord.has_theta = 1;
                            break;
                        case "PHI":
                            coord.has_phi = 1;
                            break;
                    }
                }

            }
 

        }


    }
}
