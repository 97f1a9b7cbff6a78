/*
 * An empty class; its constructor takes no arguments and does nothing.
 */
namespace UPUnipenLib
{
    public class UPRecognizerDeclarations
    {
        public UPRecognizerDeclarations()
        { }
    }
}
