using System.Xml.Serialization;
using BBExtractAccess;

namespace MelroTix
{
	internal class InvisibleCompareListInfo
	{
		public uint nSetType;				//Rich type 의 구분
		public uint nSetNumber;			//BD-R,RE 나누어서 나오는 set 번호
		public uint nItemNumber;		//item number
		public uint nEntryOffset;		//bd rom offset
		public uint nParentOffset;		//부모 폴더의 entry offset
		public uint nItemOffset;		
		public uint nFileStatus;		//파일 상태
	}
}
