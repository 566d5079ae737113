/*
 * Shows a fixed-size dialog whose Register button trims both fields, warns about an empty one,
 * checks the pair with LicenceKey.IsValid and only then stores it through AppConfig and closes.
 * Enter presses Register and Escape presses Cancel.
 */
using System;
using System.Windows.Forms;

namespace MqttMonitor
{
	/// <summary>
	/// User name and licence key. Register stores a key that passes the check, in the settings
	/// file and the registry, and sets Result OK; otherwise Result stays Cancel.
	/// </summary>
	public class UserRegistDialog : Form
	{
		/// <summary>
		/// Only a successful registration sets this to OK; the Cancel button sets the form's own
		/// DialogResult, not this field.
		/// </summary>
		public DialogResult Result = DialogResult.Cancel;

		public UserRegistDialog()
		{
			InitializeComponent();
		}

		private void registButton_Click(object sender, EventArgs e)
		{
			String user = textUserName.Text.Trim();
			String key = textKey.Text.Trim();
			// The check runs on the trimmed text, so a field holding only spaces counts as empty.
			if ((user.Length == 0) || (key.Length == 0)) {
				MessageBox.Show(global::MqttMonitor.Properties.Resources.IDS_MSG_REGIST_EMPTY,
								global::MqttMonitor.Properties.Resources.IDS_TITLE_REGIST,
								MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if (!LicenceKey.IsValid(user, key)) {
				MessageBox.Show(global::MqttMonitor.Properties.Resources.IDS_MSG_REGIST_NG,
								global::MqttMonitor.Properties.Resources.IDS_TITLE_ERR,
								MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			MqttMonitor.AppConfig.SetLicence(user, key);
			MqttMonitor.AppConfig.SaveFile();
			MqttMonitor.AppConfig.SaveLicenceToRegistory();
			MessageBox.Show(global::MqttMonitor.Properties.Resources.IDS_MSG_REGIST_OK,
							global::MqttMonitor.Properties.Resources.IDS_TITLE_REGIST,
							MessageBoxButtons.OK, MessageBoxIcon.Information);
			Result = DialogResult.OK;
			Close();
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.labelUserName = new System.Windows.Forms.Label();
			this.textUserName = new System.Windows.Forms.TextBox();
			this.labelKey = new System.Windows.Forms.Label();
			this.textKey = new System.Windows.Forms.TextBox();
			this.registButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelUserName
			// 
			this.labelUserName.AutoSize = true;
			this.labelUserName.Location = new System.Drawing.Point(12, 12);
			this.labelUserName.Name = "labelUserName";
			this.labelUserName.TabIndex = 0;
			this.labelUserName.Text = global::MqttMonitor.Properties.Resources.IDS_LBL_USERNAME;
			// 
			// textUserName
			// 
			this.textUserName.Location = new System.Drawing.Point(12, 30);
			this.textUserName.Name = "textUserName";
			this.textUserName.Size = new System.Drawing.Size(360, 20);
			this.textUserName.TabIndex = 1;
			// 
			// labelKey
			// 
			this.labelKey.AutoSize = true;
			this.labelKey.Location = new System.Drawing.Point(12, 62);
			this.labelKey.Name = "labelKey";
			this.labelKey.TabIndex = 2;
			this.labelKey.Text = global::MqttMonitor.Properties.Resources.IDS_LBL_KEY;
			// 
			// textKey
			// 
			this.textKey.Location = new System.Drawing.Point(12, 80);
			this.textKey.Name = "textKey";
			this.textKey.Size = new System.Drawing.Size(360, 20);
			this.textKey.TabIndex = 3;
			// 
			// registButton
			// 
			this.registButton.Location = new System.Drawing.Point(216, 114);
			this.registButton.Name = "registButton";
			this.registButton.Size = new System.Drawing.Size(75, 23);
			this.registButton.TabIndex = 4;
			this.registButton.Text = global::MqttMonitor.Properties.Resources.IDS_BTN_REGIST;
			this.registButton.UseVisualStyleBackColor = true;
			this.registButton.Click += new System.EventHandler(this.registButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(297, 114);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = global::MqttMonitor.Properties.Resources.IDS_BTN_CANCEL;
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// UserRegistDialog
			// 
			this.AcceptButton = this.registButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(384, 149);
			this.Controls.Add(this.labelUserName);
			this.Controls.Add(this.textUserName);
			this.Controls.Add(this.labelKey);
			this.Controls.Add(this.textKey);
			this.Controls.Add(this.registButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UserRegistDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = global::MqttMonitor.Properties.Resources.IDS_TITLE_REGIST;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label labelUserName;
		private System.Windows.Forms.TextBox textUserName;
		private System.Windows.Forms.Label labelKey;
		private System.Windows.Forms.TextBox textKey;
		private System.Windows.Forms.Button registButton;
		private System.Windows.Forms.Button cancelButton;
	}
}
