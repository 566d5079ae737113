/*
 * Saves and restores the publisher and subscriber port settings as XML in "mqttports.ini", a
 * relative path resolved against the current working directory. LoadFile parses the document and
 * rebuilds both lists from the repeated "publishers" and "subscribers" elements under "root".
 * SaveFile writes the same structure back from the current lists. Subscriber entries also carry
 * the save-file options, which publisher entries lack. Exceptions in loading or saving are logged
 * and swallowed, so callers never see a failure.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace MqttMonitor
{
    /// <summary>
    /// MQTTポートファイル
    /// </summary>
    public class MqttPortFile
    {
        /// <summary>
        /// ファイル名
        /// </summary>
        string FileName = "mqttports.ini";

        /// <summary>
        /// パブリッシャーリスト
        /// </summary>
        public List<MqttPort> Publishers = new List<MqttPort>();

        /// <summary>
        /// サブスクライバーリスト
        /// </summary>
        public List<MqttPort> Subscribers = new List<MqttPort>();

        /// <summary>
        /// Both lists start empty until LoadFile fills them.
        /// </summary>
        public MqttPortFile()
        {
        }

        /// <summary>
        /// INIファイルの読み込み
        /// </summary>
        public void LoadFile()
        {
            try
            {
                XmlDocument doc = new XmlDocument();

                // A missing or malformed file throws here, before either list is cleared, so the
                // lists keep their previous contents.
                doc.Load(FileName);

                // Publishers are read first; if that throws, the subscriber list is not reloaded.
                LoadPublisherList(doc);
                LoadSubscriberList(doc);
            }
            catch (Exception e)
            {
                AppLog.Message(e.ToString());
            }
        }

        /// <summary>
        /// パブリッシャーリストの読み込み
        /// </summary>
        /// <param name="doc"></param>
        private void LoadPublisherList(XmlDocument doc)
        {
            // Clearing first makes a load replace the list rather than append to it.
            Publishers.Clear();

            // Each "publishers" element under "root" becomes one port. The third arguments here
            // match Clear's defaults: port 1883, QoS 0 and empty strings.
            foreach (XmlNode node in doc.SelectNodes("root/publishers"))
            {
                MqttPort port = new MqttPort();

                port.Broker = XmlHelper.LoadText(node, "broker", "");
                port.PortNum = XmlHelper.LoadInt(node, "port", 1883);
                port.Topic = XmlHelper.LoadText(node, "topic", "");
                port.QoS = XmlHelper.LoadInt(node, "qos", 0);
                port.UserName = XmlHelper.LoadText(node, "username", "");
                port.Password = XmlHelper.LoadText(node, "password", "");
                port.CACert = XmlHelper.LoadText(node, "ca_cert", "");
                port.CLCert = XmlHelper.LoadText(node, "cl_cert", "");

                Publishers.Add(port);
            }
        }

        /// <summary>
        /// サブスクライバーリストの読み込み
        /// </summary>
        /// <param name="doc"></param>
        private void LoadSubscriberList(XmlDocument doc)
        {
            Subscribers.Clear();

            // Same layout as publishers, with three extra save-option values read per element.
            foreach (XmlNode node in doc.SelectNodes("root/subscribers"))
            {
                MqttPort port = new MqttPort();

                port.Broker = XmlHelper.LoadText(node, "broker", "");
                port.PortNum = XmlHelper.LoadInt(node, "port", 1883);
                port.Topic = XmlHelper.LoadText(node, "topic", "");
                port.QoS = XmlHelper.LoadInt(node, "qos", 0);
                port.UserName = XmlHelper.LoadText(node, "username", "");
                port.Password = XmlHelper.LoadText(node, "password", "");
                port.CACert = XmlHelper.LoadText(node, "ca_cert", "");
                port.CLCert = XmlHelper.LoadText(node, "cl_cert", "");
                // Only subscribers carry file options, so publisher ports keep Clear's defaults
                // for them.
                port.SaveFileName = XmlHelper.LoadText(node, "save_filename", "");
                port.AddTimestamp = XmlHelper.LoadBool(node, "add_timestamp", false);
                port.AppendMode = XmlHelper.LoadBool(node, "append_mode", false);

                Subscribers.Add(port);
            }
        }

        /// <summary>
        /// 全ポートを閉じる
        /// </summary>
        public void Close()
        {
            // Closing a port only releases its subscriber save file.
            foreach (MqttPort port in Publishers)
            {
                port.Close();
            }

            foreach (MqttPort port in Subscribers)
            {
                port.Close();
            }
        }

        /// <summary>
        /// ファイルの保存
        /// </summary>
        public void SaveFile()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // A fresh document is built on every save, so the file always mirrors the current
                // lists exactly; entries removed from a list vanish from the file.
                XmlElement parent = doc.CreateElement("root");

                doc.AppendChild(parent);

                SavePublisherList(doc, parent);
                SaveSubscriberList(doc, parent);

                // Save overwrites any existing file; on an exception the error is only logged.
                doc.Save(FileName);
            }
            catch(Exception e)
            {
                AppLog.Message(e.ToString());
            }
        }

        /// <summary>
        /// パブリッシャーリストの保存
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        private void SavePublisherList(XmlDocument doc, XmlNode parent)
        {
            foreach (MqttPort port in Publishers)
            {
                // The element name must stay "publishers" to be found again by LoadPublisherList's
                // path.
                XmlElement child = doc.CreateElement("publishers");

                parent.AppendChild(child);

                XmlHelper.SaveText(doc, child, "broker", port.Broker);
                XmlHelper.SaveInt(doc, child, "port", port.PortNum);
                XmlHelper.SaveText(doc, child, "topic", port.Topic);
                XmlHelper.SaveInt(doc, child, "qos", port.QoS);
                XmlHelper.SaveText(doc, child, "username", port.UserName);
                XmlHelper.SaveText(doc, child, "password", port.Password);
                XmlHelper.SaveText(doc, child, "ca_cert", port.CACert);
                XmlHelper.SaveText(doc, child, "cl_cert", port.CLCert);
            }
        }

        /// <summary>
        /// サブスクライバーリストの保存
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        private void SaveSubscriberList(XmlDocument doc, XmlNode parent)
        {
            foreach (MqttPort port in Subscribers)
            {
                // This element name must match the "root/subscribers" path that LoadSubscriberList
                // selects.
                XmlElement child = doc.CreateElement("subscribers");

                parent.AppendChild(child);

                XmlHelper.SaveText(doc, child, "broker", port.Broker);
                XmlHelper.SaveInt(doc, child, "port", port.PortNum);
                XmlHelper.SaveText(doc, child, "topic", port.Topic);
                XmlHelper.SaveInt(doc, child, "qos", port.QoS);
                XmlHelper.SaveText(doc, child, "username", port.UserName);
                XmlHelper.SaveText(doc, child, "password", port.Password);
                XmlHelper.SaveText(doc, child, "ca_cert", port.CACert);
                XmlHelper.SaveText(doc, child, "cl_cert", port.CLCert);
                // These three values are written only for subscribers, mirroring what
                // LoadSubscriberList reads.
                XmlHelper.SaveText(doc, child, "save_filename", port.SaveFileName);
                XmlHelper.SaveBool(doc, child, "add_timestamp", port.AddTimestamp);
                XmlHelper.SaveBool(doc, child, "append_mode", port.AppendMode);
            }
        }
    }
}
