/*
 * Plain record of one history entry: a flag, database ID, delete-flag text, date, status, total
 * files and performance.
 */
namespace ELVOFEN
{
	public class DataSetHistory
	{
        public bool bFlag;
		public string databaseID;
		public string deleteFlag;
		public string Date;	
		public string Status;
		public string TotalFiles;
		public string Perfomance;

		public DataSetHistory()
		{
		}
	}
}
