/*
 * A parsed keyword block: its key name, such as ".SEGMENT", and its text lines in order.
 */
using System.Collections.Generic;

namespace UPImage.FileFormat
{
    public class UPKEYWORD
    {
        public List<string> content_list;
        public string keyName;

        public UPKEYWORD(){
            keyName = "";
            content_list = new List<string>();
        }
    }
}
