using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Talraria3.XMLSaver;

namespace Talraria3
{
    /// <summary>
    /// Ajoute et supprime des profils, enregistres dans UserProfiles.aml2. Le profil par defaut
    /// ne se supprime pas, et le profil courant supprime redevient celui par defaut.
    /// </summary>
    public class FrmManageProfile : BaseForm
    {
        private Dictionary<string, TalraRiaProfile> profiles;
        private FrmMain frmMain;

        public FrmManageProfile(Dictionary<string, TalraRiaProfile> profiles, FrmMain frmMain)
        {
            InitializeComponent();
            this.Translate();
            this.profiles = profiles;
            this.frmMain = frmMain;
            lstProfiles.DisplayMember = "DisplayMember";
            showProfiles();
        }

        private void showProfiles()
        {
            lstProfiles.Items.Clear();
            foreach (KeyValuePair<string, TalraRiaProfile> keyValPair in profiles)
            {
                lstProfiles.Items.Add(keyValPair.Value.ToDisplayProfile());
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            string processName = txtProcessName.Text.Trim();
            if (processName == string.Empty || profiles.ContainsKey(processName))
            {
                MessageBox.Show(TranslateString(this, "badProcessName"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            string name = txtName.Text.Trim() == string.Empty ? processName : txtName.Text.Trim();
            TalraRiaProfile profile = new TalraRiaProfile(name, processName);
            profile.RotorSensiblity = (int)numRotorSensiblity.Value;
            profiles.Add(processName, profile);
            new XTalraRiaProfile(XAccessManager.GetUserProfilesXAccess()).Add(profile, true);
            txtName.Text = string.Empty;
            txtProcessName.Text = string.Empty;
            showProfiles();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            TalraRiaProfile profile = Commun.getProfileFromListBoxItem(lstProfiles.SelectedItem, profiles);
            if (profile == null)
            {
                return;
            }
            if (profile == frmMain.defaultProfile)
            {
                MessageBox.Show(TranslateString(this, "defaultProfile"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            string message = string.Format(TranslateString(this, "deleteProfile"), profile.Name);
            if (DialogResult.Yes != MessageBox.Show(message, Application.ProductName, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                return;
            }
            profiles.Remove(profile.ProcessName);
            new XTalraRiaProfile(XAccessManager.GetUserProfilesXAccess()).Remove(profile, true);
            if (frmMain.currentProfile == profile)
            {
                frmMain.currentProfile = frmMain.defaultProfile;
            }
            showProfiles();
        }

        private void InitializeComponent()
        {
            this.lstProfiles = new ListBox();
            this.btnDelete = new Button();
            this.lblName = new Label();
            this.txtName = new TextBox();
            this.lblProcessName = new Label();
            this.txtProcessName = new TextBox();
            this.lblRotorSensiblity = new Label();
            this.numRotorSensiblity = new NumericUpDown();
            this.btnAdd = new Button();
            this.btnClose = new Button();
            this.SuspendLayout();
            this.lstProfiles.Location = new Point(12, 12);
            this.lstProfiles.Size = new Size(260, 108);
            this.lstProfiles.Name = "lstProfiles";
            this.btnDelete.Location = new Point(278, 12);
            this.btnDelete.Size = new Size(75, 23);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Text = "&Delete";
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            this.lblName.Location = new Point(12, 133);
            this.lblName.Size = new Size(110, 20);
            this.lblName.Name = "lblName";
            this.lblName.Text = "&Name";
            this.txtName.Location = new Point(125, 130);
            this.txtName.Size = new Size(147, 20);
            this.txtName.Name = "txtName";
            this.lblProcessName.Location = new Point(12, 159);
            this.lblProcessName.Size = new Size(110, 20);
            this.lblProcessName.Name = "lblProcessName";
            this.lblProcessName.Text = "&Process name";
            this.txtProcessName.Location = new Point(125, 156);
            this.txtProcessName.Size = new Size(147, 20);
            this.txtProcessName.Name = "txtProcessName";
            this.lblRotorSensiblity.Location = new Point(12, 185);
            this.lblRotorSensiblity.Size = new Size(110, 20);
            this.lblRotorSensiblity.Name = "lblRotorSensiblity";
            this.lblRotorSensiblity.Text = "&Rotor sensibility";
            this.numRotorSensiblity.Location = new Point(125, 182);
            this.numRotorSensiblity.Size = new Size(60, 20);
            this.numRotorSensiblity.Minimum = 0;
            this.numRotorSensiblity.Maximum = 20;
            this.numRotorSensiblity.Value = 1;
            this.numRotorSensiblity.Name = "numRotorSensiblity";
            this.btnAdd.Location = new Point(278, 154);
            this.btnAdd.Size = new Size(75, 23);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Text = "&Add";
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            this.btnClose.DialogResult = DialogResult.Cancel;
            this.btnClose.Location = new Point(278, 212);
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.Name = "btnClose";
            this.btnClose.Text = "&Close";
            this.AcceptButton = this.btnAdd;
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(365, 247);
            this.Controls.Add(this.lstProfiles);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lblProcessName);
            this.Controls.Add(this.txtProcessName);
            this.Controls.Add(this.lblRotorSensiblity);
            this.Controls.Add(this.numRotorSensiblity);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "FrmManageProfile";
            this.Text = "Profiles";
            this.ResumeLayout(false);
        }

        private ListBox lstProfiles;
        private Button btnDelete;
        private Label lblName;
        private TextBox txtName;
        private Label lblProcessName;
        private TextBox txtProcessName;
        private Label lblRotorSensiblity;
        private NumericUpDown numRotorSensiblity;
        private Button btnAdd;
        private Button btnClose;
    }
}
