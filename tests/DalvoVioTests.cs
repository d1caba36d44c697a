using System.Collections.Generic;
using System.Windows.Forms;
using DalvoVio;
using DalvoVio.CompleteSequence;
using Xunit;

namespace Talraria3.Tests
{
    public class DalvoVioTests
    {
        /// <summary>Feeds received reports to the handset as its read loop does.</summary>
        class FedHandset : TalraRiaHandsetDevice
        {
            /// <summary>
            /// Lays out the bytes the way the output side does and passes them to the receive
            /// handler, so no hardware is needed.
            /// </summary>
            public void Receive(byte key, byte subKey, params byte[] message)
            {
                TalraRiaInputReport report = new TalraRiaInputReport(this);
                report.SetData(Frame(key, subKey, message));
                HandleDataReceived(report);
            }
        }

        /// <summary>
        /// Returns the raw buffer an input report would receive for this key, subkey and message.
        /// </summary>
        static byte[] Frame(byte key, byte subKey, byte[] message)
        {
            TalraRiaTrame trame = new TalraRiaTrame();
            trame.Key = key;
            trame.SubKey = subKey;
            trame.Message = message;
            trame.Length = message.Length;
            // A null device is enough here, because only Buffer is read and nothing is sent.
            TalraRiaOutputReport report = new TalraRiaOutputReport((HIDDevice)null);
            report.Trame = trame;
            return report.Buffer;
        }

        [Fact]
        public void OutputFrameIsReadBackByInputReport()
        {
            byte[] buffer = Frame((byte)'K', 7, new byte[] { 1, 2, 3 });
            // Key and subkey sit at bytes 4 and 5, with the message right after them.
            Assert.Equal(65, buffer.Length);
            Assert.Equal(new byte[] { 0x00, 0x02, 0x00, 0x07, (byte)'K', 7, 1, 2, 3, 0x03 }, System.Linq.Enumerable.Take(buffer, 10));

            TalraRiaInputReport input = new TalraRiaInputReport(null);
            input.SetData(buffer);
            Assert.Equal((byte)'K', input.trame.Key);
            Assert.Equal(7, input.trame.SubKey);
            Assert.Equal(new byte[] { 1, 2, 3 }, input.trame.Message);

            byte[] broken = (byte[])buffer.Clone();
            // Byte 9 is the byte just after the message. Zeroing it makes the frame rejected, and
            // the key stays 0.
            broken[9] = 0;
            TalraRiaInputReport rejected = new TalraRiaInputReport(null);
            rejected.SetData(broken);
            Assert.Equal(0, rejected.trame.Key);
        }

        [Fact]
        public void HidKeyTrameCarriesTheUsbReport()
        {
            byte[] usb = TalraRiaKeyBoardAction.makeUsbKeyReport(new List<Keys> { Keys.Shift | Keys.A, Keys.OemMinus, Keys.NumPad1 });
            // Shift|A gives modifier 0x02 and usage 0x04, OemMinus gives 0x2D and NumPad1 gives
            // 0x59. Byte 1 stays zero.
            Assert.Equal(new byte[] { 0x02, 0, 0x04, 0x2D, 0x59, 0, 0, 0 }, usb);
            TalraRiaTrame trame = TalraRiaTrame.createHIDKeyTrame(usb);
            TalraRiaInputReport input = new TalraRiaInputReport(null);
            TalraRiaOutputReport output = new TalraRiaOutputReport((HIDDevice)null);
            output.Trame = trame;
            input.SetData(output.Buffer);
            // The USB report comes back unchanged as the message of a HID key frame.
            Assert.Equal(usb, input.trame.Message);
        }

        [Fact]
        public void KeyReportRaisesOnKeyChanged()
        {
            FedHandset handset = new FedHandset();
            List<TalraRiaKeyPress> keys = new List<TalraRiaKeyPress>();
            handset.OnKeyChanged += (s, e) => keys.Add(e.talraRiaKeyPress);

            // Only the 'K' frames raise OnKeyChanged: four frames are received and three events
            // are raised. An all-zero 'K' report gives NO_KEY.
            handset.Receive((byte)'K', 0, 0x04, 0x00, 0x01, 0x08);
            handset.Receive((byte)'K', 0, 0, 0, 0, 0);
            handset.Receive((byte)'X', 0, 0x01);
            handset.Receive((byte)'K', 0, 0, 0, 0x02, 0);

            Assert.Equal(3, keys.Count);
            Assert.Equal(TalraRiaKey.M_LEFT | TalraRiaKey.C3 | TalraRiaKey.B1, keys[0].TalraRiakey);
            Assert.Equal(TalraRiaKey.NO_KEY, keys[1].TalraRiakey);
            Assert.Equal(string.Empty, keys[2].ToString());
        }

        [Fact]
        public void CollectiveListenerWaitsWhileASingleListenerHoldsTheHandset()
        {
            FedHandset handset = new FedHandset();
            // The manager takes its device from a private static field. It is set here by
            // reflection and cleared in finally, so other tests start with no device.
            System.Reflection.FieldInfo device = typeof(TalraRiaHandsetDeviceManager).GetField("talraRiaHandsetDevice",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            device.SetValue(null, handset);
            try
            {
                TalraRiaHandsetDeviceManager manager = TalraRiaHandsetDeviceManager.Instance;
                int single = 0, collective = 0;
                TalraRiaKeyChangedEventHandler singleListener = (s, e) => single++;
                // While a single listener is set, only it receives key changes. Once it is
                // removed, the collective listener receives them.
                Assert.True(manager.setSingleConnectionToOnKeyChangeEvent(singleListener));
                Assert.True(manager.setCollectiveConnectionToOnKeyChangeEvent((s, e) => collective++));
                handset.Receive((byte)'K', 0, 0, 0, 0, 0x01);
                Assert.Equal(1, single);
                Assert.Equal(0, collective);
                Assert.True(manager.unSetSingleConnectionToOnKeyChangeEvent(singleListener));
                handset.Receive((byte)'K', 0, 0, 0, 0, 0x01);
                Assert.Equal(1, single);
                Assert.Equal(1, collective);
            }
            finally
            {
                device.SetValue(null, null);
            }
        }

        [Fact]
        public void CharacteristicFramesAreAnnouncedOnTheClosingFrame()
        {
            FedHandset handset = new FedHandset();
            List<TalraRiaCharacteristics> announced = new List<TalraRiaCharacteristics>();
            handset.OnCharacteristicsChanged += (s, e) => announced.Add(e.talraRiaCharacteristics);

            // Frames with subkeys N, T and W fill in the characteristics. Nothing is announced
            // until the frame with subkey I.
            handset.Receive((byte)'S', (byte)'N', (byte)'P', (byte)'a', (byte)'d', 0);
            handset.Receive((byte)'S', (byte)'T', 0x64);
            handset.Receive((byte)'S', (byte)'W', (byte)'3', (byte)'.', (byte)'1', 0);
            Assert.Empty(announced);
            handset.Receive((byte)'S', (byte)'I');

            Assert.Single(announced);
            Assert.True(announced[0].isCharacteristicsCompleted);
            Assert.Equal("Pad", announced[0].DeviceName);
            Assert.Equal("TYPE_TALRARIA", announced[0].DeviceTypeString);
            Assert.Equal("3.1", announced[0].DeviceFramewareVersion);

            handset.Receive((byte)'S', (byte)'I');
            Assert.Equal(string.Empty, announced[1].DeviceName);
        }

        /// <summary>
        /// Subscribes and returns the list that collects every completed sequence.
        /// </summary>
        static List<TalraRiaKeyPress> Sequences(HaveCompleteSequence detector)
        {
            List<TalraRiaKeyPress> done = new List<TalraRiaKeyPress>();
            detector.OnCompleteTalraRiaKeySequence += (s, e) => done.Add(e.TalraRiaKeyPress);
            return done;
        }

        [Fact]
        public void ReleaseCompletesTheUnionOfPressedKeys()
        {
            HaveCompleteSequence detector = new HaveCompleteSequence();
            List<TalraRiaKeyPress> done = Sequences(detector);
            // Completion fires on release (NO_KEY) and carries every key held during the press.
            // SuccessivePress equals 3, the number of reports given.
            detector.giveNewPressedKeys(TalraRiaKey.A1);
            detector.giveNewPressedKeys(TalraRiaKey.A1 | TalraRiaKey.B2);
            Assert.Empty(done);
            detector.giveNewPressedKeys(TalraRiaKey.NO_KEY);
            Assert.Single(done);
            Assert.Equal(TalraRiaKey.A1 | TalraRiaKey.B2, done[0].TalraRiakey);
            Assert.Equal(3u, done[0].SuccessivePress);
        }

        [Fact]
        public void MiddleKeyAlonePrefixesTheNextKeyAndIsNotEmittedAlone()
        {
            HaveCompleteSequence detector = new HaveCompleteSequence();
            List<TalraRiaKeyPress> done = Sequences(detector);
            // M_LEFT pressed and released alone emits nothing and is added to the next sequence.
            detector.giveNewPressedKeys(TalraRiaKey.M_LEFT);
            detector.giveNewPressedKeys(TalraRiaKey.NO_KEY);
            Assert.Empty(done);
            detector.giveNewPressedKeys(TalraRiaKey.A1);
            detector.giveNewPressedKeys(TalraRiaKey.NO_KEY);
            Assert.Equal(TalraRiaKey.M_LEFT | TalraRiaKey.A1, done[0].TalraRiakey);
        }

        [Fact]
        public void RotorTickEmitsAtOnceWithHeldKeys()
        {
            HaveCompleteSequence detector = new HaveCompleteSequence();
            List<TalraRiaKeyPress> done = Sequences(detector);
            // Each rotor step emits at once, together with the held B1. Releasing B1 afterwards
            // emits nothing more.
            detector.giveNewPressedKeys(TalraRiaKey.B1);
            detector.giveNewPressedKeys(TalraRiaKey.B1 | TalraRiaKey.R_CLOCK);
            detector.giveNewPressedKeys(TalraRiaKey.B1 | TalraRiaKey.R_ACLOCK);
            detector.giveNewPressedKeys(TalraRiaKey.B1);
            detector.giveNewPressedKeys(TalraRiaKey.NO_KEY);
            Assert.Equal(2, done.Count);
            Assert.Equal(TalraRiaKey.B1 | TalraRiaKey.R_CLOCK, done[0].TalraRiakey);
            Assert.Equal(TalraRiaKey.B1 | TalraRiaKey.R_ACLOCK, done[1].TalraRiakey);
        }

        [Fact]
        public void TwentyReportsGiveQuickAssignmentAndSkippedKeysAreIgnored()
        {
            HaveCompleteSequence detector = new HaveCompleteSequence();
            List<TalraRiaKeyPress> done = Sequences(detector);
            List<TalraRiaKeyPress> quick = new List<TalraRiaKeyPress>();
            detector.OnQuickAssignement += (s, e) => quick.Add(e.TalraRiaKeyPress);
            // Quick assignment fires on the twentieth identical report, not before.
            for (int i = 0; i < 19; i++) detector.giveNewPressedKeys(TalraRiaKey.C2);
            Assert.Empty(quick);
            detector.giveNewPressedKeys(TalraRiaKey.C2);
            Assert.Single(quick);
            Assert.Equal(TalraRiaKey.C2, quick[0].TalraRiakey);
            Assert.True(quick[0].IsQuickAssignmentPress);

            // With keyToskip set to C2, a C2 press is followed by an A3 press, and the last
            // completed sequence is A3.
            detector.keyToskip = TalraRiaKey.C2;
            detector.giveNewPressedKeys(TalraRiaKey.C2);
            detector.giveNewPressedKeys(TalraRiaKey.NO_KEY);
            detector.giveNewPressedKeys(TalraRiaKey.A3);
            detector.giveNewPressedKeys(TalraRiaKey.NO_KEY);
            Assert.Equal(TalraRiaKey.A3, done[done.Count - 1].TalraRiakey);
        }
    }
}
