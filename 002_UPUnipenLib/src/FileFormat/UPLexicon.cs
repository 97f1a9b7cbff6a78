/*
 * Groups six lexicon keywords as public fields. SetLexicon switches on a keyword's exact name over
 * the six lexicon names, and no branch changes any field.
 */
#region Using

using UPUnipenLib.Common;
#endregion

namespace UPUnipenLib.FileFormat
{
    public class UPLexicon
    {
        #region Class Members
        public UPKEYWORD lexicon_source;
        public UPKEYWORD lexicon_id;
        public UPKEYWORD lexicon_contact;
        public UPKEYWORD lexicon_info;
        public UPKEYWORD lexicon;
        public UPKEYWORD lexicon_freq;
        #endregion

        #region Constructor
        /// <summary>
        /// The constructor assigns nothing, so every field stays null until a caller sets it
        /// directly. Code that reads the fields must handle null.
        /// </summary>
        public UPLexicon() { }
        #endregion

        #region Public Methods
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
        #endregion
        



    }
}
