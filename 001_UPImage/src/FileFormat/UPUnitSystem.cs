/*
 * Reads the resolution and rate settings of a file from their keyword blocks into eight doubles,
 * each 0.0 until its keyword is read. SetUPUnitSystem picks the field by key name and finds the
 * first line that contains that name. It then parses the text after that line's first space with
 * the invariant culture. Only the three inch resolutions and the per-second rate have public
 * properties; the per-millimetre and per-gram values stay in private fields.
 */
using System;
using System.Globalization;
using UPImage.Common;

namespace UPImage.FileFormat
{
    public class UPUnitSystem
    {
        /// <summary>
        /// Points per inch along each axis, set from the .X_, .Y_ and .Z_POINTS_PER_INCH keywords.
        /// </summary>
        private double dpiX;
        private double dpiY;
        private double dpiZ;
        /// <summary>
        /// Points per millimetre along each axis, from the matching _PER_MM keywords.
        /// </summary>
        private double dpMX;
        private double dpMY;
        private double dpMZ;
        /// <summary>
        /// Points per gram and per second, from .POINTS_PER_GRAM and .POINTS_PER_SECOND.
        /// </summary>
        private double dpGram;
        private double dpSecond;

        public double DpiX
        {
            get { return dpiX; }
            set 
            {
                if (dpiX == value) return;
                dpiX = value;
            }
        }

        public double DpiY
        {
            get { return dpiY; }
            set
            {
                if (dpiY == value) return;
                dpiY = value;
            }
        }

        public double DpiZ
        {
            get { return dpiZ; }
            set
            {
                if (dpiZ == value) return;
                dpiZ = value;
            }
        }

        public double DpSecond
        {
            get { return dpSecond; }
            set
            {
                if (dpSecond == value) return;
                dpSecond = value;
            }
        }

        /// <summary>
        /// A value of 0.0 marks a setting whose keyword has not been read.
        /// </summary>
        public UPUnitSystem()
        {
            dpiX = 0.0;
            dpiY = 0.0;
            dpiZ = 0.0;
            dpMX = 0.0;
            dpMY = 0.0;
            dpMZ = 0.0;
            dpGram = 0.0;
            dpSecond = 0.0;

        }

         public void SetUPUnitSystem(UPKEYWORD kw)
        {
            string st,strDpi;

           
            switch (kw.keyName)
            {
                case ".X_POINTS_PER_INCH":
                    foreach (var each_line in kw.content_list)
                    {
                        st = each_line;
                        if (UpCommonLib.SubStringSearch(st, ".X_POINTS_PER_INCH"))
                        {
                            // For ".X_POINTS_PER_INCH 1000" the first space is at index 18, so
                            // Substring gives " 1000" and Trim leaves "1000". A line with leading
                            // whitespace breaks this, since the first space is then at index 0 and
                            // the keyword stays in the string.
                            strDpi = st.Substring(st.IndexOf(" ")).Trim();
                            // The invariant culture makes "300.5" read as 300.5 on any machine.
                            // Under a culture such as de-DE, which uses a comma for decimals, the
                            // dot would be taken as a group separator and the value read as 3005.
                            this.dpiX = Convert.ToDouble(strDpi, CultureInfo.InvariantCulture);
                            // Stops at the first matching line, so later lines in the block are
                            // not read.
                            break;
                        }
                    }
                    break;
                case ".Y_POINTS_PER_INCH":
                    foreach (var each_line in kw.content_list)
                    {
                        st = each_line;
                        if (UpCommonLib.SubStringSearch(st, ".Y_POINTS_PER_INCH"))
                        {
                            strDpi = st.Substring(st.IndexOf(" ")).Trim();
                            this.dpiY = Convert.ToDouble(strDpi, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;
                case ".Z_POINTS_PER_INCH":
                    foreach (var each_line in kw.content_list)
                    {
                        st = each_line;
                        if (UpCommonLib.SubStringSearch(st, ".Z_POINTS_PER_INCH"))
                        {
                            strDpi = st.Substring(st.IndexOf(" ")).Trim();
                            this.dpiZ = Convert.ToDouble(strDpi, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;
                // The millimetre and gram cases follow the same steps, writing to fields that no
                // property exposes.
                case ".X_POINTS_PER_MM":
                    foreach (var each_line in kw.content_list)
                    {
                        st = each_line;
                        if (UpCommonLib.SubStringSearch(st, ".X_POINTS_PER_MM"))
                        {
                            strDpi = st.Substring(st.IndexOf(" ")).Trim();
                            this.dpMX = Convert.ToDouble(strDpi, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;
                case ".Y_POINTS_PER_MM":
                    foreach (var each_line in kw.content_list)
                    {
                        st = each_line;
                        if (UpCommonLib.SubStringSearch(st, ".Y_POINTS_PER_MM"))
                        {
                            strDpi = st.Substring(st.IndexOf(" ")).Trim();
                            this.dpMY = Convert.ToDouble(strDpi, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;
                case ".Z_POINTS_PER_MM":
                    foreach (var each_line in kw.content_list)
                    {
                        st = each_line;
                        if (UpCommonLib.SubStringSearch(st, ".Z_POINTS_PER_MM"))
                        {
                            strDpi = st.Substring(st.IndexOf(" ")).Trim();
                            this.dpMZ = Convert.ToDouble(strDpi, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;
                case ".POINTS_PER_GRAM":
                    foreach (var each_line in kw.content_list)
                    {
                        st = each_line;
                        if (UpCommonLib.SubStringSearch(st, ".POINTS_PER_GRAM"))
                        {
                            strDpi = st.Substring(st.IndexOf(" ")).Trim();
                            this.dpGram = Convert.ToDouble(strDpi, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;
                case ".POINTS_PER_SECOND":
                    foreach (var each_line in kw.content_list)
                    {
                        st = each_line;
                        if (UpCommonLib.SubStringSearch(st, ".POINTS_PER_SECOND"))
                        {
                            strDpi = st.Substring(st.IndexOf(" ")).Trim();
                            this.dpSecond = Convert.ToDouble(strDpi, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;
            }
        }

        
    }
}
