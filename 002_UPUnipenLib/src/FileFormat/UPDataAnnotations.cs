/*
 * Parses .SEGMENT keyword blocks into UPSEGMENT objects and collects them in arrival order, on top
 * of the declaration and documentation classes it extends. SetUPSegment joins the block's lines,
 * splits off the quoted label, and reads the hierarchy, delineation and optional quality words. It
 * hands each delineation item to GetcomponentValue, which decodes it into ComponentInfo entries
 * appended to the segment. Parse errors are shown in a message box instead of reaching the caller,
 * and a segment that fails is not stored. The other annotation keywords are matched but leave the
 * object unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using UPUnipenLib.Common;

namespace UPUnipenLib.FileFormat
{
    public  class UPDataAnnotations:UPDataDocumentation 
    {
        /// <summary>
        /// Segments in the order their keywords were read; m_Segments returns this same list, not a
        /// copy.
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
            : base()
        {
            segments = new List<UPSEGMENT>();
        }

        /// <summary>
        /// Only .SEGMENT changes state; every other key name falls through with no effect.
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

                }        
        }

        /// <summary>
        /// Decodes one delineation item into one ComponentInfo per component covered, where the
        /// item takes the form c, c:p, a-b, a:p-b, a-b:q or a:p-b:q and each letter is an integer.
        /// A component's startpoint is 0 where no start point was given, and its endpoint is -1
        /// where no end point was given. Non-numeric parts make Convert.ToInt32 throw
        /// FormatException.
        /// </summary>
        private void GetcomponentValue(string st, UPSEGMENT segment)
        {
          string st1,st2;
          int startindex,endindex;
          int pointid;
          ComponentInfo component;

            // Only the first '-' splits the item into its start part st1 and end part st2.
            if (st.Contains("-"))
            {
                    st1=st.Substring(0,st.IndexOf("-"));
                    st2 = st.Substring(st.IndexOf("-") + 1);
                    int n = 0;
                    if (st1.Contains(":") && st2.Contains(":"))
                    {
                        startindex = Convert.ToInt32(st1.Substring(0, st1.IndexOf(":")));
                        endindex = Convert.ToInt32(st2.Substring(0, st2.IndexOf(":")));
                        n = 0;
                        // Same component at both ends: "3:10-3:40" gives a single entry {3, 10,
                        // 40}.
                        if (startindex == endindex)
                        {
                            n = 0;
                            component = new ComponentInfo();
                            component.ComponentID = startindex;
                            component.startpoint = Convert.ToInt32(st1.Substring(st1.IndexOf(":") + 1));
                            component.endpoint = Convert.ToInt32(st2.Substring(st2.IndexOf(":") + 1));
                            segment.ComponentValues.Add(component);
                        }
                        else
                        {
                            // "3:10-6:5" gives n = 3: {3, 10, -1}, then 4 and 5 whole as {id, 0,
                            // -1}, then {6, 0, 5}. If b is below a, the loop adds nothing, but
                            // both end entries are still added.
                            n = endindex - startindex;
                            component = new ComponentInfo();
                            component.ComponentID = startindex;
                            component.startpoint = Convert.ToInt32(st1.Substring(st1.IndexOf(":") + 1));
                            component.endpoint = -1;
                            segment.ComponentValues.Add(component);

                            for (pointid = 1; pointid < n; pointid++)
                            {
                                 component = new ComponentInfo();
                                component.ComponentID = startindex +pointid;
                                component.startpoint = 0;
                                component.endpoint = -1;
                                segment.ComponentValues.Add(component);
                            }

                            component = new ComponentInfo();
                            component.ComponentID =endindex ;
                            component.startpoint = 0;
                            component.endpoint = Convert.ToInt32(st2.Substring(st2.IndexOf(":") + 1));
                            segment.ComponentValues.Add(component);
                        }
                    }
                    else if (st1.Contains(":"))
                    {
                        // "3:10-6" gives {3, 10, -1}, then 4, 5 and 6 whole. When b is not above
                        // a, only the first entry is added.
                        startindex = Convert.ToInt32(st1.Substring(0, st1.IndexOf(":")));
                        endindex = Convert.ToInt32(st2);
                        n = endindex - startindex;
                        component = new ComponentInfo();
                        component.ComponentID = startindex;
                        component.startpoint = Convert.ToInt32(st1.Substring(st1.IndexOf(":") + 1));
                        component.endpoint = -1;
                        segment.ComponentValues.Add(component);
                        if (n > 0)
                        {
                            for (pointid = 1; pointid <= n; pointid++)
                            {
                                component = new ComponentInfo();
                                component.ComponentID = startindex+pointid;
                                component.startpoint = 0;
                                component.endpoint = -1;
                                segment.ComponentValues.Add(component);
                            }
                        }
                    }
                    else if (st2.Contains(":"))
                    {
                           // "3-6:5" gives 3, 4 and 5 whole, then {6, 0, 5}. When b is not above
                           // a, only the end entry {b, 0, q} is added.
                           startindex = Convert.ToInt32(st1);
                        endindex = Convert.ToInt32(st2.Substring(0, st2.IndexOf(":")));
                        n = endindex - startindex;
                        if (n > 0)
                        {
                            for (pointid = 0; pointid < n; pointid++)
                            {
                                 component = new ComponentInfo();
                                component.ComponentID = startindex +pointid;
                                component.startpoint = 0;
                                component.endpoint = -1;
                                segment.ComponentValues.Add(component);
                            }
                            component = new ComponentInfo();
                            component.ComponentID = endindex ;
                            component.startpoint =0;
                            component.endpoint = Convert.ToInt32(st2.Substring(st2.IndexOf(":") + 1));
                            segment.ComponentValues.Add(component);
                        }
                        else
                        {
                            component = new ComponentInfo();
                            component.ComponentID = endindex;
                            component.startpoint = 0;
                            component.endpoint = Convert.ToInt32(st2.Substring(st2.IndexOf(":") + 1));
                            segment.ComponentValues.Add(component);
                            
                        }
                    }
                    else
                    {
                         // "3-6" gives the four entries 3 to 6 whole. "3-3" gives one entry, and
                         // "6-3" gives none, since n is then negative.
                         startindex = Convert.ToInt32(st1);
                        endindex = Convert.ToInt32(st2);
                        n = endindex - startindex;
                        for (pointid = 0; pointid <= n; pointid++)
                        {
                             component = new ComponentInfo();
                            component.ComponentID = startindex+pointid;
                            component.startpoint = 0;
                            component.endpoint = -1;
                            segment.ComponentValues.Add(component);
                        }
                    }
                   
            }
            else if (st.Contains(":"))
            {
                // "5:12" has a start point but no end point, so it gives {5, 12, -1}.
                st1 = st.Substring(0, st.IndexOf(":"));
                st2 = st.Substring(st.IndexOf(":") + 1);
                 component = new ComponentInfo();
                component.ComponentID = Convert.ToInt32(st1);
                component.startpoint =Convert.ToInt32(st2);
                component.endpoint = -1;
                segment.ComponentValues.Add(component);
            }
            else
            {
                // A bare number such as "5" gives {5, 0, -1}.
                component = new ComponentInfo();
                component.ComponentID = Convert.ToInt32(st);
                component.startpoint = 0;
                component.endpoint = -1;
                segment.ComponentValues.Add(component);
            }
        }

        /// <summary>
        /// Builds at most one segment from a keyword block and appends it to segments only when
        /// every step succeeds. Any exception is shown with MessageBox.Show and swallowed, so the
        /// caller never sees a failure.
        /// </summary>
        private  void SetUPSegment(UPKEYWORD kw)
        {
            string st;
            string strSegment;
            List<string> words_list;
            UPSEGMENT segment;
            string delstr;
            List<string> delarray;
            try
            {
                if (kw.keyName == ".SEGMENT")
                {
                    st = "";
                    // Lines are joined with single spaces, taking the keyword line from its first
                    // space on, so a segment may span several lines. st keeps a leading space from
                    // the first join.
                    foreach (var each_line in kw.content_list)
                    {
                        strSegment = "";
                        if (UpCommonLib.SubStringSearch(null, each_line, ".SEGMENT"))
                        {
                            strSegment = each_line.Substring(each_line.IndexOf(" "));
                        }
                        else
                        {
                            strSegment = each_line;
                        }
                        if (!string.IsNullOrWhiteSpace(strSegment))
                        {
                            st = string.Format("{0} {1}", st, strSegment.Trim());
                        }
                    }
                    // For the line .SEGMENT WORD 0:5-2:3,4 Q "hi", Label becomes "hi" with its
                    // quotes, and the text before the quote gives the words WORD, 0:5-2:3,4 and Q.
                    // The delineation items 0:5-2:3 and 4 then yield {0, 5, -1}, {1, 0, -1}, {2,
                    // 0, 3} and {4, 0, -1}.
                    if (st != "")
                    {
                        words_list = new List<string>();
                        segment = new UPSEGMENT();
                        // The label runs from the first double quote to the end, quotes included.
                        // With no quote, IndexOf returns -1, Substring throws, and the outer catch
                        // drops the segment.
                        segment.Label = st.Substring(st.IndexOf("\"")).Trim();
                        // The -1 drops the character just before the quote, normally the
                        // separating space.
                        st = st.Substring(0,st.IndexOf("\"")-1).Trim();
                        UpCommonLib.GetWordsFromString(null, st, out words_list);
                        // Fewer than two words before the label makes the index throw, which the
                        // outer catch handles.
                        segment.Hierachy = words_list[0].Trim();
                        
                        segment.Delineation = words_list[1].Trim();
                        // The quality level is optional and is left empty when the line omits it.
                        segment.QualityLevel = words_list.Count > 2 ? words_list[2].Trim() : "";
                        try
                        {
                            delstr = segment.Delineation;
                            // Commas become spaces, so a list like "0:5-2:3,4" splits into
                            // separate items.
                            delstr = UpCommonLib.ReplaceSubString(delstr, ",", " ");
                            delarray = new List<string>();
                            UpCommonLib.GetWordsFromString(null, delstr, out delarray);
                            if (delarray.Count > 0)
                            {
                                foreach (var s in delarray)
                                {
                                    GetcomponentValue(s, segment);
                                }
                                

                            }
                            else
                            {
                                GetcomponentValue(delstr, segment);
                                
                            }
                            // The segment is stored only after all its items decode. On an error
                            // the inner catch returns, dropping the segment and its partly filled
                            // components.
                            this.segments.Add(segment);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.ToString());
                            return;
                        }
                        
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
