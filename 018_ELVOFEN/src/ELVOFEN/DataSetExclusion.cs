/*
 * Plain record of one exclusion: a flag, database and local IDs, delete-flag text and paths.
 */
namespace ELVOFEN
{
    public class DataSetExclusion
    {
        public bool bFlag;
        public string databaseID;
        public string LocalID;
        public string deleteFlag;
        public string Paths;

        public DataSetExclusion() { }
    }
}
