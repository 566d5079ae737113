using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Main = global::MqttMonitor.MqttMonitor;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MqttMonitor.Tests
{
	/// <summary>
	/// One UI thread for every test, as the program has; tests reach the forms through it.
	/// </summary>
	static class Ui
	{
		const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		static Form host;

		static Ui()
		{
			var ready = new ManualResetEvent(false);
			Form form = null;
			var thread = new Thread(() => { form = new Form(); var h = form.Handle; ready.Set(); Application.Run(); });
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
			ready.WaitOne();
			host = form;
		}

		/// <summary>
		/// Runs on the UI thread in that thread's own culture, as the program's code does; an
		/// invoke would otherwise take the test thread's culture along.
		/// </summary>
		public static T Do<T>(Func<T> f)
		{
			using (ExecutionContext.SuppressFlow()) {
				return (T)host.Invoke(f);
			}
		}

		public static void Do(Action a) { Do(() => { a(); return 0; }); }

		public static void Post(Action a)
		{
			using (ExecutionContext.SuppressFlow()) {
				host.BeginInvoke(a);
			}
		}

		public static T Get<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, All).GetValue(o);
		}

		public static object Call(object o, string method, params object[] args)
		{
			return Do(() => o.GetType().GetMethods(All).Single(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(o, args));
		}

		public static bool WaitUntil(Func<bool> done, int ms = 10000)
		{
			var sw = Stopwatch.StartNew();
			while (!done()) {
				if (sw.ElapsedMilliseconds > ms) {
					return false;
				}
				Thread.Sleep(50);
			}
			return true;
		}

		public static Form WaitForm(string typeName)
		{
			Form form = null;
			Check(WaitUntil(() => (form = Do(() => Application.OpenForms.Cast<Form>()
				.LastOrDefault(f => f.GetType().Name == typeName && f.Visible))) != null), "no " + typeName);
			return form;
		}

		/// <summary>Opens a dialog from the main window's menu.</summary>
		public static Form Open(Main main, string menu, string dialog)
		{
			Post(() => Get<ToolStripMenuItem>(main, menu).PerformClick());
			return WaitForm(dialog);
		}

		/// <summary>Clicks a form's button without waiting, as it may open a modal window.</summary>
		public static void Click(object form, string button)
		{
			Post(() => Get<Button>(form, button).PerformClick());
		}

		/// <summary>Answers the open message box and returns its text.</summary>
		public static string Answer(DialogResult result)
		{
			Form box = WaitForm("MessageBoxForm");
			return Do(() => { box.DialogResult = result; return Get<string>(box, "msgbox_text"); });
		}

		/// <summary>Creates and shows the main window as Program does, closing the trial dialog.</summary>
		public static Main Start()
		{
			Main main = Do(() => new Main());
			Post(() => main.Show());
			Click(WaitForm("ExpirationDialog"), "closeButton");
			Check(WaitUntil(() => Do(() => main.Visible && Get<ListView>(main, "listSubscribe").Columns.Count == 5)), "not shown");
			return main;
		}

		/// <summary>Writes mqttports.ini in the current folder.</summary>
		public static void Ports(params string[] entries)
		{
			File.WriteAllText("mqttports.ini", "<root>" + string.Concat(entries) + "</root>");
		}

		public static string Entry(string kind, string broker, int port, string topic, string more = "")
		{
			return "<" + kind + "><broker>" + broker + "</broker><port>" + port + "</port><topic>" + topic + "</topic>" + more + "</" + kind + ">";
		}

		/// <summary>The texts of one column of a list of the main window.</summary>
		public static string[] Column(Main main, string list, int col)
		{
			return Do(() => Get<ListView>(main, list).Items.Cast<ListViewItem>().Select(i => i.SubItems[col].Text).ToArray());
		}

		/// <summary>Clicks Connect and waits until every entry of both lists is connected.</summary>
		public static void Connect(Main main)
		{
			Click(main, "connectButton");
			Check(WaitUntil(() => Column(main, "listPublish", 3).Concat(Column(main, "listSubscribe", 3)).All(s => s == "Connected")), "not connected");
		}

		public static void Check(bool ok, string what)
		{
			if (!ok) {
				throw new Exception(what);
			}
		}
	}

	/// <summary>A new current folder and no licence data in the registry for each test.</summary>
	class Workspace : IDisposable
	{
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "mqttmon-" + Guid.NewGuid().ToString("N"));
		readonly string oldDir = Directory.GetCurrentDirectory();

		public Workspace()
		{
			Directory.CreateDirectory(Dir);
			Directory.SetCurrentDirectory(Dir);
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\MqttMonitor", false);
			Ui.Do(() => Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US"));
		}


		public void Dispose()
		{
			Ui.Do(() => { foreach (var f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Namespace == "MqttMonitor").ToList()) f.Close(); });
			Directory.SetCurrentDirectory(oldDir);
		}
	}

	/// <summary>A mosquitto of its own on a free loopback port.</summary>
	class Broker : IDisposable
	{
		public readonly int Port;
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "broker-" + Guid.NewGuid().ToString("N"));
		Process proc;

		public Broker(string conf = "allow_anonymous true\n", bool start = true)
		{
			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			Port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			Directory.CreateDirectory(Dir);
			File.WriteAllText(Path.Combine(Dir, "m.conf"), "listener " + Port + " 127.0.0.1\nuser root\nlog_dest none\n" + conf);
			if (start) {
				Start();
			}
		}

		public void Start()
		{
			proc = Run("mosquitto", "-c m.conf");
			Ui.Check(Ui.WaitUntil(() => { try { new TcpClient("127.0.0.1", Port).Close(); return true; } catch (SocketException) { return false; } }), "no broker");
		}

		public Process Run(string cmd, string args)
		{
			return Process.Start(new ProcessStartInfo(cmd, args) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = Dir });
		}

		/// <summary>Starts mosquitto_sub for one message; read it with Output.</summary>
		public Process Sub(string topic)
		{
			var p = Run("mosquitto_sub", "-h 127.0.0.1 -p " + Port + " -t " + topic + " -C 1 -W 10");
			Thread.Sleep(1000);
			return p;
		}

		public static string Output(Process p)
		{
			string s = p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			return s.TrimEnd('\n');
		}

		public void Pub(string topic, string msg)
		{
			Run("mosquitto_pub", "-h 127.0.0.1 -p " + Port + " -t " + topic + " -q 2 -m \"" + msg + "\"").WaitForExit();
		}

		public void Dispose()
		{
			if (proc != null && !proc.HasExited) {
				proc.Kill();
				proc.WaitForExit();
			}
		}
	}
}
