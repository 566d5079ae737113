/*
 * Japanese is preselected only when the stored language is exactly "ja-JP", so an empty or other
 * value shows English. OK writes the choice back to the shared AppConfig and saves it, while
 * Cancel closes without storing anything.
 */
using System;
using System.Windows.Forms;

namespace MqttMonitor
{
	/// <summary>
	/// Japanese or English. OK stores the choice and saves the settings file; it applies at the
	/// next start.
	/// </summary>
	public class LanguageDialog : Form
	{
		public LanguageDialog()
		{
			InitializeComponent();
			if ("ja-JP".Equals(MqttMonitor.AppConfig.GetLanguage())) {
				radioJapanese.Checked = true;
			}
			else {
				radioEnglish.Checked = true;
			}
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			// Only these two culture names are ever stored from here.
			MqttMonitor.AppConfig.SetLanguage(radioJapanese.Checked ? "ja-JP" : "en-US");
			MqttMonitor.AppConfig.SaveFile();
			Close();
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.radioJapanese = new System.Windows.Forms.RadioButton();
			this.radioEnglish = new System.Windows.Forms.RadioButton();
			this.labelMessage = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// radioJapanese
			// 
			this.radioJapanese.AutoSize = true;
			this.radioJapanese.Location = new System.Drawing.Point(12, 12);
			this.radioJapanese.Name = "radioJapanese";
			this.radioJapanese.TabIndex = 0;
			this.radioJapanese.TabStop = true;
			this.radioJapanese.Text = global::MqttMonitor.Properties.Resources.IDS_RADIO_JAPANESE;
			this.radioJapanese.UseVisualStyleBackColor = true;
			// 
			// radioEnglish
			// 
			this.radioEnglish.AutoSize = true;
			this.radioEnglish.Location = new System.Drawing.Point(12, 38);
			this.radioEnglish.Name = "radioEnglish";
			this.radioEnglish.TabIndex = 1;
			this.radioEnglish.TabStop = true;
			this.radioEnglish.Text = global::MqttMonitor.Properties.Resources.IDS_RADIO_ENGLISH;
			this.radioEnglish.UseVisualStyleBackColor = true;
			// 
			// labelMessage
			// 
			this.labelMessage.AutoSize = true;
			this.labelMessage.Location = new System.Drawing.Point(12, 70);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.TabIndex = 2;
			this.labelMessage.Text = global::MqttMonitor.Properties.Resources.IDS_MSG_LANGUAGE;
			// 
			// okButton
			// 
			this.okButton.Location = new System.Drawing.Point(136, 100);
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
			this.cancelButton.Location = new System.Drawing.Point(217, 100);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 4;
			this.cancelButton.Text = global::MqttMonitor.Properties.Resources.IDS_BTN_CANCEL;
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// LanguageDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(304, 135);
			this.Controls.Add(this.radioJapanese);
			this.Controls.Add(this.radioEnglish);
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LanguageDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = global::MqttMonitor.Properties.Resources.IDS_TITLE_LANGUAGE;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.RadioButton radioJapanese;
		private System.Windows.Forms.RadioButton radioEnglish;
		private System.Windows.Forms.Label labelMessage;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
	}
}
