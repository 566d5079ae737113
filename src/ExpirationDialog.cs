/*
 * Shows how many trial days remain, read from the shared AppConfig, and offers registration. The
 * public Result field, not DialogResult, tells the caller whether registration succeeded, so the
 * caller must read it after the dialog closes.
 */
using System;
using System.Windows.Forms;

namespace MqttMonitor
{
	/// <summary>
	/// Shows the trial's days left, or that it has ended. Result is OK only when a registration
	/// made from here succeeded.
	/// </summary>
	public class ExpirationDialog : Form
	{
		public DialogResult Result = DialogResult.Cancel;

		public ExpirationDialog()
		{
			InitializeComponent();
			int days = MqttMonitor.AppConfig.GetTrialDaysLeft();
			if (days > 0) {
				labelDays.Text = String.Format(global::MqttMonitor.Properties.Resources.IDS_MSG_TRIAL_DAYS, days);
			}
			else {
				labelDays.Text = global::MqttMonitor.Properties.Resources.IDS_MSG_TRIAL_END;
			}
		}

		private void registButton_Click(object sender, EventArgs e)
		{
			UserRegistDialog d = new UserRegistDialog();
			d.ShowDialog(this);
			// Only a successful registration closes this dialog. After a cancelled registration it
			// stays open, so the user may retry or close it.
			if (d.Result == DialogResult.OK) {
				Result = DialogResult.OK;
				Close();
			}
			d.Dispose();
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.labelDays = new System.Windows.Forms.Label();
			this.registButton = new System.Windows.Forms.Button();
			this.closeButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelDays
			// 
			this.labelDays.AutoSize = true;
			this.labelDays.Location = new System.Drawing.Point(12, 20);
			this.labelDays.Name = "labelDays";
			this.labelDays.TabIndex = 0;
			// 
			// registButton
			// 
			this.registButton.Location = new System.Drawing.Point(136, 60);
			this.registButton.Name = "registButton";
			this.registButton.Size = new System.Drawing.Size(75, 23);
			this.registButton.TabIndex = 1;
			this.registButton.Text = global::MqttMonitor.Properties.Resources.IDS_BTN_REGIST;
			this.registButton.UseVisualStyleBackColor = true;
			this.registButton.Click += new System.EventHandler(this.registButton_Click);
			// 
			// closeButton
			// 
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeButton.Location = new System.Drawing.Point(217, 60);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(75, 23);
			this.closeButton.TabIndex = 2;
			this.closeButton.Text = global::MqttMonitor.Properties.Resources.IDS_BTN_CLOSE;
			this.closeButton.UseVisualStyleBackColor = true;
			// 
			// ExpirationDialog
			// 
			this.AcceptButton = this.closeButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(304, 95);
			this.Controls.Add(this.labelDays);
			this.Controls.Add(this.registButton);
			this.Controls.Add(this.closeButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExpirationDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = global::MqttMonitor.Properties.Resources.IDS_TITLE_EXPIRATION;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label labelDays;
		private System.Windows.Forms.Button registButton;
		private System.Windows.Forms.Button closeButton;
	}
}
