/*
 * Lets the user pick one profile from a caller-supplied dictionary in a modal-style dialog. The
 * caller must set Profiles before the form is shown, because the Shown handler fills the combo box
 * from it. OK looks the selected entry back up in the same dictionary by its ValueMember key,
 * while Cancel clears the result. The caller then reads DefaultProfile, which is null after Cancel
 * or when nothing was selected.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#endregion using directives

namespace Talraria3
{
    /// <summary>
    /// Description of DefaultProfile.
    /// </summary>
    public class FrmDefaultProfile : BaseForm
    {
        #region Attributes
        /// <summary>
        /// Keyed by the same string that each DisplayProfile carries as ValueMember; btnOk_Click
        /// depends on that match.
        /// </summary>
        private Dictionary<string, TalraRiaProfile> m_profiles;
        /// <summary>
        /// Stays null until OK is pressed with a selection.
        /// </summary>
        private TalraRiaProfile m_defaultProfile = null;
        #endregion Attributes

        #region Properties
        public Dictionary<string, TalraRiaProfile> Profiles
        {
            set
            {
                m_profiles = value;
            }
        }

        public TalraRiaProfile DefaultProfile
        {
            get
            {
                return m_defaultProfile;
            }
        }
        #endregion Properties

        #region Methods
        #region make accessible
        /// <summary>
        /// Make Components Accessible
        /// </summary>
        private void MakeComponentAccessible()
        {
            comboBoxDefaultProfile.AccessibleDescription = lblDefaultProfile.Text;
            comboBoxDefaultProfile.AccessibleName = comboBoxDefaultProfile.AccessibleDescription;
        }
        #endregion make accessible
        #endregion Methods

        #region Form
        #region Constructor
        public FrmDefaultProfile()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            InitializeComponent();

            // Runs after InitializeComponent because the controls must exist;
            // MakeComponentAccessible follows so it copies whatever label text Translate leaves.
            this.Translate();
            MakeComponentAccessible();
        }
        #endregion Constructor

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmDefaultProfile));
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.comboBoxDefaultProfile = new System.Windows.Forms.ComboBox();
            this.lblDefaultProfile = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // comboBoxDefaultProfile
            // 
            resources.ApplyResources(this.comboBoxDefaultProfile, "comboBoxDefaultProfile");
            this.comboBoxDefaultProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDefaultProfile.FormattingEnabled = true;
            this.comboBoxDefaultProfile.Name = "comboBoxDefaultProfile";
            // 
            // lblDefaultProfile
            // 
            resources.ApplyResources(this.lblDefaultProfile, "lblDefaultProfile");
            this.lblDefaultProfile.Name = "lblDefaultProfile";
            // 
            // FrmDefaultProfile
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.comboBoxDefaultProfile);
            this.Controls.Add(this.lblDefaultProfile);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmDefaultProfile";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.FrmDefaultProfile_Load);
            this.Shown += new System.EventHandler(this.FrmDefaultProfile_Shown);
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblDefaultProfile;
        private System.Windows.Forms.ComboBox comboBoxDefaultProfile;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        #endregion Designer generated code
        #endregion Form

        #region Event Form
        private void FrmDefaultProfile_Load(object sender, EventArgs e)
        {
            // The accessible name is set again after BaseOnLoad, overriding the value from
            // MakeComponentAccessible with the label's text at this point.
            BaseOnLoad();
            comboBoxDefaultProfile.AccessibleName = lblDefaultProfile.Text;
        }

        private void FrmDefaultProfile_Shown(object sender, EventArgs e)
        {
            FillComponent();
        }

        private void FillComponent()
        {
            //
            // Fill combobox
            //
            comboBoxDefaultProfile.DisplayMember = "DisplayMember";
            comboBoxDefaultProfile.ValueMember = "ValueMember";
            comboBoxDefaultProfile.BeginUpdate();
            // Throws NullReferenceException if Profiles was never set; the items appear in
            // dictionary enumeration order.
            foreach (KeyValuePair<string, TalraRiaProfile> myKeyValuePair in m_profiles)
            {
                comboBoxDefaultProfile.Items.Add(myKeyValuePair.Value.ToDisplayProfile());
            }
            comboBoxDefaultProfile.EndUpdate();
            // With an empty dictionary nothing is selected, so OK leaves DefaultProfile null.
            if (comboBoxDefaultProfile.Items.Count > 0)
            {
                comboBoxDefaultProfile.SelectedIndex = 0;
            }
            comboBoxDefaultProfile.Focus();
        }
        #endregion Event Form

        #region Event Controls
        void btnOk_Click(object sender, EventArgs e)
        {
            // The "as" cast yields null when there is no selection, which skips the lookup.
            DisplayProfile myDisplayProfile = comboBoxDefaultProfile.SelectedItem as DisplayProfile;
            if (myDisplayProfile != null)
            {
                // The dictionary indexer throws KeyNotFoundException if ValueMember is not one of
                // the keys.
                m_defaultProfile = m_profiles[myDisplayProfile.ValueMember];
            }

            Close();
        }

        void btnCancel_Click(object sender, EventArgs e)
        {
            // Clears any earlier result so that Cancel always reports no profile.
            m_defaultProfile = null;

            Close();
        }
        #endregion Event Controls
    }
}
