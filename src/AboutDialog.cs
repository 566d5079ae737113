/*
 * Fixed-size about box. Its labels are filled from the executing assembly's name and version after
 * the designer controls exist. Its one button serves as both accept and cancel, so Enter and Esc
 * both close it.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace MqttMonitor
{
	/// <summary>
	/// Program name and version, both taken from the assembly.
	/// </summary>
	public class AboutDialog : Form
	{
		public AboutDialog()
		{
			InitializeComponent();
			AssemblyName name = Assembly.GetExecutingAssembly().GetName();
			labelName.Text = name.Name;
			labelVersion.Text = global::MqttMonitor.Properties.Resources.IDS_LBL_VERSION + " " + name.Version.ToString();
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.labelName = new System.Windows.Forms.Label();
			this.labelVersion = new System.Windows.Forms.Label();
			this.okButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelName
			// 
			this.labelName.AutoSize = true;
			this.labelName.Location = new System.Drawing.Point(12, 12);
			this.labelName.Name = "labelName";
			this.labelName.TabIndex = 0;
			// 
			// labelVersion
			// 
			this.labelVersion.AutoSize = true;
			this.labelVersion.Location = new System.Drawing.Point(12, 36);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.TabIndex = 1;
			// 
			// okButton
			// 
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(157, 66);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 2;
			this.okButton.Text = global::MqttMonitor.Properties.Resources.IDS_BTN_OK;
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// AboutDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.okButton;
			this.ClientSize = new System.Drawing.Size(244, 101);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.labelVersion);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = global::MqttMonitor.Properties.Resources.IDS_TITLE_ABOUT;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label labelName;
		private System.Windows.Forms.Label labelVersion;
		private System.Windows.Forms.Button okButton;
	}
}
