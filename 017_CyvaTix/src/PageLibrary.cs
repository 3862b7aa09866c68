using System;
using System.Runtime.InteropServices;

namespace CyvaTix
{
	/// <summary>
	/// PageLibrary - helpers for PageManager while it builds pages from the page library
	/// </summary>
	public class PageLibrary
	{
		/// <summary>
		/// PumpMouseMessages() - dispatch the mouse messages waiting for the given window, so that
		///                       it keeps following the mouse while a page is being built
		/// </summary>
		/// <param name="hWnd">the main window</param>
		public static void PumpMouseMessages(IntPtr hWnd)
		{
			MSG msg;
			while (PeekMessage(out msg, hWnd, WM_MOUSEFIRST, WM_MOUSELAST, PM_REMOVE))
			{
				TranslateMessage(ref msg);
				DispatchMessage(ref msg);
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct MSG
		{
			public IntPtr hwnd;
			public uint message;
			public IntPtr wParam;
			public IntPtr lParam;
			public uint time;
			public int x;
			public int y;
		}

		private const uint WM_MOUSEFIRST = 0x0200;
		private const uint WM_MOUSELAST = 0x020D;
		private const uint PM_REMOVE = 0x0001;

		[DllImport("user32.dll")]
		private static extern bool PeekMessage(out MSG lpMsg, IntPtr hWnd, uint wMsgFilterMin, uint wMsgFilterMax, uint wRemoveMsg);

		[DllImport("user32.dll")]
		private static extern bool TranslateMessage(ref MSG lpMsg);

		[DllImport("user32.dll")]
		private static extern IntPtr DispatchMessage(ref MSG lpMsg);
	}
}
