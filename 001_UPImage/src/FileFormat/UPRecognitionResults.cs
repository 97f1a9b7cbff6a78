/*
 * A type with no state or behavior beyond its parameterless constructor.
 */
namespace UPImage.FileFormat
{
    public class UPRecognitionResults
    {
        public  UPRecognitionResults() { }
    }
}
