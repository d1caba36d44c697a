using System;
using System.Collections.Generic;

namespace DalvoVio {
    public class TalraRiaKey {
        public static UInt32 NO_KEY = 0;

        //top key
        public static UInt32 A1 = 0x00000001;
        public static UInt32 A2 = 0x00000002;
        public static UInt32 A3 = 0x00000004;
        public static UInt32 B1 = 0x00000008;
        public static UInt32 B2 = 0x00000010;
        public static UInt32 B3 = 0x00000020;
        public static UInt32 C1 = 0x00000040;
        public static UInt32 C2 = 0x00000080;
        public static UInt32 C3 = 0x00000100;
        /*toucher*/
        public static UInt32 R_CENTER1 = 0x00020000;
        public static UInt32 R_CENTER2 = 0x00040000;
        public static UInt32 R_RIGHT = 0x00080000;
        public static UInt32 R_LEFT = 0x00100000;
        public static UInt32 R_UP = 0x00200000;
        public static UInt32 R_DOWN = 0x00400000;
        public static UInt32 L_RIGHT = 0x00800000;
        public static UInt32 L_LEFT = 0x01000000;
        public static UInt32 M_RIGHT = 0x02000000;
        public static UInt32 M_LEFT = 0x04000000;
        public static UInt32 R_CLOCK = 0x08000000;
        public static UInt32 R_ACLOCK = 0x10000000;
    }

    /// <summary>
    /// Represent a KeyId with the type of the key pressed(long or not) and the position in the toucherhe
    /// </summary>
    public class TalraRiaKeyPress {
        /// <summary>
        /// A press is long from the 10th successive report and a quick assignment from the 20th, so
        /// every quick assignment press is also a long press.
        /// </summary>
        public const uint BeginLongPressAt = 10;
        public const uint BeginQuickAssignmentPressAt = 20;
        /// <summary>
        /// LONG_PRESS sits above every key bit (the highest key is 0x10000000), so it can be ORed
        /// into a hash without hiding a key.
        /// </summary>
        public static UInt32 LONG_PRESS = 0x20000000;    //flag pour signifier il y a un appui long
        private uint talraRiakey; //the concatenation in binary mode of the pressed key
        public uint TalraRiakey {
            get { return talraRiakey; }
            set { talraRiakey = value; }
        }

        private uint successivePress;
        public uint SuccessivePress {
            get { return successivePress; }
        }
        public bool IsLongPress {
            get { return successivePress >= BeginLongPressAt; }
            // Setting true stores exactly BeginLongPressAt and false stores one less, so a count
            // of 20 or more set through this property drops back to 10 and loses
            // IsQuickAssignmentPress.
            set { successivePress = value ? BeginLongPressAt : BeginLongPressAt - 1; }
        }

        public bool IsQuickAssignmentPress {
            get {
                return successivePress >= BeginQuickAssignmentPressAt;
            }
        }
        /// <summary>
        /// return an equalityComparer for wich object E1 is equal to E2 if the Talrariakey and the IsLongPress
        /// property are the equal 
        /// </summary>
        public static TalraRiaKeyPressEqualityComparer IEqualityComparer {
            get { return new TalraRiaKeyPressEqualityComparer(); }
        }

        /// <summary>
        /// A random TalraRiaKeyPress for test
        /// </summary>
        public static TalraRiaKeyPress getRandomValue(int nbValue) {
            TalraRiaKeyPress keyPress = TalraRiaKey.NO_KEY;
            for (int i = 0; i < nbValue; i++) {
                // The modulo keeps each random value below 0x10000000, so R_ACLOCK and LONG_PRESS
                // are never set; bits with no named key can be.
                keyPress = keyPress | (UInt32)(radom.Next() % 0x10000000);
            }
            return keyPress;
        }

        public static Random radom = new Random();

        #region construtor
        public TalraRiaKeyPress() {
            this.talraRiakey = TalraRiaKey.NO_KEY;
        }
        public TalraRiaKeyPress(UInt32 p_talraRiakey) {
            talraRiakey = p_talraRiakey;
        }
        public TalraRiaKeyPress(UInt32 p_value, UInt32 countPress) {
            talraRiakey = p_value;
            successivePress = countPress;
        }

        public TalraRiaKeyPress(TalraRiaKeyPress model) {
            talraRiakey = model.TalraRiakey;
            // The press count is copied too, so the copy keeps the long and quick assignment
            // state.
            this.successivePress = model.SuccessivePress; ;
        }


        /// <summary>
        /// create a TalraRiaKeyPress from a TalraRiaTrame.
        /// </summary>
        /// <param name="trame">
        /// The trame must be a valid keyPress trame, the commande K must be present,
        /// the fonction ignore the center in the trame
        /// </param>
        public TalraRiaKeyPress(ref TalraRiaTrame trame) {
            SetValueFromTalraRiaTrame(ref trame);
        }
        #endregion
        /// <summary>
        /// True when any bit of toFind is set, not all of them; passing several keys tests for at
        /// least one.
        /// </summary>
        public bool Contains(UInt32 toFind) {
            return !((toFind & talraRiakey) == 0);
        }


        /// <summary>
        /// For force a implicit casting for a TalraRiaKeyPress to uint. 
        /// </summary>
        public static implicit operator UInt32(TalraRiaKeyPress keyPress) {
            return keyPress.talraRiakey;
        }

        /// <summary>
        /// For force a implicit casting for a unit to TalraRiaKeyPress
        /// </summary>
        public static implicit operator TalraRiaKeyPress(uint v) {
            // Converting from uint gives a press count of zero, so a value built this way is never
            // long.
            return new TalraRiaKeyPress(v);
        }

        /// <summary>
        /// For force a implicit casting for a TalraRiaKeyPress to String
        /// </summary>
        public static implicit operator String(TalraRiaKeyPress keyPress) {
            return keyPress.ToString();
        }




        /// <summary>
        /// Overload of equal, for compare two instance  Object.Equals(Object, Object)
        /// </summary>
        public override bool Equals(object toCompare) {

            // GetType equality rejects subclasses, so a derived instance never equals a base
            // instance even with the same keys.
            return toCompare != null && toCompare.GetType() == this.GetType() && this == (toCompare as TalraRiaKeyPress);
        }


        /// <summary>
        /// Overload of GetHashCode
        /// </summary>
        public override int GetHashCode() {
            // The hash folds in the long flag but not the full count, matching == which compares
            // only the key bits and IsLongPress; presses with counts 12 and 15 are equal and hash
            // the same.
            uint a = IsLongPress ? LONG_PRESS : 0;
            return (int)(talraRiakey | a);
        }


        /// <summary>
        /// Define the operator == for compare two instance of TalraRiaKeyPress
        /// </summary>
        public static bool operator ==(TalraRiaKeyPress toCompare1, TalraRiaKeyPress toCompare2) {
            // Both operands are dereferenced, so comparing with null throws; Equals checks for
            // null and the type before calling this.
            return (toCompare1.TalraRiakey == toCompare2.TalraRiakey
            &&
            toCompare1.IsLongPress == toCompare2.IsLongPress);
        }

        /// <summary>
        /// Define the operator != for compare two instance of TalraRiaKeyPress
        /// </summary>
        public static bool operator !=(TalraRiaKeyPress toCompare1, TalraRiaKeyPress toCompare2) {
            return (toCompare1.TalraRiakey != toCompare2.TalraRiakey
            ||
            toCompare1.IsLongPress != toCompare2.IsLongPress);
        }


        /// <summary>
        /// Return a list of all key pressed
        /// </summary>
        public List<UInt32> getKeyPress() {
            // The list follows the fixed order of the checks below, not the bit order given by the
            // device.
            List<uint> valueList = new List<uint>();
            if (talraRiakey == TalraRiaKey.NO_KEY) {
                return valueList;
            }
            if ((talraRiakey & TalraRiaKey.A1) != 0) {
                valueList.Add(TalraRiaKey.A1);
            }
            if ((talraRiakey & TalraRiaKey.A2) != 0) {
                valueList.Add(TalraRiaKey.A2);
            }
            if ((talraRiakey & TalraRiaKey.A3) != 0) {
                valueList.Add(TalraRiaKey.A3);
            }
            if ((talraRiakey & TalraRiaKey.B1) != 0) {
                valueList.Add(TalraRiaKey.B1);
            }
            if ((talraRiakey & TalraRiaKey.B2) != 0) {
                valueList.Add(TalraRiaKey.B2);
            }
            if ((talraRiakey & TalraRiaKey.B3) != 0) {
                valueList.Add(TalraRiaKey.B3);
            }
            if ((talraRiakey & TalraRiaKey.C1) != 0) {
                valueList.Add(TalraRiaKey.C1);
            }
            if ((talraRiakey & TalraRiaKey.C2) != 0) {
                valueList.Add(TalraRiaKey.C2);
            }
            if ((talraRiakey & TalraRiaKey.C3) != 0) {
                valueList.Add(TalraRiaKey.C3);
            }
            if ((talraRiakey & TalraRiaKey.R_CENTER1) != 0) {
                valueList.Add(TalraRiaKey.R_CENTER1);
            }
            if ((talraRiakey & TalraRiaKey.R_CENTER2) != 0) {
                valueList.Add(TalraRiaKey.R_CENTER2);
            }
            if ((talraRiakey & TalraRiaKey.R_RIGHT) != 0) {
                valueList.Add(TalraRiaKey.R_RIGHT);
            }
            if ((talraRiakey & TalraRiaKey.R_LEFT) != 0) {
                valueList.Add(TalraRiaKey.R_LEFT);
            }
            if ((talraRiakey & TalraRiaKey.R_UP) != 0) {
                valueList.Add(TalraRiaKey.R_UP);
            }
            if ((talraRiakey & TalraRiaKey.R_DOWN) != 0) {
                valueList.Add(TalraRiaKey.R_DOWN);
            }
            if ((talraRiakey & TalraRiaKey.L_RIGHT) != 0) {
                valueList.Add(TalraRiaKey.L_RIGHT);
            }
            if ((talraRiakey & TalraRiaKey.L_LEFT) != 0) {
                valueList.Add(TalraRiaKey.L_LEFT);
            }
            if ((talraRiakey & TalraRiaKey.M_RIGHT) != 0) {
                valueList.Add(TalraRiaKey.M_RIGHT);
            }
            if ((talraRiakey & TalraRiaKey.M_LEFT) != 0) {
                valueList.Add(TalraRiaKey.M_LEFT);
            }
            if ((talraRiakey & TalraRiaKey.R_CLOCK) != 0) {
                valueList.Add(TalraRiaKey.R_CLOCK);
            }
            if ((talraRiakey & TalraRiaKey.R_ACLOCK) != 0) {
                valueList.Add(TalraRiaKey.R_ACLOCK);
            }
            return valueList;
        }


        private void SetValueFromTalraRiaTrame(ref TalraRiaTrame trame) {
            if (trame.Key != 'K') {
                talraRiakey = TalraRiaKey.NO_KEY;
                Console.WriteLine("TalraRiaKeyPress.SetValueFromTalraRiaTrame : Bad trame key (" + trame.Key + ") key 'K' expected)");
                return;
            }
            // Only a frame whose Key is 'K' reaches here; any other frame leaves the value at
            // NO_KEY and the press count untouched.
            this.talraRiakey = TalraRiaKey.NO_KEY;
            UInt32 unite = 1;
            for (Int32 i = trame.Message.Length - 1; i >= 0; i--) {
                // Each byte of the frame message is weighted by its position from the end, so the
                // last byte is the lowest byte: a message of 0x00 0x02 0x01 gives 0x0201, which
                // has bit 0x01 (A1) and bit 0x200, which has no named key.
                this.talraRiakey = this.talraRiakey + trame.Message[i] * unite;
                unite = unite * 0x100;
            }
        }

        /// <summary>
        /// Overload of toString
        /// </summary>
        public override String ToString() {
            string separator = " . ";
            string gStrResult = "";
            if (talraRiakey == TalraRiaKey.NO_KEY) {
                gStrResult = gStrResult + "NO_KEY";
                return gStrResult;
            }
            if (IsLongPress) {
                gStrResult = gStrResult + "Long" + separator;
            }

            if (IsQuickAssignmentPress) {
                gStrResult = gStrResult + "QuickAssignment" + separator;
            }

            if ((talraRiakey & TalraRiaKey.A1) != 0) {
                gStrResult = gStrResult + "A1" + separator;
            }
            if ((talraRiakey & TalraRiaKey.A2) != 0) {
                gStrResult = gStrResult + "A2" + separator;
            }
            if ((talraRiakey & TalraRiaKey.A3) != 0) {
                gStrResult = gStrResult + "A3" + separator;
            }
            if ((talraRiakey & TalraRiaKey.B1) != 0) {
                gStrResult = gStrResult + "B1" + separator;
            }
            if ((talraRiakey & TalraRiaKey.B2) != 0) {
                gStrResult = gStrResult + "B2" + separator;
            }
            if ((talraRiakey & TalraRiaKey.B3) != 0) {
                gStrResult = gStrResult + "B3" + separator;
            }
            if ((talraRiakey & TalraRiaKey.C1) != 0) {
                gStrResult = gStrResult + "C1" + separator;
            }
            if ((talraRiakey & TalraRiaKey.C2) != 0) {
                gStrResult = gStrResult + "C2" + separator;
            }
            if ((talraRiakey & TalraRiaKey.C3) != 0) {
                gStrResult = gStrResult + "C3" + separator;
            }
            if ((talraRiakey & TalraRiaKey.R_CENTER1) != 0) {
                gStrResult = gStrResult + "R_CENTER1" + separator;
            }
            if ((talraRiakey & TalraRiaKey.R_CENTER2) != 0) {
                gStrResult = gStrResult + "R_CENTER2" + separator;
            }
            if ((talraRiakey & TalraRiaKey.R_RIGHT) != 0) {
                gStrResult = gStrResult + "R_RIGHT" + separator;
            }
            if ((talraRiakey & TalraRiaKey.R_LEFT) != 0) {
                gStrResult = gStrResult + "R_LEFT" + separator;
            }
            if ((talraRiakey & TalraRiaKey.R_UP) != 0) {
                gStrResult = gStrResult + "R_UP" + separator;
            }
            if ((talraRiakey & TalraRiaKey.R_DOWN) != 0) {
                gStrResult = gStrResult + "R_DOWN" + separator;
            }
            if ((talraRiakey & TalraRiaKey.L_RIGHT) != 0) {
                gStrResult = gStrResult + "L_RIGHT" + separator;
            }
            if ((talraRiakey & TalraRiaKey.L_LEFT) != 0) {
                gStrResult = gStrResult + "L_LEFT" + separator;
            }
            if ((talraRiakey & TalraRiaKey.M_RIGHT) != 0) {
                gStrResult = gStrResult + "M_RIGHT" + separator;
            }
            if ((talraRiakey & TalraRiaKey.M_LEFT) != 0) {
                gStrResult = gStrResult + "M_LEFT" + separator;
            }
            if ((talraRiakey & TalraRiaKey.R_CLOCK) != 0) {
                gStrResult = gStrResult + "R_CLOCK" + separator;
            }
            if ((talraRiakey & TalraRiaKey.R_ACLOCK) != 0) {
                gStrResult = gStrResult + "R_ACLOCK" + separator;
            }
            // A separator is appended only for a named key or a flag; a value holding only unnamed
            // bits gives an empty string.
            if (gStrResult.Length == 0) {
                return gStrResult;
            }
            return gStrResult.Substring(0, (gStrResult.Length - separator.Length));
        }
    }

    /// <summary>
    /// Used to  compare two TalraRiaKeyPress
    /// </summary>
    public class TalraRiaKeyPressEqualityComparer : IEqualityComparer<TalraRiaKeyPress> {
        public bool Equals(TalraRiaKeyPress keyPress1, TalraRiaKeyPress keyPress2) {
            return keyPress1 == keyPress2;
        }
        public int GetHashCode(TalraRiaKeyPress keyPress) {
            return keyPress.GetHashCode();
        }
    }
}
