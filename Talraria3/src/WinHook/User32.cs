using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Talraria3.WinHook
{
    /// <summary>
    /// Fonctions de user32 : fenetre au premier plan, clavier et souris
    /// </summary>
    internal static class User32
    {
        /// <summary>
        /// KEYEVENTF_KEYUP and MOUSEEVENTF_LEFTDOWN share the value 0x0002 but are passed to
        /// different calls.
        /// </summary>
        public const uint KEYEVENTF_KEYUP = 0x0002;
        public const uint MOUSEEVENTF_LEFTDOWN = 0x0002;
        public const uint MOUSEEVENTF_LEFTUP = 0x0004;
        public const uint MOUSEEVENTF_RIGHTDOWN = 0x0008;
        public const uint MOUSEEVENTF_RIGHTUP = 0x0010;

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetClassName(IntPtr hWnd, StringBuilder className, int maxCount);

        /// <summary>
        /// keybd_event and mouse_event send input to the window that has focus at that moment. They
        /// return nothing, so the caller gets no status.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern void keybd_event(byte virtualKey, byte scanCode, uint flags, UIntPtr extraInfo);

        [DllImport("user32.dll")]
        public static extern bool SetCursorPos(int x, int y);

        [DllImport("user32.dll")]
        public static extern void mouse_event(uint flags, int dx, int dy, uint data, UIntPtr extraInfo);
    }
}
