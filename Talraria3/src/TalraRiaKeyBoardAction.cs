using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

using DalvoVio;
using Talraria3.WinHook;

namespace Talraria3
{
    /// <summary>
    /// Touches appuyees ensemble pendant PressKeysDuring (ms)
    /// </summary>
    public class KeysSequence
    {
        public List<Keys> lstKeys;
        public int PressKeysDuring = 50;

        public KeysSequence()
        {
            lstKeys = new List<Keys>();
        }

        public KeysSequence(List<Keys> keys)
        {
            // The caller's list is kept, not copied, so later changes to it show here.
            lstKeys = keys;
        }
    }

    /// <summary>
    /// Suite de combinaisons de touches, sequenceTime (ms) entre deux combinaisons.
    /// Les touches passent par le clavier TalraRia en rapports clavier USB quand il le peut,
    /// sinon par les evenements clavier de user32.
    /// </summary>
    public class TalraRiaKeyBoardAction : TalraRiaAction
    {
        public List<KeysSequence> lstEvent = new List<KeysSequence>();
        public int sequenceTime = 100;

        public TalraRiaKeyBoardAction(string name)
            : base(name)
        {
        }

        public override string AssignmentToString()
        {
            KeysConverter kc = new KeysConverter();
            List<string> sequences = new List<string>();
            foreach (KeysSequence keysSequence in lstEvent)
            {
                List<string> keys = new List<string>();
                foreach (Keys key in keysSequence.lstKeys)
                {
                    keys.Add(kc.ConvertToString(key));
                }
                sequences.Add(string.Join(" + ", keys.ToArray()));
            }
            return string.Join(", ", sequences.ToArray());
        }

        /// <summary>
        /// Each combination is pressed, held PressKeysDuring ms, then released before the next one
        /// starts. sequenceTime ms separate two combinations, with no wait before the first.
        /// </summary>
        public override void execut()
        {
            TalraRiaHandsetDeviceManager manager = TalraRiaHandsetDeviceManager.Instance;
            // Read once per run, so every combination of one run goes the same way.
            bool throughHandset = manager.IsAbleToSendHidKey;
            for (int i = 0; i < lstEvent.Count; i++)
            {
                if (i > 0)
                {
                    Thread.Sleep(sequenceTime);
                }
                KeysSequence keysSequence = lstEvent[i];
                if (throughHandset)
                {
                    manager.sendUSBKey(makeUsbKeyReport(keysSequence.lstKeys));
                    Thread.Sleep(keysSequence.PressKeysDuring);
                    // An all-zero report releases every key and modifier sent by the previous
                    // report.
                    manager.sendUSBKey(new byte[8]);
                }
                else
                {
                    List<byte> virtualKeys = makeVirtualKeys(keysSequence.lstKeys);
                    foreach (byte vk in virtualKeys)
                    {
                        User32.keybd_event(vk, 0, 0, System.UIntPtr.Zero);
                    }
                    Thread.Sleep(keysSequence.PressKeysDuring);
                    // Keys are released in the reverse of their press order, so a modifier pressed
                    // before its key is released after it.
                    for (int k = virtualKeys.Count - 1; k >= 0; k--)
                    {
                        User32.keybd_event(virtualKeys[k], 0, User32.KEYEVENTF_KEYUP, System.UIntPtr.Zero);
                    }
                }
            }
        }

        /// <summary>
        /// Rapport clavier USB : octet 0 les modificateurs, octets 2 a 7 les usages des touches
        /// </summary>
        internal static byte[] makeUsbKeyReport(List<Keys> keys)
        {
            // Byte 1 stays zero. Example: Shift|A, OemMinus, NumPad1 gives 02 00 04 2D 59 00 00
            // 00.
            byte[] report = new byte[8];
            int index = 2;
            foreach (Keys key in keys)
            {
                report[0] |= modifierBits(key);
                byte usage = usbUsage(key & Keys.KeyCode);
                // Keys without a usage, such as modifier keys, take no slot. After six keys the
                // rest are dropped, but their modifier bits are still added.
                if (usage != 0 && index < 8)
                {
                    report[index++] = usage;
                }
            }
            return report;
        }

        /// <summary>
        /// Bits 0x01 to 0x08 are left Ctrl, Shift, Alt and Win, and 0x10 to 0x80 are the right-hand
        /// ones. Example: Keys.Shift|Keys.A gives 0x02.
        /// </summary>
        private static byte modifierBits(Keys key)
        {
            byte bits = 0;
            Keys code = key & Keys.KeyCode;
            // The Control, Shift and Alt flags and the generic ControlKey, ShiftKey and Menu codes
            // all count as the left-hand key.
            if ((key & Keys.Control) != 0 || code == Keys.ControlKey || code == Keys.LControlKey) bits |= 0x01;
            if ((key & Keys.Shift) != 0 || code == Keys.ShiftKey || code == Keys.LShiftKey) bits |= 0x02;
            if ((key & Keys.Alt) != 0 || code == Keys.Menu || code == Keys.LMenu) bits |= 0x04;
            if (code == Keys.LWin) bits |= 0x08;
            if (code == Keys.RControlKey) bits |= 0x10;
            if (code == Keys.RShiftKey) bits |= 0x20;
            if (code == Keys.RMenu) bits |= 0x40;
            if (code == Keys.RWin) bits |= 0x80;
            return bits;
        }

        private static byte usbUsage(Keys code)
        {
            // These ranges rely on consecutive Keys values. Example: Keys.C is A+2, which gives
            // usage 0x06.
            if (code >= Keys.A && code <= Keys.Z) return (byte)(0x04 + (code - Keys.A));
            if (code >= Keys.D1 && code <= Keys.D9) return (byte)(0x1E + (code - Keys.D1));
            if (code >= Keys.F1 && code <= Keys.F12) return (byte)(0x3A + (code - Keys.F1));
            if (code >= Keys.F13 && code <= Keys.F24) return (byte)(0x68 + (code - Keys.F13));
            if (code >= Keys.NumPad1 && code <= Keys.NumPad9) return (byte)(0x59 + (code - Keys.NumPad1));
            switch (code)
            {
                // D0 is handled apart: it comes before D1 in Keys, but its usage 0x27 comes after
                // D9's 0x26.
                case Keys.D0: return 0x27;
                case Keys.Enter: return 0x28;
                case Keys.Escape: return 0x29;
                case Keys.Back: return 0x2A;
                case Keys.Tab: return 0x2B;
                case Keys.Space: return 0x2C;
                case Keys.OemMinus: return 0x2D;
                case Keys.Oemplus: return 0x2E;
                case Keys.OemOpenBrackets: return 0x2F;
                case Keys.OemCloseBrackets: return 0x30;
                case Keys.OemPipe: return 0x31;
                case Keys.OemSemicolon: return 0x33;
                case Keys.OemQuotes: return 0x34;
                case Keys.Oemtilde: return 0x35;
                case Keys.Oemcomma: return 0x36;
                case Keys.OemPeriod: return 0x37;
                case Keys.OemQuestion: return 0x38;
                case Keys.CapsLock: return 0x39;
                case Keys.PrintScreen: return 0x46;
                case Keys.Scroll: return 0x47;
                // Pause and Cancel both give 0x48.
                case Keys.Pause:
                case Keys.Cancel: return 0x48;
                case Keys.Insert: return 0x49;
                case Keys.Home: return 0x4A;
                case Keys.PageUp: return 0x4B;
                case Keys.Delete: return 0x4C;
                case Keys.End: return 0x4D;
                case Keys.PageDown: return 0x4E;
                case Keys.Right: return 0x4F;
                case Keys.Left: return 0x50;
                case Keys.Down: return 0x51;
                case Keys.Up: return 0x52;
                case Keys.NumLock: return 0x53;
                case Keys.Divide: return 0x54;
                case Keys.Multiply: return 0x55;
                case Keys.Subtract: return 0x56;
                case Keys.Add: return 0x57;
                case Keys.NumPad0: return 0x62;
                case Keys.Decimal: return 0x63;
                case Keys.OemBackslash: return 0x64;
                case Keys.Apps: return 0x65;
                case Keys.Execute: return 0x74;
                case Keys.Help: return 0x75;
                case Keys.Select: return 0x77;
                case Keys.VolumeMute: return 0x7F;
                case Keys.VolumeUp: return 0x80;
                case Keys.VolumeDown: return 0x81;
                case Keys.Separator: return 0x85;
                case Keys.Clear: return 0x9C;
            }
            // Unmapped keys give 0, and makeUsbKeyReport leaves them out.
            return 0;
        }

        /// <summary>
        /// Codes de touches virtuelles : les modificateurs d'abord, puis les touches
        /// </summary>
        private static List<byte> makeVirtualKeys(List<Keys> keys)
        {
            List<byte> virtualKeys = new List<byte>();
            foreach (Keys key in keys)
            {
                // Modifiers taken from an entry's flags come before that entry's key code.
                // Example: Shift|A gives ShiftKey then A. Two entries that both carry Shift add
                // ShiftKey twice.
                if ((key & Keys.Control) != 0) virtualKeys.Add((byte)Keys.ControlKey);
                if ((key & Keys.Shift) != 0) virtualKeys.Add((byte)Keys.ShiftKey);
                if ((key & Keys.Alt) != 0) virtualKeys.Add((byte)Keys.Menu);
                // An entry made only of modifier flags adds no key code.
                if ((key & Keys.KeyCode) != Keys.None) virtualKeys.Add((byte)(key & Keys.KeyCode));
            }
            return virtualKeys;
        }
    }
}
