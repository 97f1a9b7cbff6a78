/*
 * Holds six lexicon keyword blocks. SetLexicon is offered each keyword that UPDataSet passes on,
 * but none of its cases assigns a field, so the fields stay null unless they are set from outside
 * through their public access.
 */
using System.Windows.Forms;
using UPUnipenLib.Common;

namespace UPUnipenLib
{
    public class UPLexicon
    {
        public UPKEYWORD lexicon_source;
        public UPKEYWORD lexicon_id;
        public UPKEYWORD lexicon_contact;
        public UPKEYWORD lexicon_info;
        public UPKEYWORD lexicon;
        public UPKEYWORD lexicon_freq;

        public UPLexicon()
        {}

        public void SetLexicon(UPKEYWORD kw)
        {
            switch (kw.keyName)
            {
                case ".LEXICON_SOURCE":
                    break;
                case ".LEXICON_ID":
                    break;
                case ".LEXICON_CONTACT":
                    break;
                case ".LEXICON_INFO":
                    break;
                case ".LEXICON":
                    break;
                case ".LEXICON_FREQ":
                    break;
                default:
                    break;
            }
        }
    }
}
