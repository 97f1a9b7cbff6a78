/*
 * A class with no state, only an empty public constructor.
 */
namespace UPUnipenLib
{
    public class UPRecognizerDocumentation
    {
        public UPRecognizerDocumentation()
        {}
    }
}
