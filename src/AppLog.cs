using System;
using System.IO;

namespace MqttMonitor
{
	/// <summary>
	/// Application log. Messages come from the UI and from the MQTT worker threads, so every
	/// write is made under one lock.
	/// </summary>
	public static class AppLog
	{
		private static readonly object logLock = new object();
		private static String logFile = null;

		/// <summary>
		/// Disabled, no file is written; enabled, messages are appended to MqttMonitor.log in
		/// the folder (the current folder when it is empty).
		/// </summary>
		public static void Open(bool enabled, String folder)
		{
			lock (logLock) {
				logFile = enabled ? Path.Combine(folder ?? "", "MqttMonitor.log") : null;
			}
		}

		public static void Message(String msg)
		{
			lock (logLock) {
				if (logFile == null) {
					return;
				}
				try {
					File.AppendAllText(logFile, msg);
				}
				catch (Exception) {
				}
			}
		}
	}
}
