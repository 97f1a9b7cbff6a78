/*
 * Holds the scale factors from a data set's unit keywords: points per inch and per millimetre on
 * X, Y and Z, points per gram and points per second. Each starts at 0, so 0 also stands for a unit
 * the file did not give. SetUPUnitSystem is offered each keyword UPDataSet passes on; for a known
 * name it finds the first line holding that name, takes the text after that line's first space and
 * parses it as a double.
 */
using System;
using System.Globalization;
using UPUnipenLib.Common;

namespace UPUnipenLib
{
    public class UPUnitSystem
    {
        private double dpiX;
        private double dpiY;
        private double dpiZ;
        private double dpMX;
        private double dpMY;
        private double dpMZ;
        private double dpGram;
        private double dpSecond;

        public double DpiX
        {
            get { return dpiX; }
            set {
                if (dpiX == value)
                    return;
                dpiX = value; }
        }

        public double DpiY
        {
            get { return dpiY; }
            set {
                if (dpiY == value)
                    return;
                dpiY = value; }
        }

        public double DpiZ
        {
            get { return dpiZ; }
            set {
                if (dpiZ == value)
                    return;
                dpiZ = value; }
        }

        public double DpSecond
        {
            get { return dpSecond; }
            set {
                if (dpSecond == value)
                    return;
                dpSecond = value; }
        }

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
        /// Example: ".X_POINTS_PER_INCH 1000" gives dpiX 1000. Parsing uses the invariant culture,
        /// so "0.5" reads as one half whatever the machine's locale.
        /// </summary>
        public void SetUPUnitSystem (UPKEYWORD kw)
        {
           string tmp, value;
           switch (kw.keyName)
           {
               case ".X_POINTS_PER_INCH":
                   // Only the first line holding the name is read; the break leaves the loop, so a
                   // value on a later line or a second header is ignored.
                   foreach (string s in kw.content_list)
                   {
                       tmp = s;
                       if (UpCommonLib.SubStringSearch(null, tmp, ".X_POINTS_PER_INCH"))
                       {
                           // The value must sit on the header line: the trimmed text after its
                           // first space.
                           value = tmp.Substring(tmp.IndexOf(" ")).Trim();
                           dpiX = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                           break;
                       }
                   }
                   break;
               case ".Y_POINTS_PER_INCH":
                   foreach (string s in kw.content_list)
                   {
                       tmp = s;
                       if (UpCommonLib.SubStringSearch(null, tmp, ".Y_POINTS_PER_INCH"))
                       {
                           value = tmp.Substring(tmp.IndexOf(" ")).Trim();
                           dpiY = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                           break;
                       }
                   }
                   break;
               case ".Z_POINTS_PER_INCH":
                   foreach(string s in kw.content_list)
                   {
                       tmp = s;
                       if (UpCommonLib.SubStringSearch(null, tmp, ".Z_POINTS_PER_INCH"))
                       {
                           value = tmp.Substring(tmp.IndexOf(" ")).Trim();
                           dpiZ = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                           break;
                       }
                   }
                   break;
               // The millimetre, gram and second cases follow the same pattern, each writing its
               // own field.
               case ".X_POINTS_PER_MM":
                   foreach (string s in kw.content_list)
                   {
                       tmp = s;
                       if (UpCommonLib.SubStringSearch(null, tmp, ".X_POINTS_PER_MM"))
                       {
                           value = tmp.Substring(tmp.IndexOf(" ")).Trim();
                           dpMX = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                           break;
                       }
                   }
                   break;
               case ".Y_POINTS_PER_MM":
                   foreach (string s in kw.content_list)
                   {
                       tmp = s;
                       if (UpCommonLib.SubStringSearch(null, tmp, ".Y_POINTS_PER_MM"))
                       {
                           value = tmp.Substring(tmp.IndexOf(" ")).Trim();
                           dpMY = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                           break;
                       }
                   }
                   break;
               case ".Z_POINTS_PER_MM":
                   foreach (string s in kw.content_list)
                   {
                       tmp = s;
                       if (UpCommonLib.SubStringSearch(null, tmp, ".Z_POINTS_PER_MM"))
                       {
                           value = tmp.Substring(tmp.IndexOf(" ")).Trim();
                           dpMZ = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                           break;
                       }
                   }
                   break;
               case ".POINTS_PER_GRAM":
                   foreach (string s in kw.content_list)
                   {
                       tmp = s;
                       if (UpCommonLib.SubStringSearch(null, tmp, ".POINTS_PER_GRAM"))
                       {
                           value = tmp.Substring(tmp.IndexOf(" ")).Trim();
                           dpGram = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                           break;
                       }
                   }
                   break;
               case ".POINTS_PER_SECOND":
                   foreach (string s in kw.content_list)
                   {
                       tmp = s;
                       if (UpCommonLib.SubStringSearch(null, tmp, ".POINTS_PER_SECOND"))
                       {
                           value = tmp.Substring(tmp.IndexOf(" ")).Trim();
                           // Points per second is exposed through DpSecond; the millimetre and
                           // gram factors have no property in this class.
                           dpSecond = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                           break;
                       }
                   }
                   break;
               // Any other keyword leaves every factor as it was.
               default:
                   break;
           }
        }
    }
}
