using System;
using System.Xml;

namespace MqttMonitor
{
	/// <summary>
	/// Reads and writes the child elements of the XML files (mqttports.ini and the settings file).
	/// A missing or unreadable element gives the default.
	/// </summary>
	public static class XmlHelper
	{
		public static String LoadText(XmlNode node, String name, String def)
		{
			XmlNode child = node.SelectSingleNode(name);
			return (child != null) ? child.InnerText : def;
		}

		public static int LoadInt(XmlNode node, String name, int def)
		{
			int value;
			return int.TryParse(LoadText(node, name, null), out value) ? value : def;
		}

		public static bool LoadBool(XmlNode node, String name, bool def)
		{
			bool value;
			return bool.TryParse(LoadText(node, name, null), out value) ? value : def;
		}

		public static void SaveText(XmlDocument doc, XmlNode parent, String name, String value)
		{
			XmlElement child = doc.CreateElement(name);
			if (!String.IsNullOrEmpty(value)) {
				child.InnerText = value;
			}
			parent.AppendChild(child);
		}

		public static void SaveInt(XmlDocument doc, XmlNode parent, String name, int value)
		{
			SaveText(doc, parent, name, value.ToString());
		}

		public static void SaveBool(XmlDocument doc, XmlNode parent, String name, bool value)
		{
			SaveText(doc, parent, name, value.ToString());
		}
	}
}
