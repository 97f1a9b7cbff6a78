/*
 * Holds the scale factors a data set declares: points per inch and per millimetre for X, Y and Z,
 * plus points per gram and points per second. The loader hands SetUPUnitSystem each section whose
 * name it does not handle itself. SetUPUnitSystem acts on the eight unit keywords and stores the
 * number from the section's keyword line; any other section leaves the factors unchanged. A factor
 * stays 0 until its keyword is seen, and a later section with the same name overwrites it.
 */
using System;
using System.Globalization;
using UPDatabase;
using UPUnipenLib.Common;
using UPUnipenLib.FileFormat;

namespace UPDatabase.FileFormat
{
    public class UPUnitSystem
    {
        /// <summary>
        /// Zero, set by the constructor, means the matching keyword has not been applied. Only the
        /// per-inch and per-second values have public properties.
        /// </summary>
        private double dpiX;
        private double dpiY;
        private double dpiZ;
        private double dpMX;
        private double dpMY;
        private double dpMZ;
        private double dpGram;
        private double dpSecond;
        /// <summary>
        /// Get or set X dpi
        /// </summary>
        public double DpiX
        {
            get { return dpiX; }
            set
            {
                if (dpiX != value)
                {
                    dpiX = value;
                }
            }
        }

        /// <summary>
        /// Get or set Y dpi
        /// </summary>
        public double DpiY
        {
            get { return dpiY; }
            set
            {
                if (dpiY != value)
                {
                    dpiY = value;
                }
            }
        }

        /// <summary>
        /// Get or set z
        /// </summary>
        public double DpiZ
        {
            get { return dpiZ; }
            set
            {
                if (dpiZ != value)
                {
                    dpiZ = value;
                }
            }
        }

        /// <summary>
        /// Get or set dpsecond
        /// </summary>
        public double DpSecond
        {
            get { return dpSecond; }
            set
            {
                if (dpSecond != value)
                {
                    dpSecond = value;
                }
            }
        }

        /// <summary>
        /// initial unit sustem data
        /// </summary>
        public UPUnitSystem()
        {
            dpiX = 0;
            dpiY = 0;
            dpiZ = 0;

            dpMX = 0;
            dpMY = 0;
            dpMZ = 0;

            dpGram = 0;
            dpSecond = 0;
        }

        /// <summary>
        /// set the Unit system parameter
        /// </summary>
        /// <param name="kw"></param>
        public void SetUPUnitSystem(UPKEYWORD kw)
        {
            // Parses one number into the field named by kw.keyName. The first line of the section
            // that contains the keyword name is used and the rest are skipped; if no line contains
            // it, the field keeps its value.
            string content, val;

            switch (kw.keyName)
            {
                case ".X_POINTS_PER_INCH":
                    foreach (string st in kw.content_list)
                    {
                        content = st;
                        if (UpCommonLib.SubStringSearch(null, content, ".X_POINTS_PER_INCH"))
                        {
                            // The value is everything after the first space, trimmed:
                            // ".X_POINTS_PER_INCH 1000" gives "1000". A line with no space makes
                            // IndexOf return -1, and Substring then throws
                            // ArgumentOutOfRangeException, which the loader's catch reports.
                            val = content.Substring(content.IndexOf(" ")).Trim();
                            // InvariantCulture reads the dot as the decimal separator whatever the
                            // machine locale, so "2540.5" parses as 2540.5 everywhere. Text that
                            // is not a number throws FormatException.
                            dpiX = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            // This break leaves only the foreach; the break after the loop then
                            // leaves the switch.
                            break;
                        }
                    }
                    break;
                case ".Y_POINTS_PER_INCH":
                    foreach (string st in kw.content_list)
                    {
                        content = st;
                        if (UpCommonLib.SubStringSearch(null, content, ".Y_POINTS_PER_INCH"))
                        {
                            val = content.Substring(content.IndexOf(" ")).Trim();
                            dpiY = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;
                case ".Z_POINTS_PER_INCH":
                    foreach (string st in kw.content_list)
                    {
                        content = st;
                        if (UpCommonLib.SubStringSearch(null, content, ".Z_POINTS_PER_INCH"))
                        {
                            val = content.Substring(content.IndexOf(" ")).Trim();
                            dpiZ = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;

                // Per-millimetre factors are parsed the same way into their own fields. No
                // conversion is made between inch and millimetre values, so each is set
                // independently.
                case ".X_POINTS_PER_MM":
                    foreach (string st in kw.content_list)
                    {
                        content = st;
                        if (UpCommonLib.SubStringSearch(null, content, ".X_POINTS_PER_MM"))
                        {
                            val = content.Substring(content.IndexOf(" ")).Trim();
                            dpMX = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;
                case ".Y_POINTS_PER_MM":
                    foreach (string st in kw.content_list)
                    {
                        content = st;
                        if (UpCommonLib.SubStringSearch(null, content, ".Y_POINTS_PER_MM"))
                        {
                            val = content.Substring(content.IndexOf(" ")).Trim();
                            dpMY = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;
                case ".Z_POINTS_PER_MM":
                    foreach (string st in kw.content_list)
                    {
                        content = st;
                        if (UpCommonLib.SubStringSearch(null, content, ".Z_POINTS_PER_MM"))
                        {
                            val = content.Substring(content.IndexOf(" ")).Trim();
                            dpMZ = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;

                // Gram and second factors follow the same one-line pattern.
                case ".POINTS_PER_GRAM":
                    foreach (string st in kw.content_list)
                    {
                        content = st;
                        if (UpCommonLib.SubStringSearch(null, content, ".POINTS_PER_GRAM"))
                        {
                            val = content.Substring(content.IndexOf(" ")).Trim();
                            dpGram = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;
                case ".POINTS_PER_SECOND":
                    foreach (string st in kw.content_list)
                    {
                        content = st;
                        if (UpCommonLib.SubStringSearch(null, content, ".POINTS_PER_SECOND"))
                        {
                            val = content.Substring(content.IndexOf(" ")).Trim();
                            dpSecond = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;
                // Names other than the eight unit keywords change nothing, which lets the loader
                // pass every general section here.
                default:
                    break;
            }


        }


    }
}
