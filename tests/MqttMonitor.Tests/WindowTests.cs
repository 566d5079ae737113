/*
 * Tests the main window: its layout at start-up, loading mqttports.ini, the message boxes' clear
 * and copy buttons, the error log and Exit. Each test starts in a fresh Workspace, and port files
 * are written with Ports and Entry before Start. The last test runs its own mosquitto through
 * Broker, on a free loopback port, to get real connections. The error log test builds a Broker
 * without starting it, which yields a port on which no broker is listening.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static MqttMonitor.Tests.Ui;
using Res = global::MqttMonitor.Properties.Resources;

namespace MqttMonitor.Tests
{
	public class WindowTests
	{
		[Fact]
		public void StartShowsBothListsTheMenusAndTheButtons()
		{
			using (new Workspace()) {
				var m = Start();
				Do(() => {
					foreach (var list in new[] { "listPublish", "listSubscribe" }) {
						// Workspace sets en-US on the UI thread, so the English column, menu and
						// button texts are the ones checked.
						Assert.Equal(new[] { "Broker", "Port", "Topic", "Status", "Message" }, Get<ListView>(m, list).Columns.Cast<ColumnHeader>().Select(c => c.Text));
					}
					Assert.Equal(new[] { "&Publisher...", "&Subscriber...", "S&etting...", "E&xit" }, Get<ToolStripMenuItem>(m, "menuFile").DropDownItems.OfType<ToolStripMenuItem>().Select(i => i.Text));
					Assert.Equal(new[] { "&Help", "&Language...", "&About...", "&User registration..." }, Get<ToolStripMenuItem>(m, "menuHelp").DropDownItems.OfType<ToolStripMenuItem>().Select(i => i.Text));
					// Before any connection, only Connect is usable.
					Assert.True(Get<Button>(m, "connectButton").Enabled);
					Assert.False(Get<Button>(m, "disconnectButton").Enabled);
				});
			}
		}

		[Fact]
		public void PortFileIsListedInOrderAndSelectionShowsTheEntry()
		{
			using (new Workspace()) {
				// The third publisher has the non-numeric port abc; it is still listed, in file
				// order, and shows port 1883.
				Ports(Entry("publishers", "a.example", 1883, "t/1"), Entry("publishers", "b.example", 8883, "t/2"),
					"<publishers><broker>d.example</broker><port>abc</port><topic>t/3</topic></publishers>",
					Entry("subscribers", "c.example", 1884, "s/1", "<save_filename>out.txt</save_filename>"));
				var m = Start();
				Assert.Equal(new[] { "a.example", "b.example", "d.example" }, Column(m, "listPublish", 0));
				Assert.Equal(new[] { "1883", "8883", "1883" }, Column(m, "listPublish", 1));
				Assert.Equal(new[] { "Disconnected", "Disconnected", "Disconnected" }, Column(m, "listPublish", 3));
				Assert.Equal(new[] { "c.example" }, Column(m, "listSubscribe", 0));
				Do(() => {
					// Message is set on the data for entry 1, so the text box can only get it from
					// the selected entry.
					Get<MqttPortFile>(m, "MqttPorts").Publishers[1].Message = "earlier\r\n";
					Get<ListView>(m, "listPublish").SelectedItems.Clear();
					Get<ListView>(m, "listPublish").Items[1].Selected = true;
					Assert.Equal("b.example", Get<TextBox>(m, "activePubBroker").Text);
					Assert.Equal("8883", Get<TextBox>(m, "activePubPort").Text);
					Assert.Equal("t/2", Get<TextBox>(m, "activePubTopic").Text);
					Assert.Equal("earlier\r\n", Get<TextBox>(m, "msgPublish").Text);
					// The subscriber fields show the only subscriber, including its save file
					// name, although only a publisher was selected.
					Assert.Equal("s/1", Get<TextBox>(m, "activeSubTopic").Text);
					Assert.Equal("out.txt", Get<TextBox>(m, "subscribeFile").Text);
					m.Close();
				});

				// A cut-off file must leave both lists empty and still let the program start.
				File.WriteAllText("mqttports.ini", "<root><publishers><broker>");
				m = Start();
				Assert.Empty(Column(m, "listPublish", 0));
				Assert.Empty(Column(m, "listSubscribe", 0));
			}
		}

		/// <summary>
		/// Runs once for the publisher side and once for the subscriber side, each with its own
		/// buttons, text box and port kind.
		/// </summary>
		[Theory]
		[InlineData("pubMsgClearButton", "pubMsgCopyButton", "msgPublish", "publishers")]
		[InlineData("subMsgClearButton", "subMsgCopyButton", "msgSubscribe", "subscribers")]
		public void ClearAsksFirstAndCopyTakesTheLog(string clear, string copy, string box, string kind)
		{
			using (new Workspace()) {
				Ports(Entry(kind, "a.example", 1883, "t"));
				var m = Start();
				var ports = Get<MqttPortFile>(m, "MqttPorts");
				var port = (kind == "publishers" ? ports.Publishers : ports.Subscribers)[0];
				// The box and the port's Message are set to the same text, so the clear can be
				// checked on both.
				Do(() => Get<TextBox>(m, box).Text = port.Message = "hello\r\n");
				Click(m, copy);
				Assert.Equal("hello\r\n", Do(() => Clipboard.GetText()));

				Click(m, clear);
				// Answering No must leave the text as it was; either of the two confirmation texts
				// is accepted.
				string asked = Answer(DialogResult.No);
				Assert.Contains(asked, new[] { Res.IDS_MSG_RESP_CLR1, Res.IDS_MSG_RESP_CLR2 });
				Assert.Equal("hello\r\n", Do(() => Get<TextBox>(m, box).Text));
				Click(m, clear);
				Answer(DialogResult.Yes);
				// Yes empties both the box and the stored Message; this is polled because the
				// clear runs after the posted click.
				Assert.True(WaitUntil(() => Do(() => Get<TextBox>(m, box).Text) == "" && port.Message == ""));
			}
		}

		[Fact]
		public void AppLogWritesTheErrorsWhenOnAndNoFileWhenOff()
		{
			foreach (var on in new[] { true, false }) {
				using (var w = new Workspace()) {
					// The broker is never started, so the port it found free has no listener and
					// the connection must fail.
					int closed = new Broker(start: false).Port;
					// bool is written as True or False, which is how log_enabled reads it back.
					File.WriteAllText("mqttmonitor.xml", "<root><log_enabled>" + on + "</log_enabled><log_folder>" + w.Dir + "</log_folder></root>");
					Ports(Entry("publishers", "127.0.0.1", closed, "t"));
					var m = Start();
					Click(m, "connectButton");
					string log = Path.Combine(w.Dir, "MqttMonitor.log");
					if (on) {
						Assert.True(WaitUntil(() => File.Exists(log) && File.ReadAllText(log).Contains("ERROR ; Not connect broker (127.0.0.1 : " + closed + ")")));
					}
					else {
						// A fixed wait gives the failed connect time to write, so a missing file
						// means nothing was logged.
						System.Threading.Thread.Sleep(1500);
						Assert.False(File.Exists(log));
					}
					// In both cases the entry stays Disconnected.
					Assert.Equal(new[] { "Disconnected" }, Column(m, "listPublish", 3));
				}
			}
		}

		[Fact]
		public void ExitClosesTheWindowAndDisconnectsEveryClient()
		{
			using (new Workspace())
			using (var b = new Broker()) {
				Ports(Entry("publishers", "127.0.0.1", b.Port, "p"), Entry("subscribers", "127.0.0.1", b.Port, "s"));
				var m = Start();
				Connect(m);
				// The client lists are taken before Exit, so they can still be checked after the
				// window is closed.
				var clients = Get<System.Collections.Generic.List<MqttClientPort>>(Get<MqttPublish>(m, "Publishers"), "ClientList")
					.Concat(Get<System.Collections.Generic.List<MqttClientPort>>(Get<MqttSubscribe>(m, "Subscribers"), "ClientList")).ToList();
				Do(() => Get<ToolStripMenuItem>(m, "menuAppExit").PerformClick());
				Assert.True(Do(() => m.IsDisposed || !m.Visible));
				// Every publisher and subscriber client must end up disconnected, not just the
				// window closed.
				Assert.True(WaitUntil(() => clients.All(c => !c.IsConnect)));
			}
		}
	}
}
