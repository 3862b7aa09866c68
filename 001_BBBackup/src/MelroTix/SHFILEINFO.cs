/*
 * Mirrors the Windows shell's SHFILEINFO for interop: sequential layout with inline fixed strings
 * of 260 and 80 characters matching native size.
 */
using System;
using System.Runtime.InteropServices;

namespace MelroTix
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    struct SHFILEINFO
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }
}
