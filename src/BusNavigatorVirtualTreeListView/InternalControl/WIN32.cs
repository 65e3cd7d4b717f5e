/*
 * Win32 interop constants, the NMHDR notification header and imports of SendMessage, GetWindowLong
 * and SetWindowLong from user32.dll.
 */
using System;
using System.Runtime.InteropServices;

namespace torneTec.BusNavigator.BusNavigatorVirtualTreeListView.InternalControl
{
	internal static class Win32
	{

        public const Int32 WS_CHILD = 0x40000000;
        public const Int32 WS_VISIBLE = 0x10000000;
        public const Int32 WS_BORDER = 0x00800000;
        public const Int32 WS_EX_CLIENTEDGE = 0x00000200;

        public const Int32 WM_NOTIFY = 0x004E;
        public const Int32 WM_SETCURSOR = 0x0020;

        public const Int32 WM_USER = 0x0400;

        /// <summary>
        /// Reflected messages are the source message plus this base, so a reflected WM_NOTIFY
        /// arrives as OCM__BASE + 0x004E.
        /// </summary>
        public const Int32 OCM__BASE    = WM_USER + 0x1c00;

        public const Int32 GWL_STYLE = -16;

		//Structures for parse Win32 Api-Calls
		public struct NMHDR
		{
			/// <summary>
			/// Handle and id are pointer-sized, matching the native header that WM_NOTIFY's lParam
			/// points to.
			/// </summary>
			public IntPtr HWndFrom;
			public IntPtr IdFrom;
			public Int32 Code;
		};

		[DllImport("user32.dll")]
		public static extern Int32 SendMessage(IntPtr hWnd, Int32 msg, Int32 wParam, Int32 lParam);

		[DllImport("user32.dll")]
		public static extern Int32 GetWindowLong(IntPtr hWnd, Int32 nIndex);

		[DllImport("user32.dll")]
		public static extern Int32 SetWindowLong(IntPtr hWnd, Int32 nIndex, Int32 dwNewLong);
	}
}
