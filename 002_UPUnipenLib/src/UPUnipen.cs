/*
 * Collects the strokes of one labelled segment. InitUPUnipen copies the segment's label,
 * hierarchy, first stroke and offset, and must run before AddPenTrajectory, which reads the stored
 * segment. A stroke added as the segment's first or last is cut to the segment's point range, and
 * each stroke receives the running box, so Top and Bottom span all strokes added.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using UPUnipenLib.Common;
namespace UPUnipenLib
{
    public class UPUnipen
    {
        private int iStartBoxID;
        private int  iUnipen;
        private string hierachy;
        private string label;

        List<UPPenTrajectory> penTrajectories;

        private int iCompID;
        private int iOffset;

        private Point top;
        private Point bottom;

        private UPSEGMENT segment;

        public int ComponentID
        {
            get { return iCompID; }
        }

        public int Offset
        {
            get { return iOffset; }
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

        public UPUnipen()
        {
            label = "";
            hierachy = "";
            iStartBoxID = -1;
            iUnipen = -1;
            iCompID = -1;
            iOffset = 0;
            penTrajectories = new List<UPPenTrajectory>();
            top = Point.Empty;
            bottom = Point.Empty;
        }

        public void InitUPUnipen(UPKEYWORD kw, UPSEGMENT sm, int dbID,int unpID)
        {
            // Capacity is the number of strokes the segment spans: Offset counts the strokes after
            // the first, so "3-5" gives 3.
            penTrajectories = new List<UPPenTrajectory>(sm.Offset + 1);
            segment = sm;
            hierachy = sm.Hierachy;
            label = sm.Label;
            // dbID and unpID are only stored and returned through StartBoxID and UnipenID.
            iStartBoxID = dbID;
            iUnipen = unpID;
            iCompID = segment.ComponentID;
            iOffset = segment.Offset;
        }

        /// <summary>
        /// Adds one stroke, cut to the segment's point range at its first and last stroke. The
        /// first stroke starts at the point after ":" in the start; the last stroke ends at the
        /// point after ":" in the end. When Offset is 0, the end point index sets the cut-off too.
        /// </summary>
        public void AddPenTrajectory(UPKEYWORD kw, int compID)
        {
            if (kw.content_list.Count > 1)
            {
                UPPenTrajectory up = new UPPenTrajectory(top,bottom);
                int bp = 0;
                // content_list[0] is the header line, so Count minus 2 is the index of the last
                // data line; with five data lines ep is 4 and every point is kept.
                int ep = kw.content_list.Count -1 - 1;
                // First stroke: a start such as "3:2" sets bp to 2. When Offset is 0, the else-if
                // below cannot match this same stroke, so its end index is read here; "3:2-3:6"
                // gives bp 2 and ep 6.
                if (compID == segment.ComponentID)
                {
                    if (UpCommonLib.SubStringSearch(null, segment.Delineation, ":"))
                    {
                        if (UpCommonLib.SubStringSearch(null, segment.Delineation, "-"))
                        {
                            string tmpst = segment.Delineation;
                            tmpst = tmpst.Substring(0, tmpst.IndexOf("-"));
                            if (UpCommonLib.SubStringSearch(null,tmpst,":"))
                            {
                                // A non-numeric index throws out of this method; nothing here
                                // catches it.
                                bp = Convert.ToInt32(tmpst.Substring(tmpst.IndexOf(":") + 1).Trim());
                            }
                            if (segment.Offset == 0)
                            {
                                tmpst = segment.Delineation;
                                tmpst = tmpst.Substring(tmpst.IndexOf("-")+1);
                                if (UpCommonLib.SubStringSearch(null, tmpst, ":"))
                                {
                                    ep = Convert.ToInt32(tmpst.Substring(tmpst.IndexOf(":") + 1).Trim());
                                }
                            }
                        }
                    }
                }
                else if (compID == (segment.ComponentID + Offset))
                {
                    if (UpCommonLib.SubStringSearch(null, segment.Delineation, "-"))
                    {
                        string tmpst = segment.Delineation;
                        tmpst = tmpst.Substring(tmpst.IndexOf("-") + 1);
                        if (UpCommonLib.SubStringSearch(null, tmpst, ":"))
                        {
                            ep = Convert.ToInt32(tmpst.Substring(tmpst.IndexOf(":") + 1).Trim());
                        }
                    }
                }
                up.SetPenTrajectory(compID,kw,bp,ep);
                // The grown box is carried to the next stroke through these fields.
                top = up.m_Top;
                bottom = up.m_Bottom;

                penTrajectories.Add(up);
            }
        }
    }

}
