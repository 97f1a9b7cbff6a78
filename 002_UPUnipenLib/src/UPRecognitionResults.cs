/*
 * Declares a class whose only member is an empty constructor.
 */
using System.Windows.Forms;

namespace UPUnipenLib
{
    public class UPRecognitionResults
    {
        public UPRecognitionResults()
        {}
    }
}
