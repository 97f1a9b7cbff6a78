using System.Collections.Generic;
using System;
using UPUnipenLib.Common;
using UPUnipenLib.FileFormat;

namespace UPDatabase.FileFormat
{/// 
    /// 圖檔框式/UPDataLayout類別
    /// 此物件擷取核心UP檔中包含的sub-UP檔的框起來的筆順圖畫。
    /// 
    /// 
         //Class to record data Layout information
    public class UPDataLayout
    {

        /// 
               /// A list that store the UPUnipen type instance 
               /// 這是屬於UPUnipen的定義，包含UPHEADER, UPCONDITION,UPANNOTATION, UPSTATSET和 UPTRAJECTORY.
        /// 
        private List<UPUnipen> upUnipens;

        /// 
        /// number of columns in character template in pixels
        /// 這是UPANNOTATION.cs內，第二個物件的內容（敘述描影品的檔案元素，數目列方盒子的訊息）
        /// 書寫格內半個方格的X座標間距，單位是畫素。
        /// .X_DIM 4
        /// Box-the centers of neighboring horizontal boxes are 4 pixels apart.
        /// </summary>
        private int iX_Dim;  //X_Dim;


        /// 
        /// number of rows in character template in pixels
        /// 這是UPANNOTATION.cs內，第二個物件的內容（敘述描影品的檔案元素，數目列方盒子的訊息）
        /// 書寫格內半個方格的Y座標間距，單位是畫素。
        /// .Y_DIM 46
        /// Box-the centers of neighboring vertical boxes are 46 pixels apart.
        /// </summary>
        private int iY_Dim;  //Y_Dim;


        /// 
        /// An header list to record the horizontal line which mark upon the bitmap.
        /// 這是UPANNOTATION.cs內，第二個物件的內容（敘述描影品的檔案元素，書寫方盒子的訊息）
        /// 這個物件內容包含有書寫方盒子的（縱側牆的位置）與在橫列（lth list），
        /// 如果沒有畫方盒子，則這個標頭表示為 0。
        /// .H_Line 0 46 92 138
        /// Horizontal lines lie at the tops of the horizontal boxes. 
        /// The first horizontal line always lies on the top of the bitmap, at Y==0.
        /// 此範例顯示，書寫方盒子的縱側牆分別在0, 46, 92 和138等四個畫素位置上。
        ///
        // if <.H_LINE> box is available,while <.V_LINE> is '0',
        // we need to find the bestfit fitting box for horizontal.
        /// </summary>
        private List<int> iH_Line;  //an int list, geting from H_Line.


        /// 
        /// An header list to record the vertical line.
        /// 這是UPANNOTATION.cs內，第二個物件的內容（敘述描影品的檔案元素，書寫方盒子的訊息）
        /// 這個物件內容包含有書寫方盒子的（橫側牆的位置）與在縱列（Hlth list），
        /// 如果沒有畫方盒子，則這個標頭表示為 0。
        /// .V_Line 0 120 238 318 384 442
        /// Vertical lines lie at the sides of the vertical boxes. 
        /// The first vertical line always lies on the left hand edge of the bitmap, at X==0.
        /// 此範例顯示，書寫方盒子的橫側牆分別在0, 120, 238, 318, 384, 484等畫素位置上。///
        /// </summary>
        private List<int> iV_Line;  //an int List,where "V_line" be collected.

        /// 
        /// .START_BOX used to count when the header encounted.
        /// 
        private int iStarboxID;
        /// 
        /// the total upUnipens inside the DataLayout
        /// 
        private int iUPUnipenID;



        //default constructor.
        public UPDataLayout()
        {
            // -1 marks a dimension not yet read from a .X_DIM or .Y_DIM header.
            this.iX_Dim = -1;
            this.iY_Dim = -1;
            this.iH_Line = new List<int>();
            this.iV_Line = new List<int>();
            // Starts at -1 so the first .START_BOX, or the first pen data seen before any box,
            // gives box number 0.
            this.iStarboxID = -1;
            this.upUnipens = new List<UPUnipen>();
            this.iUPUnipenID = -1;

        }

        //Properity for UpUnipens
        public List<UPUnipen> UpUnipens
        {
            get { return this.upUnipens; }
        }

        //Properity for X_dim
        public int X_Dim
        {
            get { return this.iX_Dim; }
        }
        //Properity for Y_Dim
        public int Y_Dim
        {
            get { return this.iY_Dim; }
        }

        //Properity for H_Line
        public List<int> H_Line
        {
            get { return this.iH_Line; }
        }

        //Properity for V_Line
        public List<int> V_Line
        {
            get { return this.iV_Line; }
        }

        public void InitialDataLayout()
        {

        }

        public void SetDataLayoutParameter(UPKEYWORD kw)
        {
            try
            {
                string strTmp, sTmp;
                List<string> strTmpList;
                string strTmpEx;
                int nTmpEx;

                switch (kw.keyName)
                {
                    case ".X_DIM":
                        foreach (String myStr in kw.content_list)
                        {
                            sTmp = myStr;
                            if (UpCommonLib.SubStringSearch(null, sTmp, ".X_DIM") == true)
                            {
                                // Takes everything after the first space, so ".X_DIM 4" gives 4; a
                                // line with no space makes IndexOf return -1 and Substring throw,
                                // and a non-numeric value throws FormatException.
                                strTmp = sTmp.Substring(sTmp.IndexOf(" ")).Trim();
                                // .X_DIM takes the last matching line, while .Y_DIM below stops at
                                // the first.
                                this.iX_Dim = Convert.ToInt32(strTmp);
                            }
                        }
                        break;
                    case ".Y_DIM":
                        foreach (String myStr in kw.content_list)
                        {
                            sTmp = myStr;
                            if (UpCommonLib.SubStringSearch(null, sTmp, ".Y_DIM") == true)
                            {
                                strTmp = sTmp.Substring(sTmp.IndexOf(" ")).Trim();
                                this.iY_Dim = Convert.ToInt32(strTmp);
                                break;
                            }
                        }
                        break;
                    case ".H_LINE":

                        foreach (String myStr in kw.content_list)
                        {
                            sTmp = myStr;
                            if (UpCommonLib.SubStringSearch(null, sTmp, ".H_LINE") == true)
                            {
                                strTmp = sTmp.Substring(sTmp.IndexOf(" ")).Trim();
                                strTmpList = new List<string>();
                                // Every word after the keyword is one line position, e.g. ".H_LINE
                                // 0 46 92 138" adds 0, 46, 92 and 138; values add to what is
                                // already stored, so a second header appends.
                                UpCommonLib.GetWordsFromString(null, strTmp, out strTmpList);
                                foreach (String myStr1 in strTmpList)
                                {
                                    strTmpEx = myStr1;
                                    nTmpEx = Convert.ToInt32(strTmpEx);
                                    this.iH_Line.Add(nTmpEx);
                                }
                                break;
                            }
                        }
                        break;

                    case ".V_LINE":

                        foreach (String myStr in kw.content_list)
                        {
                            sTmp = myStr;
                            if (UpCommonLib.SubStringSearch(null, sTmp, ".V_LINE") == true)
                            {
                                strTmp = sTmp.Substring(sTmp.IndexOf(" ")).Trim();
                                strTmpList = new List<string>();
                                UpCommonLib.GetWordsFromString(null, strTmp, out strTmpList);
                                foreach (String myStr1 in strTmpList)
                                {
                                    strTmpEx = myStr1;
                                    nTmpEx = Convert.ToInt32(strTmpEx);
                                    this.iV_Line.Add(nTmpEx);
                                }
                                break;
                            }
                        }
                        break; ;

                    case ".START_BOX":
                        this.iStarboxID++;
                        // Numbering of UPUnipens starts again within each box, so the first one in
                        // the new box gets 0.
                        this.iUPUnipenID = -1; //every time start box being encountered.
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetUPUnipen(UPKEYWORD kw, List<UPSEGMENT> segments, int compID)
        {
            UPSEGMENT mySegment;
            UPUnipen myUpUnipen;
            ComponentInfo compInfo;

            switch (kw.keyName)
            {
                case ".PEN_DOWN":
                case ".PEN_UP":
                    // Keywords with only one content line make no UPUnipens.
                    if (kw.content_list.Count > 1) //at least have one line to be considered. 
                    {
                        // Pen data seen before any .START_BOX is put in box 0.
                        if (this.iStarboxID == -1) //before any start_box being encountered,
                        {
                            this.iStarboxID++; //when .STROKE_DATA fucntion call this,
                        }
                        //find All unipens blong to this datalayout
                        for (int ii = 0; ii < segments.Count; ii++)
                        {
                            mySegment = segments[ii];
                            if (mySegment.ComponentValues.Count > 0)
                            {
                                // Only the first component of a segment decides whether the
                                // segment belongs to compID; segments with no components are
                                // skipped.
                                if (mySegment.ComponentValues[0].ComponentID == compID)
                                {
                                    myUpUnipen = new UPUnipen();
                                    this.iUPUnipenID++;
                                    myUpUnipen.InitUPUnipen(kw, mySegment, this.iStarboxID, this.iUPUnipenID);
                                    upUnipens.Add(myUpUnipen);
                                }
                            }
                        }
                        //optimize upUnipens structures

                        foreach (UPUnipen upUnipen in this.UpUnipens)
                        {
                            myUpUnipen = upUnipen;
                            //then Optimize Trajectory based on (x,y),only used in memory,erased in file
                            foreach (ComponentInfo item in myUpUnipen.Segment.ComponentValues)
                            {
                                compInfo = item;
                                if (compInfo.ComponentID == compID)
                                {
                                    myUpUnipen.AddPenTrajectory(kw, compInfo);
                                    // Only the first matching component of each UPUnipen gets the
                                    // trajectory.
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
