/*
 * Holds the .ALPHABET and .ALPHABET_FREQ keywords of a file. SetAlphabet routes an incoming
 * keyword to one of the two fields by its exact keyName and ignores any other name.
 */
#region Using

using UPUnipenLib.Common;
#endregion

namespace UPUnipenLib.FileFormat
{
    public class UPAlphabet
    {
        #region Class Members
        private UPKEYWORD alphabet;
        private UPKEYWORD alphabet_freq;
        #endregion

        #region Constructor
        public UPAlphabet() 
        {
            alphabet = new UPKEYWORD();
            alphabet_freq = new UPKEYWORD();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Stores kw by reference and replaces the empty placeholder made in the constructor. A
        /// second keyword with the same name replaces the first.
        /// </summary>
        public void SetAlphabet(UPKEYWORD kw) 
        {
            switch (kw.keyName)
            {
                case ".ALPHABET":
                    alphabet = kw;
                    break;

                case ".ALPHABET_FREQ":
                    alphabet_freq = kw;
                    break;

                default:
                    break;
            }
        
        }
        #endregion
    }
}
