using System;
using System.Drawing;
using System.Windows.Forms;

using DalvoVio;
using DalvoVio.Hook;

namespace Talraria3
{
    /// <summary>
    /// Edite une liste d'actions : son nom, sa touche TalraRia et ses actions. La touche se prend
    /// en l'appuyant sur le clavier TalraRia : le hook tient seul les touches tant que la fenetre
    /// est ouverte. Le resultat est dans talraRiaActionList.
    /// </summary>
    public class FrmTalraRiaActionList : BaseForm
    {
        public TalraRiaActionList talraRiaActionList;
        private WinTalraRiaHook hook = new WinTalraRiaHook();

        public FrmTalraRiaActionList()
            : this(new TalraRiaActionList(), null)
        {
        }

        public FrmTalraRiaActionList(TalraRiaActionList actionList, TalraRiaProfile profile)
        {
            InitializeComponent();
            this.Translate();
            if (profile != null)
            {
                this.Text += " - " + profile.Name;
            }
            talraRiaActionList = actionList;
            txtName.Text = actionList.Name;
            showList();
            hook.OnCompleteTalraRiaKeyChange += new DelegateCompleteTalraRiaKeySequence(OnCompleteTalraRiaKeyChange);
        }

        private void showList()
        {
            txtKey.Text = talraRiaActionList.talraRiaKey.ToString();
            lstActions.Items.Clear();
            foreach (TalraRiaAction action in talraRiaActionList)
            {
                lstActions.Items.Add(action.DisplayMember);
            }
        }

        private void OnCompleteTalraRiaKeyChange(object sender, CompleteTalraRiaKeySequenceEventArgs args)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new DelegateCompleteTalraRiaKeySequence(OnCompleteTalraRiaKeyChange), new object[] { sender, args });
                return;
            }
            if (args.TalraRiaKeyPress.TalraRiakey != TalraRiaKey.NO_KEY)
            {
                talraRiaActionList.talraRiaKey = new TalraRiaKeyPress(args.TalraRiaKeyPress);
                txtKey.Text = talraRiaActionList.talraRiaKey.ToString();
            }
        }

        /// <summary>
        /// La fenetre peut etre montree plusieurs fois : le hook suit sa visibilite
        /// </summary>
        private void FrmTalraRiaActionList_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                hook.install();
            }
            else
            {
                hook.unInstall();
            }
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            TalraRiaKeyBoardAction emptyAction = new TalraRiaKeyBoardAction(string.Empty);
            FrmTalraRiaAction dlg = new FrmTalraRiaAction(emptyAction);
            if (DialogResult.OK == dlg.ShowDialog(this))
            {
                talraRiaActionList.Add(dlg.talraRiaAction);
                showList();
            }
        }

        private void btnModify_Click(object sender, EventArgs e)
        {
            int index = lstActions.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            FrmTalraRiaAction dlg = new FrmTalraRiaAction(talraRiaActionList[index]);
            if (DialogResult.OK == dlg.ShowDialog(this))
            {
                talraRiaActionList[index] = dlg.talraRiaAction;
                showList();
                lstActions.SelectedIndex = index;
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            int index = lstActions.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            talraRiaActionList.RemoveAt(index);
            showList();
        }

        /// <summary>
        /// Il faut une touche et au moins une action; sans nom, la liste prend ce qu'elle fait
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            if (talraRiaActionList.talraRiaKey.TalraRiakey == TalraRiaKey.NO_KEY || talraRiaActionList.Count == 0)
            {
                MessageBox.Show(TranslateString(this, "incomplete"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            talraRiaActionList.Name = txtName.Text == string.Empty ? talraRiaActionList.AssignmentToString() : txtName.Text;
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.lblName = new Label();
            this.txtName = new TextBox();
            this.lblKey = new Label();
            this.txtKey = new TextBox();
            this.lblActions = new Label();
            this.lstActions = new ListBox();
            this.btnAdd = new Button();
            this.btnModify = new Button();
            this.btnDelete = new Button();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            this.lblName.Location = new Point(12, 15);
            this.lblName.Size = new Size(110, 20);
            this.lblName.Name = "lblName";
            this.lblName.Text = "&Name";
            this.txtName.Location = new Point(125, 12);
            this.txtName.Size = new Size(250, 20);
            this.txtName.Name = "txtName";
            this.lblKey.Location = new Point(12, 43);
            this.lblKey.Size = new Size(110, 20);
            this.lblKey.Name = "lblKey";
            this.lblKey.Text = "TalraRia &key";
            this.txtKey.Location = new Point(125, 40);
            this.txtKey.Size = new Size(250, 20);
            this.txtKey.Name = "txtKey";
            this.txtKey.ReadOnly = true;
            this.lblActions.Location = new Point(12, 71);
            this.lblActions.Size = new Size(110, 20);
            this.lblActions.Name = "lblActions";
            this.lblActions.Text = "&Actions";
            this.lstActions.Location = new Point(12, 92);
            this.lstActions.Size = new Size(282, 108);
            this.lstActions.Name = "lstActions";
            this.btnAdd.Location = new Point(300, 92);
            this.btnAdd.Size = new Size(75, 23);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Text = "A&dd";
            this.btnAdd.Click += new EventHandler(this.btnAdd_Click);
            this.btnModify.Location = new Point(300, 121);
            this.btnModify.Size = new Size(75, 23);
            this.btnModify.Name = "btnModify";
            this.btnModify.Text = "&Modify";
            this.btnModify.Click += new EventHandler(this.btnModify_Click);
            this.btnDelete.Location = new Point(300, 150);
            this.btnDelete.Size = new Size(75, 23);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Text = "D&elete";
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            this.btnOk.Location = new Point(219, 212);
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.Name = "btnOk";
            this.btnOk.Text = "&OK";
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(300, 212);
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "&Cancel";
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(387, 247);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lblKey);
            this.Controls.Add(this.txtKey);
            this.Controls.Add(this.lblActions);
            this.Controls.Add(this.lstActions);
            this.Controls.Add(this.btnAdd);
            this.Controls.Add(this.btnModify);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "FrmTalraRiaActionList";
            this.Text = "Action list";
            this.VisibleChanged += new EventHandler(this.FrmTalraRiaActionList_VisibleChanged);
            this.ResumeLayout(false);
        }

        private Label lblName;
        private TextBox txtName;
        private Label lblKey;
        private TextBox txtKey;
        private Label lblActions;
        private ListBox lstActions;
        private Button btnAdd;
        private Button btnModify;
        private Button btnDelete;
        private Button btnOk;
        private Button btnCancel;
    }
}
