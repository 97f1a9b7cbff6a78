/*
 * Adds four public documentation fields on top of the mandatory declarations. SetDataDocument
 * matches four key names, and neither those nor any other name changes the object.
 */
namespace UPUnipenLib.FileFormat
{
    public class UPDataDocumentation:UPMandatoryDeclarations
    {

        public string datacontact;
        public string datainfo;
        public string setup;
        public string pad;



       public UPDataDocumentation(){ }

        protected void SetDataDocument(UPKEYWORD kw)
        {
            switch(kw.keyName){
                case ".DATA_CONTACT":
                    break;
                case ".DATA_INFO ":
                    break;
                case ".SETUP":
                    break;
                case ".PAD":
                    break;
            }
        }
    }
}
