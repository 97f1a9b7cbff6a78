/*
 * Holds one data layout parsed from keyword records: its X and Y dimensions, lists of horizontal
 * and vertical line values, and the UPUnipen samples built from pen-down and pen-up records.
 * SetDataLayoutParameter takes layout keywords and .START_BOX, while SetUPUnipen turns pen records
 * into samples numbered by box and by position inside the box. The two share the box and sample
 * counters, so the order in which keywords are fed in decides each sample's IDs. Parsing errors
 * propagate to the caller.
 */
using System;
using System.Collections.Generic;
using UPUnipenLib.Common;

namespace UPUnipenLib.FileFormat
{
    public class UPDataLayout
    {
        private List<UPUnipen> upUnipens;

        public List<UPUnipen> UpUnipens
        {
            get { return upUnipens; }
        }

        private int iX_Dim;

        public int X_Dim
        {
            get { return iX_Dim; }
        }

        private int iY_Dim;

        public int Y_Dim
        {
            get { return iY_Dim; }
        }

        /// <summary>
        /// Values are appended across calls and never cleared, so repeated .H_LINE keywords
        /// accumulate; V_Line behaves the same.
        /// </summary>
        private List<int> iH_Line;

        public List<int> H_Line
        {
            get { return iH_Line; }
        }

        private List<int> iV_Line;

        public List<int> V_Line
        {
            get { return iV_Line; }
        }
        
        /// <summary>
        /// Position of the latest sample within the current box; reset to -1 by each .START_BOX and
        /// incremented before use, so numbering restarts at 0.
        /// </summary>
        private int iUPUnipenID;
        private int iStarboxID;
        /// <summary>
        /// Last sample created; it persists between calls and receives trajectories from later pen
        /// records.
        /// </summary>
        private UPUnipen curr_pent;

        public UPDataLayout()
        {
            // Dimensions and counters start at -1, meaning not set; the first .START_BOX or pen
            // record moves the box counter to 0.
            iX_Dim = -1;
            iY_Dim = -1;
            iH_Line = new List<int>();
            iV_Line = new List<int>();
            iStarboxID = -1;

            upUnipens = new List<UPUnipen>();
            curr_pent = null;
            iUPUnipenID = -1;
        }

        public void InitialDataLayout()
        {
            
        }

        /// <summary>
        /// Applies one layout keyword. For the dimension keywords the value is the text after the
        /// first space of a matching line, trimmed and converted: for .X_DIM 4000, IndexOf gives 6,
        /// Substring gives " 4000", Trim gives "4000", and X_Dim becomes 4000. A line with no space
        /// or a non-numeric value makes Substring or Convert.ToInt32 throw, and the catch rethrows
        /// it. Unknown keywords are ignored.
        /// </summary>
        public void SetDataLayoutParameter(UPKEYWORD kw)
        {
            //1. Set the main FileFormat
            try
            {
                switch(kw.keyName)
                {
                    case ".X_DIM":
                        // Every matching line is parsed, so the last match sets X_Dim; the other
                        // cases stop at the first match.
                        foreach (string var in kw.content_list)
                        {
                            string strContent = var;
                            if (UpCommonLib.SubStringSearch(null, strContent, ".X_DIM") == true)
                            {
                                string consDim = strContent.Substring(strContent.IndexOf(" ")).Trim();
                                iX_Dim = Convert.ToInt32(consDim);
                            }
                        }
                        break;

                    case ".Y_DIM":
                        foreach (string var in kw.content_list)
                        {
                            string strContent = var;
                            if (UpCommonLib.SubStringSearch(null, strContent, ".Y_DIM") == true)
                            {
                                string consDim = strContent.Substring(strContent.IndexOf(" ")).Trim();
                                iY_Dim = Convert.ToInt32(consDim);
                                break;
                            }
                        }
                        break;

                    case ".H_LINE":
                        foreach (string var in kw.content_list)
                        {
                            string strContent = var;
                            if (UpCommonLib.SubStringSearch(null, strContent, ".H_LINE") == true)
                            {
                                string consDim = strContent.Substring(strContent.IndexOf(" ")).Trim();
                                List<string> strList = new List<string>();
                                // Each word from the rest of the line is converted and appended to
                                // H_Line.
                                UpCommonLib.GetWordsFromString(null, consDim, out strList);
                                foreach (string strH in strList)
                                {
                                    string str_h = strH;
                                    int i_h = Convert.ToInt32(str_h);
                                    iH_Line.Add(i_h);
                                }
                                break;
                            }
                        }
                        break; 

                    case ".V_LINE":
                        foreach (string var in kw.content_list)
                        {
                            string strContent = var;
                            if (UpCommonLib.SubStringSearch(null, strContent, ".V_LINE") == true)
                            {

                                string consDim = strContent.Substring(strContent.IndexOf(" ")).Trim();
                                List<string> strList = new List<string>();
                                UpCommonLib.GetWordsFromString(null, consDim, out strList);
                                foreach (string strV in strList)
                                {
                                    string str_v = strV;
                                    int i_v = Convert.ToInt32(str_v);
                                    iV_Line.Add(i_v);
                                }
                                break;
                            }
                        }
                        break;
                    
                    // Starts a new box: the first one gets ID 0, since the counter starts at -1.
                    case ".START_BOX":
                        iStarboxID++;
                        iUPUnipenID = -1;
                        break;                    
                }
            }
            catch (System.Exception)
            {
                throw;
            }
            



        }

        /// <summary>
        /// Handles .PEN_DOWN and .PEN_UP identically; other keywords are ignored, as are records
        /// whose content_list has one entry or fewer. A new sample is made from the first segment
        /// whose first component has ID compID, with the current box and the next sample ID. For
        /// example START_BOX, PEN_DOWN, PEN_DOWN, START_BOX, PEN_DOWN yield (box, sample) IDs
        /// (0,0), (0,1), (1,0).
        /// </summary>
        public void SetUPUnipen(UPKEYWORD kw, List<UPSEGMENT> segments, int compID)
        {
            //2. Set the PenUP & PenDown
            // it means the start of a sequence.

            switch(kw.keyName)
            {
                case ".PEN_DOWN":
                {
                    if (kw.content_list.Count > 1)
                    {
                        // Pen records before any .START_BOX fall into box 0.
                        if (iStarboxID == -1)
                        {
                            iStarboxID++;
                        }


                        foreach (UPSEGMENT segment in segments)
                        {
                            if (segment.ComponentValues.Count > 0 && segment.ComponentValues[0].ComponentID == compID)
                            {
                                curr_pent = new UPUnipen();

                                iUPUnipenID++;
                                curr_pent.InitUPUnipen(kw, segment, iStarboxID, iUPUnipenID);

                                upUnipens.Add(curr_pent);

                                break;
                            }
                        }

                        // If no segment matched, curr_pent is still the sample from an earlier
                        // call, so the trajectory is added to that one; with no sample yet,
                        // nothing is added.
                        if (curr_pent != null)
                        {
                            // Adds the trajectory from the first component of the sample's segment
                            // whose ID is compID.
                            foreach (ComponentInfo com_val in curr_pent.Segment.ComponentValues)
                            {
                                if (com_val.ComponentID == compID)
                                {
                                    curr_pent.AddPenTrajectory(kw, com_val);
                                    break;
                                }
                            }
                        }

                    }
                }
                break;
                
                case ".PEN_UP":
                {
                    if (kw.content_list.Count > 1)
                    {
                        if (iStarboxID == -1)
                        {
                            iStarboxID++;
                        }

                        foreach (UPSEGMENT segment in segments)
                        {
                            if (segment.ComponentValues.Count > 0 && segment.ComponentValues[0].ComponentID == compID)
                            {

                                curr_pent = new UPUnipen();

                                iUPUnipenID++;
                                curr_pent.InitUPUnipen(kw, segment, iStarboxID, iUPUnipenID);

                                upUnipens.Add(curr_pent);

                                break;

                            }
                        }
                        if (curr_pent != null)
                        {
                            foreach (ComponentInfo com_val in curr_pent.Segment.ComponentValues)
                            {
                                if (com_val.ComponentID == compID)
                                {
                                    curr_pent.AddPenTrajectory(kw, com_val);
                                    break;
                                }
                            }
                        }

                    }
                }
                break;
            }

            
            
        }
        
    }
}
