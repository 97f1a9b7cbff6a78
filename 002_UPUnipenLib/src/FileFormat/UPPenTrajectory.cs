/*
 * Turns one .PEN_DOWN or .PEN_UP keyword into a stroke. Each data line is stored as trimmed text,
 * and its first two words are parsed as integer X and Y. A bounding box is grown point by point,
 * with Top holding the minimum X and Y and Bottom the maximum. The box starts from the Top and
 * Bottom given to the constructor, so a caller can chain strokes and read back a box that covers
 * all of them. One SetPenTrajectory overload reads every data line and the other reads only a
 * range of data lines by index. Parse failures are caught and shown in a message box, and whatever
 * was added before the failure is kept.
 */
#region Using
using System;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;
using System.Threading.Tasks;

using UPUnipenLib.Common;
#endregion

namespace UPUnipenLib.FileFormat
{
    public class UPPenTrajectory
    {
        #region Class Memebers
        /// <summary>
        /// Stays -1 until a SetPenTrajectory call sees a pen keyword with more than one content
        /// line.
        /// </summary>
        private int iComponentID;
        /// <summary>
        /// Set to the keyword's name when a content line matches .PEN_DOWN or .PEN_UP, and stays
        /// empty otherwise.
        /// </summary>
        private string keyname;

        /// <summary>
        /// Holds every trimmed data line, including lines with fewer than two words, so it can have
        /// more entries than points.
        /// </summary>
        private List<string> penTrajectory;
        private List<Point> points;

        /// <summary>
        /// Each corner combines independent X and Y extremes, so it need not be one of the sampled
        /// points.
        /// </summary>
        private Point top;
        private Point bottom;
        #endregion

        #region Internal Members
        private int _maxDegreeOfParallelism = Environment.ProcessorCount;
        #endregion

        #region Get / Set
        public Point Top
        {
            get { return top; }
        }

        public Point Bottom
        {
            get { return bottom; }
        }

        public int ComponentID
        {
            get { return iComponentID; }
        }

        public List<string> PenTrajectory
        {
            get { return penTrajectory; }
        }

        public List<Point> Points
        {
            get { return points; }
        }

        public string Keyname
        {
            get { return keyname; }
        }

        public int MaxDegreeOfParallelism
        {
            get { return _maxDegreeOfParallelism; }

            set
            {
                if (value == _maxDegreeOfParallelism)
                    return;

                // A value of 0, or one above the processor count, becomes -1, which
                // ParallelOptions reads as no limit. With 8 processors, 12 gives -1 and 4 stays 4.
                if (value == 0 || value > Environment.ProcessorCount)
                    _maxDegreeOfParallelism = -1;
                else
                    _maxDegreeOfParallelism = value;

                ParallelOption.MaxDegreeOfParallelism = _maxDegreeOfParallelism;
            }
        }

        public ParallelOptions ParallelOption { get; private set; }
        #endregion

        #region Constructor
        /// <summary>
        /// t and bt seed the bounding box. Pass Point.Empty for both to let the first parsed point
        /// start a fresh box, or pass a previous box to extend it.
        /// </summary>
        public UPPenTrajectory(Point t, Point bt)
        {
            iComponentID = -1;

            penTrajectory = new List<string>();
            points = new List<Point>();
            top = t;
            bottom = bt;

            keyname = "";

            //parallel setting
            ParallelOption = new ParallelOptions();
            ParallelOption.TaskScheduler = null;
            _maxDegreeOfParallelism = System.Environment.ProcessorCount;
            ParallelOption.MaxDegreeOfParallelism = _maxDegreeOfParallelism;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Parses every data line of kw. Nothing happens unless kw is named .PEN_DOWN or .PEN_UP
        /// and has more than one content line.
        /// </summary>
        public void SetPenTrajectory(int id, UPKEYWORD kw)
        {
            try
            {
                if (kw.keyName == ".PEN_DOWN" || kw.keyName == ".PEN_UP")
                {
                    string strPoint;
                    List<string> points_position;

                    Point point = new Point();

                    if (kw.content_list.Count > 1)
                    {
                        iComponentID = id;
                        foreach (string s in kw.content_list)
                        {
                            if (UpCommonLib.SubStringSearch(null, s, ".PEN_DOWN") == true
                                || UpCommonLib.SubStringSearch(null, s, ".PEN_UP") == true)
                            {
                                // keyname takes kw.keyName, not the name the line matched.
                                keyname = kw.keyName;
                                //skip the ".PEN_DOWN" or ".PEn_UP" since it doesn't have point data
                            }
                            else
                            {
                                strPoint = s.Trim();
                                points_position = new List<string>();
                                lock(this)
                                {
                                    penTrajectory.Add(strPoint);
                                    UpCommonLib.GetWordsFromString(null, strPoint, out points_position);
                                }
                                
                                //collect point data
                                if (points_position.Count >= 2)
                                {
                                    // Only the first two words are used: words "120", "45" and "7"
                                    // give the point (120, 45). A non-integer word such as "12.5"
                                    // makes Convert.ToInt32 throw, which lands in the catch.
                                    point = new Point();
                                    point.X = Convert.ToInt32(points_position[0]);
                                    point.Y = Convert.ToInt32(points_position[1]);

                                    lock (this)
                                    {
                                        points.Add(point);
                                    }

                                    // An empty box at the stroke's first point counts as no box
                                    // yet; later points extend it, even when it sits at (0,0).
                                    if (bottom.IsEmpty == true && top.IsEmpty == true && points.Count == 1)
                                    {
                                        top = point;
                                        bottom = point;
                                    }
                                    else
                                    {
                                        // The box grows by comparison. Starting from (5,8), the
                                        // point (3,12) sets top.X to 3 and bottom.Y to 12, then
                                        // (9,4) sets bottom.X to 9 and top.Y to 4, giving Top
                                        // (3,4) and Bottom (9,12). While top does not exceed
                                        // bottom on an axis, a point below top cannot also be
                                        // above bottom, so else-if is enough.
                                        if (point.X < top.X)
                                            top.X = point.X;
                                        else if (point.X > bottom.X)
                                            bottom.X = point.X;

                                        if (point.Y < top.Y)
                                            top.Y = point.Y;
                                        else if (point.Y > bottom.Y)
                                            bottom.Y = point.Y;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a non-numeric coordinate, ends parsing here. Points,
                // lines and box changes made before it remain.
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Parses the same way as the overload above, but only data lines whose zero-based index
        /// runs from beginPoint through endPoint inclusive. Keyword lines are not counted.
        /// </summary>
        public void SetPenTrajectory(int id, UPKEYWORD kw, int beginPoint, int endPoint)
        {
            try
            {
                if (kw.keyName == ".PEN_DOWN" || kw.keyName == ".PEN_UP")
                {
                    string strPoint;
                    List<string> points_position;

                    Point point = new Point();

                    int iIndex = 0;
                    if (kw.content_list.Count > 1)
                    {
                        iComponentID = id;
                        foreach (string s in kw.content_list)
                        {
                            if (UpCommonLib.SubStringSearch(null, s, ".PEN_DOWN") == true
                                || UpCommonLib.SubStringSearch(null, s, ".PEN_UP") == true)
                            {
                                keyname = kw.keyName;
                            }
                            else
                            {
                                // Example: beginPoint 2 and endPoint 4 over data lines d0..d6 skip
                                // d0 and d1, parse d2, d3 and d4, then stop at d5 without reading
                                // d6. If endPoint is below beginPoint, the first line that reaches
                                // beginPoint breaks at once and nothing is parsed.
                                if (iIndex < beginPoint)
                                {
                                    iIndex++;
                                }
                                else if (iIndex >= beginPoint && iIndex <= endPoint)
                                {
                                    #region LOOP BODY
                                    strPoint = s.Trim();
                                    points_position = new List<string>();
                                    lock (this)
                                    {
                                        penTrajectory.Add(strPoint);
                                        UpCommonLib.GetWordsFromString(null, strPoint, out points_position);
                                    }

                                    //collect point data
                                    if (points_position.Count >= 2)
                                    {
                                        point = new Point();
                                        point.X = Convert.ToInt32(points_position[0]);
                                        point.Y = Convert.ToInt32(points_position[1]);

                                        lock (this)
                                        {
                                            points.Add(point);
                                        }

                                        // This uses the same box rule as the other overload. Its
                                        // <= and >= give the same box as < and >, since an equal
                                        // value changes nothing.
                                        if (bottom.IsEmpty == true && top.IsEmpty == true && points.Count == 1)
                                        {
                                            top = point;
                                            bottom = point;
                                        }
                                        else
                                        {
                                            if (point.X <= top.X)
                                                top.X = point.X;
                                            else if (point.X >= bottom.X)
                                                bottom.X = point.X;

                                            if (point.Y <= top.Y)
                                                top.Y = point.Y;
                                            else if (point.Y >= bottom.Y)
                                                bottom.Y = point.Y;
                                        }
                                    }

                                    // iIndex advances for parsed lines here and for skipped lines
                                    // above, so it counts every data line seen up to the break.
                                    iIndex++;
                                    #endregion
                                }
                                else if (iIndex > endPoint)
                                {
                                    // Leaves the foreach once past endPoint, so later content
                                    // lines are never read.
                                    break;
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
        #endregion
    }
}
