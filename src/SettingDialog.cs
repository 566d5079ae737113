/*
 * Edits the two log settings held in the shared AppConfig. The form loads them when it is built,
 * and OK applies them to the config, the settings file and the live log together, while Cancel
 * discards the edits.
 */
using System;
using System.Windows.Forms;

namespace MqttMonitor
{
	/// <summary>
	/// Log on/off and log folder. OK stores them, saves the settings file and reopens the log.
	/// </summary>
	public class SettingDialog : Form
	{
		public SettingDialog()
		{
			InitializeComponent();
			checkLog.Checked = MqttMonitor.AppConfig.GetLogEnabled();
			textLogFolder.Text = MqttMonitor.AppConfig.GetLogSaveFolder();
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			MqttMonitor.AppConfig.SetLogEnabled(checkLog.Checked);
			MqttMonitor.AppConfig.SetLogSaveFolder(textLogFolder.Text);
			MqttMonitor.AppConfig.SaveFile();
			// Reopens the log at once, so later messages go to the new folder, or stop if logging
			// was turned off.
			AppLog.Open(checkLog.Checked, textLogFolder.Text);
			Close();
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.checkLog = new System.Windows.Forms.CheckBox();
			this.labelLogFolder = new System.Windows.Forms.Label();
			this.textLogFolder = new System.Windows.Forms.TextBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// checkLog
			// 
			this.checkLog.AutoSize = true;
			this.checkLog.Location = new System.Drawing.Point(12, 12);
			this.checkLog.Name = "checkLog";
			this.checkLog.TabIndex = 0;
			this.checkLog.Text = global::MqttMonitor.Properties.Resources.IDS_CHK_LOG;
			this.checkLog.UseVisualStyleBackColor = true;
			// 
			// labelLogFolder
			// 
			this.labelLogFolder.AutoSize = true;
			this.labelLogFolder.Location = new System.Drawing.Point(12, 44);
			this.labelLogFolder.Name = "labelLogFolder";
			this.labelLogFolder.TabIndex = 1;
			this.labelLogFolder.Text = global::MqttMonitor.Properties.Resources.IDS_LBL_LOGFOLDER;
			// 
			// textLogFolder
			// 
			this.textLogFolder.Location = new System.Drawing.Point(12, 62);
			this.textLogFolder.Name = "textLogFolder";
			this.textLogFolder.Size = new System.Drawing.Size(360, 20);
			this.textLogFolder.TabIndex = 2;
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(216, 96);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 3;
			this.okButton.Text = global::MqttMonitor.Properties.Resources.IDS_BTN_OK;
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(297, 96);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 4;
			this.cancelButton.Text = global::MqttMonitor.Properties.Resources.IDS_BTN_CANCEL;
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// SettingDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(384, 131);
			this.Controls.Add(this.checkLog);
			this.Controls.Add(this.labelLogFolder);
			this.Controls.Add(this.textLogFolder);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SettingDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = global::MqttMonitor.Properties.Resources.IDS_TITLE_SETTING;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.CheckBox checkLog;
		private System.Windows.Forms.Label labelLogFolder;
		private System.Windows.Forms.TextBox textLogFolder;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
	}
}
