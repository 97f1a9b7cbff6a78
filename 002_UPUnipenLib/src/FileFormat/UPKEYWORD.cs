/*
 * Holds one parsed keyword: its name and its raw source lines. The constructor sets both to empty,
 * non-null values.
 */
#region Using
using System.Collections.Generic;
using System.Windows.Forms;
using UPUnipenLib.Common;
#endregion

namespace UPUnipenLib.FileFormat
{
    public class UPKEYWORD
    {
        public UPKEYWORD()
        {
            keyName = "";
            content_list = new List<string>();
        }

        public List<string> content_list;   //save the source

        //these isn't changed, just record
        public string keyName;
    }
}
