using System;
using System.Windows.Forms;

namespace DalvoVio
{
    /// <summary>
    /// Form that is notified when USB devices arrive or are removed.
    /// </summary>
    public class UsbAwareForm : System.Windows.Forms.Form
    {
		private Guid m_gDeviceClass;
		private IntPtr m_hUsbEventHandle;

        // Event that is sent to recipients via delegate
        public event EventHandler DeviceArrived;
        public event EventHandler DeviceRemoved;

        private System.ComponentModel.IContainer components;

		public UsbAwareForm()
		{
			InitializeComponent();
			// Set before the handle exists, so the registration in OnHandleCreated always uses the
			// HID class.
			m_gDeviceClass = Win32Usb.HIDGuid;
		}

		public Guid DeviceClassGuid
		{
			get { return m_gDeviceClass; }
		}

		// Default implementation just calls back to recipients via events
        protected virtual void OnDeviceArrived(EventArgs args)
        {
            if (DeviceArrived != null)
                DeviceArrived(this, args);
        }

		// Default implementation just calls back to recipients via events
        protected virtual void OnDeviceRemoved(EventArgs args)
        {
            if (DeviceRemoved != null)
                DeviceRemoved(this, args);
        }

        /// <summary>
        /// Runs each time the window handle is created. Registration needs the handle, so it cannot
        /// happen in the constructor.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

			// Register to receive the Device Change messages, after releasing the registration of a
			// previous handle
			Win32Usb.UnregisterForUsbEvents(m_hUsbEventHandle);
            m_hUsbEventHandle = Win32Usb.RegisterForUsbEvents(this.Handle, m_gDeviceClass);
        }

        protected override void WndProc(ref Message m)
        {
            const int WM_DEVICECHANGE = 0x0219;

            // Only arrival and complete removal raise events; other device-change codes fall
            // through, and base.WndProc still sees every message.
            if (m.Msg == WM_DEVICECHANGE)
            {
                switch (m.WParam.ToInt32())
                {
					case Win32Usb.DBT_DEVICEARRIVAL:
                        OnDeviceArrived(new EventArgs());
                        break;

					case Win32Usb.DBT_DEVICEREMOVECOMPLETE:
                        OnDeviceRemoved(new EventArgs());
                        break;
                }
            }

            // Pass on to base form as needed
            base.WndProc(ref m);
        }

        /// <summary>
        /// Unregisters on both the disposing and the finalizer path, before the base class releases
        /// the window.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
			// Unregister for event notification
			Win32Usb.UnregisterForUsbEvents(m_hUsbEventHandle);

            if (disposing && components != null)
			{
                components.Dispose();
			}
			
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Text = "UsbAwareForm";
        }
    }
}
