/*
 * Wraps user32 and gdi32 calls that pass strings between windows with WM_COPYDATA, replace system
 * cursors, and build or free icon handles. SendMessage packs a UTF-16 string into a
 * COPYDATASTRUCT, and GetMessage reads one back inside the receiving window's message handler.
 * IDC_ARROW and IDC_HAND are the ids ActionHandler passes to SetSystemCursor.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CydeTra.Services
{
    // https://stackoverflow.com/a/05957293
    // http://www.pinvoke.net/default.aspx/user32.sendmessage
    static class UnsafeNative
    {
        public const int WM_COPYDATA = 0x4a;
        public const uint IDC_ARROW = 32512;
        public const uint IDC_HAND = 32649;
        /// <summary>
        /// With SystemParametersInfo, SPI_SETCURSORS makes Windows reload the system cursors; the
        /// SPIF flags also save the change to the user profile and broadcast it.
        /// </summary>
        public const uint SPI_SETCURSORS = 0x57;
        public const uint SPIF_UPDATEINIFILE = 0x01;
        public const uint SPIF_SENDCHANGE = 0x02;

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("User32.dll", SetLastError = true)]
        static extern int SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        [DllImport("user32.dll")]
        public static extern bool SetSystemCursor(IntPtr hCursor, uint id);

        [DllImport("user32.dll")]
        public static extern bool SystemParametersInfo(uint uiAction, uint uiParam, IntPtr pvParam, uint fWinIni);

        /// <summary>
        /// GetIconInfo returns bitmap handles in ICONINFO that the caller frees with DeleteObject;
        /// icon and cursor handles are freed with DestroyIcon.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetIconInfo(IntPtr hIcon, out ICONINFO piconinfo);

        [DllImport("user32.dll")]
        public static extern IntPtr CreateIconIndirect(ref ICONINFO piconinfo);

        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Receives text data sent from the web
        /// </summary>
        /// <param name="message"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        public static string GetMessage(int message, IntPtr lParam)
        {
            // Returns null for any other message, and also when the pointer cannot be read as a
            // COPYDATASTRUCT.
            if (message != WM_COPYDATA) return null;

            try
            {
                var data = (COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(COPYDATASTRUCT));
                // Returns a separate copy of the marshaled text.
                return string.Copy(data.lpData);
            }
            catch
            {
                return null;
            }
        }

        public static void SendMessage(IntPtr hwnd, string message)
        {
            byte[] sarr = System.Text.Encoding.Unicode.GetBytes(message);
            int len = sarr.Length;
            // cbData counts the UTF-16 bytes plus 2 for the terminating null, so "hi" gives 4 + 2
            // = 6; lpData is marshaled as a pointer to the same text.
            COPYDATASTRUCT cds = new COPYDATASTRUCT
            {
                dwData = IntPtr.Zero,
                lpData = message,
                cbData = len + 2
            };
            var r = SendMessage(hwnd, WM_COPYDATA, IntPtr.Zero, ref cds);
            // A result of 0 from the receiving window counts as failure: the last Win32 error is
            // shown in a message box and then thrown.
            if (r == 0)
            {
                int error = Marshal.GetLastWin32Error();
                MessageBox.Show(error.ToString());
                throw new Win32Exception(error);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ICONINFO
        {
            /// <summary>
            /// fIcon false marks a cursor whose hotspot is xHotspot, yHotspot; the field order must
            /// match the Win32 ICONINFO layout.
            /// </summary>
            public bool fIcon;
            public int xHotspot;
            public int yHotspot;
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        struct COPYDATASTRUCT
        {
            /// <summary>
            /// The sequential layout matches the native COPYDATASTRUCT; SendMessage leaves dwData
            /// at zero.
            /// </summary>
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpData;
        }
    }
}
