/*
 * Tests the trial period, user registration, settings, language choice and About dialog. The trial
 * start date is kept in two places: mqttmonitor.xml in the current folder, and the trial_start
 * value under Software\MqttMonitor in the current user's registry, written as yyyy/MM/dd.
 * Workspace deletes that registry key before each test. TrialStartedDaysAgo rewrites the key to
 * move the start date back. TrialText starts the program the way Start does, but it also returns
 * the trial label's text. Settings and language are checked after a restart, since Main.AppConfig
 * holds what was loaded.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using static MqttMonitor.Tests.Ui;
using Main = global::MqttMonitor.MqttMonitor;
using Res = global::MqttMonitor.Properties.Resources;

namespace MqttMonitor.Tests
{
	public class SettingTests
	{
		/// <summary>Starts the program and returns what its trial dialog says, then closes the dialog.</summary>
		static string TrialText()
		{
			// Show is posted, not invoked, so this thread stays free to find and close the trial
			// dialog that appears during start-up.
			Main m = Do(() => new Main());
			Post(() => m.Show());
			var d = WaitForm("ExpirationDialog");
			string text = Do(() => Get<Label>(d, "labelDays").Text);
			Click(d, "closeButton");
			// Five columns in the publish list mean the main window has finished setting up once
			// the trial dialog is gone.
			Assert.True(WaitUntil(() => Do(() => Get<ListView>(m, "listPublish").Columns.Count == 5)));
			Do(() => m.Close());
			return text;
		}

		/// <summary>
		/// Writes today minus the given days in the invariant culture; for example, 10 gives a
		/// start date ten days back, so 20 of the 30 days remain.
		/// </summary>
		static void TrialStartedDaysAgo(int days)
		{
			using (var key = Registry.CurrentUser.CreateSubKey(@"Software\MqttMonitor")) {
				key.SetValue("trial_start", DateTime.Today.AddDays(-days).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture));
			}
		}

		[Fact]
		public void TrialStartsAtTheFirstCloseSurvivesTheFileAndEnds()
		{
			using (new Workspace()) {
				// The first two starts both report 30 days, and the first close writes today's
				// date into mqttmonitor.xml.
				Assert.Equal(string.Format(Res.IDS_MSG_TRIAL_DAYS, 30), TrialText());
				Assert.Contains(DateTime.Today.ToString("yyyy/MM/dd", CultureInfo.InvariantCulture), File.ReadAllText("mqttmonitor.xml"));
				Assert.Equal(string.Format(Res.IDS_MSG_TRIAL_DAYS, 30), TrialText());
				Assert.Equal(1, Main.AppConfig.RegstMode);

				TrialStartedDaysAgo(10);
				// With the file deleted, the count of 20 can only come from the registry date;
				// RegstMode then reads 2 instead of 1.
				File.Delete("mqttmonitor.xml");
				Assert.Equal(string.Format(Res.IDS_MSG_TRIAL_DAYS, 20), TrialText());
				Assert.Equal(2, Main.AppConfig.RegstMode);
				Assert.Equal(string.Format(Res.IDS_MSG_TRIAL_DAYS, 20), TrialText());

				// At 31 days the 30-day trial is over and the end text replaces the day count.
				TrialStartedDaysAgo(31);
				Assert.Equal(Res.IDS_MSG_TRIAL_END, TrialText());
			}
		}

		[Fact]
		public void RegistrationRefusesEmptyFieldsAndKeysThatFailTheCheck()
		{
			using (new Workspace()) {
				var m = Start();
				var d = Open(m, "menuUserRegist", "UserRegistDialog");
				// Both fields are still empty, which gives the empty-field message; the next click
				// uses a key that fails the check.
				Click(d, "registButton");
				Assert.Equal(Res.IDS_MSG_REGIST_EMPTY, Answer(DialogResult.OK));
				Do(() => { Get<TextBox>(d, "textUserName").Text = "someone"; Get<TextBox>(d, "textKey").Text = "ABCD-EFGH-IJKL"; });
				Click(d, "registButton");
				Assert.Equal(Res.IDS_MSG_REGIST_NG, Answer(DialogResult.OK));
				Click(d, "cancelButton");
				Assert.True(WaitUntil(() => Do(() => !d.Visible)));
				// After a failed registration the menu stays enabled and the user name is not
				// saved to mqttmonitor.xml.
				Assert.True(Do(() => Get<ToolStripMenuItem>(m, "menuUserRegist").Enabled));
				Assert.DoesNotContain("someone", File.ReadAllText("mqttmonitor.xml"));
			}
		}

		[Fact]
		public void SettingSavesTheLogAtOnceAndCancelChangesNothing()
		{
			using (var w = new Workspace()) {
				var m = Start();
				var d = Open(m, "menuSetting", "SettingDialog");
				Do(() => { Get<CheckBox>(d, "checkLog").Checked = true; Get<TextBox>(d, "textLogFolder").Text = w.Dir; });
				Click(d, "okButton");
				Assert.True(WaitUntil(() => Do(() => !d.Visible)));
				// OK turns logging on at once: the next message lands in MqttMonitor.log in the
				// chosen folder, with exactly the given text.
				AppLog.Message("now\r\n");
				Assert.Equal("now\r\n", File.ReadAllText(Path.Combine(w.Dir, "MqttMonitor.log")));

				d = Open(m, "menuSetting", "SettingDialog");
				Assert.True(Do(() => Get<CheckBox>(d, "checkLog").Checked));
				// These changes are cancelled, so after the restart the values set through OK must
				// still be in force.
				Do(() => { Get<CheckBox>(d, "checkLog").Checked = false; Get<TextBox>(d, "textLogFolder").Text = "elsewhere"; });
				Click(d, "cancelButton");
				Assert.True(WaitUntil(() => Do(() => !d.Visible)));
				Do(() => m.Close());
				// The returned window is not needed; the checks read the static AppConfig that
				// this start loaded.
				Start();
				Assert.True(Main.AppConfig.GetLogEnabled());
				Assert.Equal(w.Dir, Main.AppConfig.GetLogSaveFolder());
			}
		}

		[Fact]
		public void LanguageAppliesAtTheNextStart()
		{
			using (new Workspace()) {
				var m = Start();
				var d = Open(m, "menuLanguage", "LanguageDialog");
				Do(() => Get<RadioButton>(d, "radioJapanese").Checked = true);
				Click(d, "okButton");
				Assert.True(WaitUntil(() => Do(() => !d.Visible)));
				// The running window keeps English text; only the next start uses the chosen
				// language, for the menus, the list columns and the dialogs.
				Assert.Equal("&File", Do(() => Get<ToolStripMenuItem>(m, "menuFile").Text));
				Do(() => m.Close());
				m = Start();
				Assert.Equal("ファイル(&F)", Do(() => Get<ToolStripMenuItem>(m, "menuFile").Text));
				Assert.Equal("ブローカー", Do(() => Get<ListView>(m, "listPublish").Columns[0].Text));
				var r = Open(m, "menuUserRegist", "UserRegistDialog");
				Assert.Equal("ユーザー登録", Do(() => r.Text));
			}
		}

		[Fact]
		public void AboutShowsTheProgramNameAndVersion()
		{
			using (new Workspace()) {
				var d = Open(Start(), "menuAboutApp", "AboutDialog");
				// The name and the assembly version each only need to appear somewhere in their
				// labels.
				Assert.Contains("MqttMonitor", Do(() => Get<Label>(d, "labelName").Text));
				Assert.Contains(typeof(Main).Assembly.GetName().Version.ToString(), Do(() => Get<Label>(d, "labelVersion").Text));
			}
		}
	}
}
