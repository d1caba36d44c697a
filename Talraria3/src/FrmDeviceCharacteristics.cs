/*
 * Shows six read-only properties of the handset device and keeps them current while the window is
 * open. The constructor subscribes to the device manager singleton for characteristic changes and
 * device removal, and OnFormClosed removes both subscriptions. New values come either through the
 * TalraRiaCharacteristics setter or through the change event, and both paths end in updateFrom,
 * which overwrites only the fields that have text. Device removal empties every box. The Update
 * button empties the boxes and asks the manager again, and the answer arrives later through the
 * event.
 */
#region using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DalvoVio;

#endregion using directives

namespace Talraria3
{
	/// <summary>
	/// Description of FrmDeviceCharacteristics.
	/// </summary>
	public class FrmDeviceCharacteristics : BaseForm
	{
        /// <summary>
        /// The constructor subscribes to the device manager singleton, which then holds a reference
        /// to this form until it unsubscribes.
        /// </summary>
        public FrmDeviceCharacteristics()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();

            this.Translate();

            // The change event is a normal event, but the removal handler goes through the
            // manager's set and unSet methods, so OnCharacteristicsChanged and OnFormClosed must
            // use that same pair to replace or drop it.
            TalraRiaHandsetDeviceManager.Instance.OnCharacteristicsChanged += new TalraRiaCharateristicsChangedEventHandler(OnCharacteristicsChanged);
            TalraRiaHandsetDeviceManager.Instance.setConnectionToOnDeviceRemoved(new EventHandler(OnDeviceRemoved));
        }

        /// <summary>
        /// Unsubscribes when the window closes, since the singleton's reference would keep a
        /// finalizer from ever running. Removing a new delegate works because delegates compare
        /// equal when they have the same target and method.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // These removals mirror the two registrations in the constructor, so any subscription
            // added there needs a matching line here.
            TalraRiaHandsetDeviceManager.Instance.OnCharacteristicsChanged -= new TalraRiaCharateristicsChangedEventHandler(OnCharacteristicsChanged);
            TalraRiaHandsetDeviceManager.Instance.unSetConnectionToOnDeviceRemoved(new EventHandler(OnDeviceRemoved));
            base.OnFormClosed(e);
        }

        /// <summary>
        /// A null value is ignored and the current fields are left as they are.
        /// </summary>
        public TalraRiaCharacteristics TalraRiaCharacteristics
        {
            set
            {
                if (value != null)
                {
                    updateFrom(value);
                }
            }
        }

        /// <summary>
        /// Empty strings do not overwrite a field, so a partial update keeps the earlier values for
        /// the missing items.
        /// </summary>
        private void updateFrom(TalraRiaCharacteristics charecteristics)
        {
            // Each of the six properties is checked on its own. For example, if only DeviceName
            // and DeviceSerialNumber have text, those two boxes change and the other four keep
            // what they showed. Each string is expected to be non-null, because Length is read
            // directly.
            if (charecteristics.DeviceName.Length > 0)
            {
                txtName.Text = charecteristics.DeviceName;
            }

            if (charecteristics.DeviceShortName.Length > 0)
            {
                txtShortName.Text = charecteristics.DeviceShortName;
            }

            if (charecteristics.DeviceSerialNumber.Length > 0)
            {
                txtSerialNumber.Text = charecteristics.DeviceSerialNumber;
            }

            if (charecteristics.DeviceTypeString.Length > 0)
            {
                txtType.Text = charecteristics.DeviceTypeString;
            }

            if (charecteristics.DeviceFramewareVersion.Length > 0)
            {
                txtFramewareVersion.Text = charecteristics.DeviceFramewareVersion;
            }

            if (charecteristics.DeviceProtocolVersion.Length > 0)
            {
                txtProtocolVersion.Text = charecteristics.DeviceProtocolVersion;
            }
        }
        /// <summary>
        /// btnClose is also the form's CancelButton, so pressing Escape takes this same path to
        /// Close.
        /// </summary>
        void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        void OnCharacteristicsChanged(object sender, EventArgs eventArgs)
        {
            // Device events may arrive on a non-UI thread. The handler re-runs itself on the UI
            // thread, and the return stops the body from running twice.
            if (InvokeRequired == true)
            {
                Invoke(new EventHandler(OnCharacteristicsChanged), new Object[2] { sender, eventArgs });
                return;
            }

            // The removal handler is registered again each time new characteristics arrive, in
            // place of an earlier registration, so that closing removes the only one.
            TalraRiaHandsetDeviceManager.Instance.unSetConnectionToOnDeviceRemoved(new EventHandler(OnDeviceRemoved));
            TalraRiaHandsetDeviceManager.Instance.setConnectionToOnDeviceRemoved(new EventHandler(OnDeviceRemoved));

            // Event args of any other type are ignored.
            TalraRiaCharateristicsChangedEventArgs myTalraRiaCharateristicsChangedEventArgs = eventArgs as TalraRiaCharateristicsChangedEventArgs;
            if (myTalraRiaCharateristicsChangedEventArgs != null)
            {
                updateFrom(myTalraRiaCharateristicsChangedEventArgs.talraRiaCharacteristics);
            }
        }

        /// <summary>
        /// Empties the fields when the device goes away, so values from the removed device are not
        /// left on screen.
        /// </summary>
        void OnDeviceRemoved(object sender, EventArgs eventArgs)
        {
            // Invoke is synchronous, so the thread that raised the removal waits until the UI
            // thread has cleared the fields.
            if (InvokeRequired == true)		// thread-safe
            {
                Invoke(new EventHandler(OnDeviceRemoved), new Object[2] { sender, eventArgs });
                return;
            }

            clearFields();
        }

        /// <summary>
        /// Empty text is the value that updateFrom treats as "keep", so after a clear only the
        /// non-empty values of the next update appear.
        /// </summary>
        private void clearFields()
        {
            txtName.Text = string.Empty;
            txtShortName.Text = string.Empty;
            txtSerialNumber.Text = string.Empty;
            txtType.Text = string.Empty;
            txtFramewareVersion.Text = string.Empty;
            txtProtocolVersion.Text = string.Empty;
        }

        /// <summary>
        /// The answer is not read here. It comes back through OnCharacteristicsChanged, which fills
        /// the fields that were just cleared.
        /// </summary>
        void btnUpdateCharacteristics_Click(object sender, EventArgs e)
        {
            TalraRiaHandsetDeviceManager talraRiaHandsetDeviceManager = TalraRiaHandsetDeviceManager.Instance;
            if (talraRiaHandsetDeviceManager != null)
            {
                talraRiaHandsetDeviceManager.askCharacteristics();
            }

            // The fields are cleared whether or not Instance returned a manager, so with no
            // manager the form is left with empty boxes.
            clearFields();
        }

        #region Clean up any resources
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Clean up any resources

        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblName = new System.Windows.Forms.Label();
            this.lblShortName = new System.Windows.Forms.Label();
            this.lblSerialNumber = new System.Windows.Forms.Label();
            this.lblType = new System.Windows.Forms.Label();
            this.lblFramewareVersion = new System.Windows.Forms.Label();
            this.lblProtocolVersion = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.txtShortName = new System.Windows.Forms.TextBox();
            this.txtSerialNumber = new System.Windows.Forms.TextBox();
            this.txtType = new System.Windows.Forms.TextBox();
            this.txtFramewareVersion = new System.Windows.Forms.TextBox();
            this.txtProtocolVersion = new System.Windows.Forms.TextBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnUpdateCharacteristics = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Location = new System.Drawing.Point(14, 16);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(35, 13);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "&Name";
            // 
            // lblShortName
            // 
            this.lblShortName.AutoSize = true;
            this.lblShortName.Location = new System.Drawing.Point(12, 43);
            this.lblShortName.Name = "lblShortName";
            this.lblShortName.Size = new System.Drawing.Size(61, 13);
            this.lblShortName.TabIndex = 2;
            this.lblShortName.Text = "S&hort name";
            // 
            // lblSerialNumber
            // 
            this.lblSerialNumber.AutoSize = true;
            this.lblSerialNumber.Location = new System.Drawing.Point(12, 70);
            this.lblSerialNumber.Name = "lblSerialNumber";
            this.lblSerialNumber.Size = new System.Drawing.Size(71, 13);
            this.lblSerialNumber.TabIndex = 4;
            this.lblSerialNumber.Text = "&Serial number";
            // 
            // lblType
            // 
            this.lblType.AutoSize = true;
            this.lblType.Location = new System.Drawing.Point(12, 97);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(31, 13);
            this.lblType.TabIndex = 6;
            this.lblType.Text = "&Type";
            // 
            // lblFramewareVersion
            // 
            this.lblFramewareVersion.AutoSize = true;
            this.lblFramewareVersion.Location = new System.Drawing.Point(12, 124);
            this.lblFramewareVersion.Name = "lblFramewareVersion";
            this.lblFramewareVersion.Size = new System.Drawing.Size(96, 13);
            this.lblFramewareVersion.TabIndex = 8;
            this.lblFramewareVersion.Text = "&Frameware version";
            // 
            // lblProtocolVersion
            // 
            this.lblProtocolVersion.AutoSize = true;
            this.lblProtocolVersion.Location = new System.Drawing.Point(14, 151);
            this.lblProtocolVersion.Name = "lblProtocolVersion";
            this.lblProtocolVersion.Size = new System.Drawing.Size(83, 13);
            this.lblProtocolVersion.TabIndex = 10;
            this.lblProtocolVersion.Text = "&Protocol version";
            // 
            // txtName
            // 
            this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtName.Location = new System.Drawing.Point(143, 13);
            this.txtName.Name = "txtName";
            this.txtName.ReadOnly = true;
            this.txtName.Size = new System.Drawing.Size(100, 20);
            this.txtName.TabIndex = 1;
            // 
            // txtShortName
            // 
            this.txtShortName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtShortName.Location = new System.Drawing.Point(143, 40);
            this.txtShortName.Name = "txtShortName";
            this.txtShortName.ReadOnly = true;
            this.txtShortName.Size = new System.Drawing.Size(100, 20);
            this.txtShortName.TabIndex = 3;
            // 
            // txtSerialNumber
            // 
            this.txtSerialNumber.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSerialNumber.Location = new System.Drawing.Point(143, 67);
            this.txtSerialNumber.Name = "txtSerialNumber";
            this.txtSerialNumber.ReadOnly = true;
            this.txtSerialNumber.Size = new System.Drawing.Size(100, 20);
            this.txtSerialNumber.TabIndex = 5;
            // 
            // txtType
            // 
            this.txtType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtType.Location = new System.Drawing.Point(143, 94);
            this.txtType.Name = "txtType";
            this.txtType.ReadOnly = true;
            this.txtType.Size = new System.Drawing.Size(100, 20);
            this.txtType.TabIndex = 7;
            // 
            // txtFramewareVersion
            // 
            this.txtFramewareVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtFramewareVersion.Location = new System.Drawing.Point(143, 121);
            this.txtFramewareVersion.Name = "txtFramewareVersion";
            this.txtFramewareVersion.ReadOnly = true;
            this.txtFramewareVersion.Size = new System.Drawing.Size(100, 20);
            this.txtFramewareVersion.TabIndex = 9;
            // 
            // txtProtocolVersion
            // 
            this.txtProtocolVersion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtProtocolVersion.Location = new System.Drawing.Point(143, 148);
            this.txtProtocolVersion.Name = "txtProtocolVersion";
            this.txtProtocolVersion.ReadOnly = true;
            this.txtProtocolVersion.Size = new System.Drawing.Size(100, 20);
            this.txtProtocolVersion.TabIndex = 11;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(166, 198);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 13;
            this.btnClose.Text = "&Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // btnUpdateCharacteristics
            // 
            this.btnUpdateCharacteristics.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnUpdateCharacteristics.Location = new System.Drawing.Point(15, 198);
            this.btnUpdateCharacteristics.Name = "btnUpdateCharacteristics";
            this.btnUpdateCharacteristics.Size = new System.Drawing.Size(75, 23);
            this.btnUpdateCharacteristics.TabIndex = 12;
            this.btnUpdateCharacteristics.Text = "&Update";
            this.btnUpdateCharacteristics.UseVisualStyleBackColor = true;
            this.btnUpdateCharacteristics.Click += new System.EventHandler(this.btnUpdateCharacteristics_Click);
            // 
            // FrmDeviceCharacteristics
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(262, 233);
            this.Controls.Add(this.btnUpdateCharacteristics);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.txtProtocolVersion);
            this.Controls.Add(this.txtFramewareVersion);
            this.Controls.Add(this.txtType);
            this.Controls.Add(this.txtSerialNumber);
            this.Controls.Add(this.txtShortName);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lblProtocolVersion);
            this.Controls.Add(this.lblFramewareVersion);
            this.Controls.Add(this.lblType);
            this.Controls.Add(this.lblSerialNumber);
            this.Controls.Add(this.lblShortName);
            this.Controls.Add(this.lblName);
            this.Name = "FrmDeviceCharacteristics";
            this.Text = "FrmDeviceCharacteristics";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Label lblShortName;
        private System.Windows.Forms.Label lblSerialNumber;
        private System.Windows.Forms.Label lblType;
        private System.Windows.Forms.Label lblFramewareVersion;
        private System.Windows.Forms.Label lblProtocolVersion;
        /// <summary>
        /// In the shown code the text of these six boxes changes only in updateFrom and
        /// clearFields, and ReadOnly keeps the user from editing them.
        /// </summary>
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.TextBox txtShortName;
        private System.Windows.Forms.TextBox txtSerialNumber;
        private System.Windows.Forms.TextBox txtType;
        private System.Windows.Forms.TextBox txtFramewareVersion;
        private System.Windows.Forms.TextBox txtProtocolVersion;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnUpdateCharacteristics;
        #endregion Designer generated code
	}
}
