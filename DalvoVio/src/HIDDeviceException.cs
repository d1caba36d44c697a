/*
 * Defines the exception raised for HID failures; GenerateWithWinError appends the last Win32 error
 * code recorded by a platform call to the message, as eight hex digits.
 */
using System;
using System.Runtime.InteropServices;

namespace DalvoVio
{
    // HID-specific exception
    public class HIDDeviceException : ApplicationException
    {
        public HIDDeviceException(string strMessage) : base(strMessage)
        {
        }

		public static HIDDeviceException GenerateWithWinError(string strMessage)
		{
			return new HIDDeviceException(string.Format("Msg:{0} WinEr:{1:X8}", strMessage, Marshal.GetLastWin32Error()));
		}


    }
}
