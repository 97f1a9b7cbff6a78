/*
 * Turns one .PEN_DOWN or .PEN_UP block into a stroke: the raw point lines, integer points from
 * each line's first two words, and a bounding box. The box starts from the corners passed to the
 * constructor, so a caller that passes in the previous stroke's box and reads it back grows one
 * box over many strokes, as UPUnipen does. One overload reads every data line; the other keeps
 * only data lines whose index falls in a range. A parse error shows a message and leaves the
 * points read so far.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using UPUnipenLib.Common;
using System.Windows.Forms;

/*
.PEN_DOWN <
  x(1) y(1)
  x(2) y(2)
  ...
  x(n) y(n)
> ...
.PEN_UP <
  x(1) y(1)
  x(2) y(2)
  ...
  x(n) y(n)
> ...
        */
namespace UPUnipenLib
{
    public class UPPenTrajectory
    {
        /// <summary>
        /// Stays -1 when the block has no data line.
        /// </summary>
        private int iComponentID;
        private string keyname;
        /// <summary>
        /// Trimmed raw lines, including lines with fewer than two words and columns beyond X and Y.
        /// </summary>
        private List<string> penDowns;
        private List<Point> points;
        /// <summary>
        /// top holds the least X and Y seen and bottom the greatest, in the file's point units.
        /// </summary>
        private Point top;
        private Point bottom;

        public Point m_Top
        {
            get { return top; }
        }

        public Point m_Bottom
        {
            get { return bottom; }
        }

        public int m_iComponentID
        {
            get { return iComponentID; }
        }

        public List<string> m_PenDowns
        {
            get { return penDowns; }
        }

        public List<Point> m_Points
        {
            get { return points; }
        }

        public string Keyname
        {
            get { return keyname; }
        }

        public UPPenTrajectory(Point t, Point bt) 
        {
            iComponentID = -1;
            penDowns = new List<string>();
            points = new List<Point>();
            top = t;
            bottom = bt;
            keyname = "";
        }

        /// <summary>
        /// Reads all data lines. A line holding the keyword name only records keyname, so points
        /// written on the header line itself are not read.
        /// </summary>
        public void SetPenTrajectory(int id, UPKEYWORD kw)
        {
            try
            {
                if (kw.keyName == ".PEN_DOWN"
                    || kw.keyName == ".PEN_UP")
                {
                    // Count above 1 means at least one line after the header, the same test
                    // UPDataSet uses before assigning a stroke number.
                    if (kw.content_list.Count > 1)
                    {
                        iComponentID = id;
                        foreach (string s in kw.content_list)
                        {
                            string pd;
                            if (UpCommonLib.SubStringSearch(null, s, ".PEN_DOWN")
                                || UpCommonLib.SubStringSearch(null, s, ".PEN_UP"))
                            {
                                // keyname is set only when a header line is seen; otherwise it
                                // stays empty.
                                keyname = kw.keyName;
                            }
                            else
                            {
                                pd = s.Trim();
                                penDowns.Add(pd);
                                List<string> st = new List<string>();
                                UpCommonLib.GetWordsFromString(null, pd, out st);
                                // Columns past the second are kept only in penDowns; a line with
                                // fewer than two words adds no point.
                                if (st.Count >= 2)
                                {
                                    Point ps = new Point();
                                    // A non-integer value such as "12.5" throws; the catch below
                                    // shows it and the rest of the block is skipped.
                                    ps.X = Convert.ToInt32(st[0]);
                                    ps.Y = Convert.ToInt32(st[1]);
                                    points.Add(ps);
                                    // An empty box at the stroke's first point counts as no box
                                    // yet; later points extend it, even when it sits at (0,0).
                                    if (bottom.IsEmpty && top.IsEmpty && points.Count == 1)
                                    {
                                        top = ps;
                                        bottom = ps;
                                    }
                                    else
                                    {
                                        // Example: box (10,20)-(10,20) and point (5,30) give top
                                        // (5,20) and bottom (10,30). The else branches rely on top
                                        // never exceeding bottom.
                                        if (ps.X < top.X)
                                        {
                                            top.X = ps.X;
                                        }
                                        else if (ps.X > bottom.X)
                                        {
                                            bottom.X = ps.X;
                                        }
                                        if (ps.Y < top.Y)
                                        {
                                            top.Y = ps.Y;
                                        }
                                        else if (ps.Y > bottom.Y)
                                        {
                                            bottom.Y = ps.Y;
                                        }
                                    }
                                }
                            }
                        }
                       
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            
               
        }

        public void SetPenTrajectory(int id, UPKEYWORD kw,int bp,int ep)
        {
            try
            {
                if (kw.keyName == ".PEN_DOWN"
                    || kw.keyName == ".PEN_UP")
                {
                    if (kw.content_list.Count > 1)
                    {
                        iComponentID = id;
                        int cnt = 0;
                        foreach (string s in kw.content_list)
                        {
                            string pd;
                            if (UpCommonLib.SubStringSearch(null, s, ".PEN_DOWN")
                                || UpCommonLib.SubStringSearch(null, s, ".PEN_UP"))
                            {
                                keyname = kw.keyName;
                            }
                            else
                            {
                                // Lines before bp are counted but not stored.
                                if (cnt < bp)
                                {
                                    cnt++;
                                    continue;
                                }
                                else if (cnt >= bp && cnt <= ep)
                                {
                                    pd = s.Trim();
                                    penDowns.Add(pd);
                                    List<string> st = new List<string>();
                                    UpCommonLib.GetWordsFromString(null, pd, out st);
                                    if (st.Count >= 2)
                                    {
                                        Point ps = new Point();
                                        ps.X = Convert.ToInt32(st[0]);
                                        ps.Y = Convert.ToInt32(st[1]);
                                        points.Add(ps);
                                        // Same box rule as the full overload, measured only over
                                        // the kept points.
                                        if (bottom.IsEmpty && top.IsEmpty && points.Count == 1)
                                        {
                                            top = ps;
                                            bottom = ps;
                                        }
                                        else
                                        {
                                            if (ps.X < top.X)
                                            {
                                                top.X = ps.X;
                                            }
                                            else if (ps.X > bottom.X)
                                            {
                                                bottom.X = ps.X;
                                            }
                                            if (ps.Y < top.Y)
                                            {
                                                top.Y = ps.Y;
                                            }
                                            else if (ps.Y > bottom.Y)
                                            {
                                                bottom.Y = ps.Y;
                                            }
                                        }
                                    }
                                    cnt++;
                                    continue;
                                }
                                else if (cnt > ep)
                                {
                                    break;
                                }
                                
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An error shows a message; points already added stay.
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
