/*
 * Keeps the last .ALPHABET and .ALPHABET_FREQ blocks whole, as raw keyword objects; SetAlphabet is
 * offered every keyword the data set passes on and ignores all other names.
 */
using System.Windows.Forms;

namespace UPUnipenLib
{
    public class UPAlphabet
    {
        UPKEYWORD alphabet;
        UPKEYWORD alphabet_freq;

        public UPAlphabet()
        {
            alphabet = new UPKEYWORD();
            alphabet_freq = new UPKEYWORD();
        }

        /// <summary>
        /// A later block of the same name replaces the earlier one.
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

    }
    
}
