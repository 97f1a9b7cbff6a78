/*
 * Records the resolution values of a file: points per inch and per millimetre on X, Y and Z, and
 * points per gram and per second. SetUPUnitSystem takes one keyword and picks the field by its
 * exact name. It then finds the first content line that SubStringSearch matches against that same
 * name and parses the text after that line's first space as an invariant-culture double. Only the
 * per-inch values and DpSecond are exposed through properties; the rest are held privately.
 */
#region Using
using System;
using System.Globalization;

using UPUnipenLib.Common;
#endregion

namespace UPUnipenLib.FileFormat
{
    public class UPUnitSystem
    {
        #region Class Members
        //for points per xxx
        private double dpiX;
        private double dpiY;
        private double dpiZ;
        
        /// <summary>
        /// Filled from .X_, .Y_ and .Z_POINTS_PER_MM and kept separate from the per-inch fields,
        /// with no conversion between the two.
        /// </summary>
        private double dpMX;
        private double dpMY;
        private double dpMZ;
        
        /// <summary>
        /// Filled from .POINTS_PER_GRAM and .POINTS_PER_SECOND respectively.
        /// </summary>
        private double dpGram;
        private double dpSecond;
        #endregion

        #region Get/Set
        public double DpiX 
        {
            get { return dpiX; }
            set
            {
                // Equal values return early. Otherwise the value is stored as given with no range
                // check, so 0 or negative values are accepted.
                if (dpiX == value)
                    return;

                dpiX = value;
            }
        }

        public double DpiY
        {
            get { return dpiY; }
            set
            {
                if (dpiY == value)
                    return;

                dpiY = value;
            }
        }

        public double DpiZ
        {
            get { return dpiZ; }
            set
            {
                if (dpiZ == value)
                    return;

                dpiZ = value;
            }
        }

        public double DpSecond
        {
            get { return dpSecond; }
            set
            {
                if (dpSecond == value)
                    return;

                dpSecond = value;
            }
        }
        #endregion

        #region Constructor
        public UPUnitSystem() 
        {
            // 0 marks a resolution that has not yet been read from a keyword.
            dpiX = 0;
            dpiY = 0;
            dpiZ = 0;

            dpMX = 0;
            dpMY = 0;
            dpMZ = 0;

            dpGram = 0;
            dpSecond = 0;
        }
        #endregion

        #region Public Methods
        public void SetUPUnitSystem(UPKEYWORD kw) 
        {
            string value;

            // Matching is on the exact keyName, so a name with different casing falls to default
            // and nothing changes.
            switch (kw.keyName)
            {
                case ".X_POINTS_PER_INCH":

                    // Only the first matching line is used. If none matches, dpiX keeps its
                    // earlier value.
                    foreach (string s in kw.content_list)
                    {
                        value = s;

                        if (UpCommonLib.SubStringSearch(null, value, ".X_POINTS_PER_INCH") == true)
                        {
                            string val = value.Substring(value.IndexOf(" "));
                            // The value is parsed with InvariantCulture, so "254.5" reads as 254.5
                            // whatever the machine's decimal separator.
                            val = val.Trim();

                            //assignment value
                            dpiX = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            // Stops at the first match, so a later repeated line cannot override
                            // it.
                            break;
                        }
                    }

                    break;

                // Same pattern as the X case, writing dpiY.
                case ".Y_POINTS_PER_INCH":
                    foreach (string s in kw.content_list)
                    {
                        value = s;

                        if (UpCommonLib.SubStringSearch(null, value, ".Y_POINTS_PER_INCH") == true)
                        {
                            string val = value.Substring(value.IndexOf(" "));
                            val = val.Trim();

                            //assignment value
                            dpiY = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;
                
                // Same pattern, writing dpiZ.
                case ".Z_POINTS_PER_INCH":
                    foreach (string s in kw.content_list)
                    {
                        value = s;

                        if (UpCommonLib.SubStringSearch(null, value, ".Z_POINTS_PER_INCH") == true)
                        {
                            string val = value.Substring(value.IndexOf(" "));
                            val = val.Trim();

                            //assignment value
                            dpiZ = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;
                
                // Same pattern for points per millimetre on X, writing dpMX.
                case ".X_POINTS_PER_MM":
                    foreach (string s in kw.content_list)
                    {
                        value = s;

                        if (UpCommonLib.SubStringSearch(null, value, ".X_POINTS_PER_MM") == true)
                        {
                            string val = value.Substring(value.IndexOf(" "));
                            val = val.Trim();

                            //assignment value
                            dpMX = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;
              
                // Same pattern, writing dpMY.
                case ".Y_POINTS_PER_MM":
                    foreach (string s in kw.content_list)
                    {
                        value = s;

                        if (UpCommonLib.SubStringSearch(null, value, ".Y_POINTS_PER_MM") == true)
                        {
                            string val = value.Substring(value.IndexOf(" "));
                            val = val.Trim();

                            //assignment value
                            dpMY = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;
               
                // Same pattern, writing dpMZ.
                case ".Z_POINTS_PER_MM":
                    foreach (string s in kw.content_list)
                    {
                        value = s;

                        if (UpCommonLib.SubStringSearch(null, value, ".Z_POINTS_PER_MM") == true)
                        {
                            string val = value.Substring(value.IndexOf(" "));
                            val = val.Trim();

                            //assignment value
                            dpMZ = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;
              
                // Same pattern, writing dpGram.
                case ".POINTS_PER_GRAM":
                    foreach (string s in kw.content_list)
                    {
                        value = s;

                        if (UpCommonLib.SubStringSearch(null, value, ".POINTS_PER_GRAM") == true)
                        {
                            string val = value.Substring(value.IndexOf(" "));
                            val = val.Trim();

                            //assignment value
                            dpGram = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;
                
                // Same pattern, writing dpSecond.
                case ".POINTS_PER_SECOND":
                    foreach (string s in kw.content_list)
                    {
                        value = s;

                        if (UpCommonLib.SubStringSearch(null, value, ".POINTS_PER_SECOND") == true)
                        {
                            string val = value.Substring(value.IndexOf(" "));
                            val = val.Trim();

                            //assignment value
                            dpSecond = Convert.ToDouble(val, CultureInfo.InvariantCulture);
                            break;
                        }
                    }
                    break;

                // Any other keyword name returns without touching a field.
                default:
                    //do nothing
                    return;
            }
        }
        #endregion
    }
}
