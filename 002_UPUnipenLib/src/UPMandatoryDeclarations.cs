using System;
using System.Collections.Generic;
using UPUnipenLib.Common;

/*
.UNIPEN <version> ;
.DATA_SOURCE <
  A description of the source of the data described in this file.
> ;

.DATA_ID <
  A unique identifier for the data in this file.
> ;
.COORD X Y … ;
[.HIERARCHY <Hierarchy> ;]

        */

namespace UPUnipenLib
{
    /// <summary>
    /// Holds the required header declarations; only .COORD and .HIERARCHY are parsed, and version,
    /// source and ID stay unset.
    /// </summary>
    public class UPMandatoryDeclarations
    {
        protected UPHIERACHY hierachy;
        protected UPCOORD coord;

        public string m_version;
        public string m_datasource;
        public string m_dataID;

        public UPCOORD m_coord
        {
            get { return  coord; }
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

        /// <summary>
        /// Handles only the names in the switch; other keywords pass through untouched, so the
        /// dataset can offer every keyword to every handler.
        /// </summary>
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
                default:
                    break;
            }
        }


        /// <summary>
        /// The words of every non-empty line are added to a new hierarchy list, so a list may run
        /// over several lines, and the count follows that list.
        /// </summary>
        private void SetHierachies(UPKEYWORD kw)
        {
            if (kw.keyName == ".HIERARCHY")
            {
                hierachy.hieachies = new List<string>();
                foreach (string s in kw.content_list)
                {
                    string tmpValue = "";
                    if (UpCommonLib.SubStringSearch(null, s, ".HIERARCHY"))
                    {
                         // Removes the keyword from the line; for example ".HIERARCHY PAGE TEXT
                         // WORD" leaves "PAGE TEXT WORD".
                         tmpValue = s.Substring(s.IndexOf(".HIERARCHY") + ".HIERARCHY".Length).Trim();
                    }
                    else
                    {
                         tmpValue = s.Trim();
                    }
                    if (!string.IsNullOrWhiteSpace(tmpValue))
                    {
                        UpCommonLib.GetWordsFromString(null,tmpValue, out List<string> words);
                        hierachy.hieachies.AddRange(words);
                    }
                }
                hierachy.nrOfHierachies = hierachy.hieachies.Count;
            }
        }


        /// <summary>
        /// Splits the .COORD line into coordinate names and sets a flag to 1 for each optional
        /// channel that is present. As with hierarchy, the names of every line are joined.
        /// </summary>
        private void SetCoord(UPKEYWORD kw)
        {
        	if (kw.keyName == ".COORD")
            {
                coord.Coords = new List<string>();
                foreach (string s in kw.content_list)
                 {
                     string tmpValue = "";
                     if (UpCommonLib.SubStringSearch(null, s, ".COORD"))
                     {
                          tmpValue = s.Substring(s.IndexOf(".COORD") + ".COORD".Length).Trim();
                     }
                     else
                     {
                          tmpValue = s.Trim();
                     }
                     if (!string.IsNullOrWhiteSpace(tmpValue))
                     {
                         UpCommonLib.GetWordsFromString(null, tmpValue, out List<string> names);
                         coord.Coords.AddRange(names);
                     }
                 }
            }
            // This runs for any keyword name, so a non-.COORD call only refreshes the count from
            // the existing list.
            coord.NrOfCoords = coord.Coords.Count;
            // The flags are checked only when there are more than the two base channels; with just
            // "X Y" they stay -1.
            if (coord.NrOfCoords > 2)
            {
                foreach (string s in coord.Coords)
                {
                    switch (s)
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
                        default:
                            break; 
                    }
                }
            }
        }
    }
}
