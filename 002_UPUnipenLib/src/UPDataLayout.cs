/*
 * Builds one data layout from parsed Unipen keywords: SetDataLayoutParameter reads the sheet
 * dimensions and horizontal and vertical guide lines, and counts boxes, while SetUPUnipen turns
 * .PEN_DOWN and .PEN_UP keywords into UPUnipen objects. A pen keyword whose compID equals a
 * segment's ComponentID starts a new UPUnipen, tagged with the current box number and a running
 * pen index. Its trajectory is then added to the most recent pen if compID lies within that pen's
 * component range. The box counter, pen index and current pen persist across calls, so keywords
 * must be fed in file order. UPSEGMENT supplies the ComponentID and Offset used for that matching.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UPUnipenLib.Common;

namespace UPUnipenLib
{
    /// <summary>
    /// DataLayout part in Unipen v1.1 format, it can be interpreted into geometric layers and physical layers
    /// </summary>
    public class UPDataLayout
    {
        /// <summary>
        /// Pens in the order they were created, across all boxes.
        /// </summary>
        private List<UPUnipen> upUnipens;
        private int iX_Dim;  //mm/1000
        private int iY_Dim;  //mm/1000
        private List<int> iH_Line;  //um
        private List<int> iV_Line;  //um
        /// <summary>
        /// Index of the last pen created in the current box; -1 so the first pen gets index 0, and
        /// reset to -1 by .START_BOX.
        /// </summary>
        private int iUPUnipenID;
        /// <summary>
        /// Current box number; stays -1 until the first .START_BOX or the first pen keyword.
        /// </summary>
        private int iStarboxID;
        /// <summary>
        /// Most recently created pen, kept between calls so later pen keywords can still add
        /// trajectory to it.
        /// </summary>
        private UPUnipen curr_pent;

        public List<UPUnipen> UpUnipens { get { return upUnipens; } }
        public int X_Dim { get { return iX_Dim; } }
        public int Y_Dim { get { return iY_Dim; } }
        /// <summary>
        /// Returns the list field itself, so additions through this property change the layout, as
        /// the .H_LINE parsing below does.
        /// </summary>
        public List<int> H_Line { get { return iH_Line; } }
        public List<int> V_Line { get { return iV_Line; } }

        public UPDataLayout()
        {
            // -1 marks a dimension not read yet.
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
        /// get DataLayout parameters from uppar(.ULA)
        /// </summary>
        /// <param name="kw"></param>
        public void SetDataLayoutParameter(UPKEYWORD kw)
        {
            try
            {
                // Each value case scans the keyword's content lines for the one that contains the
                // keyword name and parses the text after its first space.
                switch (kw.keyName)
                {
                    case ".X_DIM":
                        // This loop has no break, so if several lines contain .X_DIM, the last
                        // one's value is kept; the .Y_DIM loop below stops at the first match.
                        foreach (string str in kw.content_list)
                        {
                            string strDummy = str;
                            if (UpCommonLib.SubStringSearch(null, strDummy, ".X_DIM"))
                            {    //已找到.X_Dim
                                // For example, ".X_DIM 21000" becomes "21000" and then 21000; a
                                // non-numeric value makes Convert.ToInt32 throw, and the exception
                                // reaches the caller.
                                strDummy = strDummy.Substring(strDummy.IndexOf(" ")).Trim();

                                iX_Dim = Convert.ToInt32(strDummy);
                            }
                        }
                        break;
                    case ".Y_DIM":
                        foreach (string str in kw.content_list)
                        {
                            string strDummy = str;
                            if (UpCommonLib.SubStringSearch(null, strDummy, ".Y_DIM"))
                            {    //已找到.Y_Dim
                                strDummy = strDummy.Substring(strDummy.IndexOf(" ")).Trim();

                                iY_Dim = Convert.ToInt32(strDummy);
                                break;
                            }
                        }
                        break;
                    case ".H_LINE":
                        foreach (string str in kw.content_list)
                        {
                            string strDummy = str;
                            if (UpCommonLib.SubStringSearch(null, strDummy, ".H_LINE"))
                            {    //已找到.H_Line
                                strDummy = strDummy.Substring(strDummy.IndexOf(" ")).Trim();

                                // The value part is split into words and each is converted and
                                // appended, so ".H_LINE 100 200" adds 100 and 200; a repeated
                                // .H_LINE keyword appends to the existing list rather than
                                // replacing it.
                                List<string> str_list = new List<string>();
                                UpCommonLib.GetWordsFromString(null, strDummy, out str_list);

                                foreach (string str_1 in str_list)
                                {
                                    string strDummy_1 = str_1;

                                    int iDummy = Convert.ToInt32(strDummy_1);
                                    H_Line.Add(iDummy);
                                }
                                break;
                            }
                        }
                        break;
                    // Same parsing as .H_LINE, filling V_Line.
                    case ".V_LINE":
                        foreach (string str in kw.content_list)
                        {
                            string strDummy = str;
                            if (UpCommonLib.SubStringSearch(null, strDummy, ".V_LINE"))
                            {    //已找到.V_Line
                                strDummy = strDummy.Substring(strDummy.IndexOf(" ")).Trim();

                                List<string> str_list = new List<string>();
                                UpCommonLib.GetWordsFromString(null, strDummy, out str_list);

                                foreach (string str_1 in str_list)
                                {
                                    string strDummy_1 = str_1;

                                    int iDummy = Convert.ToInt32(strDummy_1);
                                    V_Line.Add(iDummy);
                                }
                                break;
                            }
                        }
                        break;
                    // A new box advances the box number and restarts pen numbering, so pen indexes
                    // count from 0 within each box.
                    case ".START_BOX":
                        iStarboxID++;
                        iUPUnipenID = -1;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="kw"></param>
        /// <param name="segments"></param>
        /// <param name="compID"></param>
        public void SetUPUnipen(UPKEYWORD kw, List<UPSEGMENT> segments, int compID)
        {
            // Only pen-down and pen-up keywords create or extend pens; every other keyword is
            // ignored here.
            switch (kw.keyName)
            {
                case ".PEN_DOWN":
                    // Keywords with one content line or none are skipped.
                    if (kw.content_list.Count > 1)
                    {
                        // A pen seen before any .START_BOX is counted as being in box 0.
                        if (iStarboxID == -1)
                        {
                            iStarboxID++;
                        }

                        #region with synchronization
                        // Only the first segment whose ComponentID equals compID starts a new pen;
                        // if none matches, curr_pent keeps the previous pen.
                        foreach (UPSEGMENT seg in segments)
                        {
                            if (seg.ComponentID == compID)
                            {
                                curr_pent = new UPUnipen();
                                iUPUnipenID++;
                                curr_pent.InitUPUnipen(kw, seg, iStarboxID, iUPUnipenID);
                                upUnipens.Add(curr_pent);
                                break;
                            }
                        }

                        if (curr_pent != null)
                        {
                            // The trajectory is accepted when compID lies between ComponentID and
                            // ComponentID + Offset: with ComponentID 4 and Offset 2, compIDs 4, 5
                            // and 6 pass. A pen just created here has a difference of 0, so it
                            // passes whenever Offset is not negative.
                            if (compID - curr_pent.ComponentID >= 0 && compID - curr_pent.ComponentID <= curr_pent.Offset)
                            {
                                curr_pent.AddPenTrajectory(kw, compID);
                            }
                        }
                        #endregion
                    }
                    break;
                // Handled in the same way as .PEN_DOWN, so pen-up and pen-down keywords share the
                // box counter, pen numbering and current pen.
                case ".PEN_UP":
                    if (kw.content_list.Count > 1)
                    {
                        if (iStarboxID == -1)
                        {
                            iStarboxID++;
                        }

                        foreach (UPSEGMENT seg in segments)
                        {
                            if (seg.ComponentID == compID)
                            {
                                curr_pent = new UPUnipen();
                                iUPUnipenID++;
                                curr_pent.InitUPUnipen(kw, seg, iStarboxID, iUPUnipenID);
                                upUnipens.Add(curr_pent);
                                break;
                            }
                          
                        }

                        if (curr_pent != null)
                        {
                            if (compID - curr_pent.ComponentID >= 0 && compID - curr_pent.ComponentID <= curr_pent.Offset)
                            {
                                curr_pent.AddPenTrajectory(kw, compID);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }

    #region UNIPEN SEGMENT
    //*.PART segmentation
    //    * .TITLE Image file form the Data Recording Room , thu Jan 20 16:19:15 1994
    //    * .XUNITS 1000000
    //    * .YUNITS 1000000
    //    * .PART 1 2AEE00B8_827 1.0 5
    //    * .COMPONENTS 0 0
    //    * .COMPONENTS 0
    //    * .DATASET_ID 0
    //    * .SEGMENTATION 1
    //    * .SEGMENT DELINEATION 1 1
    //    * .SDT 0 0 0
    //    * .QUALITY 1
    //    * .QSTART 165790880 58200000 520 180 129 137 137 6
    //    * .TEXT COMMENT

    public class UPSEGMENT
    {
        String hierachy;         //<HIERARCHY>: a letter, like S‐Sentence、W-Word、L-Line、C-Character
        String delineation;	    //<DELINEATION>: a letter, like "N"‐None、 "C"‐Cluster、 "S"‐Stroke
        String qualityLevel;	 //<QLEVEL>: a letter:  "0"..."9"
        String label;          //<STRING>: a text(Label) enclosed in double quotes
        /// <summary>
        /// Compared with the compID passed to SetUPUnipen to decide which keyword starts this
        /// segment's pen.
        /// </summary>
        private int iComponentID;
        private int iOffset;                    // the offset of written strokes, which is the number of the segment the strokes belongs to.

        public string Hierachy
        {
            get
            {
                return hierachy;
            }
            set
            {
                if (hierachy == value) return;
                hierachy = value;
            }
        }

        public string Delineation
        {
            get
            {
                return delineation;
            }
            set
            {
                if (delineation == value) return;
                delineation = value;
            }
        }

        public string QualityLevel
        {
            get
            {
                return qualityLevel;
            }
            set
            {
                if (qualityLevel == value) return;
                qualityLevel = value;
            }
        }

        public string Label
        {
            get
            {
                return label;
            }
            set
            {
                if (label == value) return;
                label = value;
            }
        }

        /// <summary>
        /// The setter, like the others in this class, leaves the field untouched when the value is
        /// unchanged.
        /// </summary>
        public int ComponentID
        {
            get
            {
                return iComponentID;
            }
            set
            {
                if (iComponentID == value) return;
                iComponentID = value;
            }
        }

        /// <summary>
        /// Together with ComponentID it sets the inclusive range of compIDs whose trajectories
        /// SetUPUnipen adds to this segment's pen.
        /// </summary>
        public int Offset
        {
            get
            {
                return iOffset;
            }
            set
            {
                if (iOffset == value) return;
                iOffset = value;
            }
        }
    }
    #endregion
}
