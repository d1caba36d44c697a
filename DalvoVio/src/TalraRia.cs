/*
 * Converts between raw HID reports and TalraRia frames, and turns decoded key reports into
 * higher-level events. TalraRiaOutputReport packs a TalraRiaTrame into a 65-byte buffer framed by
 * 0x02 and 0x03. TalraRiaInputReport unpacks the same layout from each buffer handed to
 * InputReport.SetData into one reused trame. TalraRiaCharacteristics is filled one
 * device-information frame at a time, chosen by Key and SubKey. HaveCompleteSequence receives each
 * key report through giveNewPressedKeys, keeps keys, press count, rotor state and middle-key
 * timestamps across calls, and raises OnCompleteTalraRiaKeySequence or OnQuickAssignement when a
 * sequence ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace DalvoVio
{
    public class TalraRiaOutputReport : OutputReport
    {
        public TalraRiaOutputReport(HIDDevice oDev) : base(oDev)
        {

        }

        /// <summary>
        /// To out put a new trame you can use just setting here a new trame
        /// </summary>
        public TalraRiaTrame Trame
        {
            // The property is write-only: assigning a trame replaces the whole report buffer at
            // once, and there is no getter to read it back.
            set { processData(ref value); }
        }

        /// <summary>
        /// Copy Contructor
        /// </summary>
        /// <param name="talraRiaOutputReport">TalraRiaOutputReport to copy</param>
        public TalraRiaOutputReport(TalraRiaOutputReport talraRiaOutputReport)
            : base(talraRiaOutputReport.HIDDevice)
        {
            // Copies the source bytes into a fresh array so that the two reports can change their
            // buffers independently; only BufferLength bytes are copied.
            byte[] buffertocopy = new byte[talraRiaOutputReport.BufferLength];
            System.Buffer.BlockCopy(talraRiaOutputReport.Buffer, 0, buffertocopy, 0, talraRiaOutputReport.BufferLength);
            this.SetBuffer(buffertocopy);
        }

        /// <summary>
        /// Byte layout: [0] stays zero, [1] is 0x02, [2..3] hold Length + 4 as a big-endian 16-bit
        /// value, [4] is Key, [5] is SubKey, then Message from [6], then 0x03. For a 3-byte message
        /// with Length 3, the length field is 0x00 0x07, the message fills bytes 6 to 8, and 0x03
        /// goes in byte 9. Message must fit, with 6 + Message.Length at most 64, or the writes pass
        /// the end of the array and throw IndexOutOfRangeException.
        /// </summary>
        private void processData(ref TalraRiaTrame talraRiaTrame)
        {
            byte[] data = new byte[65];
            data.Initialize();
            data[1] = 0x02;

            // GetBytes returns the int in machine order, and reversing on little-endian hosts
            // makes it big-endian, so the last two entries are the low 16 bits with the high byte
            // first; a value above 65535 loses its upper bits.
            byte[] lengthBytes = BitConverter.GetBytes(talraRiaTrame.Length + 4);
            if (BitConverter.IsLittleEndian) Array.Reverse(lengthBytes);
            data[2] = lengthBytes[lengthBytes.Length - 2];
            data[3] = lengthBytes[lengthBytes.Length - 1];
            data[4] = talraRiaTrame.Key;
            data[5] = talraRiaTrame.SubKey;
            int i = 0;
            for (; i < talraRiaTrame.Message.Length; i++)
            {
                data[6 + i] = talraRiaTrame.Message[i];
            }
            // Here i equals Message.Length, so the end marker lands right after the last message
            // byte.
            data[6 + i] = 0x03;
            SetBuffer(data);
        }
    }
    /// <summary>
    /// Subclasses decode Buffer in ProcessData, and callers hand over raw reports through SetData.
    /// </summary>
    public abstract class InputReport : Report
    {
        /// <summary>
        /// Abstract method to manage a received report
        /// </summary>
        public abstract void ProcessData();

        public InputReport(HIDDevice oDev)
            : base(oDev)
        {
        }

        /// <summary>
        /// Set the data for the report and call ProcessData
        /// </summary>
        /// <param name="arrData">array of data with the first byte the report ID (probably no usefull)</param>
        public void SetData(byte[] arrData)
        {
            // The buffer must be stored first because ProcessData reads Buffer, not the array
            // passed in.
            SetBuffer(arrData);
            ProcessData();
        }
    }
    public class TalraRiaInputReport : InputReport
    {
        /// <summary>
        /// Tracing switch named "Data", configured through System.Diagnostics; when it is off, most
        /// of the decoding messages below are not printed.
        /// </summary>
        public static BooleanSwitch dataSwitch = new BooleanSwitch("Data", "DataAccess module");
        /// <summary>
        /// A single trame is shared by every call: each accepted report overwrites its fields, and
        /// a rejected report leaves the previous values in place.
        /// </summary>
        public TalraRiaTrame trame = new TalraRiaTrame();

        public TalraRiaInputReport(HIDDevice oDev) : base(oDev)
        {
        }

        public override void ProcessData()
        {
            
            if(dataSwitch.Enabled) Console.WriteLine("Trame received :");
            // Dumps every byte of the report, each formatted as eight hex digits.
            foreach (byte element in Buffer)
            {
                if (dataSwitch.Enabled)
                {
                    Console.Write(" ");
                    Console.Write(element.ToString("X8"));
                }
            }
            // Byte 0 is the report ID, so the frame start 0x02 is expected in byte 1; any other
            // value drops the report without touching trame.
            if (Buffer.Length == 0 || Buffer[1] != 0x02)
            {
                if (dataSwitch.Enabled) Console.WriteLine("STX not Find");
                return;
            }
            if (Buffer.Length < 3)
            {
                Console.WriteLine("length of trame < 3");
                return;
            }
            // The two length bytes are added rather than combined as high*256+low; with a zero
            // high byte this matches the big-endian field that TalraRiaOutputReport writes. For
            // example, bytes 0x00 0x07 give endIndex 9, the position where that class puts 0x03
            // for a 3-byte message.
            int endIndex = (Buffer[2] + Buffer[3]) + 2;

            // The bounds check comes first, so a length pointing past the buffer is rejected
            // instead of throwing.
            if (Buffer.Length <= endIndex || Buffer[endIndex] != 0x03)
            {
                if (dataSwitch.Enabled) Console.WriteLine("ETX not Find at rang "+endIndex);
                return;
            }

            if (dataSwitch.Enabled) Console.WriteLine("STX Find");

            trame.debugId = Buffer[0];
            trame.Key = Buffer[4];
            trame.SubKey = Buffer[5];
            // The payload runs from byte 6 up to just before the end marker: endIndex 9 gives
            // Length 3 and copies bytes 6, 7 and 8.
            int length = endIndex - 6;
            trame.Length = length;
            byte[] message = new byte[length];
            for (int i = 0; i < length; i++)
            {
                message[i] = Buffer[i + 6];
            }
            trame.Message = message;

            if (dataSwitch.Enabled) Console.WriteLine(trame.ToString());
        }
    }
    /// <summary>
    /// Each recognised frame passed to updateCharacteristics sets one field, and a later frame with
    /// the same keys overwrites that field.
    /// </summary>
    public class TalraRiaCharacteristics
    {
        public enum DEVICE_ID 
        {
            TYPE_NOT_DETECTED = 0,
            TYPE_IRIS_20 = 0x01,
            TYPE_IRIS_40 = 0x02,
            TYPE_IRIS_S_20 = 0x03,
            TYPE_IRIS_S_32 = 0x04,
            TYPE_IRIS_KB_20 = 0x05,
            TYPE_IRIS_KB_40 = 0x06,
            TYPE_ESYS_12 = 0x07,
            TYPE_ESYS_40 = 0x08,
            TYPE_ESYSLIGHT_40 = 0x09,
            TYPE_ESYS_24 = 0x0A,
            TYPE_ESYS_64 = 0x0B,
            TYPE_ESYS_80 = 0x0C,
            TYPE_ESYS_FUTURE = 0x0D,
            TYPE_ESYTIME_32 = 0x0E,
            TYPE_ESYTIME_32_STD = 0x0F,
            TYPE_TALRARIA = 0x64
        }
        //if return true then it means that all componets has been set.
        public bool isCharacteristicsCompleted { get { return m_isCharacteristicsCompleted; } }
        public string DeviceName { get { return m_deviceName; } }
        public string DeviceShortName { get { return m_deviceShortName; } }
        public string DeviceSerialNumber { get { return m_deviceSerialNumber; } }
        public byte DeviceType { get { return m_deviceType; } }
        /// <summary>
        /// Compares the stored type byte with each DEVICE_ID value in turn; a byte with no matching
        /// member, such as 0x10, returns an empty string instead of a name.
        /// </summary>
        public string DeviceTypeString
        {
            get 
            {
                if (m_deviceType == (byte)DEVICE_ID.TYPE_NOT_DETECTED)
                    return "TYPE_NOT_DETECTED";
                if (m_deviceType == (byte)DEVICE_ID.TYPE_IRIS_20)
                    return "TYPE_IRIS_20";
                if (m_deviceType == (byte)DEVICE_ID.TYPE_IRIS_40)
                    return "TYPE_IRIS_40";
                if (m_deviceType == (byte)DEVICE_ID.TYPE_IRIS_S_20)
                    return "TYPE_IRIS_S_20";
                if (m_deviceType == (byte)DEVICE_ID.TYPE_IRIS_S_32)
                    return "TYPE_IRIS_S_32";
                if (m_deviceType == (byte)DEVICE_ID.TYPE_IRIS_KB_20)
                    return "TYPE_IRIS_KB_20";
                if (m_deviceType == (byte)DEVICE_ID.TYPE_IRIS_KB_40)
                    return "TYPE_IRIS_KB_40";
                if (m_deviceType == (byte)DEVICE_ID.TYPE_ESYS_12)
                    return "TYPE_ESYS_12";
                if (m_deviceType == (byte)DEVICE_ID.TYPE_ESYS_40)
                    return "TYPE_ESYS_40";
                if (m_deviceType == (byte)DEVICE_ID.TYPE_ESYSLIGHT_40)
                    return "TYPE_ESYSLIGHT_40";
                if (m_deviceType == (byte)DEVICE_ID.TYPE_ESYS_24)
                    return "TYPE_ESYS_24";
                if (m_deviceType == (byte)DEVICE_ID.TYPE_ESYS_64)
                    return "TYPE_ESYS_64";
                if (m_deviceType == (byte)DEVICE_ID.TYPE_ESYS_80)
                    return "TYPE_ESYS_80";
                if (m_deviceType == (byte)DEVICE_ID.TYPE_ESYS_FUTURE)
                    return "TYPE_ESYS_FUTURE";
                if (m_deviceType == (byte)DEVICE_ID.TYPE_ESYTIME_32)
                    return "TYPE_ESYTIME_32";
                if (m_deviceType == (byte)DEVICE_ID.TYPE_ESYTIME_32_STD)
                    return "TYPE_ESYTIME_32_STD";
                if (m_deviceType == (byte)DEVICE_ID.TYPE_TALRARIA)
                    return "TYPE_TALRARIA";
                return String.Empty;
            }
        }
        public string DeviceFramewareVersion { get { return m_deviceFramewareVersion; } }
        public string DeviceProtocolVersion { get { return m_deviceProtocolVersion; } }

        public TalraRiaCharacteristics()
        {
        }

        /// <summary>
        /// Copies all seven fields from model through clone.
        /// </summary>
        public TalraRiaCharacteristics(TalraRiaCharacteristics model)
        {
            clone(model);
        }

        /// <summary>
        /// The text fields start as empty strings, so ToString and the properties do not return
        /// null before the matching frame arrives; m_deviceType starts at 0, which is
        /// TYPE_NOT_DETECTED.
        /// </summary>
        private bool m_isCharacteristicsCompleted;
        private String m_deviceName = String.Empty;
        private String m_deviceShortName = String.Empty;
        private String m_deviceSerialNumber = String.Empty;
        private byte m_deviceType;
        private String m_deviceFramewareVersion = String.Empty;
        private String m_deviceProtocolVersion = String.Empty;
        //------------------------------------- PUBLIC
        public void updateCharacteristics(TalraRiaTrame characteristicsTrame)
        {
            // Only Key 83 is handled, and a frame with any other Key or an unlisted SubKey changes
            // nothing. The completed flag is set only here and does not stop later frames from
            // updating fields.
            if (characteristicsTrame.Key == 83 && characteristicsTrame.SubKey == 73)
            {
                //TalraRiaKey.S_I = Command for last trame of the device characteristics
                m_isCharacteristicsCompleted = true;
                return;
            }
            if (characteristicsTrame.Key == 83 && characteristicsTrame.SubKey == 78)
            {
                //TalraRiaKey.S_N = Command for the name of the device
                m_deviceName = deocdeUtf8TextMessage(characteristicsTrame.Message);
                return;
            }
            if (characteristicsTrame.Key == 83 && characteristicsTrame.SubKey == 72)
            {
                //TalraRiaKey.S_H = Command for short name of the device
                m_deviceShortName = deocdeUtf8TextMessage(characteristicsTrame.Message);
                return;
            }
            if (characteristicsTrame.Key == 83 && characteristicsTrame.SubKey == 83)
            {
                //TalraRiaKey.S_S = Command for serial number of the device
                m_deviceSerialNumber = deocdeUtf8TextMessage(characteristicsTrame.Message);
                return;
            }
            if (characteristicsTrame.Key == 83 && characteristicsTrame.SubKey == 84)
            {
                //TalraRiaKey.S_T = Command for type of the device
                m_deviceType = deocdeUtf8ByteMessage(characteristicsTrame.Message);
                return;
            }
            if (characteristicsTrame.Key == 83 && characteristicsTrame.SubKey == 87)
            {
                //TalraRiaKey.S_W = Command for frameware version of the device
                m_deviceFramewareVersion = deocdeUtf8TextMessage(characteristicsTrame.Message);
                return;
            }
            if (characteristicsTrame.Key == 83 && characteristicsTrame.SubKey == 80)
            {
                //TalraRiaKey.S_P = Command for protocaol version of the device
                m_deviceProtocolVersion = deocdeUtf8TextMessage(characteristicsTrame.Message);
                return;
            }
        }
        public override string ToString()
        {
            string ret = String.Empty;
            // base.ToString() comes from object, so the text opens with the full type name,
            // directly followed by the first "Device name" line.
            ret += base.ToString();
            ret += string.Format("Device name \"{0}\"\n", m_deviceName);
            ret += string.Format("Device short name \"{0}\"\n", m_deviceShortName);
            ret += string.Format("Device serial number \"{0}\"\n", m_deviceSerialNumber);
            ret += string.Format("Device type \"{0}\" ({1})\n", this.DeviceTypeString, m_deviceType);
            ret += string.Format("Device frameware version \"{0}\"\n", m_deviceFramewareVersion);
            ret += string.Format("Device protocol version \"{0}\"\n", m_deviceProtocolVersion);
            return ret;
        }
        /// <summary>
        /// Returns the object to its freshly constructed state so that a new series of frames can
        /// be collected.
        /// </summary>
        public void clear()
        {
            m_isCharacteristicsCompleted = false;
            m_deviceName = String.Empty;
            m_deviceShortName = String.Empty;
            m_deviceSerialNumber = String.Empty;
            m_deviceType = (byte)DEVICE_ID.TYPE_NOT_DETECTED;
            m_deviceFramewareVersion = String.Empty;
            m_deviceProtocolVersion = String.Empty;
        }

        // ------------------------------------- PRIVATE

        private String deocdeUtf8TextMessage(byte[] message)
        {
            Encoding encoding = Encoding.UTF8;
            Encoding convertto = Encoding.Unicode;
            // The UTF-8 payload is re-encoded as UTF-16 (Encoding.Unicode), and those bytes are
            // then decoded into chars.
            byte[] result = Encoding.Convert(encoding, convertto, message);
            
            char[] chars = new char[convertto.GetCharCount(result, 0, result.Length)];
            convertto.GetChars(result, 0, result.Length, chars, 0);
            // The last character is dropped: a payload of 'A','B','C',0 decodes to four chars and
            // returns "ABC". An empty payload gives a count of -1, and the string constructor
            // throws ArgumentOutOfRangeException.
            return new string(chars, 0, chars.Length - 1);
        }
        /// <summary>
        /// Sums the payload bytes into one byte, wrapping modulo 256 in the default unchecked
        /// context. A single byte 0x0A gives 10, which is TYPE_ESYS_24; an empty payload gives 0,
        /// which is TYPE_NOT_DETECTED.
        /// </summary>
        private byte deocdeUtf8ByteMessage(byte[] message)
        {
            byte res = 0;
            foreach (byte data in message)
            {
                res += data;
            }
            return res;
        }
        /// <summary>
        /// Called only from the copy constructor; the strings are shared by reference.
        /// </summary>
        private void clone(TalraRiaCharacteristics model)
        {
            m_isCharacteristicsCompleted = model.isCharacteristicsCompleted;
            m_deviceName = model.DeviceName;
            m_deviceShortName = model.DeviceShortName;
            m_deviceSerialNumber = model.DeviceSerialNumber;
            m_deviceType = model.DeviceType;
            m_deviceFramewareVersion = model.DeviceFramewareVersion;
            m_deviceProtocolVersion = model.DeviceProtocolVersion;

        }
    }
}
namespace DalvoVio.CompleteSequence
{
    /// <summary>
    /// Keys reported since the last event build up in keyPress. A NO_KEY report closes a sequence,
    /// each rotor tick raises an event at once, and reaching the quick-assignment count raises
    /// OnQuickAssignement.
    /// </summary>
    public class HaveCompleteSequence
    {
        //time in ms
        private const double lastTimeM_LEFTPressTimeOut = 1500;
        /// <summary>
        /// Both middle windows are 1500 ms; a middle press older than that is ignored by a later
        /// rotor tick or release.
        /// </summary>
        private const double lastTimeM_RIGHTPressTimeOut = 1500;
        /// <summary>
        /// When the rotor has been quiet longer than this, its gesture ends on the next report (see
        /// giveNewPressedKeys).
        /// </summary>
        private const double lastTimeRotorUseTimeOut = 1000;

        /// <summary>
        /// Holds the distinct key flags gathered for the current sequence; combineAllPressedKeys
        /// later ORs them into one value.
        /// </summary>
        private List<uint> keyPress;
        public event DelegateCompleteTalraRiaKeySequence OnCompleteTalraRiaKeySequence;
        public event DelegateCompleteTalraRiaKeySequence OnQuickAssignement;
        /// <summary>
        /// Counts the reports since the last event, and is carried into each event as the press
        /// count.
        /// </summary>
        private uint countPress;
        private bool rotorUse;
        /// <summary>
        /// Set by callers. While incoming reports share a bit with it they are ignored, and the
        /// first report without such a bit clears it.
        /// </summary>
        public TalraRiaKeyPress keyToskip;
        /// <summary>
        /// DateTime(0) means "not set" for all three timestamps, which is why every check compares
        /// against it first.
        /// </summary>
        private DateTime lastTimeM_LEFTPress;
        private DateTime lastTimeM_RIGHTPress;
        private DateTime lastTimeRotorUse;
        public HaveCompleteSequence()
        {
            keyPress = new List<uint>();
            rotorUse = false;
            keyToskip = TalraRiaKey.NO_KEY;
            lastTimeM_LEFTPress = new DateTime(0);
            lastTimeM_RIGHTPress = new DateTime(0);
            lastTimeRotorUse = new DateTime(0);
        }
        /// <summary>
        /// Adds every key of the report except the two rotor directions to keyPress, once each, so
        /// repeated reports of a held key do not grow the list. Rotor direction is taken from the
        /// current report in giveNewPressedKeys, not from this list.
        /// </summary>
        private void makeCompliteCombinaition(ref TalraRiaKeyPress talraRiaKeyPress)
        {
            List<uint> lstKeyPress= talraRiaKeyPress.getKeyPress();
            lstKeyPress.Remove(TalraRiaKey.R_ACLOCK);
            lstKeyPress.Remove(TalraRiaKey.R_CLOCK);
            
            foreach(uint element in lstKeyPress)
            {
                if (!keyPress.Contains(element))
                {
                    keyPress.Add(element);
                }
            }
        }
        private uint combineAllPressedKeys()
        {
            // An empty list gives NO_KEY.
            uint allkeyPress = TalraRiaKey.NO_KEY;
            foreach (uint element in keyPress)
            {
                allkeyPress |= element;
            }
            return allkeyPress;
        }
        private void updateCountPress()
        {
            
        }
        /// <summary>
        /// Call once per decoded report, in arrival order. The time windows use DateTime.Now at
        /// each call, so no timeout acts between reports.
        /// </summary>
        public void giveNewPressedKeys(TalraRiaKeyPress talraRiaKeyPress)
        {
            // Timeouts are checked only when a report arrives: the first report more than 1000 ms
            // after the last rotor tick ends the rotor use and drops the keys held during rotation
            // and both middle timestamps. countPress is kept.
            if (lastTimeRotorUse != new DateTime(0) && lastTimeRotorUse.AddMilliseconds(lastTimeRotorUseTimeOut) < DateTime.Now)
            {
                rotorUse = false;
                lastTimeM_LEFTPress = new DateTime(0);
                lastTimeM_RIGHTPress = new DateTime(0);
                lastTimeRotorUse = new DateTime(0);
                keyPress.Clear();
            }
            // Keys are merged before any branch below, so a report that is later skipped or
            // returned from early still leaves its keys in keyPress.
            makeCompliteCombinaition(ref talraRiaKeyPress);
            // Each report with a rotor direction raises its own event at once, carrying the keys
            // held so far; keyPress is kept, so later ticks carry those keys too.
            if (talraRiaKeyPress.Contains(TalraRiaKey.R_ACLOCK) ||
                talraRiaKeyPress.Contains(TalraRiaKey.R_CLOCK))
            {
                rotorUse = true;
                lastTimeRotorUse = DateTime.Now;
                //IF the user rotor after pressing MIDDLE LEFT or MIDDLE RIGHT specif case
                if (lastTimeM_LEFTPress != new DateTime(0)
                    && lastTimeM_LEFTPress.AddMilliseconds(lastTimeM_LEFTPressTimeOut) > DateTime.Now)
                {
                    // Refreshing the timestamp keeps the middle key active for 1500 ms after each
                    // tick, so it holds through a long rotation. Example: M_LEFT pressed and
                    // released, then a clockwise tick within 1500 ms, raises M_LEFT | R_CLOCK.
                    lastTimeM_LEFTPress = DateTime.Now;
                    // This may put a second M_LEFT in keyPress; duplicates do not change the OR in
                    // combineAllPressedKeys.
                    keyPress.Add(TalraRiaKey.M_LEFT);
                }

                if (lastTimeM_RIGHTPress != new DateTime(0)
                    && lastTimeM_RIGHTPress.AddMilliseconds(lastTimeM_RIGHTPressTimeOut) > DateTime.Now)
                {
                    lastTimeM_RIGHTPress = DateTime.Now;
                    keyPress.Add(TalraRiaKey.M_RIGHT);
                }
                
                uint allkeyPress = combineAllPressedKeys();
                if (talraRiaKeyPress.Contains(TalraRiaKey.R_ACLOCK)) allkeyPress |= TalraRiaKey.R_ACLOCK;
                if (talraRiaKeyPress.Contains(TalraRiaKey.R_CLOCK)) allkeyPress |= TalraRiaKey.R_CLOCK;
                TalraRiaKeyPress  allTalraRiaKeyPress = new TalraRiaKeyPress(allkeyPress, countPress);
                emmitCompleteTalraRiaKeySequence(ref allTalraRiaKeyPress);
                // Reports are not counted while rotorUse is set, so only the first tick after key
                // presses carries a nonzero count.
                countPress = 0;
            }
            else
            {
                if (keyToskip != TalraRiaKey.NO_KEY)
                {
                    // One shared bit is enough to skip the report: it is neither counted nor
                    // emitted.
                    if ((keyToskip & talraRiaKeyPress.TalraRiakey) != 0)
                    {
                        return;   
                    }
                    else
                    {
                        this.keyToskip = TalraRiaKey.NO_KEY;
                    }
                }
                // A lone middle key only records its time and is not counted; a later rotor tick
                // or the release below decides whether it joins a sequence.
                if (talraRiaKeyPress == TalraRiaKey.M_LEFT)
                {
                    lastTimeM_LEFTPress = DateTime.Now;
                    return;
                }
                if (talraRiaKeyPress == TalraRiaKey.M_RIGHT)
                {
                    lastTimeM_RIGHTPress = DateTime.Now;
                    return;
                }
                // Both middle keys in one report start both windows at once.
                if (talraRiaKeyPress == (TalraRiaKey.M_RIGHT | TalraRiaKey.M_LEFT))
                {
                    lastTimeM_LEFTPress = DateTime.Now;
                    lastTimeM_RIGHTPress = DateTime.Now;
                    return;
                }
                // Counts every report that reaches this point, a NO_KEY release included, unless
                // the rotor has been used since the last release.
                if (!rotorUse) countPress++;
                //Quick Assignement
                if (countPress >= TalraRiaKeyPress.BeginQuickAssignmentPressAt)
                {

                    
                    // Quick assignment fires when countPress reaches
                    // TalraRiaKeyPress.BeginQuickAssignmentPressAt, and it resets keyPress and the
                    // count. It does not return, so a NO_KEY report that triggers it also reaches
                    // the release handling below with both already reset.
                    uint allkeyPress = combineAllPressedKeys();
                    TalraRiaKeyPress allTalraRiaKeyPress = new TalraRiaKeyPress(allkeyPress, countPress);
                    emmitQuickAssignment(ref allTalraRiaKeyPress);
                    keyPress.Clear();
                    countPress = 0;
                }
                // Example: a report with one ordinary key followed by its NO_KEY release brings
                // countPress to 2, so the event raised here carries 2 when
                // BeginQuickAssignmentPressAt is above 2.
                if (talraRiaKeyPress == TalraRiaKey.NO_KEY)
                {
                    // After rotation, the release ends the gesture without an event because each
                    // tick already raised one. lastTimeRotorUse stays set until the timeout check
                    // clears it on a later report.
                    if (rotorUse)
                    {
                        rotorUse = false;
                        keyPress.Clear();
                        lastTimeM_LEFTPress = new DateTime(0);
                        lastTimeM_RIGHTPress = new DateTime(0);
                        return;
                    }
                    else
                    {
                        // A release after only one middle key, or after only both of them, raises
                        // nothing and keeps the middle timestamps, so a rotor tick within 1500 ms
                        // can still pick the key up.
                        if ((keyPress.Contains(TalraRiaKey.M_LEFT) || keyPress.Contains(TalraRiaKey.M_RIGHT))
                            && keyPress.Count == 1)
                        {
                            countPress = 0;
                            keyPress.Clear();
                        }
                        else
                        {
                            if (keyPress.Contains(TalraRiaKey.M_LEFT) && keyPress.Contains(TalraRiaKey.M_RIGHT)
                                && keyPress.Count == 2)
                            {
                                countPress = 0;
                                keyPress.Clear();
                                //nothing to do MIDDLE LEFT and MIDDLE RIGHT are press in the same time
                            }
                            else
                            {
                                // Otherwise, a middle key pressed within its window joins the
                                // sequence, and the other middle key is added too if its timestamp
                                // is set at all, even if it is older than 1500 ms. For example,
                                // M_RIGHT 400 ms ago and M_LEFT 2000 ms ago add both.
                                if (lastTimeM_LEFTPress != new DateTime(0)
                                    && lastTimeM_LEFTPress.AddMilliseconds(lastTimeM_LEFTPressTimeOut) > DateTime.Now)
                                {
                                    keyPress.Add(TalraRiaKey.M_LEFT);
                                    if (lastTimeM_RIGHTPress != new DateTime(0)) keyPress.Add(TalraRiaKey.M_RIGHT);
                                }

                                if (lastTimeM_RIGHTPress != new DateTime(0)
                                    && lastTimeM_RIGHTPress.AddMilliseconds(lastTimeM_RIGHTPressTimeOut) > DateTime.Now)
                                {
                                    keyPress.Add(TalraRiaKey.M_RIGHT);
                                    if (lastTimeM_LEFTPress != new DateTime(0)) keyPress.Add(TalraRiaKey.M_LEFT);
                                }
                                // State is cleared before the event is raised, so a handler that
                                // feeds further reports starts with an empty keyPress, a zero
                                // count and no middle timestamps.
                                uint allkeyPress = combineAllPressedKeys();
                                TalraRiaKeyPress allTalraRiaKeyPress = new TalraRiaKeyPress(allkeyPress, countPress);
                                keyPress.Clear();
                                countPress = 0;
                                lastTimeM_LEFTPress = new DateTime(0);
                                lastTimeM_RIGHTPress = new DateTime(0);
                                emmitCompleteTalraRiaKeySequence(ref allTalraRiaKeyPress);
                            }
                        }

                        
                    }
                }
            }
        }
        private void emmitQuickAssignment(ref TalraRiaKeyPress allTalraRiaKeyPress)
        {
            // With no subscriber the combined press is dropped; the caller resets its state either
            // way.
            if (OnQuickAssignement == null) return;
            OnQuickAssignement(this, new CompleteTalraRiaKeySequenceEventArgs(new TalraRiaKeyPress(allTalraRiaKeyPress)));
        }
        private void emmitCompleteTalraRiaKeySequence(ref TalraRiaKeyPress allTalraRiaKeyPress)
        {
            if (OnCompleteTalraRiaKeySequence == null) return;
            // Handlers get a new TalraRiaKeyPress built from the combined one, not the caller's
            // instance.
            OnCompleteTalraRiaKeySequence(this, new CompleteTalraRiaKeySequenceEventArgs(new TalraRiaKeyPress(allTalraRiaKeyPress)));
        }
    }
}
