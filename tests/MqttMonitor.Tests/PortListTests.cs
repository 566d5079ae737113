/*
 * Drives the port list dialog through the shared UI thread from Ui, one fresh Workspace per test.
 * Each test starts the main window and opens PortListDialog from a File menu item. It then fills
 * and clicks the dialog's controls and checks the results in three places: the main window's
 * lists, mqttports.ini in the current folder, and the MqttPorts data after a restart. Fill, Press
 * and Select wrap control access in Do, so each waits for the UI thread to finish. Click and
 * Answer are used instead wherever a message box is expected.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static MqttMonitor.Tests.Ui;
using Main = global::MqttMonitor.MqttMonitor;
using Res = global::MqttMonitor.Properties.Resources;

namespace MqttMonitor.Tests
{
	public class PortListTests
	{
		/// <summary>
		/// Sets only the three text boxes, in one UI-thread call; other fields such as QoS or the
		/// save file keep their values.
		/// </summary>
		static void Fill(Form d, string broker, string port, string topic)
		{
			Do(() => {
				Get<TextBox>(d, "textBroker").Text = broker;
				Get<TextBox>(d, "textPort").Text = port;
				Get<TextBox>(d, "textTopic").Text = topic;
			});
		}

		/// <summary>
		/// Runs the click through Do, so the caller waits for the handler to return; buttons that
		/// bring up a message box go through Click instead.
		/// </summary>
		static void Press(Form d, string button)
		{
			Do(() => Get<Button>(d, button).PerformClick());
		}

		/// <summary>
		/// Clears the selection first so only the item at this zero-based index ends up selected.
		/// </summary>
		static void Select(Form d, int index)
		{
			Do(() => {
				Get<ListView>(d, "listPorts").SelectedItems.Clear();
				Get<ListView>(d, "listPorts").Items[index].Selected = true;
			});
		}

		[Fact]
		public void PublishersAreAddedChangedDeletedSavedAndLoadedAgain()
		{
			using (new Workspace()) {
				// Two publishers are added, the second with QoS index 2, then entry 1 is changed
				// to port 1885 and topic t/changed, and entry 0 is deleted, leaving only
				// b.example.
				var m = Start();
				var d = Open(m, "menuAddPublish", "PortListDialog");
				Fill(d, "a.example", "1883", "t/a");
				Press(d, "addButton");
				Fill(d, "b.example", "1884", "t/b");
				Do(() => Get<ComboBox>(d, "comboQoS").SelectedIndex = 2);
				Press(d, "addButton");
				Select(d, 1);
				Fill(d, "b.example", "1885", "t/changed");
				Press(d, "updateButton");
				Select(d, 0);
				Press(d, "deleteButton");
				Press(d, "okButton");
				// The main list is polled, up to the default ten seconds, because it may refresh
				// after the OK click returns.
				Assert.True(WaitUntil(() => Column(m, "listPublish", 0).SequenceEqual(new[] { "b.example" })));
				Assert.Contains("<topic>t/changed</topic>", File.ReadAllText("mqttports.ini"));
				Do(() => m.Close());
				// The restart reloads from mqttports.ini, so these checks see the saved values
				// rather than the in-memory ones.
				m = Start();
				Assert.Equal(new[] { "1885" }, Column(m, "listPublish", 1));
				Assert.Equal(2, Get<MqttPortFile>(m, "MqttPorts").Publishers[0].QoS);
			}
		}

		[Fact]
		public void SubscribersKeepTheirSaveFileSettings()
		{
			using (new Workspace()) {
				var m = Start();
				var d = Open(m, "menuAddSubscribe", "PortListDialog");
				Fill(d, "c.example", "1883", "s/c");
				Do(() => {
					Get<TextBox>(d, "textSaveFile").Text = "c.txt";
					Get<CheckBox>(d, "checkTimestamp").Checked = true;
					Get<CheckBox>(d, "checkAppend").Checked = true;
				});
				Press(d, "addButton");
				Press(d, "okButton");
				// Column 2 of the list is the topic.
				Assert.True(WaitUntil(() => Column(m, "listSubscribe", 2).SequenceEqual(new[] { "s/c" })));
				Do(() => m.Close());
				m = Start();
				var sub = Get<MqttPortFile>(m, "MqttPorts").Subscribers[0];
				Assert.Equal("c.txt", sub.SaveFileName);
				Assert.True(sub.AddTimestamp);
				Assert.True(sub.AppendMode);
			}
		}

		[Fact]
		public void CancelLeavesTheListAndTheFile()
		{
			using (new Workspace()) {
				// Seeds the file with one publisher so the test can compare the file byte for byte
				// after the dialog is cancelled.
				Ports(Entry("publishers", "a.example", 1883, "t/a"));
				string before = File.ReadAllText("mqttports.ini");
				var m = Start();
				var d = Open(m, "menuAddPublish", "PortListDialog");
				Select(d, 0);
				Press(d, "deleteButton");
				Fill(d, "b.example", "1883", "t/b");
				Press(d, "addButton");
				Press(d, "cancelButton");
				Assert.True(WaitUntil(() => Do(() => !d.Visible)));
				Assert.Equal(new[] { "a.example" }, Column(m, "listPublish", 0));
				Assert.Equal(before, File.ReadAllText("mqttports.ini"));
			}
		}

		[Fact]
		public void EntriesWithoutBrokerOrTopicOrANumericPortAreRefused()
		{
			using (new Workspace()) {
				var d = Open(Start(), "menuAddSubscribe", "PortListDialog");
				// Each row holds broker, port, topic and the expected error text; a missing
				// broker, the non-numeric port x1 and a missing topic are each tried in turn.
				foreach (var bad in new[] { new[] { "", "1883", "t", Res.IDS_MSG_ERR_BROKER }, new[] { "a", "x1", "t", Res.IDS_MSG_ERR_PORT }, new[] { "a", "1883", "", Res.IDS_MSG_ERR_TOPIC } }) {
					Fill(d, bad[0], bad[1], bad[2]);
					// Click rather than Press, because the refusal opens a modal message box that
					// Answer must close.
					Click(d, "addButton");
					Assert.Equal(bad[3], Answer(DialogResult.OK));
				}
				// None of the three refused entries may have reached the list.
				Assert.Equal(0, Do(() => Get<ListView>(d, "listPorts").Items.Count));
			}
		}

		[Fact]
		public void ListEditingIsOffWhileConnected()
		{
			using (new Workspace()) {
				var m = Start();
				// Connecting needs no broker here: the menus only have to be disabled while
				// connected and enabled again after Disconnect.
				Click(m, "connectButton");
				Assert.False(Do(() => Get<ToolStripMenuItem>(m, "menuAddPublish").Enabled || Get<ToolStripMenuItem>(m, "menuAddSubscribe").Enabled));
				Click(m, "disconnectButton");
				Assert.True(Do(() => Get<ToolStripMenuItem>(m, "menuAddPublish").Enabled && Get<ToolStripMenuItem>(m, "menuAddSubscribe").Enabled));
			}
		}
	}
}
