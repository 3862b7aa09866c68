using Microsoft.Win32;
using CM = GalmeNia.CErrors;
using System.IO;
using System.Xml.Serialization;
using System;
using System.Windows.Forms;
using System.Text;
using System.Security.Cryptography;

namespace MelroTix
{
    public class CBBEngine
    {
        private int m_totalMB;

        // variables for ease of use
        private int m_nWinMaj;
        private int m_nLangID;
        private bool m_bAdmin;
        private bool m_bAsynchronous;
        private GalmeNia.CErrors m_errors = new GalmeNia.CErrors();

        // contains a pointer to an array of progress records (ProgressRec).
        unsafe private static ProgressRec * m_progressInfo = null;

        // the return code from the engine
        private static int m_nEngReturn = 0;

        unsafe public CBBEngine(int nWinMaj, int nLangID, bool bAdmin, bool bAsynchronous)
        {
            m_bAsynchronous = bAsynchronous;
            m_nWinMaj = nWinMaj;
            m_nLangID = nLangID;
            m_bAdmin = bAdmin;
            m_progressInfo = null;
            m_totalMB = 0;
        }
        unsafe public CBBEngine(int nWinMaj, int nLangID, bool bAdmin)
        {
            m_bAsynchronous = false;
            m_nWinMaj = nWinMaj;
            m_nLangID = nLangID;
            m_bAdmin = bAdmin;
            m_progressInfo = null;
            m_totalMB = 0;
        }
        unsafe public void StringToUnmanagedString(char* b, int e, string i)
        {
            int l;
            int n;

            if (i.Length > e)
                l = e;
            else
                l = i.Length;
            for (n = 0; n < l; ++n)
            {
                *(b + n) = i[n];
            }
            *(short*)(b + n) = 0;
        }
        unsafe public int Compress(void* pInputBuffer, int nInputDataSize, void* pOutputBuffer, int nOutputBufferSize, int* pnOutputDataSize,
                            int nCompressionType, int nCompressionLevel, bool bEncryption, int nEncryptionLevel, void* pEncryptKey)
        {
            GalmeNia.stRegError what;
            int hr;
            int i;

            try
            {
                i = (int)Module1.COMPRESS(pInputBuffer, nInputDataSize, pOutputBuffer, nOutputBufferSize,
                            pnOutputDataSize, nCompressionType, nCompressionLevel, bEncryption, nEncryptionLevel, pEncryptKey);
            }
            catch (System.Exception)
            {
                what = new GalmeNia.stRegError();
                hr = System.Runtime.InteropServices.Marshal.GetExceptionCode();
                what.nError = hr;
                i = hr;
            }
            return i;
        }
        unsafe public int Uncompress(void* pInputBuffer, int nInputDataSize, void* pOutputBuffer, int nOutputBufferSize, int* pnOutputDataSize,
                                    int nCompressionType, bool bEncryption, void* pEncryptKey)
        {
            GalmeNia.stRegError what;
            int hr;
            int i;

            try
            {
                i = (int)Module1.UNCOMPRESS(pInputBuffer, nInputDataSize, pOutputBuffer, nOutputBufferSize,
                            pnOutputDataSize, nCompressionType, bEncryption, pEncryptKey);
            }
            catch (System.Exception)
            {
                what = new GalmeNia.stRegError();
                hr = System.Runtime.InteropServices.Marshal.GetExceptionCode();
                what.nError = hr;
                i = hr;
            }
            return i;
        }
        public int ConvertLowLevelSetTypeToHighLevelSetType(uint nSetType)
        {
            int setType = 0;
            if ((nSetType & 0x0008) != 0)
                setType = 1;
            if ((nSetType & 0x0004) != 0)
                setType |= 0x02;
            if ((nSetType & 0x0002) != 0)
                setType |= 0x03;
            if ((nSetType & 0x1000) != 0)
                setType |= 0x04;
            if ((nSetType & 0x0010) != 0)
                setType |= 0x05;
            return setType;
        }
        unsafe public void ReplaceDriveLetter(char* path, string newDL)
        {
            CUtil util = CUtil.GetInstance();
            string str;
            string oldDL;
            int i;

            str = new string(path);
            oldDL = util.GetDriveLetterOrServerAndVolumeName(str);
            str = str.Replace(oldDL, newDL);

            for (i = 0; i < str.Length; ++i)
            {
                *(path + i) = str[i];
            }
            *(short*)(path + i) = 0;
        }
        unsafe public void GetNewPath(char* path, string pathAndFilename)
        {
            string folder;
            int i;

            folder = pathAndFilename.Substring(0, pathAndFilename.LastIndexOf('\\') + 1);
            for (i = 0; i < folder.Length; ++i)
            {
                *(path + i) = folder[i];
            }
            *(short*)(path + i) = 0;
        }
        public int GetItemDestinationNumber(string pathAndFilename)
        {
            int destNumber = 1;
            string search = "_Item";
            int index;

            index = pathAndFilename.LastIndexOf(search);
            if (index != -1)
            {
                index += search.Length;
                destNumber = Convert.ToInt32(pathAndFilename.Substring(index, 1));
            }
            return destNumber;
        }
        unsafe public void* GetProgressInfo()
        {
            return (void *)m_progressInfo;
        }
        public int GetEngineReturnCode()
        {
            return m_nEngReturn;
        }
        public int GetTotalMB()
        {
            return m_totalMB;
        }
        // logic for checking if the r-drive is the system drive
        public int verifyItIsTheSystemDrive(int nIndex)
        {
            StringBuilder buffer;
            int nSystemDriveIndex = nIndex;
            int i;
            string filename, windir;
            DateTime systemCreation;
            bool bFirst = true;
            CMainClass cma = CMainClass.GetInstance();

            buffer = new StringBuilder(300);
            Module1.GetSystemWindowsDirectory(buffer, 300);
            buffer[0] = cma.pSourceDevice.szDriveLetters[nIndex];
            windir = buffer.ToString(0, buffer.Length);

            windir = string.Format("{0}\\system32\\config\\systemprofile\\ntuser.dat", windir);

            for (i = 0; i < cma.pCurrentDevice.szDriveLetters.Length; ++i)
            {
                buffer[0] = cma.pCurrentDevice.szDriveLetters[i];
                filename = buffer.ToString(0, buffer.Length);
                filename = string.Format("{0}\\system32\\config\\systemprofile\\ntuser.dat", filename);
                if (File.Exists(filename) == true)
                {
                    if (bFirst == true)
                    {
                        nSystemDriveIndex = i;
                        bFirst = false;
                    }
                    systemCreation = File.GetCreationTime(filename);
                    if (File.GetCreationTime(windir) == systemCreation)
                    {
                        nSystemDriveIndex = i;
                        break;
                    }
                }
            }
            return nSystemDriveIndex;
        }
        public void pa()
        {
            GC.SuppressFinalize(this);
        }
        // The encryption user's key and answers are kept protected for this user (DPAPI, which
        // the System.Security.Cryptography of this file gives); strings as UTF-16.
        public byte[] Encrypt(string szData)
        {
            return EncryptByte(Encoding.Unicode.GetBytes(szData));
        }
        public byte[] EncryptByte(byte[] data)
        {
            return ProtectedData.Protect(data, null, DataProtectionScope.CurrentUser);
        }
        // Nothing kept (an empty array) reads as an empty string.
        public string Decrypt(byte[] data)
        {
            if (data == null || data.Length == 0)
                return "";
            return Encoding.Unicode.GetString(ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser));
        }
        // Sets a device password through the BBSec library (004 BackupManager).
        public static int SET_PASSWORD(string pAccess, int nDeviceType, string pPassword, short nLevel)
        {
            return Module1.SET_PASSWORD(pAccess, nDeviceType, pPassword, nLevel);
        }
    }

    // The engine's progress record (GetProgressInfo); 004 reads Transfer, Verify and the words at 166-174.
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 178)]
    public struct ProgressRec
    {
        public struct Progress
        {
            public ushort wPercent;
        }
        public Progress Transfer;
        public Progress Verify;
    }
}
