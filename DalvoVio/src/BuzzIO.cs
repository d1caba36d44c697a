using System;

namespace DalvoVio
{
    /// <summary>
    /// Immutable vendor and product ID pair.
    /// </summary>
    internal class USBId
    {
        private readonly int vendorId;
        private readonly int productId;
        public int VendorId { get { return this.vendorId; } }
        public int ProductId { get { return this.productId; } }
        public USBId(int vendorId, int productId)
        {
            this.vendorId = vendorId;
            this.productId = productId;
        }

    }

    /// <summary>
    /// Button states of one handset; each flag is true when its bit in the last report was set.
    /// </summary>
    public class ButtonStates
    {
        public bool Red;
        public bool Blue;
        public bool Orange;
        public bool Green;
        public bool Yellow;
    }
    public class BuzzButtonChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Array of <see cref="ButtonStates">ButtonStates</see> 
        /// for each possible connected handset
        /// </summary>
        /// <remarks>If a given handset has not been detected, then it can be assumed that
        /// the associated <see cref="ButtonStates">ButtonStates</see> 
        /// will always return false for all its pressed states.
        /// <seealso cref="BuzzController.NumControllersAttached"/>
        /// </remarks>
        public readonly ButtonStates[] Buttons;

        public BuzzButtonChangedEventArgs(ButtonStates[] arrStates)
        {
            // Keeps the caller's array, not a copy.
            Buttons = arrStates;
        }
    }

    /// <summary>
    /// Buzz!-specific data class for sending output data
    /// </summary>
    public class BuzzOutputReport : OutputReport
    {
        public BuzzOutputReport(HIDDevice oDev)
            : base(oDev)
        {

        }

        /// <summary>
        /// Sets bytes 2 to 5, one per light, to 0xFF for on and 0x00 for off. Bytes 0 and 1 are
        /// untouched and nothing is sent here. The buffer must hold at least 6 bytes.
        /// </summary>
        public void SetLightStates(bool bLight1, bool bLight2,
                                    bool bLight3, bool bLight4)
        {
            byte[] arrBuffer = Buffer;	// Save getting this for each light

            arrBuffer[2] = (byte)(bLight1 ? 0xFF : 0x00);
            arrBuffer[3] = (byte)(bLight2 ? 0xFF : 0x00);
            arrBuffer[4] = (byte)(bLight3 ? 0xFF : 0x00);
            arrBuffer[5] = (byte)(bLight4 ? 0xFF : 0x00);
        }
    }

    /// <summary>
    /// Buzz!-specific data class for listening to incoming data
    /// </summary>
    public class BuzzInputReport : InputReport
    {
        public const int NUM_HANDSETS = 4;	// A system can have up to four handsets connected

        /// <summary>
        /// Created once, and each report overwrites these same objects, so a reference a listener
        /// keeps changes with the next report.
        /// </summary>
        private ButtonStates[] m_arrButtons;

        public ButtonStates[] Buttons { get { return m_arrButtons; } }

        public BuzzInputReport(HIDDevice oDev)
            : base(oDev)
        {
            m_arrButtons = new ButtonStates[NUM_HANDSETS];

            for (int i = 0; i < NUM_HANDSETS; i++)
            {
                m_arrButtons[i] = new ButtonStates();
            }
        }

        public override void ProcessData()
        {
            // The 20 button bits run from bit 0 of byte 3 to bit 3 of byte 5, five per handset in
            // the order Red, Yellow, Green, Orange, Blue. Handset n starts at bit 5n, so handset 2
            // Red is bit 10: byte 4, mask 0x04. The upper four bits of byte 5 are ignored, and the
            // buffer must hold at least 6 bytes.
            this.m_arrButtons[0].Red = !((Buffer[3] & 0x01) == 0);
            this.m_arrButtons[0].Yellow = !((Buffer[3] & 0x02) == 0);
            this.m_arrButtons[0].Green = !((Buffer[3] & 0x04) == 0);
            this.m_arrButtons[0].Orange = !((Buffer[3] & 0x08) == 0);
            this.m_arrButtons[0].Blue = !((Buffer[3] & 0x10) == 0);
            this.m_arrButtons[1].Red = !((Buffer[3] & 0x20) == 0);
            this.m_arrButtons[1].Yellow = !((Buffer[3] & 0x40) == 0);
            this.m_arrButtons[1].Green = !((Buffer[3] & 0x80) == 0);
            this.m_arrButtons[1].Orange = !((Buffer[4] & 0x01) == 0);
            this.m_arrButtons[1].Blue = !((Buffer[4] & 0x02) == 0);
            this.m_arrButtons[2].Red = !((Buffer[4] & 0x04) == 0);
            this.m_arrButtons[2].Yellow = !((Buffer[4] & 0x08) == 0);
            this.m_arrButtons[2].Green = !((Buffer[4] & 0x10) == 0);
            this.m_arrButtons[2].Orange = !((Buffer[4] & 0x20) == 0);
            this.m_arrButtons[2].Blue = !((Buffer[4] & 0x40) == 0);
            this.m_arrButtons[3].Red = !((Buffer[4] & 0x80) == 0);
            this.m_arrButtons[3].Yellow = !((Buffer[5] & 0x01) == 0);
            this.m_arrButtons[3].Green = !((Buffer[5] & 0x02) == 0);
            this.m_arrButtons[3].Orange = !((Buffer[5] & 0x04) == 0);
            this.m_arrButtons[3].Blue = !((Buffer[5] & 0x08) == 0);
        }
    }
}
