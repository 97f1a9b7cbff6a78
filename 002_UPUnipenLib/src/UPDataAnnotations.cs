/*
 * Builds the segment list of a data set from .SEGMENT blocks. Each block's lines are joined and
 * split into a hierarchy level, a delineation, an optional quality level and a quoted label, and
 * the stroke numbers in the delineation become a component ID and an offset. UPDataSet passes this
 * list to the current data layout with every pen block, and UPUnipen later reads these fields to
 * cut strokes. Errors are reported in a message box and parsing goes on.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using UPUnipenLib.Common;

namespace UPUnipenLib
{
    public class UPDataAnnotations:UPDataDocumentation
    {
        /// <summary>
        /// Segments in the order their blocks appear; m_Segments returns this same list, so callers
        /// see later additions.
        /// </summary>
        protected List<UPSEGMENT> segments;

        public DateTime m_date;
        public string m_style;
        public string m_writer_ID;
        public string m_country;
        public string m_hand;
        public int m_age;
        public string m_sex;
        public string m_skill;
        public string m_writer_info;

        public List<UPSEGMENT> m_Segments
        {
            get { return segments; }
        }
        
        public UPDataAnnotations()
        {
            segments = new List<UPSEGMENT>();
        }

        /// <summary>
        /// Offered every keyword the data set does not route elsewhere; of the names listed only
        /// .SEGMENT changes state, and unknown names fall through to default.
        /// </summary>
        protected void SetDataAnnotations(UPKEYWORD kw)
        {
            switch (kw.keyName)
            {
                case ".DATE":
                    break;
                case ".STYLE":
                    break;
                case ".WRITER_ID":
                    break;
                case ".COUNTRY":
                    break;
                case ".HAND":
                    break;
                case ".AGE":
                    break;
                case ".SEX":
                    break;
                case ".SKILL":
                    break;
                case ".WRITER_INFO":
                    break;
                case ".SEGMENT":
                    SetUPSegment(kw);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Any exception not caught inside, such as a block with no quote character, shows a
        /// message and the block adds no segment.
        /// </summary>
        private void SetUPSegment(UPKEYWORD kw) 
        {
            try
            {
                if (kw.keyName == ".SEGMENT")
                {
                    // Gathers the block's values into one space-joined line; it starts with a
                    // space, which the Trim calls below remove.
                    string tmpLine = "";
                    foreach (string s in kw.content_list)
                    {
                        string tmpValue = "";
                        // On the header line the text before the first space is dropped, so
                        // '.SEGMENT WORD 3:2-5:4 OK "hi"' gives 'WORD 3:2-5:4 OK "hi"'; a header
                        // with no space throws here and the block adds no segment.
                        if (UpCommonLib.SubStringSearch(null, s, ".SEGMENT"))
                        {
                            tmpValue = s.Substring(s.IndexOf(" ")).Trim();
                        }
                        else
                        {
                            tmpValue = s.Trim();
                        }
                        if (!string.IsNullOrWhiteSpace(tmpValue))
                        {
                            tmpLine = tmpLine + " " + tmpValue;
                        }
                    }
                    if (tmpLine != "")
                    {
                        List<string> strline = new List<string>();
                        UPSEGMENT newsment = new UPSEGMENT();
                        // The label runs from the first quote to the end, quotes included; the
                        // character just before the quote is cut from the rest, which then holds
                        // only the words before the label. Example: 'WORD 3:2-5:4 OK "hi"' gives
                        // the label '"hi"' and the words WORD, 3:2-5:4 and OK.
                        newsment.Label = tmpLine.Substring(tmpLine.IndexOf("\"")).Trim();
                        tmpLine = tmpLine.Substring(0, tmpLine.IndexOf("\"") - 1).Trim();
                        UpCommonLib.GetWordsFromString(null,tmpLine, out strline);
                        // Fewer than two words before the label throws here, and the segment is
                        // dropped; the quality level is optional and is left empty when omitted.
                        newsment.Hierachy = strline[0].Trim();
                        newsment.Delineation = strline[1].Trim();
                        newsment.QualityLevel = strline.Count > 2 ? strline[2].Trim() : "";
                        try
                        {
                            // An empty delineation leaves ComponentID and Offset unset here.
                            if (newsment.Delineation != "")
                            {
                                // A range start-end: the start's stroke number, before any colon,
                                // is the component ID, and Offset is the end's stroke number minus
                                // it. Example: "3:2-5:4" gives ComponentID 3 and Offset 2; "4-4"
                                // gives Offset 0.
                                if (UpCommonLib.SubStringSearch(null, newsment.Delineation, "-"))
                                {
                                    string start = newsment.Delineation.Substring(0, newsment.Delineation.IndexOf("-"));
                                    string end = newsment.Delineation.Substring(newsment.Delineation.IndexOf("-") + 1);
                                    if (!UpCommonLib.SubStringSearch(null, start, ":"))
                                    {
                                        // A bad number is reported and parsing continues; the
                                        // segment is still added with ComponentID as it stood.
                                        try
                                        {
                                            newsment.ComponentID = Convert.ToInt32(start);
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show(ex.ToString());
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            start = start.Substring(0, start.IndexOf(":")).Trim();
                                            newsment.ComponentID = Convert.ToInt32(start);
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show(ex.ToString());
                                        }
                                    }
                                    // The end follows the same colon rule; its point index after
                                    // the colon is read later by UPUnipen, not here.
                                    if (!UpCommonLib.SubStringSearch(null, end, ":"))
                                    {
                                        try
                                        {
                                            int mminus = Convert.ToInt32(end);
                                            newsment.Offset = mminus - newsment.ComponentID;
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show(ex.ToString());
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            end = end.Substring(0, end.IndexOf(":")).Trim();
                                            int mminus = Convert.ToInt32(end);
                                            newsment.Offset = mminus - newsment.ComponentID;
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show(ex.ToString());
                                        }
                                    }
                                }
                                else
                                { 
                                    // A single stroke index, such as "7" or "7:3", gives a segment
                                    // inside one stroke.
                                    newsment.ComponentID = Convert.ToInt32(newsment.Delineation.Split(':')[0]);
                                    newsment.Offset = 0;
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.ToString());
                        }
                        segments.Add(newsment);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
