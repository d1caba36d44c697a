using System.Threading;

using Talraria3.WinHook;

namespace Talraria3
{
    /// <summary>
    /// Deplace la souris en X, Y et clique comme MouseButton le dit
    /// </summary>
    public class TalraRiaMouseAction : TalraRiaAction
    {
        public int X;
        public int Y;
        public MouseButtons MouseButton = MouseButtons.Left;

        public TalraRiaMouseAction(string name)
            : base(name)
        {
        }

        public override string AssignmentToString()
        {
            return string.Format(TalraRiaActionGlobalisator.TranslateString(this, "AssignmentToString"), MouseButton, X, Y);
        }

        public override void execut()
        {
            // The cursor moves first, because the mouse events below carry no movement (dx and dy
            // are 0).
            User32.SetCursorPos(X, Y);
            // A value not listed below only moves the cursor.
            switch (MouseButton)
            {
                case MouseButtons.Left:
                    click(User32.MOUSEEVENTF_LEFTDOWN, User32.MOUSEEVENTF_LEFTUP);
                    break;
                case MouseButtons.Right:
                    click(User32.MOUSEEVENTF_RIGHTDOWN, User32.MOUSEEVENTF_RIGHTUP);
                    break;
                case MouseButtons.DoubleLeft:
                    click(User32.MOUSEEVENTF_LEFTDOWN, User32.MOUSEEVENTF_LEFTUP);
                    click(User32.MOUSEEVENTF_LEFTDOWN, User32.MOUSEEVENTF_LEFTUP);
                    break;
                case MouseButtons.DoubleRight:
                    click(User32.MOUSEEVENTF_RIGHTDOWN, User32.MOUSEEVENTF_RIGHTUP);
                    click(User32.MOUSEEVENTF_RIGHTDOWN, User32.MOUSEEVENTF_RIGHTUP);
                    break;
            }
        }

        /// <summary>
        /// Down then up at the current cursor position, then a 50 ms wait, which also separates the
        /// two clicks of a double click.
        /// </summary>
        private static void click(uint down, uint up)
        {
            User32.mouse_event(down, 0, 0, 0, System.UIntPtr.Zero);
            User32.mouse_event(up, 0, 0, 0, System.UIntPtr.Zero);
            Thread.Sleep(50);
        }
    }
}
