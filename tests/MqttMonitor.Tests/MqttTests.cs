/*
 * Drives the monitor against a local mosquitto broker: all but one test write port entries with
 * Ports and Entry, start the main form, press its buttons and wait for the result in the list
 * columns, text boxes, log and save files, or in a mosquitto client on the broker side. Column 3
 * of both lists holds the connection state and column 4 the last message.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;
using static MqttMonitor.Tests.Ui;
using Main = global::MqttMonitor.MqttMonitor;

namespace MqttMonitor.Tests
{
	public class MqttTests
	{
		/// <summary>
		/// The four entries share one broker and port. After two connect and disconnect rounds the
		/// publishers still share one client, and the subscribers share one client holding both
		/// topics, so reconnecting adds no clients.
		/// </summary>
		[Fact]
		public void ConnectAndDisconnectEveryEntryAndConnectAgain()
		{
			using (new Workspace())
			using (var b = new Broker()) {
				Ports(Entry("publishers", "127.0.0.1", b.Port, "p/1"), Entry("publishers", "127.0.0.1", b.Port, "p/2"),
					Entry("subscribers", "127.0.0.1", b.Port, "s/1"), Entry("subscribers", "127.0.0.1", b.Port, "s/2"));
				var m = Start();
				for (int i = 0; i < 2; i++) {
					Connect(m);
					Click(m, "disconnectButton");
					Assert.True(WaitUntil(() => Column(m, "listPublish", 3).Concat(Column(m, "listSubscribe", 3)).All(s => s == "Disconnected")));
				}
				Assert.Single(Get<System.Collections.Generic.List<MqttClientPort>>(Get<MqttPublish>(m, "Publishers"), "ClientList"));
				var subs = Get<System.Collections.Generic.List<MqttClientPort>>(Get<MqttSubscribe>(m, "Subscribers"), "ClientList");
				Assert.Equal(new[] { "s/1", "s/2" }, subs.Single().Topic);
			}
		}

		[Fact]
		public void SendPublishesTheTypedTextAtTheEntrysQoS()
		{
			using (var w = new Workspace())
			using (var b = new Broker()) {
				// Logging is turned on so that the last check can look for errors in
				// MqttMonitor.log.
				File.WriteAllText("mqttmonitor.xml", "<root><log_enabled>True</log_enabled><log_folder>" + w.Dir + "</log_folder></root>");
				Ports(Entry("publishers", "127.0.0.1", b.Port, "p/out", "<qos>2</qos>"));
				var m = Start();
				Connect(m);
				// Started before sending: -C 1 exits after one message, -W 10 gives up after 10 s,
				// and -F %q:%p prints the QoS and the payload, so "2:hello" proves that the
				// entry's QoS 2 was used.
				var sub = b.Run("mosquitto_sub", "-h 127.0.0.1 -p " + b.Port + " -t p/out -q 2 -C 1 -W 10 -F %q:%p");
				System.Threading.Thread.Sleep(1000);
				// An empty text is sent first. mosquitto_sub keeps only the first message it gets
				// and msgPublish ends up holding only "hello", so the empty send must publish and
				// show nothing.
				Do(() => Get<TextBox>(m, "sendMessage").Text = "");
				Click(m, "pubSendButton");
				Do(() => Get<TextBox>(m, "sendMessage").Text = "hello");
				Click(m, "pubSendButton");
				Assert.Equal("2:hello", Broker.Output(sub));
				Assert.True(WaitUntil(() => Do(() => Get<TextBox>(m, "msgPublish").Text) == "hello\r\n"));
				Assert.Equal(new[] { "hello" }, Column(m, "listPublish", 4));
				Assert.DoesNotContain("ERROR", File.ReadAllText("MqttMonitor.log"));
			}
		}

		[Fact]
		public void PublishWithoutABrokerIsLoggedAndConnectsAgain()
		{
			using (var w = new Workspace())
			using (var b = new Broker("", false)) {
				AppLog.Open(true, w.Dir);
				var client = new MqttClientPort(null, true) { Broker = "127.0.0.1", PortNum = b.Port };
				client.Start();
				client.Publish("p", 0, "lost");
				Assert.True(WaitUntil(() => File.Exists("MqttMonitor.log") && File.ReadAllText("MqttMonitor.log").Contains("Not connect broker")));
				client.Terminate();
				// The failed publish must be the first thing logged, ahead of the connect failure
				// that the wait above looked for.
				Assert.StartsWith("ERROR ; Not publish broker (127.0.0.1 : " + b.Port + ")", File.ReadAllText("MqttMonitor.log"));
				AppLog.Open(false, null);
			}
		}

		[Fact]
		public void IdleConnectionStaysUpPastTheKeepAlive()
		{
			using (new Workspace())
			using (var b = new Broker()) {
				Ports(Entry("publishers", "127.0.0.1", b.Port, "p/idle"));
				var m = Start();
				Connect(m);
				// The connection idles 25 s before the send; if it was lost, mosquitto_sub would
				// not get the text.
				System.Threading.Thread.Sleep(25000);
				var sub = b.Sub("p/idle");
				Do(() => Get<TextBox>(m, "sendMessage").Text = "still here");
				Click(m, "pubSendButton");
				Assert.Equal("still here", Broker.Output(sub));
			}
		}

		[Fact]
		public void MessageHistoryDropsTheOldestTextPast30000Chars()
		{
			// The 30007 chars are 10005 a's, a line break and 20000 b's. The whole first line
			// goes, leaving the text from its line break on, and "new\r\n" is added. In the second
			// case, 30001 c's with no line break lose exactly the first 10000, leaving 20001.
			var port = new MqttPort();
			port.Message = new string('a', 10005) + "\r\n" + new string('b', 20000);
			port.SetMessage("new", false);
			Assert.Equal("\r\n" + new string('b', 20000) + "new\r\n", port.Message);
			port.Message = new string('c', 30001);
			port.SetMessage("new", false);
			Assert.Equal(new string('c', 20001) + "new\r\n", port.Message);
			Assert.Equal("new", port.LastMessage);
		}

		[Fact]
		public void ReceivedMessagesAreShownAndSavedAsTheEntrySays()
		{
			using (var w = new Workspace())
			using (var b = new Broker()) {
				// Both files start with "old" so the checks can tell overwriting from appending.
				File.WriteAllText("new.txt", "old\r\n");
				File.WriteAllText("append.txt", "old\r\n");
				Ports(Entry("subscribers", "127.0.0.1", b.Port, "s/new", "<qos>2</qos><save_filename>new.txt</save_filename><add_timestamp>True</add_timestamp>"),
					Entry("subscribers", "127.0.0.1", b.Port, "s/append", "<save_filename>append.txt</save_filename><append_mode>True</append_mode>"));
				var m = Start();
				Connect(m);
				System.Threading.Thread.Sleep(1000);
				b.Pub("s/new", "first");
				b.Pub("s/append", "second");
				Assert.True(WaitUntil(() => Column(m, "listSubscribe", 4).SequenceEqual(new[] { "first", "second" })));
				Assert.Equal("first\r\n", Do(() => Get<TextBox>(m, "msgSubscribe").Text));
				Click(m, "disconnectButton");
				Assert.True(WaitUntil(() => Column(m, "listSubscribe", 3).All(s => s == "Disconnected")));
				// add_timestamp adds a [yyyy/MM/dd HH:mm:ss.fff] prefix, and without append_mode
				// the old text is replaced.
				Assert.Matches(@"^\[\d{4}/\d\d/\d\d \d\d:\d\d:\d\d\.\d{3}\] first\r\n$", File.ReadAllText("new.txt"));
				Assert.Equal("old\r\nsecond\r\n", File.ReadAllText("append.txt"));
			}
		}

		[Fact]
		public void DroppedFilePublishesItsFirst1024Bytes()
		{
			using (var w = new Workspace())
			using (var b = new Broker()) {
				Ports(Entry("publishers", "127.0.0.1", b.Port, "p/drop", "<qos>1</qos>"));
				var m = Start();
				Connect(m);
				string file = Path.Combine(w.Dir, "drop.txt");
				// The file holds 1028 bytes; only the first 1024 x's may be published, and "rest"
				// is cut off.
				File.WriteAllText(file, new string('x', 1024) + "rest");
				var data = new DataObject(DataFormats.FileDrop, new[] { file });
				var enter = new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None);
				// Entering with a FileDrop list must set the effect to Copy.
				Call(m, "OnDragEnter", m, enter);
				Assert.Equal(DragDropEffects.Copy, enter.Effect);
				var sub = b.Sub("p/drop");
				Call(m, "OnDragDrop", m, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
				Assert.Equal(new string('x', 1024), Broker.Output(sub));
			}
		}

		[Fact]
		public void PasswordsAndCertificatesAreCheckedBothWays()
		{
			using (var w = new Workspace())
			using (var b = new Broker("allow_anonymous false\npassword_file pw\n", false)) {
				// The password file is made before Start because the broker's config names it.
				b.Run("mosquitto_passwd", "-b -c pw user secret").WaitForExit();
				b.Start();
				File.WriteAllText("mqttmonitor.xml", "<root><log_enabled>True</log_enabled><log_folder>" + w.Dir + "</log_folder></root>");
				Ports(Entry("publishers", "127.0.0.1", b.Port, "p", "<username>user</username><password>secret</password>"),
					Entry("subscribers", "127.0.0.1", b.Port, "s", "<username>user</username><password>wrong</password>"));
				var m = Start();
				Click(m, "connectButton");
				// The publisher with the right password connects; the subscriber's wrong password
				// is logged, and that entry stays disconnected.
				Assert.True(WaitUntil(() => Column(m, "listPublish", 3)[0] == "Connected"));
				Assert.True(WaitUntil(() => File.Exists("MqttMonitor.log") && File.ReadAllText("MqttMonitor.log").Contains("Not connect broker")));
				Assert.Equal(new[] { "Disconnected" }, Column(m, "listSubscribe", 3));
			}
			using (var w = new Workspace())
			using (var b = new Broker("allow_anonymous true\ncafile ca.crt\ncertfile server.crt\nkeyfile server.key\nrequire_certificate true\n", false)) {
				// Makes two self-signed CAs, ca and other, plus a server and a client certificate
				// for localhost signed by ca, and puts the client key and certificate in a PKCS#12
				// file with an empty password.
				var sh = b.Run("bash", "-c \"exec 2>/dev/null; " + string.Join(" && ", new[] {
					"for c in ca other; do openssl req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=$c -keyout $c.key -out $c.crt; done",
					"for c in server client; do openssl req -newkey rsa:2048 -nodes -subj /CN=localhost -keyout $c.key -out $c.csr",
					"openssl x509 -req -in $c.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 2 -extfile /dev/stdin -out $c.crt <<< subjectAltName=DNS:localhost; done",
					"openssl pkcs12 -export -legacy -passout pass: -inkey client.key -in client.crt -out client.pfx" }) + "\"");
				sh.WaitForExit();
				b.Start();
				// {0} picks the CA each entry trusts. The subscriber trusts ca, which signed the
				// server certificate, and connects; the publisher trusts other and must stay
				// disconnected. Both send client.pfx, which the broker requires.
				string certs = "<ca_cert>" + b.Dir + "/{0}.crt</ca_cert><cl_cert>" + b.Dir + "/client.pfx</cl_cert>";
				Ports(Entry("subscribers", "localhost", b.Port, "s", string.Format(certs, "ca")),
					Entry("publishers", "localhost", b.Port, "p", string.Format(certs, "other")));
				var m = Start();
				Click(m, "connectButton");
				Assert.True(WaitUntil(() => Column(m, "listSubscribe", 3)[0] == "Connected"));
				Assert.Equal(new[] { "Disconnected" }, Column(m, "listPublish", 3));
			}
		}
	}
}
