/*
 * Edits a list of broker connections for publishing or subscribing. It works on its own list of
 * new entries filled through Copy, so adding or deleting here never changes the caller's list. The
 * list view matches the ports list index for index: SetList rebuilds it after every add, update or
 * delete, and selecting a row loads that entry into the edit fields. Add and Update build a fresh
 * entry through GetFields, which changes nothing when the input is invalid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MqttMonitor
{
	public class PortListDialog : Form
	{
		/// <summary>
		/// Stays Cancel unless OK is pressed, so closing with Cancel or the window's close box
		/// keeps it. The caller should read GetResultData only when it is OK.
		/// </summary>
		public DialogResult Result = DialogResult.Cancel;
		private List<MqttPort> ports = new List<MqttPort>();

		public PortListDialog(List<MqttPort> src, bool isPublish)
		{
			foreach (MqttPort p in src) {
				MqttPort el = new MqttPort();
				el.Copy(p);
				ports.Add(el);
			}
			InitializeComponent();
			listPorts.Columns.Add(Properties.Resources.IDS_LIST_TITLE_BROKER, 180);
			listPorts.Columns.Add(Properties.Resources.IDS_LIST_TITLE_PORT, 60);
			listPorts.Columns.Add(Properties.Resources.IDS_LIST_TITLE_TOPIC, 170);
			listPorts.Columns.Add(Properties.Resources.IDS_LBL_QOS, 45);
			comboQoS.SelectedIndex = 0;
			textPort.Text = "1883";
			if (isPublish) {
				Text = Properties.Resources.IDS_TITLE_PUBLISHER;
				// A publisher has no save-file options, so those controls are hidden and the form
				// is shortened from 501 to 447 pixels high. The bottom-anchored OK and Cancel
				// buttons move up 54 pixels into the freed space.
				labelSaveFile.Visible = textSaveFile.Visible = checkTimestamp.Visible = checkAppend.Visible = false;
				ClientSize = new Size(500, 447);
			}
			else {
				Text = Properties.Resources.IDS_TITLE_SUBSCRIBER;
			}
			// -1 selects nothing, so the edit fields keep their defaults of port 1883 and QoS 0.
			SetList(-1);
		}

		public List<MqttPort> GetResultData()
		{
			return ports;
		}

		private void SetList(int sel)
		{
			listPorts.Items.Clear();
			foreach (MqttPort p in ports) {
				ListViewItem item = new ListViewItem(p.Broker);
				item.SubItems.Add(p.PortNum.ToString());
				item.SubItems.Add(p.Topic);
				item.SubItems.Add(p.QoS.ToString());
				listPorts.Items.Add(item);
			}
			if (sel >= 0 && sel < ports.Count) {
				listPorts.Items[sel].Selected = true;
			}
		}

		// Refuses an empty broker or topic, or a port that is no number, leaving p untouched.
		private bool GetFields(MqttPort p)
		{
			// port stays 0 unless TryParse succeeds, and any integer is accepted, including
			// negative values or values above 65535.
			int port = 0;
			String err = null;
			if (textBroker.Text.Trim() == "") {
				err = Properties.Resources.IDS_MSG_ERR_BROKER;
			}
			else if (!int.TryParse(textPort.Text, out port)) {
				err = Properties.Resources.IDS_MSG_ERR_PORT;
			}
			else if (textTopic.Text.Trim() == "") {
				err = Properties.Resources.IDS_MSG_ERR_TOPIC;
			}
			if (err != null) {
				MessageBox.Show(err, Properties.Resources.IDS_TITLE_ERR, MessageBoxButtons.OK, MessageBoxIcon.Error);
				// Mono's box is an owned Form: finalized later, it would lay out this closed dialog and crash.
				foreach (Form f in OwnedForms) {
					f.Dispose();
				}
				return false;
			}
			// The broker is stored trimmed but the topic untrimmed, so leading or trailing spaces
			// in a topic are kept.
			p.Broker = textBroker.Text.Trim();
			p.PortNum = port;
			p.Topic = textTopic.Text;
			// SelectedIndex is -1 when nothing is chosen, and that becomes QoS 0.
			p.QoS = Math.Max(comboQoS.SelectedIndex, 0);
			p.UserName = textUserName.Text;
			p.Password = textPassword.Text;
			p.CACert = textCACert.Text;
			p.CLCert = textCLCert.Text;
			p.SaveFileName = textSaveFile.Text;
			p.AddTimestamp = checkTimestamp.Checked;
			p.AppendMode = checkAppend.Checked;
			return true;
		}

		private void listPorts_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (listPorts.SelectedIndices.Count == 0) {
				return;
			}
			MqttPort p = ports[listPorts.SelectedIndices[0]];
			textBroker.Text = p.Broker;
			textPort.Text = p.PortNum.ToString();
			textTopic.Text = p.Topic;
			// Clamps the stored QoS into 0..2, the combo's item range, so 5 shows as 2 and -1 as
			// 0.
			comboQoS.SelectedIndex = Math.Min(Math.Max(p.QoS, 0), 2);
			textUserName.Text = p.UserName;
			textPassword.Text = p.Password;
			textCACert.Text = p.CACert;
			textCLCert.Text = p.CLCert;
			textSaveFile.Text = p.SaveFileName;
			checkTimestamp.Checked = p.AddTimestamp;
			checkAppend.Checked = p.AppendMode;
		}

		private void addButton_Click(object sender, EventArgs e)
		{
			MqttPort p = new MqttPort();
			if (GetFields(p)) {
				ports.Add(p);
				SetList(ports.Count - 1);
			}
		}

		private void updateButton_Click(object sender, EventArgs e)
		{
			if (listPorts.SelectedIndices.Count == 0) {
				return;
			}
			// MultiSelect is off, so at most one index is selected. It is read before GetFields,
			// which may show a message box.
			int idx = listPorts.SelectedIndices[0];
			MqttPort p = new MqttPort();
			if (GetFields(p)) {
				// Replaces the entry with a fresh object rather than editing the old one in place.
				ports[idx] = p;
				SetList(idx);
			}
		}

		private void deleteButton_Click(object sender, EventArgs e)
		{
			if (listPorts.SelectedIndices.Count == 0) {
				return;
			}
			ports.RemoveAt(listPorts.SelectedIndices[0]);
			// After a delete nothing is selected, but the edit fields still hold the removed
			// entry's values.
			SetList(-1);
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			Result = DialogResult.OK;
			Close();
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.listPorts = new ListView();
			this.addButton = new Button();
			this.updateButton = new Button();
			this.deleteButton = new Button();
			this.labelBroker = new Label();
			this.textBroker = new TextBox();
			this.labelPort = new Label();
			this.textPort = new TextBox();
			this.labelTopic = new Label();
			this.textTopic = new TextBox();
			this.labelQoS = new Label();
			this.comboQoS = new ComboBox();
			this.labelUserName = new Label();
			this.textUserName = new TextBox();
			this.labelPassword = new Label();
			this.textPassword = new TextBox();
			this.labelCACert = new Label();
			this.textCACert = new TextBox();
			this.labelCLCert = new Label();
			this.textCLCert = new TextBox();
			this.labelSaveFile = new Label();
			this.textSaveFile = new TextBox();
			this.checkTimestamp = new CheckBox();
			this.checkAppend = new CheckBox();
			this.okButton = new Button();
			this.cancelButton = new Button();
			this.SuspendLayout();
			// 
			// listPorts
			// 
			this.listPorts.Location = new Point(12, 12);
			this.listPorts.Name = "listPorts";
			this.listPorts.Size = new Size(476, 140);
			this.listPorts.TabIndex = 0;
			this.listPorts.FullRowSelect = true;
			this.listPorts.HideSelection = false;
			this.listPorts.MultiSelect = false;
			this.listPorts.View = View.Details;
			this.listPorts.SelectedIndexChanged += new EventHandler(this.listPorts_SelectedIndexChanged);
			// 
			// addButton
			// 
			this.addButton.Location = new Point(254, 158);
			this.addButton.Name = "addButton";
			this.addButton.Size = new Size(75, 23);
			this.addButton.TabIndex = 1;
			this.addButton.Text = Properties.Resources.IDS_BTN_ADD;
			this.addButton.Click += new EventHandler(this.addButton_Click);
			// 
			// updateButton
			// 
			this.updateButton.Location = new Point(334, 158);
			this.updateButton.Name = "updateButton";
			this.updateButton.Size = new Size(75, 23);
			this.updateButton.TabIndex = 2;
			this.updateButton.Text = Properties.Resources.IDS_BTN_UPDATE;
			this.updateButton.Click += new EventHandler(this.updateButton_Click);
			// 
			// deleteButton
			// 
			this.deleteButton.Location = new Point(414, 158);
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.Size = new Size(75, 23);
			this.deleteButton.TabIndex = 3;
			this.deleteButton.Text = Properties.Resources.IDS_BTN_DELETE;
			this.deleteButton.Click += new EventHandler(this.deleteButton_Click);
			// 
			// labelBroker
			// 
			this.labelBroker.Location = new Point(12, 193);
			this.labelBroker.Name = "labelBroker";
			this.labelBroker.Size = new Size(150, 15);
			this.labelBroker.Text = Properties.Resources.IDS_LIST_TITLE_BROKER;
			// 
			// textBroker
			// 
			this.textBroker.Location = new Point(170, 190);
			this.textBroker.Name = "textBroker";
			this.textBroker.Size = new Size(318, 20);
			this.textBroker.TabIndex = 5;
			// 
			// labelPort
			// 
			this.labelPort.Location = new Point(12, 220);
			this.labelPort.Name = "labelPort";
			this.labelPort.Size = new Size(150, 15);
			this.labelPort.Text = Properties.Resources.IDS_LIST_TITLE_PORT;
			// 
			// textPort
			// 
			this.textPort.Location = new Point(170, 217);
			this.textPort.Name = "textPort";
			this.textPort.Size = new Size(80, 20);
			this.textPort.TabIndex = 7;
			// 
			// labelTopic
			// 
			this.labelTopic.Location = new Point(12, 247);
			this.labelTopic.Name = "labelTopic";
			this.labelTopic.Size = new Size(150, 15);
			this.labelTopic.Text = Properties.Resources.IDS_LIST_TITLE_TOPIC;
			// 
			// textTopic
			// 
			this.textTopic.Location = new Point(170, 244);
			this.textTopic.Name = "textTopic";
			this.textTopic.Size = new Size(318, 20);
			this.textTopic.TabIndex = 9;
			// 
			// labelQoS
			// 
			this.labelQoS.Location = new Point(12, 274);
			this.labelQoS.Name = "labelQoS";
			this.labelQoS.Size = new Size(150, 15);
			this.labelQoS.Text = Properties.Resources.IDS_LBL_QOS;
			// 
			// comboQoS
			// 
			this.comboQoS.Location = new Point(170, 271);
			this.comboQoS.Name = "comboQoS";
			this.comboQoS.Size = new Size(80, 21);
			this.comboQoS.TabIndex = 11;
			this.comboQoS.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboQoS.Items.AddRange(new object[] { "0", "1", "2" });
			// 
			// labelUserName
			// 
			this.labelUserName.Location = new Point(12, 301);
			this.labelUserName.Name = "labelUserName";
			this.labelUserName.Size = new Size(150, 15);
			this.labelUserName.Text = Properties.Resources.IDS_LBL_USERNAME;
			// 
			// textUserName
			// 
			this.textUserName.Location = new Point(170, 298);
			this.textUserName.Name = "textUserName";
			this.textUserName.Size = new Size(318, 20);
			this.textUserName.TabIndex = 13;
			// 
			// labelPassword
			// 
			this.labelPassword.Location = new Point(12, 328);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Size = new Size(150, 15);
			this.labelPassword.Text = Properties.Resources.IDS_LBL_PASSWORD;
			// 
			// textPassword
			// 
			this.textPassword.Location = new Point(170, 325);
			this.textPassword.Name = "textPassword";
			this.textPassword.Size = new Size(318, 20);
			this.textPassword.TabIndex = 15;
			this.textPassword.PasswordChar = '*';
			// 
			// labelCACert
			// 
			this.labelCACert.Location = new Point(12, 355);
			this.labelCACert.Name = "labelCACert";
			this.labelCACert.Size = new Size(150, 15);
			this.labelCACert.Text = Properties.Resources.IDS_LBL_CACERT;
			// 
			// textCACert
			// 
			this.textCACert.Location = new Point(170, 352);
			this.textCACert.Name = "textCACert";
			this.textCACert.Size = new Size(318, 20);
			this.textCACert.TabIndex = 17;
			// 
			// labelCLCert
			// 
			this.labelCLCert.Location = new Point(12, 382);
			this.labelCLCert.Name = "labelCLCert";
			this.labelCLCert.Size = new Size(150, 15);
			this.labelCLCert.Text = Properties.Resources.IDS_LBL_CLCERT;
			// 
			// textCLCert
			// 
			this.textCLCert.Location = new Point(170, 379);
			this.textCLCert.Name = "textCLCert";
			this.textCLCert.Size = new Size(318, 20);
			this.textCLCert.TabIndex = 19;
			// 
			// labelSaveFile
			// 
			this.labelSaveFile.Location = new Point(12, 409);
			this.labelSaveFile.Name = "labelSaveFile";
			this.labelSaveFile.Size = new Size(150, 15);
			this.labelSaveFile.Text = Properties.Resources.IDS_LBL_SAVEFILE;
			// 
			// textSaveFile
			// 
			this.textSaveFile.Location = new Point(170, 406);
			this.textSaveFile.Name = "textSaveFile";
			this.textSaveFile.Size = new Size(318, 20);
			this.textSaveFile.TabIndex = 21;
			// 
			// checkTimestamp
			// 
			this.checkTimestamp.Location = new Point(170, 433);
			this.checkTimestamp.Name = "checkTimestamp";
			this.checkTimestamp.Size = new Size(150, 20);
			this.checkTimestamp.TabIndex = 22;
			this.checkTimestamp.Text = Properties.Resources.IDS_CHK_TIMESTAMP;
			// 
			// checkAppend
			// 
			this.checkAppend.Location = new Point(330, 433);
			this.checkAppend.Name = "checkAppend";
			this.checkAppend.Size = new Size(150, 20);
			this.checkAppend.TabIndex = 23;
			this.checkAppend.Text = Properties.Resources.IDS_CHK_APPEND;
			// 
			// okButton
			// 
			this.okButton.Location = new Point(332, 466);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(75, 23);
			this.okButton.TabIndex = 24;
			this.okButton.Text = Properties.Resources.IDS_BTN_OK;
			this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.okButton.Click += new EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Location = new Point(413, 466);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.TabIndex = 25;
			this.cancelButton.Text = Properties.Resources.IDS_BTN_CANCEL;
			this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
			// 
			// PortListDialog
			// 
			this.AcceptButton = this.okButton;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new Size(500, 501);
			this.Controls.AddRange(new Control[] {
				this.listPorts, this.addButton, this.updateButton, this.deleteButton,
				this.labelBroker, this.textBroker, this.labelPort, this.textPort,
				this.labelTopic, this.textTopic, this.labelQoS, this.comboQoS,
				this.labelUserName, this.textUserName, this.labelPassword, this.textPassword,
				this.labelCACert, this.textCACert, this.labelCLCert, this.textCLCert,
				this.labelSaveFile, this.textSaveFile, this.checkTimestamp, this.checkAppend,
				this.okButton, this.cancelButton});
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PortListDialog";
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private ListView listPorts;
		private Button addButton;
		private Button updateButton;
		private Button deleteButton;
		private Label labelBroker;
		private TextBox textBroker;
		private Label labelPort;
		private TextBox textPort;
		private Label labelTopic;
		private TextBox textTopic;
		private Label labelQoS;
		private ComboBox comboQoS;
		private Label labelUserName;
		private TextBox textUserName;
		private Label labelPassword;
		private TextBox textPassword;
		private Label labelCACert;
		private TextBox textCACert;
		private Label labelCLCert;
		private TextBox textCLCert;
		private Label labelSaveFile;
		private TextBox textSaveFile;
		private CheckBox checkTimestamp;
		private CheckBox checkAppend;
		private Button okButton;
		private Button cancelButton;
	}
}
