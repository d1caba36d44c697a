using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Timers;
using System.Drawing;
using System.Windows.Forms;
using System.ServiceProcess;

using Talraria3;

using DalvoVio;
using Talraria3.XMLSaver;

namespace Talraria3
{
    public partial class FrmMain
    {
        private System.ComponentModel.IContainer components;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.lstBoxAction = new System.Windows.Forms.ListBox();
            this.lblAction = new System.Windows.Forms.Label();
            this.btnAddNewAction = new System.Windows.Forms.Button();
            this.btnModifyAction = new System.Windows.Forms.Button();
            this.btnDeleteAction = new System.Windows.Forms.Button();
            this.notifyIconTalraRia = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStripSysTray = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemRestore = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemQuit = new System.Windows.Forms.ToolStripMenuItem();
            this.lblKeyboardTest = new System.Windows.Forms.Label();
            this.grpBoxAction = new System.Windows.Forms.GroupBox();
            this.btnShowDeviceCharacteristics = new System.Windows.Forms.Button();
            this.btnNewKeyBoardAction = new System.Windows.Forms.Button();
            this.lblProfile = new System.Windows.Forms.Label();
            this.btnManageProfile = new System.Windows.Forms.Button();
            this.comboProfile = new System.Windows.Forms.ComboBox();
            this.btnCreatActionFromModel = new System.Windows.Forms.Button();
            this.grpBoxOtherOption = new System.Windows.Forms.GroupBox();
            this.btnRight = new System.Windows.Forms.Button();
            this.btnLeft = new System.Windows.Forms.Button();
            this.btnDown = new System.Windows.Forms.Button();
            this.btnUp = new System.Windows.Forms.Button();
            this.btnQuitt = new System.Windows.Forms.Button();
            this.txtProcess = new System.Windows.Forms.TextBox();
            this.txtKeyboardTest = new System.Windows.Forms.TextBox();
            this.lblProcess = new System.Windows.Forms.Label();
            this.grppBoxTest = new System.Windows.Forms.GroupBox();
            this.contextMenuStripSysTray.SuspendLayout();
            this.grpBoxAction.SuspendLayout();
            this.grpBoxOtherOption.SuspendLayout();
            this.grppBoxTest.SuspendLayout();
            this.SuspendLayout();
            // 
            // lstBoxAction
            // 
            this.lstBoxAction.FormattingEnabled = true;
            resources.ApplyResources(this.lstBoxAction, "lstBoxAction");
            this.lstBoxAction.Name = "lstBoxAction";
            this.lstBoxAction.SelectedIndexChanged += new System.EventHandler(this.lstBoxAction_SelectedIndexChanged);
            this.lstBoxAction.KeyUp += new System.Windows.Forms.KeyEventHandler(this.lstBoxAction_KeyUp);
            this.lstBoxAction.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lstBoxAction_MouseDoubleClick);
            // 
            // lblAction
            // 
            resources.ApplyResources(this.lblAction, "lblAction");
            this.lblAction.Name = "lblAction";
            // 
            // btnAddNewAction
            // 
            resources.ApplyResources(this.btnAddNewAction, "btnAddNewAction");
            this.btnAddNewAction.Name = "btnAddNewAction";
            this.btnAddNewAction.UseVisualStyleBackColor = true;
            this.btnAddNewAction.Click += new System.EventHandler(this.btnAddNewAction_Click);
            // 
            // btnModifyAction
            // 
            resources.ApplyResources(this.btnModifyAction, "btnModifyAction");
            this.btnModifyAction.Name = "btnModifyAction";
            this.btnModifyAction.UseVisualStyleBackColor = true;
            this.btnModifyAction.Click += new System.EventHandler(this.btnModifyAction_Click);
            // 
            // btnDeleteAction
            // 
            resources.ApplyResources(this.btnDeleteAction, "btnDeleteAction");
            this.btnDeleteAction.Name = "btnDeleteAction";
            this.btnDeleteAction.UseVisualStyleBackColor = true;
            this.btnDeleteAction.Click += new System.EventHandler(this.btnDeleteAction_Click);
            // 
            // notifyIconTalraRia
            // 
            this.notifyIconTalraRia.ContextMenuStrip = this.contextMenuStripSysTray;
            resources.ApplyResources(this.notifyIconTalraRia, "notifyIconTalraRia");
            this.notifyIconTalraRia.DoubleClick += new System.EventHandler(this.notifyIconTalraRia_DoubleClick);
            // 
            // contextMenuStripSysTray
            // 
            this.contextMenuStripSysTray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemRestore,
            this.toolStripMenuItemQuit});
            this.contextMenuStripSysTray.Name = "contextMenuStripSysTray";
            resources.ApplyResources(this.contextMenuStripSysTray, "contextMenuStripSysTray");
            // 
            // toolStripMenuItemRestore
            // 
            this.toolStripMenuItemRestore.Name = "toolStripMenuItemRestore";
            resources.ApplyResources(this.toolStripMenuItemRestore, "toolStripMenuItemRestore");
            this.toolStripMenuItemRestore.Click += new System.EventHandler(this.toolStripMenuItemRestore_Click);
            // 
            // toolStripMenuItemQuit
            // 
            this.toolStripMenuItemQuit.Name = "toolStripMenuItemQuit";
            resources.ApplyResources(this.toolStripMenuItemQuit, "toolStripMenuItemQuit");
            this.toolStripMenuItemQuit.Click += new System.EventHandler(this.toolStripMenuItemQuit_Click);
            // 
            // lblKeyboardTest
            // 
            resources.ApplyResources(this.lblKeyboardTest, "lblKeyboardTest");
            this.lblKeyboardTest.Name = "lblKeyboardTest";
            // 
            // grpBoxAction
            // 
            this.grpBoxAction.Controls.Add(this.btnShowDeviceCharacteristics);
            this.grpBoxAction.Controls.Add(this.btnNewKeyBoardAction);
            this.grpBoxAction.Controls.Add(this.lblProfile);
            this.grpBoxAction.Controls.Add(this.btnManageProfile);
            this.grpBoxAction.Controls.Add(this.comboProfile);
            this.grpBoxAction.Controls.Add(this.lstBoxAction);
            this.grpBoxAction.Controls.Add(this.btnCreatActionFromModel);
            this.grpBoxAction.Controls.Add(this.lblAction);
            this.grpBoxAction.Controls.Add(this.btnAddNewAction);
            this.grpBoxAction.Controls.Add(this.btnDeleteAction);
            this.grpBoxAction.Controls.Add(this.btnModifyAction);
            resources.ApplyResources(this.grpBoxAction, "grpBoxAction");
            this.grpBoxAction.Name = "grpBoxAction";
            this.grpBoxAction.TabStop = false;
            this.grpBoxAction.Enter += new System.EventHandler(this.grpBoxAction_Enter);
            // 
            // btnShowDeviceCharacteristics
            // 
            resources.ApplyResources(this.btnShowDeviceCharacteristics, "btnShowDeviceCharacteristics");
            this.btnShowDeviceCharacteristics.Name = "btnShowDeviceCharacteristics";
            this.btnShowDeviceCharacteristics.UseVisualStyleBackColor = true;
            this.btnShowDeviceCharacteristics.Click += new System.EventHandler(this.btnShowDeviceCharacteristics_Click);
            // 
            // btnNewKeyBoardAction
            // 
            resources.ApplyResources(this.btnNewKeyBoardAction, "btnNewKeyBoardAction");
            this.btnNewKeyBoardAction.Name = "btnNewKeyBoardAction";
            this.btnNewKeyBoardAction.UseVisualStyleBackColor = true;
            this.btnNewKeyBoardAction.Click += new System.EventHandler(this.btnNewKeyBoardAction_Click);
            // 
            // lblProfile
            // 
            resources.ApplyResources(this.lblProfile, "lblProfile");
            this.lblProfile.Name = "lblProfile";
            // 
            // btnManageProfile
            // 
            resources.ApplyResources(this.btnManageProfile, "btnManageProfile");
            this.btnManageProfile.Name = "btnManageProfile";
            this.btnManageProfile.UseVisualStyleBackColor = true;
            this.btnManageProfile.Click += new System.EventHandler(this.btnManageProfile_Click);
            // 
            // comboProfile
            // 
            this.comboProfile.AccessibleRole = System.Windows.Forms.AccessibleRole.DropList;
            this.comboProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboProfile.FormattingEnabled = true;
            resources.ApplyResources(this.comboProfile, "comboProfile");
            this.comboProfile.Name = "comboProfile";
            this.comboProfile.SelectedIndexChanged += new System.EventHandler(this.comboProfile_SelectedIndexChanged);
            this.comboProfile.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboProfile_KeyDown);
            this.comboProfile.Leave += new System.EventHandler(this.comboProfile_Leave);
            // 
            // btnCreatActionFromModel
            // 
            resources.ApplyResources(this.btnCreatActionFromModel, "btnCreatActionFromModel");
            this.btnCreatActionFromModel.Name = "btnCreatActionFromModel";
            this.btnCreatActionFromModel.UseVisualStyleBackColor = true;
            this.btnCreatActionFromModel.Click += new System.EventHandler(this.btnCreatAcctionFromModel_Click);
            // 
            // grpBoxOtherOption
            // 
            this.grpBoxOtherOption.Controls.Add(this.btnRight);
            this.grpBoxOtherOption.Controls.Add(this.btnLeft);
            this.grpBoxOtherOption.Controls.Add(this.btnDown);
            this.grpBoxOtherOption.Controls.Add(this.btnUp);
            this.grpBoxOtherOption.Controls.Add(this.btnQuitt);
            resources.ApplyResources(this.grpBoxOtherOption, "grpBoxOtherOption");
            this.grpBoxOtherOption.Name = "grpBoxOtherOption";
            this.grpBoxOtherOption.TabStop = false;
            // 
            // btnRight
            // 
            resources.ApplyResources(this.btnRight, "btnRight");
            this.btnRight.Name = "btnRight";
            this.btnRight.UseVisualStyleBackColor = true;
            // 
            // btnLeft
            // 
            resources.ApplyResources(this.btnLeft, "btnLeft");
            this.btnLeft.Name = "btnLeft";
            this.btnLeft.UseVisualStyleBackColor = true;
            // 
            // btnDown
            // 
            resources.ApplyResources(this.btnDown, "btnDown");
            this.btnDown.Name = "btnDown";
            this.btnDown.UseVisualStyleBackColor = true;
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // btnUp
            // 
            resources.ApplyResources(this.btnUp, "btnUp");
            this.btnUp.Name = "btnUp";
            this.btnUp.UseVisualStyleBackColor = true;
            // 
            // btnQuitt
            // 
            resources.ApplyResources(this.btnQuitt, "btnQuitt");
            this.btnQuitt.Name = "btnQuitt";
            this.btnQuitt.UseVisualStyleBackColor = true;
            this.btnQuitt.Click += new System.EventHandler(this.btnQuitt_Click);
            // 
            // txtProcess
            // 
            resources.ApplyResources(this.txtProcess, "txtProcess");
            this.txtProcess.Name = "txtProcess";
            this.txtProcess.ReadOnly = true;
            // 
            // txtKeyboardTest
            // 
            resources.ApplyResources(this.txtKeyboardTest, "txtKeyboardTest");
            this.txtKeyboardTest.Name = "txtKeyboardTest";
            this.txtKeyboardTest.ReadOnly = true;
            // 
            // lblProcess
            // 
            resources.ApplyResources(this.lblProcess, "lblProcess");
            this.lblProcess.Name = "lblProcess";
            // 
            // grppBoxTest
            // 
            this.grppBoxTest.Controls.Add(this.lblKeyboardTest);
            this.grppBoxTest.Controls.Add(this.txtProcess);
            this.grppBoxTest.Controls.Add(this.txtKeyboardTest);
            this.grppBoxTest.Controls.Add(this.lblProcess);
            resources.ApplyResources(this.grppBoxTest, "grppBoxTest");
            this.grppBoxTest.Name = "grppBoxTest";
            this.grppBoxTest.TabStop = false;
            // 
            // FrmMain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grppBoxTest);
            this.Controls.Add(this.grpBoxOtherOption);
            this.Controls.Add(this.grpBoxAction);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FrmMain";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmMain_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmMain_FormClosed);
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.Shown += new System.EventHandler(this.FrmMain_Shown);
            this.Resize += new System.EventHandler(this.FrmMain_Resize);
            this.contextMenuStripSysTray.ResumeLayout(false);
            this.grpBoxAction.ResumeLayout(false);
            this.grpBoxAction.PerformLayout();
            this.grpBoxOtherOption.ResumeLayout(false);
            this.grppBoxTest.ResumeLayout(false);
            this.grppBoxTest.PerformLayout();
            this.ResumeLayout(false);

        }

        #region private fields

        private System.Windows.Forms.ListBox lstBoxAction;
        private System.Windows.Forms.Label lblAction;
        private System.Windows.Forms.Button btnAddNewAction;
        private System.Windows.Forms.Button btnModifyAction;
        private System.Windows.Forms.Button btnDeleteAction;
        private System.Windows.Forms.NotifyIcon notifyIconTalraRia;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripSysTray;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRestore;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemQuit;
        private System.Windows.Forms.Label lblKeyboardTest;
        private System.Windows.Forms.GroupBox grpBoxAction;
        private System.Windows.Forms.GroupBox grpBoxOtherOption;
        private System.Windows.Forms.Button btnCreatActionFromModel;
        private System.Windows.Forms.Button btnQuitt;
        private System.Windows.Forms.ComboBox comboProfile;
        private System.Windows.Forms.Button btnManageProfile;
        private System.Windows.Forms.Label lblProfile;
        private System.Windows.Forms.Button btnNewKeyBoardAction;
        private System.Windows.Forms.Button btnShowDeviceCharacteristics;

        #endregion

        private System.Windows.Forms.Button btnRight;
        private System.Windows.Forms.Button btnLeft;
        private System.Windows.Forms.Button btnDown;
        private System.Windows.Forms.Button btnUp;
        private System.Windows.Forms.TextBox txtKeyboardTest;
        private System.Windows.Forms.TextBox txtProcess;
        private System.Windows.Forms.Label lblProcess;
        private System.Windows.Forms.GroupBox grppBoxTest;
    }
}
