/*
 * Plain record of one drive: a flag, database and local IDs, delete-flag text, drive letter,
 * capacity and free space.
 */
namespace ELVOFEN
{
    public class Drive
    {
        public bool bFlag;
        public string databaseID;
        public string LocalID;
        public string deleteFlag;
        public string driveLetter;
        public string capacity;
        public string freespace;

        public Drive() { }
    }
}
