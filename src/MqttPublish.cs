/*
 * Groups publisher ports so that one client exists per broker and port-number pair, with the
 * broker name compared case-insensitively; ports on the same pair share that client. Connect
 * creates any missing clients, then starts and connects every client in the list. Send finds the
 * client for a port's broker and number and publishes to that port's topic and QoS only while the
 * client reports a connection. Disconnect disconnects and terminates each client but keeps the
 * list.
 */
using System.Collections.Generic;

namespace MqttMonitor
{
    /// <summary>
    /// MQTTパブリッシャー
    /// </summary>
    class MqttPublish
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
        public MqttPublish(MqttMonitor app)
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
                // A later port on the same broker and port reuses the first port's client, so its
                // own credentials and certificates are not applied.
                if (GetClient(port.Broker, port.PortNum) == null)
                {
                    AddClient(port);
                }
            }

            // ClientList is never cleared, so clients from earlier Connect calls are started and
            // connected again as well.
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
        /// メッセージを送信する
        /// </summary>
        /// <param name="port"></param>
        /// <param name="msg"></param>
        public void Send(MqttPort port, string msg)
        {
            MqttClientPort client = GetClient(port.Broker, port.PortNum);

            if (client != null)
            {
                // With no matching client (for example before Connect) or no connection, the
                // message is dropped without any log entry.
                if (client.IsConnect)
                {
                    client.Publish(port.Topic, port.QoS, msg);
                }
            }
        }

        /// <summary>
        /// クライアントを取得する
        /// </summary>
        /// <param name="broker"></param>
        /// <param name="port_num"></param>
        /// <returns></returns>
        private MqttClientPort GetClient(string broker, int port_num)
        {
            foreach (MqttClientPort port in ClientList)
            {
                // Broker names match ignoring case, so "Host" and "host" share a client; port
                // numbers must be equal.
                if (string.Compare(port.Broker, broker, true) == 0 && port.PortNum == port_num)
                {
                    return port;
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
            // This class passes true here, where MqttSubscribe passes false.
            MqttClientPort client = new MqttClientPort(AppMain, true);

            client.Broker = port.Broker;
            client.PortNum = port.PortNum;
            client.UserName = port.UserName;
            client.Password = port.Password;
            client.CACert = port.CACert;
            client.CLCert = port.CLCert;

            ClientList.Add(client);
        }
    }
}
