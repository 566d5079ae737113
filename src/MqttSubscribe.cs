/*
 * Groups subscriber ports into one client per broker and port-number pair, with the broker
 * compared case-insensitively. Each client collects the topics of its ports together with a
 * matching QoS list. Ports with the same broker, port and topic collapse into a single
 * subscription. Connect builds or extends the clients, then starts and connects all of them;
 * Disconnect disconnects and terminates each but keeps the list. A client's credentials and
 * certificates come from the first port that created it.
 */
using System.Collections.Generic;

namespace MqttMonitor
{
    /// <summary>
    /// MQTTサブスクライバー
    /// </summary>
    class MqttSubscribe
    {
        /// <summary>
        /// アプリケーション
        /// </summary>
        MqttMonitor AppMain;

        /// <summary>
        /// クライアントリスト
        /// </summary>
        List<MqttClientPort> ClientList = new List<MqttClientPort>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="app"></param>
        public MqttSubscribe(MqttMonitor app)
        {
            AppMain = app;
        }

        /// <summary>
        /// 接続する
        /// </summary>
        public void Connect(List<MqttPort> port_list)
        {
            foreach (MqttPort port in port_list)
            {
                // A port is added only when no client for its broker and port already subscribes
                // to the same topic, compared case-sensitively as MQTT topics are.
                if (GetClient(port.Broker, port.PortNum, port.Topic) == null)
                {
                    AddClient(port);
                }
            }

            // The list is never cleared, so clients from earlier Connect calls are started and
            // connected again too.
            foreach (MqttClientPort port in ClientList)
            {
                port.Start();
                port.Connect();
            }
        }

        /// <summary>
        /// 切断する
        /// </summary>
        public void Disconnect()
        {
            foreach (MqttClientPort port in ClientList)
            {
                port.Disconnect();
                port.Terminate();
            }
        }

        /// <summary>
        /// クライアントを取得する
        /// </summary>
        /// <param name="broker"></param>
        /// <param name="port_num"></param>
        /// <param name="topic"></param>
        /// <returns></returns>
        private MqttClientPort GetClient(string broker, int port_num, string topic)
        {
            foreach (MqttClientPort port in ClientList)
            {
                if (string.Compare(port.Broker, broker, true) == 0 && port.PortNum == port_num)
                {
                    // A null topic matches on broker and port alone; AddClient uses this to find a
                    // client it can extend.
                    if (topic == null)
                    {
                        return port;
                    }

                    foreach (string name in port.Topic)
                    {
                        if (string.Compare(name, topic, false) == 0)
                        {
                            return port;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// クライアントリストにポートを追加する
        /// </summary>
        /// <param name="port"></param>
        private void AddClient(MqttPort port)
        {
            // Example: ports ("b", 1883, "a/1", QoS 0) and ("B", 1883, "a/2", QoS 1) produce one
            // client with Topic ["a/1", "a/2"] and QoS [0, 1]; the second port's credentials are
            // ignored.
            MqttClientPort client = GetClient(port.Broker, port.PortNum, null);

            if (client != null)
            {
                // Topic and QoS are always appended together, so index i in both lists describes
                // the same subscription.
                client.Topic.Add(port.Topic);
                client.QoS.Add(port.QoS);
            }
            else
            {
                client = new MqttClientPort(AppMain, false);

                client.Broker = port.Broker;
                client.PortNum = port.PortNum;
                client.UserName = port.UserName;
                client.Password = port.Password;
                client.CACert = port.CACert;
                client.CLCert = port.CLCert;
                client.Topic.Add(port.Topic);
                client.QoS.Add(port.QoS);

                ClientList.Add(client);
            }
        }
    }
}
