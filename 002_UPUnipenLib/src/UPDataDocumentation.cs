/*
 * Holds four public documentation strings between UPMandatoryDeclarations and UPDataAnnotations in
 * the inheritance chain; SetDataDocument is offered each keyword the data set passes on, and its
 * cases assign none of these fields.
 */
using UPUnipenLib.Common;

namespace UPUnipenLib
{
    public class UPDataDocumentation: UPMandatoryDeclarations
    {
        public string datacontact;
        public string datainfo;
        public string setup;
        public string pad;

        public UPDataDocumentation()
        { 
        }

        protected void SetDataDocument(UPKEYWORD kw)
        {
            switch (kw.keyName)
            {
                case ".DATA_CONTACT":
                   break;
                case ".DATA_INFO ":
                   break;
                case ".SETUP":
                   break;
                case ".PAD": 
                    break;
                default:
                    break;
            }
        }
    }
}
