/*
 * Assembles one labeled unipen sample from its segment and strokes. InitUPUnipen copies the
 * segment, its hierarchy and label and the two IDs, and starts an empty stroke list.
 * AddPenTrajectory then parses one pen keyword per call over the point range its ComponentInfo
 * names. Top and Bottom are the running bounding box across all strokes added so far.
 */
#region Using
using System;
using System.Collections.Generic;
using System.Linq;

using System.Drawing;
using System.Windows.Forms;

using UPUnipenLib.Common;
#endregion

namespace UPUnipenLib.FileFormat
{
    public class UPUnipen
    {
        #region Class Members
        private int iStartBoxID;    //which box it comes from
        private int iUnipen;        //ith unipen in the boxes
        private string hierachy;    //record the letter/word ...
        private string label;

        private List<UPPenTrajectory> penTrajectories;

        private Point top;
        private Point bottom;

        private UPSEGMENT segment;
        #endregion

        #region Get/Set
        public UPSEGMENT Segment
        {
            get { return segment; }
        }

        public int StartBoxID
        {
            get { return iStartBoxID; }
        }

        public int UnipenID
        {
            get { return iUnipen; }
        }
        
        public string Hierachy
        {
            get { return hierachy; }
        }

        public string Label
        {
            get { return label; }
        }

        public Point Top
        {
            get { return top; }
        }

        public Point Bottom
        {
            get { return bottom; }
        }

        public List<UPPenTrajectory> PenTrajectories
        {
            get { return penTrajectories; }
        }
        #endregion

        #region Constructor
        public UPUnipen()
        {
            label = "";
            hierachy = "";
            iStartBoxID = -1;
            iUnipen = -1;

            segment = new UPSEGMENT();
            penTrajectories = new List<UPPenTrajectory>();

            // Empty corners let the first parsed point of the first stroke start the box.
            top = Point.Empty;
            bottom = Point.Empty;
        }
        #endregion

        #region Public Methods
        public void InitUPUnipen(UPKEYWORD kw, UPSEGMENT sm, int dbID, int unpID)
        {
            // Replaces any earlier stroke list, so strokes added before a second InitUPUnipen call
            // are dropped. The capacity is only a size hint.
            penTrajectories = new List<UPPenTrajectory>(sm.ComponentValues.Count);

            segment = sm;
            hierachy = sm.Hierachy;
            label = sm.Label;

            iStartBoxID = dbID;
            iUnipen = unpID;
        }

        public void AddPenTrajectory(UPKEYWORD kw, ComponentInfo cv)
        {
            // A keyword with at most one content line adds no stroke.
            if (kw.content_list.Count > 1)
            {
                // The new stroke is seeded with the current box, so its returned Top and Bottom
                // also cover earlier strokes.
                UPPenTrajectory ppt = new UPPenTrajectory(top, bottom);

                int begin = cv.startpoint;
                int end = -1;

                // An endpoint of -1 means up to the last data line. With 6 content lines, end is
                // 6-1-1 = 4, which is the last index when one line is the keyword line and five
                // carry data.
                if (cv.endpoint == -1) 
                {
                    end = kw.content_list.Count-1 - 1;
                }
                else
                {
                    end = cv.endpoint;
                }
                ppt.SetPenTrajectory(cv.ComponentID, kw, begin, end);

                //rebuild the Up & Bottom of Point
                this.top = ppt.Top;
                this.bottom = ppt.Bottom;

                penTrajectories.Add(ppt);
            }
        }
        #endregion
    }
}
