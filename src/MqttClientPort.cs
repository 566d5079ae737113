/*
 * Runs one MQTTnet client, either as a publisher or as a subscriber, with every broker operation
 * carried out by a single background worker. Connect, Disconnect, Publish and Terminate only put
 * an MqttMsg on a queue under a mutex and release a semaphore. The loop started by Start takes
 * each request off the queue in order and runs the matching do-method. Library events set
 * IsConnect, subscribe to the Topic/QoS lists for a subscriber, and pass connection changes,
 * publishes and received messages to the MqttMonitor instance. Requests queued before Start stay
 * queued until it runs, and Start also creates the client that the handlers and do-methods use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using MQTTnet;
using MQTTnet.Client;
using MQTTnet.Client.Connecting;
using MQTTnet.Client.Disconnecting;
using MQTTnet.Client.Options;
using MQTTnet.Client.Subscribing;
using MQTTnet.Client.Publishing;
using MQTTnet.Protocol;
using MQTTnet.Formatter;

namespace MqttMonitor
{
    /// <summary>
    /// MQTTクライアント、ポートクラス
    /// </summary>
    class MqttClientPort
    {
        // アプリメインクラス
        private MqttMonitor AppMain = null;

        // 接続クライアント
        private IMqttClient Client = null;

        // 接続クライアントID
        private string ClientId;

        /// <summary>
        /// Broker and PortNum are read each time doConnect builds its options and are included in
        /// every log line and GUI notification, so a change takes effect on the next connect.
        /// </summary>
        public string Broker { get; set; }
        public int  PortNum { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// CACert and CLCert are certificate file paths passed to the X509 constructors. TLS is
        /// configured only when both are non-empty; with just one set, the connection is plain TCP.
        /// </summary>
        public string CACert { get; set; }
        public string CLCert { get; set; }

        /// <summary>
        /// Set to true by OnConnected and to false by OnDisconnected, both on library event
        /// threads. The worker reads it after a publish request to decide whether to connect again.
        /// </summary>
        public bool IsConnect { get; set; }

        // Task終了トークン
        CancellationToken cancellationToken;

        // トピックとQoSリスト
        public List<string> Topic = new List<string>();
        /// <summary>
        /// QoS[i] is the level for Topic[i] when subscribing, so this list needs at least as many
        /// entries as Topic; values outside 0–2 fall back to QoS 0.
        /// </summary>
        public List<int> QoS = new List<int>();

        // 配信可否（Publishの場合はtrue、Sunscribeの場合はfalse）
        private bool IsPublish = true;

        // 送信キュー
        private Semaphore msgEvent = new Semaphore(0, 1);
        /// <summary>
        /// msgQueue is only touched while msgMutex is held. The semaphore, which has a maximum
        /// count of one, wakes the worker when it is asleep on an empty queue.
        /// </summary>
        private Queue<MqttMsg> msgQueue = new Queue<MqttMsg>();
        private Mutex msgMutex = new Mutex();

        /// <summary>
        /// is_pub selects publishing or subscribing behaviour; the other settings start empty and
        /// the port defaults to 1883 until the caller sets them before Connect.
        /// </summary>
        public MqttClientPort(MqttMonitor app, bool is_pub)
        {
            AppMain = app;
            IsPublish = is_pub;
            ClientId = "";
            Broker = "";
            PortNum = 1883;
            UserName = "";
            Password = "";
            CACert = "";
            CLCert = "";
            IsConnect = false;
        }

        /// <summary>
        /// 別スレッド開始（Terminateしない限り）
        /// </summary>
        public void Start()
        {
            // The worker runs as a thread-pool task. An exception that escapes the loop is logged
            // and ends it, and later requests then stay in the queue unprocessed.
            Task.Run(() =>
            {
                try
                {
                    // クライアントオブジェクトを作成
                    var factory = new MqttFactory();
                    Client = factory.CreateMqttClient();

                    // 各イベント紐づけ
                    Client.UseConnectedHandler(e => { OnConnected(e); });
                    Client.UseDisconnectedHandler(e => { OnDisconnected(e); });
                    Client.UseApplicationMessageReceivedHandler(e => { OnReceived(e); });

                    bool bLoop = true;
                    while (bLoop)
                    {
                        // キューイベント待ち受け
                        msgMutex.WaitOne();
                        // The mutex covers only the count check and the dequeue, and it is
                        // released on both branches before any broker call, so callers can enqueue
                        // while a request is running.
                        if (msgQueue.Count() > 0)
                        {
                            // Mutex解放
                            MqttMsg msg = msgQueue.Dequeue();
                            msgMutex.ReleaseMutex();

                            // 要求分岐
                            switch (msg.Request)
                            {
                                case MqttMsg.MQTTREQ.CONNECT:
                                    // doConnect and doPublish are async void, so each returns at
                                    // its first await and the loop goes on to the next request
                                    // without waiting for the broker.
                                    doConnect();
                                    break;
                                case MqttMsg.MQTTREQ.DISCONNECT:
                                    doDisconnect();
                                    break;
                                case MqttMsg.MQTTREQ.PUBLISH:
                                    doPublish(msg.Topic, msg.QoS, msg.Message);
                                    // A publish request is followed by a fresh connect attempt
                                    // when the client is not connected.
                                    if (!IsConnect)
                                    {
                                        doConnect();
                                    }
                                    break;
                                // After disconnecting, the loop exits, so any request queued
                                // behind TERMINATE is never handled.
                                case MqttMsg.MQTTREQ.TERMINATE:
                                    doDisconnect();
                                    bLoop = false;
                                    break;
                            }
                        }
                        else
                        {
                            // Mutex解放
                            msgMutex.ReleaseMutex();

                            // ここはスレッドを一時停止する！
                            msgEvent.WaitOne();
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors here only reach the application log; nothing is reported to the
                    // caller.
                    AppLog.Message(e.ToString() + "\r\n");
                }
            });
        }

        // 別スレッド終了要求
        public void Terminate()
        {
            try
            {
                // メッセージ生成
                MqttMsg msg = new MqttMsg();
                msg.Request = MqttMsg.MQTTREQ.TERMINATE;

                // キューに詰める
                msgMutex.WaitOne();
                // Enqueue first and then Release, so a worker blocked on the semaphore wakes and
                // finds the request already in the queue.
                msgQueue.Enqueue(msg);
                msgMutex.ReleaseMutex();
                msgEvent.Release();
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// ブローカーへ接続要求
        /// </summary>
        public void Connect()
        {
            try
            {
                // メッセージ生成
                MqttMsg msg = new MqttMsg();
                msg.Request = MqttMsg.MQTTREQ.CONNECT;

                // キューに詰める
                msgMutex.WaitOne();
                msgQueue.Enqueue(msg);
                msgMutex.ReleaseMutex();
                msgEvent.Release();
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Builds fresh options on every call from the current property values, then awaits
        /// ConnectAsync. Success is reported through OnConnected, and failure through the
        /// application log.
        /// </summary>
        private async void doConnect()
        {
            try
            {
                // 他ブローカー毎に異なるID生成
                ClientId = System.Guid.NewGuid().ToString();

                // 接続オプション生成
                var options = new MqttClientOptionsBuilder();
                // A new GUID is used as the client id on every connect, and a clean session is
                // requested, so no subscriptions carry over from an earlier connection.
                options.WithTcpServer(Broker, PortNum);
                options.WithClientId(ClientId);
                // Credentials are added when either the user name or the password is non-empty, so
                // a name with a blank password is still sent.
                if (!String.IsNullOrEmpty(UserName) || !String.IsNullOrEmpty(Password))
                {
                    options.WithCredentials(UserName, Password);
                }
                options.WithCleanSession(true);

                // TLS対応ならさらにオプション設定
                if (!String.IsNullOrEmpty(CACert) && !String.IsNullOrEmpty(CLCert))
                {
                    // クライアント証明書（ルートともう一つ）をロード
                    var rootCA = new X509Certificate(CACert);
                    // The root certificate is passed alongside the client certificate, and server
                    // validation is delegated to IsTrustedServer with that same root.
                    var clientCert = new X509Certificate2(CLCert);
                    options.WithTls(new MqttClientOptionsBuilderTlsParameters
                    {
                        AllowUntrustedCertificates = false,
                        UseTls = true,
                        Certificates = new[] {
                            clientCert,
                            rootCA
                        },
                        CertificateValidationHandler = e =>
                        {
                            return IsTrustedServer(e.Certificate, e.SslPolicyErrors, rootCA);
                        },
                        IgnoreCertificateChainErrors = false,
                        IgnoreCertificateRevocationErrors = false,
                    });
                    // Protocol 3.1.1 is set only in the TLS branch; plain connections use the
                    // library default.
                    options.WithProtocolVersion(MqttProtocolVersion.V311);
                }

                // ブローカー接続
                IMqttClientOptions opt = options.Build();
                // Failures such as an unreachable broker or unreadable certificate files end up in
                // the catch block and are logged with the broker and port.
                await Client.ConnectAsync(opt, cancellationToken);
            }
            catch (Exception e)
            {
                AppLog.Message("ERROR ; Not connect broker (" + Broker + " : " + PortNum + ")" + "\r\n");
            }
        }

        // サーバー証明書の検証（OS検証済み、または指定ルート証明書のチェーン）
        private static bool IsTrustedServer(X509Certificate cert, SslPolicyErrors errors, X509Certificate rootCA)
        {
            // Accepts straight away when the platform reported no policy errors.
            if (errors == SslPolicyErrors.None)
            {
                return true;
            }
            // A missing certificate or a host name mismatch is rejected even if the chain would
            // lead to rootCA.
            if (cert == null || (errors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
            {
                return false;
            }

            var ca = new X509Certificate2(rootCA);
            var chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            // Revocation is not checked, and an untrusted root is allowed so that the chain can
            // end at the supplied CA.
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
            chain.ChainPolicy.ExtraStore.Add(ca);
            if (!chain.Build(new X509Certificate2(cert)))
            {
                return false;
            }
            // The last chain element is the root. For a server certificate issued by the CA in
            // CACert, the platform reports a chain error, the chain builds up to that CA, the
            // thumbprints match, and the certificate is accepted.
            var root = chain.ChainElements[chain.ChainElements.Count - 1].Certificate;
            return root.Thumbprint == ca.Thumbprint;
        }

        // 接続完了時に呼ばれる
        public void OnConnected(MqttClientConnectedEventArgs e)
        {
            // 接続フラグオン
            IsConnect = true;

            // Subの場合はトピックを購読
            if (!IsPublish)
            {
                // 購読要求
                var msg = new MqttClientSubscribeOptions();
                // One filter is built per entry in Topic, with the QoS taken from the same index.
                List<MQTTnet.MqttTopicFilter> list = new List<MQTTnet.MqttTopicFilter>();
                for (int i = 0; i < Topic.Count(); i++)
                {
                    var filter = new MQTTnet.MqttTopicFilter();
                    filter.Topic = Topic[i];
                    filter.QualityOfServiceLevel = QoSLevel(QoS[i]);

                    list.Add(filter);
                }
                msg.TopicFilters = list;
                // SubscribeAsync is not awaited, so the GUI is notified before the broker has
                // acknowledged the subscription.
                Client.SubscribeAsync(msg);
            }

            // GUIへ通知
            AppMain.OnConnected(IsPublish, Broker, PortNum);
        }

        // 接続切断時に呼ばれる
        public void OnDisconnected(MqttClientDisconnectedEventArgs e)
        {
            // 接続フラグオフ
            IsConnect = false;

            // GUIへ通知
            AppMain.OnDisconnected(IsPublish, Broker, PortNum);
        }

        /// <summary>
        /// 通信切断
        /// </summary>
        public void Disconnect()
        {
            try
            {
                // メッセージ生成
                MqttMsg msg = new MqttMsg();
                msg.Request = MqttMsg.MQTTREQ.DISCONNECT;

                // キューに詰める
                msgMutex.WaitOne();
                msgQueue.Enqueue(msg);
                msgMutex.ReleaseMutex();
                msgEvent.Release();
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Called from the worker for both DISCONNECT and TERMINATE. The flag and GUI update come
        /// from OnDisconnected, not from here.
        /// </summary>
        private async void doDisconnect()
        {
            try
            {
                // ブローカーへ切断要求
                await Client.DisconnectAsync();
            }
            catch (Exception e)
            {
                AppLog.Message("ERROR ; Disconnect broker (" + Broker + " : " + PortNum + ")" + "\r\n");
            }
        }

        /// <summary>
        /// publish送信要求
        /// </summary>
        /// <param name="topic"></param>
        /// <param name="qos"></param>
        /// <param name="msg"></param>
        public void Publish(string topic, int qos, string msg)
        {
            try
            {
                // メッセージ生成
                MqttMsg req = new MqttMsg();
                req.Request = MqttMsg.MQTTREQ.PUBLISH;
                req.Topic = topic;
                req.QoS = qos;
                req.Message = msg;

                // キューに詰める
                msgMutex.WaitOne();
                msgQueue.Enqueue(req);
                msgMutex.ReleaseMutex();
                msgEvent.Release();
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// This is async void like doConnect. A failed publish goes to the application log, not to
        /// the publish log.
        /// </summary>
        private async void doPublish(string topic, int qos, string msg)
        {
            // The string payload goes to the library builder unchanged. OnPublish is reached only
            // after PublishAsync completes without throwing.
            try
            {
                // メッセージ作成
                var applicationMessage = new MqttApplicationMessageBuilder()
                    .WithTopic(topic)
                    .WithPayload(msg)
                    .WithQualityOfServiceLevel(QoSLevel(qos))
                    .Build();

                // Publish
                await Client.PublishAsync(applicationMessage);

                // 配信ログ
                AppMain.OnPublish(Broker, PortNum, topic, msg);
            }
            catch (Exception e)
            {
                AppLog.Message("ERROR ; Not publish broker (" + Broker + " : " + PortNum + ")" + "\r\n");
            }
        }

        // メッセージ受信時呼ばれる
        private void OnReceived(MqttApplicationMessageReceivedEventArgs e)
        {
            // The payload is decoded as UTF-8, so byte sequences that are not valid UTF-8 become
            // replacement characters in the logged text.
            string msg = Encoding.UTF8.GetString(e.ApplicationMessage.Payload);
            string topic = e.ApplicationMessage.Topic;

            // ログ処理
            AppMain.OnSubscribe(Broker, PortNum, topic, msg);
        }

        // QoSレベルから、Enum値に変換
        private MqttQualityOfServiceLevel QoSLevel(int qos)
        {
            // For example, 1 gives AtLeastOnce, while 3 or -1 fall through to AtMostOnce.
            switch (qos)
            {
                case 0:
                    return MqttQualityOfServiceLevel.AtMostOnce;
                case 1:
                    return MqttQualityOfServiceLevel.AtLeastOnce;
                case 2:
                    return MqttQualityOfServiceLevel.ExactlyOnce;
            }
            return MqttQualityOfServiceLevel.AtMostOnce;
        }
    }
}
