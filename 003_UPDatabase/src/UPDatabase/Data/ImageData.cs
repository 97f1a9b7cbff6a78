using System.Drawing;

namespace UPDatabase.Data
{
    /// <summary>
    /// One labelled sample drawn as a bitmap, as UPFolder.GetImageData collects them.
    /// </summary>
    public class ImageData
    {
        private string label;
        private Bitmap image;

        public ImageData(string label, Bitmap image)
        {
            this.label = label;
            this.image = image;
        }

        //Properity for the sample's label, quotes included
        public string Label
        {
            get { return this.label; }
        }

        //Properity for the drawn sample
        public Bitmap Image
        {
            get { return this.image; }
        }
    }
}
