using System;
using System.Globalization;
using System.Xml;
using Microsoft.Win32;

namespace MqttMonitor
{
	/// <summary>
	/// Application settings in mqttmonitor.xml (current folder). The licence data (user name, key,
	/// trial start) is kept in the registry too, so a deleted file does not restart the trial.
	/// </summary>
	public class AppSettingFile
	{
		private const String FileName = "mqttmonitor.xml";
		private const String RegKey = @"Software\MqttMonitor";
		private const String DateFormat = "yyyy/MM/dd";
		private const int TrialDays = 30;

		private bool logEnabled;
		private String logFolder;
		private String language;
		private String userName;
		private String licenceKey;
		private String trialStart;
		private bool existConfig;

		/// <summary>
		/// Set by LoadFile: 0 the registry holds no licence data, 1 registry and file agree,
		/// 2 the registry's data was taken (the file has none or other).
		/// </summary>
		public int RegstMode { get; set; }

		public void LoadFile()
		{
			logEnabled = false;
			logFolder = language = userName = licenceKey = trialStart = "";
			existConfig = false;
			try {
				XmlDocument doc = new XmlDocument();
				doc.Load(FileName);
				XmlNode root = doc.SelectSingleNode("root");
				logEnabled = XmlHelper.LoadBool(root, "log_enabled", false);
				logFolder = XmlHelper.LoadText(root, "log_folder", "");
				language = XmlHelper.LoadText(root, "language", "");
				userName = XmlHelper.LoadText(root, "user_name", "");
				licenceKey = XmlHelper.LoadText(root, "licence_key", "");
				trialStart = XmlHelper.LoadText(root, "trial_start", "");
				existConfig = true;
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
			}
			LoadRegistry();
		}

		private void LoadRegistry()
		{
			RegstMode = 0;
			try {
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegKey)) {
					if (key == null) {
						return;
					}
					String user = key.GetValue("user_name", "").ToString();
					String lic = key.GetValue("licence_key", "").ToString();
					String start = key.GetValue("trial_start", "").ToString();
					if ((user == "") && (lic == "") && (start == "")) {
						return;
					}
					if ((user == userName) && (lic == licenceKey) && (start == trialStart)) {
						RegstMode = 1;
					}
					else {
						userName = user;
						licenceKey = lic;
						trialStart = start;
						RegstMode = 2;
					}
				}
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
			}
		}

		public void SaveFile()
		{
			try {
				XmlDocument doc = new XmlDocument();
				XmlElement root = doc.CreateElement("root");
				doc.AppendChild(root);
				XmlHelper.SaveBool(doc, root, "log_enabled", logEnabled);
				XmlHelper.SaveText(doc, root, "log_folder", logFolder);
				XmlHelper.SaveText(doc, root, "language", language);
				XmlHelper.SaveText(doc, root, "user_name", userName);
				XmlHelper.SaveText(doc, root, "licence_key", licenceKey);
				XmlHelper.SaveText(doc, root, "trial_start", trialStart);
				doc.Save(FileName);
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
			}
		}

		public void SaveLicenceToRegistory()
		{
			try {
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegKey)) {
					key.SetValue("user_name", userName);
					key.SetValue("licence_key", licenceKey);
					key.SetValue("trial_start", trialStart);
				}
			}
			catch (Exception e) {
				AppLog.Message(e.ToString());
			}
		}

		public bool GetLogEnabled()
		{
			return logEnabled;
		}

		public String GetLogSaveFolder()
		{
			return logFolder;
		}

		public String GetLanguage()
		{
			return language;
		}

		public void SetLogEnabled(bool enabled)
		{
			logEnabled = enabled;
		}

		public void SetLogSaveFolder(String folder)
		{
			logFolder = folder ?? "";
		}

		public void SetLanguage(String lang)
		{
			language = lang ?? "";
		}

		public void SetLicence(String user, String key)
		{
			userName = user ?? "";
			licenceKey = key ?? "";
		}

		public bool IsExistConfig()
		{
			return existConfig;
		}

		public bool IsLicence()
		{
			return LicenceKey.IsValid(userName, licenceKey);
		}

		/// <summary>
		/// Records today as the trial start, only when no start is known.
		/// </summary>
		public void SetTrial()
		{
			if (trialStart == "") {
				trialStart = DateTime.Today.ToString(DateFormat, CultureInfo.InvariantCulture);
			}
		}

		public bool IsTrial()
		{
			return (trialStart != "") && (GetTrialDaysLeft() > 0);
		}

		/// <summary>
		/// 30 when no trial start is known. A start that cannot be read, or lies in the future,
		/// counts as ended (0).
		/// </summary>
		public int GetTrialDaysLeft()
		{
			if (trialStart == "") {
				return TrialDays;
			}
			DateTime start;
			if (!DateTime.TryParseExact(trialStart, DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out start)) {
				return 0;
			}
			int days = (DateTime.Today - start).Days;
			return (days < 0) ? 0 : TrialDays - days;
		}
	}
}
