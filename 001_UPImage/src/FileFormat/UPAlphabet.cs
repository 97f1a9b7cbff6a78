/*
 * Holds a file's .ALPHABET and .ALPHABET_FREQ keyword blocks, each starting as an empty keyword
 * until SetAlphabet stores one.
 */
using UPImage.Common;

namespace UPImage.FileFormat
{
    public class UPAlphabet
    {
       private UPKEYWORD alphabet;
       private UPKEYWORD alphabet_freq;
       

       public UPAlphabet()
       {
           alphabet = new UPKEYWORD();
           alphabet_freq = new UPKEYWORD();
       }

        /// <summary>
        /// Other key names are ignored, and a repeat keyword replaces the earlier one.
        /// </summary>
        public void SetAlphabet(UPKEYWORD kw)
       {
           switch (kw.keyName)
           {
               case ".ALPHABET":
                   this.alphabet = kw;
                   break;
               case ".ALPHABET_FREQ":
                   this.alphabet_freq = kw;
                   break;
           }
       }
    }
}
