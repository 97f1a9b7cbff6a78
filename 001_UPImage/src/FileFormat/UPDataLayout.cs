/*
 * Fills a page layout from parsed keyword blocks. The dimension keywords set two integers, the
 * line keywords append integers to two lists, and the pen keywords turn matching segments into
 * UPUnipen objects and feed them pen data. Both setters share a box counter and a per-box unipen
 * counter, where -1 means none yet. .START_BOX advances the box and restarts unipen numbering, and
 * a pen keyword seen before any box opens box 0. SetUPUnipen relies on the segment list and
 * component ID that its caller passes in.
 */
using System;
using System.Collections.Generic;
using UPImage.Common;

namespace UPImage.FileFormat
{
    public  class UPDataLayout
    {
        /// <summary>
        /// Every unipen built so far, across all boxes. Each pen keyword may add new ones and then
        /// extends all those that hold the component.
        /// </summary>
        private List<UPUnipen> upUnipens;
        /// <summary>
        /// Both are -1 until a dimension keyword is read.
        /// </summary>
        private int iX_Dim, iY_Dim;
        private List<int> iH_Line;
        private List<int> iV_Line;
        /// <summary>
        /// Number of the last unipen created in the current box: -1 before the first, and reset by
        /// .START_BOX.
        /// </summary>
        private int iUPUnipenID;
        /// <summary>
        /// Number of the current box, which stays -1 until .START_BOX or a pen keyword opens one.
        /// </summary>
        private int iStarboxID;

        public List<UPUnipen> UpUnipens
        {
            get { return upUnipens; }
        }

        public int X_Dim
        {
            get { return iX_Dim; }
        }

        public int Y_Dim
        {
            get { return iY_Dim; }
        }

        public List<int> H_Line
        {
            get { return iH_Line; }
        }

        public List<int> V_Line
        {
            get { return iV_Line; }
        }
      

        public UPDataLayout()
        {
            iX_Dim = -1;
            iY_Dim = -1;
            iH_Line = new List<int>();
            iV_Line = new List<int>();
            iStarboxID = -1;
            upUnipens = new List<UPUnipen>();
            iUPUnipenID = -1;
        }

        public void InitialDataLayout()
        {
        }

        /// <summary>
        /// Each value is the text after the first space of a line that contains the keyword. A line
        /// with no space makes Substring(-1) throw ArgumentOutOfRangeException, and non-numeric
        /// text makes Convert throw FormatException; both reach the caller, rethrown unchanged.
        /// </summary>
        public void SetDataLayoutParameter(UPKEYWORD kw)
        {
            try
            {
                string st,strHline;
                List<string> words;
                string st_hline;
                int int_hline;


                switch (kw.keyName)
                {
                    case ".X_DIM":
                        // There is no break in this loop, so if several lines match, the last one
                        // sets X_Dim.
                        foreach (var each_line in kw.content_list)
                        {
                            st = each_line;
                            if (UpCommonLib.SubStringSearch(st, ".X_DIM"))
                            {
                                strHline = st.Substring(st.IndexOf(" ")).Trim();
                                iX_Dim = Convert.ToInt32(strHline);
                            }
                        }
                        break;
                    case ".Y_DIM":
                        foreach (var each_line in kw.content_list)
                        {
                            st = each_line;
                            if (UpCommonLib.SubStringSearch(st, ".Y_DIM"))
                            {
                                strHline = st.Substring(st.IndexOf(" ")).Trim();
                                iY_Dim = Convert.ToInt32(strHline);
                                break;
                            }
                        }
                        break;

                    case ".H_LINE":
                        foreach (var each_line in kw.content_list)
                        {
                            st = each_line;
                            if (UpCommonLib.SubStringSearch(st, ".H_LINE"))
                            {
                                // Every number on the first matching line is appended: ".H_LINE
                                // 120 240 360" adds 120, 240 and 360. A later .H_LINE keyword
                                // appends to the same list rather than replacing it.
                                strHline = st.Substring(st.IndexOf(" ")).Trim();
                                words = new List<string>();
                                UpCommonLib.GetWordsFromString(strHline, out words);
                                foreach (var word in words)
                                {
                                    st_hline = word;
                                    int_hline = Convert.ToInt32(st_hline);
                                    this.iH_Line.Add(int_hline);

                                }
                                break;
                            }
                        }
                        break;
                    case ".V_LINE":
                        foreach (var each_line in kw.content_list)
                        {
                            st = each_line;
                            if (UpCommonLib.SubStringSearch(st, ".V_LINE"))
                            {
                                // Parsed the same way as .H_LINE, into V_Line.
                                strHline = st.Substring(st.IndexOf(" ")).Trim();
                                words = new List<string>();
                                UpCommonLib.GetWordsFromString(strHline, out words);
                                foreach (var word in words)
                                {
                                    st_hline = word;
                                    int_hline = Convert.ToInt32(st_hline);
                                    iV_Line.Add(int_hline);

                                }
                                break;
                            }
                        }
                        break;

                    // Opens the next box: the first .START_BOX gives box 0, and the next unipen
                    // created will be number 0.
                    case ".START_BOX":
                        iStarboxID += 1;
                        iUPUnipenID = -1;
                        break;
                }
            }
            catch(Exception)
            {
                throw ;
            }
            
        }

        /// <summary>
        /// Only keywords with more than one content line are used, and .PEN_UP is handled the same
        /// way as .PEN_DOWN.
        /// </summary>
        public void SetUPUnipen(UPKEYWORD kw,List<UPSEGMENT> segments,int compID)
        {
             UPUnipen unipen;
            switch (kw.keyName)
            {
                case ".PEN_DOWN":
                    if (kw.content_list.Count > 1)
                    {
                        if (iStarboxID == -1)
                        {
                            iStarboxID += 1;
                        }
                        // A segment starts a new unipen only when its first component is compID,
                        // so calling again with the same compID creates another unipen for that
                        // segment.
                        foreach (var segment in segments)
                        {
                            if (segment.ComponentValues.Count > 0)
                            {
                                if (segment.ComponentValues[0].ComponentID == compID)
                                {
                                    unipen = new UPUnipen();
                                    iUPUnipenID += 1;
                                    unipen.InitUPUnipen(kw, segment, iStarboxID, iUPUnipenID);
                                    upUnipens.Add(unipen);
                                }
                            }
                        }

                        // Every stored unipen, not just the new ones, receives this pen data for
                        // its first component matching compID, so multi-component segments collect
                        // data across calls. A segment covering components 2 to 4 gets its unipen
                        // on the call with compID 2, then more trajectory on the calls with 3 and
                        // 4.
                        foreach (var up in upUnipens)
                        {
                            foreach (ComponentInfo component in up.Segment.ComponentValues)
                            {
                                if (component.ComponentID == compID)
                                {
                                    up.AddPenTrajectory(kw, component);
                                    break;
                                }
                            }
                        }


                    }
                    break;
                case ".PEN_UP":
                    if (kw.content_list.Count > 1)
                    {
                        if (iStarboxID == -1)
                        {
                            iStarboxID += 1;
                        }
                        foreach (var segment in segments)
                        {
                            if (segment.ComponentValues.Count > 0)
                            {
                                if (segment.ComponentValues[0].ComponentID == compID)
                                {
                                    unipen = new UPUnipen();
                                    iUPUnipenID += 1;
                                    unipen.InitUPUnipen(kw, segment, iStarboxID, iUPUnipenID);
                                    upUnipens.Add(unipen);
                                }
                            }
                        }

                        foreach (var up in upUnipens)
                        {
                            foreach (ComponentInfo component in up.Segment.ComponentValues)
                            {
                                if (component.ComponentID == compID)
                                {
                                    up.AddPenTrajectory(kw, component);
                                    break;
                                }
                            } 

                        }


                    }
                    break;
            }  
        }
    }
}
