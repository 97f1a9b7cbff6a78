namespace UPUnipenLib.FileFormat
{
    /// <summary>
    /// Placeholders for recognizer sections; they hold no data.
    /// </summary>
    public class UPRecognizerDocumentation
    {
        public UPRecognizerDocumentation() { }
    }

    public class UPRecognizerDeclarations
    {
        public UPRecognizerDeclarations() { }
    }

    public class UPRecognitionResults
    {
        public UPRecognitionResults() { }
    }
}
