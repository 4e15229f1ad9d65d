using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LaunchContextWindow
{
    /// <summary>
    /// user32 wrappers used to find, hide, raise and click Lync windows.
    /// </summary>
    public static class NativeMethods
    {
        public const int SW_HIDE = 0;
        public const int SW_SHOWNORMAL = 1;
        public const int SW_SHOWMINIMIZED = 2;
        public const int SW_SHOWMAXIMIZED = 3;
        public const int SW_SHOWNOACTIVATE = 4;
        public const int SW_RESTORE = 9;
        public const int SW_SHOWDEFAULT = 10;


        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [StructLayout(LayoutKind.Sequential)]
        private struct MOUSEINPUT
        {
            public int X;
            public int Y;
            public uint MouseData;
            public uint Flags;

            public uint Time;
            public IntPtr ExtraInfo;
        };

        [StructLayout(LayoutKind.Sequential)]
        private struct INPUT
        {
            /// <summary>
            /// 0 selects mouse input.
            /// </summary>
            public uint Type;
            public MOUSEKEYBDHARDWAREINPUT Data;
        }

        /// <summary>
        /// Native INPUT is a union and MOUSEINPUT is its largest member, so a union holding only it
        /// still gives the native size that SendInput checks through cbSize.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        private struct MOUSEKEYBDHARDWAREINPUT
        {
            [FieldOffset(0)]
            public MOUSEINPUT Mouse;
        };

        [DllImport("user32.dll")]
        private static extern bool ClientToScreen(IntPtr hWnd, ref Point lpPoint);

        [DllImport("user32.dll")]
        private static extern uint SendInput(uint nInputs,
                                             [MarshalAs(UnmanagedType.LPArray)] [In] INPUT[] pInputs,
                                             int cbSize);

        /// <summary>
        /// Moves the real cursor to a point in the window's client area, sends left down and up,
        /// then puts the cursor back. SendInput's count of inserted events is not checked.
        /// </summary>
        public static void ClickOnPoint(IntPtr wndHandle, Point clientPoint)
        {
            var oldPos = Cursor.Position;

            // get screen coordinates
            ClientToScreen(wndHandle, ref clientPoint);

            // set cursor on coords, and press mouse
            Cursor.Position = new Point(clientPoint.X, clientPoint.Y);

            var inputDown = new INPUT {Type = 0};
            // 0x0002 is left button down and 0x0004 left button up. X and Y stay 0 with no move
            // flag, so the click lands at the cursor set above.
            inputDown.Data.Mouse.Flags = 0x0002;

            var inputUp = new INPUT {Type = 0};
            inputUp.Data.Mouse.Flags = 0x0004;

            var inputs = new[]
                         {
                             inputDown,
                             inputUp
                         };
            SendInput((uint) inputs.Length, inputs, Marshal.SizeOf(typeof (INPUT)));

            // return mouse 
            Cursor.Position = oldPos;
        }

        [DllImport("user32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool BringWindowToTop(IntPtr hWnd);
    }
}
