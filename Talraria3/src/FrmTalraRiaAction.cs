using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Talraria3
{
    /// <summary>
    /// Edite une action : clavier (les combinaisons tapees dans la zone des touches), souris
    /// (position et bouton) ou pause. Le resultat est une nouvelle action dans talraRiaAction.
    /// </summary>
    public class FrmTalraRiaAction : BaseForm
    {
        public TalraRiaAction talraRiaAction;
        private List<KeysSequence> keysSequences = new List<KeysSequence>();

        public FrmTalraRiaAction(TalraRiaAction action)
        {
            InitializeComponent();
            this.Translate();

            talraRiaAction = action;
            txtName.Text = action.Name;
            comboType.SelectedIndex = 0;
            if (action is TalraRiaKeyBoardAction)
            {
                foreach (KeysSequence keysSequence in ((TalraRiaKeyBoardAction)action).lstEvent)
                {
                    if (keysSequence.lstKeys.Count > 0)
                    {
                        keysSequences.Add(new KeysSequence(new List<Keys>(keysSequence.lstKeys)));
                    }
                }
            }
            if (action is TalraRiaMouseAction)
            {
                TalraRiaMouseAction mouseAction = (TalraRiaMouseAction)action;
                comboType.SelectedIndex = 1;
                numX.Value = Math.Min(mouseAction.X, (int)numX.Maximum);
                numY.Value = Math.Min(mouseAction.Y, (int)numY.Maximum);
                comboMouseButton.SelectedItem = mouseAction.MouseButton;
            }
            if (action is TalraRiaPauseAction)
            {
                comboType.SelectedIndex = 2;
                numTimeout.Value = Math.Min((decimal)((TalraRiaPauseAction)action).Timeout.TotalMilliseconds, numTimeout.Maximum);
            }
            showKeys();
        }

        private void showKeys()
        {
            TalraRiaKeyBoardAction keyBoardAction = new TalraRiaKeyBoardAction(string.Empty);
            keyBoardAction.lstEvent = keysSequences;
            txtKeys.Text = keyBoardAction.AssignmentToString();
        }

        /// <summary>
        /// Chaque touche tapee (avec ses modificateurs) devient une nouvelle combinaison
        /// </summary>
        private void txtKeys_KeyDown(object sender, KeyEventArgs e)
        {
            e.SuppressKeyPress = true;
            Keys code = e.KeyCode;
            if (code == Keys.ControlKey || code == Keys.ShiftKey || code == Keys.Menu || code == Keys.LWin || code == Keys.RWin)
            {
                return;
            }
            keysSequences.Add(new KeysSequence(new List<Keys> { e.KeyData }));
            showKeys();
        }

        private void btnClearKeys_Click(object sender, EventArgs e)
        {
            keysSequences.Clear();
            showKeys();
        }

        private void comboType_SelectedIndexChanged(object sender, EventArgs e)
        {
            grpKeyBoard.Visible = comboType.SelectedIndex == 0;
            grpMouse.Visible = comboType.SelectedIndex == 1;
            grpPause.Visible = comboType.SelectedIndex == 2;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            TalraRiaAction action;
            if (comboType.SelectedIndex == 1)
            {
                TalraRiaMouseAction mouseAction = new TalraRiaMouseAction(txtName.Text);
                mouseAction.X = (int)numX.Value;
                mouseAction.Y = (int)numY.Value;
                mouseAction.MouseButton = (Talraria3.MouseButtons)comboMouseButton.SelectedItem;
                action = mouseAction;
            }
            else if (comboType.SelectedIndex == 2)
            {
                TalraRiaPauseAction pauseAction = new TalraRiaPauseAction(txtName.Text);
                pauseAction.Timeout = TimeSpan.FromMilliseconds((double)numTimeout.Value);
                action = pauseAction;
            }
            else
            {
                TalraRiaKeyBoardAction keyBoardAction = new TalraRiaKeyBoardAction(txtName.Text);
                keyBoardAction.lstEvent = keysSequences;
                action = keyBoardAction;
            }
            if (action.Name == string.Empty)
            {
                action.Name = action.AssignmentToString();
            }
            action.talraRiaKey = talraRiaAction.talraRiaKey;
            talraRiaAction = action;
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.lblName = new Label();
            this.txtName = new TextBox();
            this.lblType = new Label();
            this.comboType = new ComboBox();
            this.grpKeyBoard = new GroupBox();
            this.txtKeys = new TextBox();
            this.btnClearKeys = new Button();
            this.grpMouse = new GroupBox();
            this.lblX = new Label();
            this.numX = new NumericUpDown();
            this.lblY = new Label();
            this.numY = new NumericUpDown();
            this.comboMouseButton = new ComboBox();
            this.grpPause = new GroupBox();
            this.lblTimeout = new Label();
            this.numTimeout = new NumericUpDown();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            this.lblName.Location = new Point(12, 15);
            this.lblName.Size = new Size(80, 20);
            this.lblName.Name = "lblName";
            this.lblName.Text = "&Name";
            this.txtName.Location = new Point(100, 12);
            this.txtName.Size = new Size(220, 20);
            this.txtName.Name = "txtName";
            this.lblType.Location = new Point(12, 43);
            this.lblType.Size = new Size(80, 20);
            this.lblType.Name = "lblType";
            this.lblType.Text = "&Type";
            this.comboType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboType.Items.AddRange(new object[] { "Keyboard", "Mouse", "Pause" });
            this.comboType.Location = new Point(100, 40);
            this.comboType.Size = new Size(220, 21);
            this.comboType.Name = "comboType";
            this.comboType.SelectedIndexChanged += new EventHandler(this.comboType_SelectedIndexChanged);
            this.grpKeyBoard.Location = new Point(12, 70);
            this.grpKeyBoard.Size = new Size(308, 80);
            this.grpKeyBoard.Name = "grpKeyBoard";
            this.grpKeyBoard.Text = "Keys (type them here)";
            this.grpKeyBoard.Controls.Add(this.txtKeys);
            this.grpKeyBoard.Controls.Add(this.btnClearKeys);
            this.txtKeys.Location = new Point(8, 20);
            this.txtKeys.Size = new Size(292, 20);
            this.txtKeys.Name = "txtKeys";
            this.txtKeys.ReadOnly = true;
            this.txtKeys.KeyDown += new KeyEventHandler(this.txtKeys_KeyDown);
            this.btnClearKeys.Location = new Point(225, 48);
            this.btnClearKeys.Size = new Size(75, 23);
            this.btnClearKeys.Name = "btnClearKeys";
            this.btnClearKeys.Text = "C&lear";
            this.btnClearKeys.Click += new EventHandler(this.btnClearKeys_Click);
            this.grpMouse.Location = new Point(12, 70);
            this.grpMouse.Size = new Size(308, 80);
            this.grpMouse.Name = "grpMouse";
            this.grpMouse.Text = "Mouse";
            this.grpMouse.Controls.Add(this.lblX);
            this.grpMouse.Controls.Add(this.numX);
            this.grpMouse.Controls.Add(this.lblY);
            this.grpMouse.Controls.Add(this.numY);
            this.grpMouse.Controls.Add(this.comboMouseButton);
            this.lblX.Location = new Point(8, 22);
            this.lblX.Size = new Size(20, 20);
            this.lblX.Name = "lblX";
            this.lblX.Text = "&X";
            this.numX.Location = new Point(30, 20);
            this.numX.Size = new Size(70, 20);
            this.numX.Maximum = 10000;
            this.numX.Name = "numX";
            this.lblY.Location = new Point(110, 22);
            this.lblY.Size = new Size(20, 20);
            this.lblY.Name = "lblY";
            this.lblY.Text = "&Y";
            this.numY.Location = new Point(132, 20);
            this.numY.Size = new Size(70, 20);
            this.numY.Maximum = 10000;
            this.numY.Name = "numY";
            this.comboMouseButton.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboMouseButton.Items.AddRange(new object[] { Talraria3.MouseButtons.Left, Talraria3.MouseButtons.Right, Talraria3.MouseButtons.DoubleLeft, Talraria3.MouseButtons.DoubleRight });
            this.comboMouseButton.SelectedIndex = 0;
            this.comboMouseButton.Location = new Point(8, 50);
            this.comboMouseButton.Size = new Size(194, 21);
            this.comboMouseButton.Name = "comboMouseButton";
            this.grpPause.Location = new Point(12, 70);
            this.grpPause.Size = new Size(308, 80);
            this.grpPause.Name = "grpPause";
            this.grpPause.Text = "Pause";
            this.grpPause.Controls.Add(this.lblTimeout);
            this.grpPause.Controls.Add(this.numTimeout);
            this.lblTimeout.Location = new Point(8, 22);
            this.lblTimeout.Size = new Size(120, 20);
            this.lblTimeout.Name = "lblTimeout";
            this.lblTimeout.Text = "&Duration (ms)";
            this.numTimeout.Location = new Point(130, 20);
            this.numTimeout.Size = new Size(90, 20);
            this.numTimeout.Maximum = 600000;
            this.numTimeout.Name = "numTimeout";
            this.btnOk.Location = new Point(164, 160);
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.Name = "btnOk";
            this.btnOk.Text = "&OK";
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(245, 160);
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "&Cancel";
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(332, 195);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lblType);
            this.Controls.Add(this.comboType);
            this.Controls.Add(this.grpKeyBoard);
            this.Controls.Add(this.grpMouse);
            this.Controls.Add(this.grpPause);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Name = "FrmTalraRiaAction";
            this.Text = "Action";
            this.ResumeLayout(false);
        }

        private Label lblName;
        private TextBox txtName;
        private Label lblType;
        private ComboBox comboType;
        private GroupBox grpKeyBoard;
        private TextBox txtKeys;
        private Button btnClearKeys;
        private GroupBox grpMouse;
        private Label lblX;
        private NumericUpDown numX;
        private Label lblY;
        private NumericUpDown numY;
        private ComboBox comboMouseButton;
        private GroupBox grpPause;
        private Label lblTimeout;
        private NumericUpDown numTimeout;
        private Button btnOk;
        private Button btnCancel;
    }
}
