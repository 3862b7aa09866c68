/*
 * Plain record of one item: a flag, database and local IDs, delete-flag text, and source and
 * target strings.
 */
namespace ELVOFEN
{
    public class DataSetItem
    {
        public bool bFlag;
        public string databaseID;
        public string LocalID;
        public string deleteFlag;
        public string Source;
        public string Target;

        public DataSetItem() { }
    }
}
