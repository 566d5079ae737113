/*
 * Main window of an MQTT monitor that keeps one list of publisher entries and one list of
 * subscriber entries, loaded from MqttPorts, and shows each list in a ListView whose row order
 * matches the list order. The constructor loads settings, logging, culture and the entry lists
 * before building controls. Connect and disconnect hand those lists to the MqttPublish and
 * MqttSubscribe helpers. Those helpers call back OnConnected, OnDisconnected, OnPublish and
 * OnSubscribe from another thread, and each callback marshals UI work with Invoke. ActivePubNum
 * and ActiveSubNum tie the selected row to the detail boxes and to the message that gets sent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Globalization;
using System.Windows.Forms;
using System.Security.Principal;
using System.Runtime;

namespace MqttMonitor
{
	public class MqttMonitor : Form
	{
		/// <summary>
		/// Static, so every form and dialog shares the one loaded settings instance.
		/// </summary>
		public static AppSettingFile AppConfig = new AppSettingFile();
		private MqttPortFile MqttPorts = new MqttPortFile();
		private MqttPublish Publishers;
		private MqttSubscribe Subscribers;
		/// <summary>
		/// Index into both MqttPorts.Publishers and the rows of listPublish; -1 means nothing has
		/// been selected yet.
		/// </summary>
		private int ActivePubNum = -1;
		private int ActiveSubNum = -1;
		private Boolean logEnabled;

		public MqttMonitor()
		{
			// Settings are loaded first because the log, the culture and the licence check all
			// read them.
			AppConfig.LoadFile();  
			AppLog.Open(AppConfig.GetLogEnabled(), AppConfig.GetLogSaveFolder());

			// The culture must be set before InitializeComponent, because ApplyResources picks
			// localized texts and layout from the current UI culture.
			SetLanguage(AppConfig.GetLanguage());
			
			MqttPorts.LoadFile();
			// The form passes itself so the helpers can call back the On… methods.
			Publishers = new MqttPublish(this);
			Subscribers = new MqttSubscribe(this);

			InitializeComponent();
		}

		/// <summary>
		/// Only "ja-JP" and "en-US" are applied; any other value, including null, leaves the
		/// thread's culture unchanged.
		/// </summary>
		private void SetLanguage(String lang)
		{
		//	ja-JP , en-US
			if (("ja-JP".Equals(lang)) || ("en-US".Equals(lang))) {
				CultureInfo culture = new CultureInfo(lang);
				Thread.CurrentThread.CurrentCulture = culture;
				Thread.CurrentThread.CurrentUICulture = culture;
			}
		}


		private void OnLoad(object sender, EventArgs e)
		{
			// Only a return of 0 (licensed) changes anything here: it disables the registration
			// menu.
			int RegstMode = CheckExpired();
			// Turned on here and off in OnFormClosed, so incoming messages stop updating the text
			// boxes once the form closes.
			logEnabled = true;
			if (RegstMode == 0) {
				menuUserRegist.Enabled = false;
			}

			listPublish.Columns.Add(global::MqttMonitor.Properties.Resources.IDS_LIST_TITLE_BROKER);
			listPublish.Columns.Add(global::MqttMonitor.Properties.Resources.IDS_LIST_TITLE_PORT);
			listPublish.Columns.Add(global::MqttMonitor.Properties.Resources.IDS_LIST_TITLE_TOPIC);
			listPublish.Columns.Add(global::MqttMonitor.Properties.Resources.IDS_LIST_TITLE_STATUS);
			listPublish.Columns.Add(global::MqttMonitor.Properties.Resources.IDS_LIST_TITLE_MSG);
			// The widths index the columns in the order just added; ShowPublisherListMessage
			// writes sub-item 4, the message column.
			listPublish.Columns[0].Width = 150;
			listPublish.Columns[1].Width = 50;
			listPublish.Columns[2].Width = 150;
			listPublish.Columns[3].Width = 80;
			listPublish.Columns[4].Width = 200;

			listSubscribe.Columns.Add(global::MqttMonitor.Properties.Resources.IDS_LIST_TITLE_BROKER);
			listSubscribe.Columns.Add(global::MqttMonitor.Properties.Resources.IDS_LIST_TITLE_PORT);
			listSubscribe.Columns.Add(global::MqttMonitor.Properties.Resources.IDS_LIST_TITLE_TOPIC);
			listSubscribe.Columns.Add(global::MqttMonitor.Properties.Resources.IDS_LIST_TITLE_STATUS);
			listSubscribe.Columns.Add(global::MqttMonitor.Properties.Resources.IDS_LIST_TITLE_MSG);
			listSubscribe.Columns[0].Width = 150;
			listSubscribe.Columns[1].Width = 50;
			listSubscribe.Columns[2].Width = 150;
			listSubscribe.Columns[3].Width = 80;
			listSubscribe.Columns[4].Width = 200;


			// Filling the lists selects a row, which raises SelectedIndexChanged and fills the
			// detail boxes.
			SetPublisherList();
			SetSubscriberList();
		}

		private void OnFormClosed(object sender, FormClosedEventArgs e)
		{
			logEnabled = false;
			doDisconnect();
		}

		private void menuAddPublish_Click(object sender, EventArgs e)
		{
			// The dialog gets the current entries; on OK the whole list is replaced by copies of
			// its result and saved.
			PortListDialog d = new PortListDialog(MqttPorts.Publishers, true);
			d.ShowDialog();
			if (d.Result == DialogResult.OK) {
				MqttPorts.Publishers.Clear();
				foreach (var elem in d.GetResultData()) {
					MqttPort el = new MqttPort();
					el.Copy(elem);
					MqttPorts.Publishers.Add(el);
				}
				MqttPorts.SaveFile();

				// clear, because data of selected line was removed.
				activePubBroker.Text = "";
				activePubPort.Text = "";
				activePubTopic.Text = "";
				msgPublish.Text = "";

				// ActivePubNum is not reset here; SetPublisherList moves it back to 0 if the new
				// list is shorter.
				SetPublisherList();
			}
			d.Dispose();
		}

		private void menuAddSubscribe_Click(object sender, EventArgs e)
		{
			PortListDialog d = new PortListDialog(MqttPorts.Subscribers, false);
			d.ShowDialog();
			if (d.Result == DialogResult.OK) {
				MqttPorts.Subscribers.Clear();
				foreach (var elem in d.GetResultData()) {
					MqttPort el = new MqttPort();
					el.Copy(elem);
					MqttPorts.Subscribers.Add(el);
				}
				MqttPorts.SaveFile();

				// clear, because data of selected line was removed.
				activeSubBroker.Text = "";
				activeSubPort.Text = "";
				activeSubTopic.Text = "";
				msgSubscribe.Text = "";

				SetSubscriberList();
			}
			d.Dispose();
		}

		private void menuSetting_Click(object sender, EventArgs e)
		{
			SettingDialog d = new SettingDialog();
			d.ShowDialog();
			d.Dispose();
		}

		private void menuAppExit_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Only a Japanese UI culture, matched by LCID, opens the Japanese help page; any other
		/// culture opens the English one.
		/// </summary>
		private void menuHelpFile_Click(object sender, EventArgs e)
		{
			CultureInfo jp = new CultureInfo("ja-JP");
			CultureInfo nowCul = Thread.CurrentThread.CurrentUICulture;
			if (jp.LCID == nowCul.LCID) {
				Process.Start("https://app-help.example/soft/MqttMonitor/help/");
			}
			else {
				Process.Start("https://app-help.example/en/MqttMonitor/help/");
			}
		}

		private void menuLanguage_Click(object sender, EventArgs e)
		{
			LanguageDialog d = new LanguageDialog();
			d.ShowDialog();
			d.Dispose();
		}

		private void menuAboutApp_Click(object sender, EventArgs e)
		{
			AboutDialog d = new AboutDialog();
			d.ShowDialog();
			d.Dispose();
		}

		private void menuUserRegist_Click(object sender, EventArgs e)
		{
			UserRegistDialog d = new UserRegistDialog();
			d.ShowDialog();
			if (d.Result == DialogResult.OK) {
				menuUserRegist.Enabled = false;
			}
			d.Dispose();
		}

		/// <summary>
		/// Returns 0 when licensed, 1 when the expiration dialog is accepted or a trial applies,
		/// and 2 otherwise. For example, with no config file and the dialog cancelled, a trial is
		/// set and saved and the result is 1.
		/// </summary>
		private int CheckExpired()
		{
			if (AppConfig.IsLicence()) {
				// When RegstMode is 2 the licence is written to the registry and the config file
				// is saved before the method reports 0.
				if (AppConfig.RegstMode == 2) {
					AppConfig.SaveLicenceToRegistory();
					AppConfig.SaveFile();
				}
				return 0;
			}

			ExpirationDialog d = new ExpirationDialog();
			d.ShowDialog();
			int ret = 2;
			if (d.Result == DialogResult.OK) {
				menuUserRegist.Enabled = false;
				ret = 1;
			}
			else {
				if (!AppConfig.IsExistConfig()) {
					AppConfig.SetTrial();
					AppConfig.SaveLicenceToRegistory();
					AppConfig.SaveFile();
					ret = 1;
				}
				else {
					if (AppConfig.IsTrial()) {
						ret = 1;
					}
					if (AppConfig.RegstMode == 0) {
						AppConfig.SaveLicenceToRegistory();
					}
				}
			}
			d.Dispose();
			return ret;
		}

		private void connectButton_Click(object sender, EventArgs e)
		{
			doConnect();
			connectButton.Enabled = false;
			disconnectButton.Enabled = true;

			// Editing the entry lists is blocked while connected, because the helpers work on
			// those same list objects.
			menuAddPublish.Enabled = false;
			menuAddSubscribe.Enabled = false;
		}

		private void disconnectButton_Click(object sender, EventArgs e)
		{
			doDisconnect();
			connectButton.Enabled = true;
			disconnectButton.Enabled = false;

			menuAddPublish.Enabled = true;
			menuAddSubscribe.Enabled = true;
		}


		private void pubSendButton_Click(object sender, EventArgs e)
		{
			// The bounds check covers ActivePubNum still being -1 and a list that has shrunk; an
			// empty message is never sent.
			if ((ActivePubNum >= 0) && (ActivePubNum < MqttPorts.Publishers.Count())) {
				String message;
				message = sendMessage.Text;
				if (! String.IsNullOrEmpty(message)) {
					Publishers.Send(MqttPorts.Publishers[ActivePubNum], message);
				}
			}
		}

		private void pubMsgClearButton_Click(object sender, EventArgs e)
		{
			// The default button is No, so pressing Enter keeps the log.
			DialogResult result = MessageBox.Show(global::MqttMonitor.Properties.Resources.IDS_MSG_RESP_CLR1,
									global::MqttMonitor.Properties.Resources.IDS_TITLE_RESP_CLR1,
									MessageBoxButtons.YesNo,
									MessageBoxIcon.Warning,
									MessageBoxDefaultButton.Button2);
			if (result == DialogResult.No) {
				return;
			}
			// Both the box and the entry's stored Message are cleared, so selecting the row again
			// does not bring the old text back.
			msgPublish.Text = "";
			if ((ActivePubNum >= 0) && (ActivePubNum < MqttPorts.Publishers.Count())) {
				MqttPorts.Publishers[ActivePubNum].Message = "";
			}
		}

		private void pubMsgCopyButton_Click(object sender, EventArgs e)
		{
			Clipboard.SetData(DataFormats.Text, msgPublish.Text);
		}


		private void subMsgClearButton_Click(object sender, EventArgs e)
		{
			DialogResult result = MessageBox.Show(global::MqttMonitor.Properties.Resources.IDS_MSG_RESP_CLR2,
									global::MqttMonitor.Properties.Resources.IDS_TITLE_RESP_CLR2,
									MessageBoxButtons.YesNo,
									MessageBoxIcon.Warning,
									MessageBoxDefaultButton.Button2);
			if (result == DialogResult.No) {
				return;
			}
			msgSubscribe.Text = "";
			if ((ActiveSubNum >= 0) && (ActiveSubNum < MqttPorts.Subscribers.Count())) {
				MqttPorts.Subscribers[ActiveSubNum].Message = "";
			}
		}

		private void subMsgCopyButton_Click(object sender, EventArgs e)
		{
			Clipboard.SetData(DataFormats.Text, msgSubscribe.Text);
		}


		/// <summary>
		/// An empty selection happens while the selection changes from one row to another;
		/// returning keeps the previous details.
		/// </summary>
		private void listPublish_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (listPublish.SelectedItems.Count == 0) {
				return;
			}
			// Row index equals list index because SetPublisherList adds rows in list order.
			int Idx = listPublish.SelectedItems[0].Index;

			MqttPort pub = MqttPorts.Publishers[Idx];
			activePubBroker.Text = pub.Broker;
			activePubPort.Text = pub.PortNum.ToString();
			activePubTopic.Text = pub.Topic;
			msgPublish.Text = pub.Message;
			ActivePubNum = Idx;
		}

		private void listSubscribe_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (listSubscribe.SelectedItems.Count == 0) {
				return;
			}
			int Idx = listSubscribe.SelectedItems[0].Index;

			MqttPort sub = MqttPorts.Subscribers[Idx];
			activeSubBroker.Text = sub.Broker;
			activeSubPort.Text = sub.PortNum.ToString();
			activeSubTopic.Text = sub.Topic;
			msgSubscribe.Text = sub.Message;
			subscribeFile.Text = sub.SaveFileName;
			ActiveSubNum = Idx;

		}

		/// <summary>
		/// Rebuilds every row from the list, in list order, so indexes stay aligned with
		/// MqttPorts.Publishers. For example, with 3 entries and ActivePubNum at 5 after an edit,
		/// ActivePubNum falls back to 0 and row 0 is selected. An empty list leaves ActivePubNum
		/// unchanged.
		/// </summary>
		private void SetPublisherList()
		{
			listPublish.Items.Clear();
			if (MqttPorts.Publishers.Count() > 0) {
				foreach (var pub in MqttPorts.Publishers) {
					ListViewItem item = new ListViewItem();
					item.Text = pub.Broker;
					item.SubItems.Add(pub.PortNum.ToString());
					item.SubItems.Add(pub.Topic);
					if (pub.IsConnect) {
						item.SubItems.Add(global::MqttMonitor.Properties.Resources.IDS_STS_CON);
					}
					else {
						item.SubItems.Add(global::MqttMonitor.Properties.Resources.IDS_STS_DISCON);
					}
					item.SubItems.Add(pub.LastMessage);
					listPublish.Items.Add(item);
				}
				if ((ActivePubNum < 0) || (ActivePubNum >= MqttPorts.Publishers.Count())) {
					ActivePubNum = 0;
				}
				listPublish.Items[ActivePubNum].Selected = true;
			}
		}

		private void SetSubscriberList()
		{
			listSubscribe.Items.Clear();
			if (MqttPorts.Subscribers.Count() > 0) {
				foreach (var sub in MqttPorts.Subscribers) {
					ListViewItem item = new ListViewItem();
					item.Text = sub.Broker;
					item.SubItems.Add(sub.PortNum.ToString());
					item.SubItems.Add(sub.Topic);
					if (sub.IsConnect) {
						item.SubItems.Add(global::MqttMonitor.Properties.Resources.IDS_STS_CON);
					}
					else {
						item.SubItems.Add(global::MqttMonitor.Properties.Resources.IDS_STS_DISCON);
					}
					item.SubItems.Add(sub.LastMessage);
					listSubscribe.Items.Add(item);
				}
				if ((ActiveSubNum < 0) || (ActiveSubNum >= MqttPorts.Subscribers.Count())) {
					ActiveSubNum = 0;
				}
				listSubscribe.Items[ActiveSubNum].Selected = true;
			}
		}

		/// <summary>
		/// Each helper receives its whole entry list; per-entry status comes back through
		/// OnConnected.
		/// </summary>
		private void doConnect()
		{
			Publishers.Connect(MqttPorts.Publishers);
			Subscribers.Connect(MqttPorts.Subscribers);
		}

		/// <summary>
		/// Both helpers are disconnected before MqttPorts is closed.
		/// </summary>
		private void doDisconnect()
		{
			Publishers.Disconnect();
			Subscribers.Disconnect();
			MqttPorts.Close();
		}

		//
		// MQTT Publish Module
		//
		public void OnConnected(Boolean isPublish, String broker, int port)
		{
			// Invoke runs the update on the UI thread and blocks the caller until it finishes.
			// Every entry matching broker (case-insensitive) and port is marked, not only the
			// first.
			this.Invoke((MethodInvoker)(() =>
			{
				if (isPublish) {
					foreach (var pub in MqttPorts.Publishers) {
						if ((String.Compare(pub.Broker, broker, true) == 0) && (pub.PortNum == port)) {
							pub.IsConnect = true;
						}
					}
					SetPublisherList();
				}
				else {
					foreach (var sub in MqttPorts.Subscribers) {
						if ((String.Compare(sub.Broker, broker, true) == 0) && (sub.PortNum == port)) {
							sub.IsConnect = true;
						}
					}
					SetSubscriberList();
				}
			}));
		}

		public void OnDisconnected(Boolean isPublish, String broker, int port)
		{
			// Exceptions from Invoke, for example once the form's handle is gone during closing,
			// are swallowed, so a disconnect callback cannot fail the caller.
			try {
				this.Invoke((MethodInvoker)(() =>
				{
					if (isPublish) {
						foreach (var pub in MqttPorts.Publishers) {
							if ((String.Compare(pub.Broker, broker, true) == 0) && (pub.PortNum == port)) {
								pub.IsConnect = false;
							}
						}
						SetPublisherList();
					}
					else {
						foreach (var sub in MqttPorts.Subscribers) {
							if ((String.Compare(sub.Broker, broker, true) == 0) && (sub.PortNum == port)) {
								sub.IsConnect = false;
							}
						}
						SetSubscriberList();
					}
				}));
			}
			catch (Exception) {
			}
		}

		/// <summary>
		/// Called from the MQTT side, not the UI thread. Only the first entry matching broker
		/// (case-insensitive), port and topic (case-sensitive) is updated. A duplicate entry with
		/// the same key never receives the message.
		/// </summary>
		public void OnPublish(String broker, int port, String topic, String msg)
		{
			int idx = 0;
			foreach (var pub in MqttPorts.Publishers) {
				if ((String.Compare(pub.Broker, broker, true) == 0) && (pub.PortNum == port) && (String.Compare(pub.Topic, topic, false) == 0)) {
					// NUL characters become spaces before the text is stored and shown.
					String tmp=msg.Replace('\0',' ');
					pub.SetMessage(tmp, true);
					// idx is captured by the lambda; the loop breaks right after, and Invoke waits
					// for the lambda, so the value it sees is this entry's index.
					this.Invoke((MethodInvoker)(() =>
					{
						// Only the selected entry's log is written into the text box; the list row
						// is updated in any case.
						if (idx == ActivePubNum) {
							ShowPublishMessage(pub);
						}
						ShowPublisherListMessage(pub, idx);
					}));
					break;
				}
				idx++;
			}
		}

		/// <summary>
		/// Puts the caret at the end and scrolls to it, so the newest text stays visible.
		/// </summary>
		private void ShowPublishMessage(MqttPort pub)
		{
			if (logEnabled == false) {
				return;
			}
			msgPublish.Text = pub.Message;
			msgPublish.SelectionStart = msgPublish.Text.Length;
			msgPublish.ScrollToCaret();
		}


		private void ShowPublisherListMessage(MqttPort pub, int idx)
		{
			// Sub-item 4 is the last column created in OnLoad.
			listPublish.Items[idx].SubItems[4].Text = pub.LastMessage;
		}


		//
		// MQTT Subscribe Module
		//
		public void OnSubscribe(String broker, int port, String topic, String msg)
		{
			int idx = 0;
			foreach (var sub in MqttPorts.Subscribers) {
				if ((String.Compare(sub.Broker, broker, true) == 0) && (sub.PortNum == port) && (String.Compare(sub.Topic, topic, false) == 0)) {

					// The NUL-free copy is what gets displayed, while SaveSubscribeMessage
					// receives the raw text.
					String tmp=msg.Replace('\0',' ');
					sub.SetMessage(tmp, false);
					sub.SaveSubscribeMessage(msg);
				
					this.Invoke((MethodInvoker)(() =>
					{
						if (idx == ActiveSubNum) {
							ShowSubscribeMessage(sub);
						}
						ShowSubscriberListMessage(sub, idx);
					}));
					break;
				}
				idx++;
			}
		}

		private void ShowSubscriberListMessage(MqttPort sub, int idx)
		{
			listSubscribe.Items[idx].SubItems[4].Text = sub.LastMessage;
		}

		private void ShowSubscribeMessage(MqttPort sub)
		{
			if (logEnabled == false) {
				return;
			}
			msgSubscribe.Text = sub.Message;
			msgSubscribe.SelectionStart = msgSubscribe.Text.Length;
			msgSubscribe.ScrollToCaret();
		}

		/// <summary>
		/// Appends msg plus CRLF, first trimming the buffer once it passes 30000 characters.
		/// Trimming starts at the first CRLF at or after index 10000; when none is found, it starts
		/// at index 10000 itself. For example, with 30500 characters and a CRLF at 10012, the kept
		/// text is 20488 characters and begins with that CRLF. A null buf throws.
		/// </summary>
		private String AddMessage(String buf, String msg)
		{
			if (buf.Length > 30000) {
				int pos = buf.IndexOf("\r\n", 10000);
				if (pos <= 0) {
					pos = 10000;
				}
				buf = buf.Substring(pos);
			}
			buf = buf + msg + "\r\n";
			return buf;
		}

		//
		// DragAndDrop
		//
		private void OnDragEnter(object sender, DragEventArgs e)
		{
			// Leaving Effect unset refuses the drop, so files are accepted only while a selected
			// publisher is connected.
			if (ActivePubNum < 0) {
				return;
			}
			if (MqttPorts.Publishers[ActivePubNum].IsConnect == false) {
				return;
			}
			if (e.Data.GetDataPresent(DataFormats.FileDrop) == true) {
				e.Effect = DragDropEffects.Copy;
			}
		}

		private void OnDragDrop(object sender, DragEventArgs e)
		{
			String[] files = (String[])e.Data.GetData(DataFormats.FileDrop);
			// Only the first path that exists as a file is sent; folders and any further files are
			// ignored.
			foreach (var file in files) {
				if (File.Exists(file)) {
					sendDragDropFile(file);
					break;
				}
			}
		}

		private void sendDragDropFile(string filename)
		{
			String message;
			FileStream sr = new FileStream(filename, FileMode.Open, FileAccess.Read);
			// At most the first 1024 bytes are read; for example, a 5000-byte file sends only its
			// first 1024 bytes, and an empty file sends nothing.
			int LEN = (int)Math.Min(1024, sr.Length);
			byte[] buff_org = new byte[LEN];

			sr.Read(buff_org, 0, LEN);
			sr.Close();

			// With the ASCII encoding, each byte above 0x7F decodes to '?'.
			Encoding ascii = Encoding.GetEncoding("ascii");
			message = ascii.GetString(buff_org);

			// The text is also put into the send box so it can be seen and sent again.
			sendMessage.Text = message;

			if (!String.IsNullOrEmpty(message)) {
				Publishers.Send(MqttPorts.Publishers[ActivePubNum], message);
			}
		}

		/// <summary>
		/// Disposes the designer's component container, if one exists, before the base form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MqttMonitor));
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.menuFile = new System.Windows.Forms.ToolStripMenuItem();
			this.menuAddPublish = new System.Windows.Forms.ToolStripMenuItem();
			this.menuAddSubscribe = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.menuSetting = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.menuAppExit = new System.Windows.Forms.ToolStripMenuItem();
			this.menuHelp = new System.Windows.Forms.ToolStripMenuItem();
			this.menuHelpFile = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.menuLanguage = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.menuAboutApp = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.menuUserRegist = new System.Windows.Forms.ToolStripMenuItem();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.activePubTopic = new System.Windows.Forms.TextBox();
			this.activePubPort = new System.Windows.Forms.TextBox();
			this.pubMsgCopyButton = new System.Windows.Forms.Button();
			this.pubMsgClearButton = new System.Windows.Forms.Button();
			this.msgPublish = new System.Windows.Forms.TextBox();
			this.pubSendButton = new System.Windows.Forms.Button();
			this.sendMessage = new System.Windows.Forms.TextBox();
			this.activePubBroker = new System.Windows.Forms.TextBox();
			this.listPublish = new System.Windows.Forms.ListView();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.subscribeFile = new System.Windows.Forms.TextBox();
			this.activeSubTopic = new System.Windows.Forms.TextBox();
			this.activeSubPort = new System.Windows.Forms.TextBox();
			this.subMsgCopyButton = new System.Windows.Forms.Button();
			this.subMsgClearButton = new System.Windows.Forms.Button();
			this.activeSubBroker = new System.Windows.Forms.TextBox();
			this.listSubscribe = new System.Windows.Forms.ListView();
			this.msgSubscribe = new System.Windows.Forms.TextBox();
			this.statusBar = new System.Windows.Forms.StatusStrip();
			this.statusPub = new System.Windows.Forms.ToolStripStatusLabel();
			this.statusSub = new System.Windows.Forms.ToolStripStatusLabel();
			this.disconnectButton = new System.Windows.Forms.Button();
			this.connectButton = new System.Windows.Forms.Button();
			this.menuStrip1.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.statusBar.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuFile,
            this.menuHelp});
			resources.ApplyResources(this.menuStrip1, "menuStrip1");
			this.menuStrip1.Name = "menuStrip1";
			// 
			// menuFile
			// 
			this.menuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuAddPublish,
            this.menuAddSubscribe,
            this.toolStripSeparator1,
            this.menuSetting,
            this.toolStripSeparator2,
            this.menuAppExit});
			this.menuFile.Name = "menuFile";
			resources.ApplyResources(this.menuFile, "menuFile");
			// 
			// menuAddPublish
			// 
			this.menuAddPublish.Name = "menuAddPublish";
			resources.ApplyResources(this.menuAddPublish, "menuAddPublish");
			this.menuAddPublish.Click += new System.EventHandler(this.menuAddPublish_Click);
			// 
			// menuAddSubscribe
			// 
			this.menuAddSubscribe.Name = "menuAddSubscribe";
			resources.ApplyResources(this.menuAddSubscribe, "menuAddSubscribe");
			this.menuAddSubscribe.Click += new System.EventHandler(this.menuAddSubscribe_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// menuSetting
			// 
			this.menuSetting.Name = "menuSetting";
			resources.ApplyResources(this.menuSetting, "menuSetting");
			this.menuSetting.Click += new System.EventHandler(this.menuSetting_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// menuAppExit
			// 
			this.menuAppExit.Name = "menuAppExit";
			resources.ApplyResources(this.menuAppExit, "menuAppExit");
			this.menuAppExit.Click += new System.EventHandler(this.menuAppExit_Click);
			// 
			// menuHelp
			// 
			this.menuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuHelpFile,
            this.toolStripSeparator3,
            this.menuLanguage,
            this.toolStripSeparator4,
            this.menuAboutApp,
            this.toolStripSeparator5,
            this.menuUserRegist});
			this.menuHelp.Name = "menuHelp";
			resources.ApplyResources(this.menuHelp, "menuHelp");
			// 
			// menuHelpFile
			// 
			this.menuHelpFile.Name = "menuHelpFile";
			resources.ApplyResources(this.menuHelpFile, "menuHelpFile");
			this.menuHelpFile.Click += new System.EventHandler(this.menuHelpFile_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// menuLanguage
			// 
			this.menuLanguage.Name = "menuLanguage";
			resources.ApplyResources(this.menuLanguage, "menuLanguage");
			this.menuLanguage.Click += new System.EventHandler(this.menuLanguage_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
			// 
			// menuAboutApp
			// 
			this.menuAboutApp.Name = "menuAboutApp";
			resources.ApplyResources(this.menuAboutApp, "menuAboutApp");
			this.menuAboutApp.Click += new System.EventHandler(this.menuAboutApp_Click);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
			// 
			// menuUserRegist
			// 
			this.menuUserRegist.Name = "menuUserRegist";
			resources.ApplyResources(this.menuUserRegist, "menuUserRegist");
			this.menuUserRegist.Click += new System.EventHandler(this.menuUserRegist_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.activePubTopic);
			this.groupBox1.Controls.Add(this.activePubPort);
			this.groupBox1.Controls.Add(this.pubMsgCopyButton);
			this.groupBox1.Controls.Add(this.pubMsgClearButton);
			this.groupBox1.Controls.Add(this.msgPublish);
			this.groupBox1.Controls.Add(this.pubSendButton);
			this.groupBox1.Controls.Add(this.sendMessage);
			this.groupBox1.Controls.Add(this.activePubBroker);
			this.groupBox1.Controls.Add(this.listPublish);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// activePubTopic
			// 
			resources.ApplyResources(this.activePubTopic, "activePubTopic");
			this.activePubTopic.Name = "activePubTopic";
			this.activePubTopic.ReadOnly = true;
			this.activePubTopic.TabStop = false;
			// 
			// activePubPort
			// 
			resources.ApplyResources(this.activePubPort, "activePubPort");
			this.activePubPort.Name = "activePubPort";
			this.activePubPort.ReadOnly = true;
			this.activePubPort.TabStop = false;
			// 
			// pubMsgCopyButton
			// 
			resources.ApplyResources(this.pubMsgCopyButton, "pubMsgCopyButton");
			this.pubMsgCopyButton.Name = "pubMsgCopyButton";
			this.pubMsgCopyButton.UseVisualStyleBackColor = true;
			this.pubMsgCopyButton.Click += new System.EventHandler(this.pubMsgCopyButton_Click);
			// 
			// pubMsgClearButton
			// 
			resources.ApplyResources(this.pubMsgClearButton, "pubMsgClearButton");
			this.pubMsgClearButton.Name = "pubMsgClearButton";
			this.pubMsgClearButton.UseVisualStyleBackColor = true;
			this.pubMsgClearButton.Click += new System.EventHandler(this.pubMsgClearButton_Click);
			// 
			// msgPublish
			// 
			resources.ApplyResources(this.msgPublish, "msgPublish");
			this.msgPublish.Name = "msgPublish";
			this.msgPublish.ReadOnly = true;
			this.msgPublish.TabStop = false;
			// 
			// pubSendButton
			// 
			resources.ApplyResources(this.pubSendButton, "pubSendButton");
			this.pubSendButton.Name = "pubSendButton";
			this.pubSendButton.UseVisualStyleBackColor = true;
			this.pubSendButton.Click += new System.EventHandler(this.pubSendButton_Click);
			// 
			// sendMessage
			// 
			resources.ApplyResources(this.sendMessage, "sendMessage");
			this.sendMessage.Name = "sendMessage";
			// 
			// activePubBroker
			// 
			resources.ApplyResources(this.activePubBroker, "activePubBroker");
			this.activePubBroker.Name = "activePubBroker";
			this.activePubBroker.ReadOnly = true;
			this.activePubBroker.TabStop = false;
			// 
			// listPublish
			// 
			this.listPublish.FullRowSelect = true;
			this.listPublish.GridLines = true;
			this.listPublish.HideSelection = false;
			resources.ApplyResources(this.listPublish, "listPublish");
			this.listPublish.Name = "listPublish";
			this.listPublish.UseCompatibleStateImageBehavior = false;
			this.listPublish.View = System.Windows.Forms.View.Details;
			this.listPublish.SelectedIndexChanged += new System.EventHandler(this.listPublish_SelectedIndexChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.subscribeFile);
			this.groupBox2.Controls.Add(this.activeSubTopic);
			this.groupBox2.Controls.Add(this.activeSubPort);
			this.groupBox2.Controls.Add(this.subMsgCopyButton);
			this.groupBox2.Controls.Add(this.subMsgClearButton);
			this.groupBox2.Controls.Add(this.activeSubBroker);
			this.groupBox2.Controls.Add(this.listSubscribe);
			this.groupBox2.Controls.Add(this.msgSubscribe);
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// subscribeFile
			// 
			resources.ApplyResources(this.subscribeFile, "subscribeFile");
			this.subscribeFile.Name = "subscribeFile";
			this.subscribeFile.ReadOnly = true;
			this.subscribeFile.TabStop = false;
			// 
			// activeSubTopic
			// 
			resources.ApplyResources(this.activeSubTopic, "activeSubTopic");
			this.activeSubTopic.Name = "activeSubTopic";
			this.activeSubTopic.ReadOnly = true;
			this.activeSubTopic.TabStop = false;
			// 
			// activeSubPort
			// 
			resources.ApplyResources(this.activeSubPort, "activeSubPort");
			this.activeSubPort.Name = "activeSubPort";
			this.activeSubPort.ReadOnly = true;
			this.activeSubPort.TabStop = false;
			// 
			// subMsgCopyButton
			// 
			resources.ApplyResources(this.subMsgCopyButton, "subMsgCopyButton");
			this.subMsgCopyButton.Name = "subMsgCopyButton";
			this.subMsgCopyButton.UseVisualStyleBackColor = true;
			this.subMsgCopyButton.Click += new System.EventHandler(this.subMsgCopyButton_Click);
			// 
			// subMsgClearButton
			// 
			resources.ApplyResources(this.subMsgClearButton, "subMsgClearButton");
			this.subMsgClearButton.Name = "subMsgClearButton";
			this.subMsgClearButton.UseVisualStyleBackColor = true;
			this.subMsgClearButton.Click += new System.EventHandler(this.subMsgClearButton_Click);
			// 
			// activeSubBroker
			// 
			resources.ApplyResources(this.activeSubBroker, "activeSubBroker");
			this.activeSubBroker.Name = "activeSubBroker";
			this.activeSubBroker.ReadOnly = true;
			this.activeSubBroker.TabStop = false;
			// 
			// listSubscribe
			// 
			this.listSubscribe.FullRowSelect = true;
			this.listSubscribe.GridLines = true;
			this.listSubscribe.HideSelection = false;
			resources.ApplyResources(this.listSubscribe, "listSubscribe");
			this.listSubscribe.Name = "listSubscribe";
			this.listSubscribe.UseCompatibleStateImageBehavior = false;
			this.listSubscribe.View = System.Windows.Forms.View.Details;
			this.listSubscribe.SelectedIndexChanged += new System.EventHandler(this.listSubscribe_SelectedIndexChanged);
			// 
			// msgSubscribe
			// 
			resources.ApplyResources(this.msgSubscribe, "msgSubscribe");
			this.msgSubscribe.Name = "msgSubscribe";
			this.msgSubscribe.ReadOnly = true;
			this.msgSubscribe.TabStop = false;
			// 
			// statusBar
			// 
			this.statusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusPub,
            this.statusSub});
			resources.ApplyResources(this.statusBar, "statusBar");
			this.statusBar.Name = "statusBar";
			// 
			// statusPub
			// 
			this.statusPub.Name = "statusPub";
			resources.ApplyResources(this.statusPub, "statusPub");
			this.statusPub.Spring = true;
			// 
			// statusSub
			// 
			this.statusSub.Name = "statusSub";
			resources.ApplyResources(this.statusSub, "statusSub");
			this.statusSub.Spring = true;
			// 
			// disconnectButton
			// 
			resources.ApplyResources(this.disconnectButton, "disconnectButton");
			this.disconnectButton.Name = "disconnectButton";
			this.disconnectButton.UseVisualStyleBackColor = true;
			this.disconnectButton.Click += new System.EventHandler(this.disconnectButton_Click);
			// 
			// connectButton
			// 
			resources.ApplyResources(this.connectButton, "connectButton");
			this.connectButton.Name = "connectButton";
			this.connectButton.UseVisualStyleBackColor = true;
			this.connectButton.Click += new System.EventHandler(this.connectButton_Click);
			// 
			// MqttMonitor
			// 
			this.AllowDrop = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.connectButton);
			this.Controls.Add(this.disconnectButton);
			this.Controls.Add(this.statusBar);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.menuStrip1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MainMenuStrip = this.menuStrip1;
			this.MaximizeBox = false;
			this.Name = "MqttMonitor";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnFormClosed);
			this.Load += new System.EventHandler(this.OnLoad);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnDragEnter);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.statusBar.ResumeLayout(false);
			this.statusBar.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem menuFile;
		private System.Windows.Forms.ToolStripMenuItem menuHelp;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button pubMsgCopyButton;
		private System.Windows.Forms.Button pubMsgClearButton;
		private System.Windows.Forms.TextBox msgPublish;
		private System.Windows.Forms.Button pubSendButton;
		private System.Windows.Forms.TextBox sendMessage;
		private System.Windows.Forms.TextBox activePubBroker;
		private System.Windows.Forms.ListView listPublish;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button subMsgCopyButton;
		private System.Windows.Forms.Button subMsgClearButton;
		private System.Windows.Forms.TextBox activeSubBroker;
		private System.Windows.Forms.ListView listSubscribe;
		private System.Windows.Forms.TextBox msgSubscribe;
		private System.Windows.Forms.StatusStrip statusBar;
		private System.Windows.Forms.ToolStripMenuItem menuAddPublish;
		private System.Windows.Forms.ToolStripMenuItem menuAddSubscribe;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem menuSetting;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem menuAppExit;
		private System.Windows.Forms.ToolStripMenuItem menuHelpFile;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem menuLanguage;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private System.Windows.Forms.ToolStripMenuItem menuAboutApp;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private System.Windows.Forms.ToolStripMenuItem menuUserRegist;
		private System.Windows.Forms.TextBox activePubPort;
		private System.Windows.Forms.TextBox activeSubPort;
		private System.Windows.Forms.TextBox activePubTopic;
		private System.Windows.Forms.TextBox activeSubTopic;
		private System.Windows.Forms.TextBox subscribeFile;
		private System.Windows.Forms.Button disconnectButton;
		private System.Windows.Forms.Button connectButton;
		private System.Windows.Forms.ToolStripStatusLabel statusPub;
		private System.Windows.Forms.ToolStripStatusLabel statusSub;
		private IContainer components;

	}
}
