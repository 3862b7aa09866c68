using System;
using System.Windows.Forms;
using System.Text;

namespace MelroTix {
	/// <summary>
	/// Summary description for FSMyDocumentsNode.
	/// </summary>
	public class FSMyDocumentsNode : FSTreeNode
	{

		public FSMyDocumentsNode( string text, int imageIndex, int selectedImageIndex, int nodeType ) :
			base( text, imageIndex, selectedImageIndex )
		{
			canBranch = true;

				//
				// We check 4 cases - backup set mode. Not a
				// restore annoyance.
			if( nodeType == MelroTixConsts.CSIDL_PERSONAL )
			{
				filePath = Environment.GetFolderPath( Environment.SpecialFolder.Personal );
			}
			else if( nodeType == MelroTixConsts.CSIDL_MYMUSIC )
			{
				filePath = Environment.GetFolderPath( Environment.SpecialFolder.MyMusic );
			}
			else if( nodeType == MelroTixConsts.CSIDL_MYPICTURES )
			{
				filePath = Environment.GetFolderPath( Environment.SpecialFolder.MyPictures );
			}
			else if( nodeType == 14 /* CSIDL_MYVIDEO */ ) 
			{
				//Ask the shell for the "My Videos" path
				//and use it in .NET framework.
				string s = new string( '\0', 300 );
				StringBuilder path = new StringBuilder( 300 );
				ShellApi.SHGetSpecialFolderPathW( IntPtr.Zero, path, 14 /* CSIDL_MYVIDEO */, false/*fCreate*/);
				int i = 0;
				if (s[i] != '\0')
				{
					do 
					{
						UInt16 ico = s[i];
						path.Insert(i, (char)ico);
						i++;
					}
					while (s[i] != '\0');
				}
				filePath = path.ToString();
			}

			if( filePath.EndsWith( "\\" ) == false )
			{
				filePath = filePath + "\\";
			}
		} // FSMyDocumentsNode c'tor


	} // FSMyDocumentsNode
} // MelroTix
