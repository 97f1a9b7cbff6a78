/*
 * One keyword block: its name and its non-blank raw lines, header line first.
 */
using System.Collections.Generic;

namespace UPUnipenLib
{
    public class UPKEYWORD
    {

        public List<string> content_list;
        public string keyName;

        public UPKEYWORD()
        {
            keyName = "";
            content_list = new List<string>();
        }
    }
}
