/*
 * A value type grouping a vendor's identity, URLs, product XML and raw server data. Reset clears
 * only Id, Name and the two version strings, and the other fields keep their values. Because this
 * is a struct, Reset changes only the copy it is called on.
 */
namespace STSPHP {
    public struct SVendor {
        public string Id;
        public string Name;
        public string Homepage;
        public string Url;
        public string ProductXML;
        public string StimTarget;
        public LORDELIX.NamedArgs.CNamedArgs RawData;
        public LORDELIX.CXML ProductInfo;

        public string DataVersion;
        public string ProductInfoVersion;

        public void Reset() {
            Id=null;
            Name=null;
            DataVersion=null;
            ProductInfoVersion=null;
        }
    }
}
