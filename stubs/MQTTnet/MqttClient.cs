// A small replacement for the MQTTnet 3 client API, written for MqttMonitor's one caller
// (src/MqttClientPort.cs), MQTT 3.1.1 only, over TcpClient or SslStream. This file: IMqttClient and
// the client. No server, no MQTT 5, no retries; QoS 2 messages are delivered when their PUBLISH arrives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet.Client.Connecting;
using MQTTnet.Client.Disconnecting;
using MQTTnet.Client.Options;
using MQTTnet.Client.Publishing;
using MQTTnet.Client.Subscribing;

namespace MQTTnet.Client
{
    /// <summary>
    /// Unlike MQTTnet 3, ConnectAsync gives a plain Task instead of an authenticate result, and
    /// SubscribeAsync gives no subscribe result with a code for each filter.
    /// </summary>
    public interface IMqttClient
    {
        // Throws (through the task) when the client is already connected or connecting, or when the
        // broker cannot be reached or refuses the CONNECT. The connected handler runs before it ends.
        Task ConnectAsync(IMqttClientOptions options, CancellationToken cancellationToken);
        // Sends DISCONNECT and closes; does nothing when not connected.
        Task DisconnectAsync();
        // Ends when the broker's SUBACK arrives.
        Task SubscribeAsync(MqttClientSubscribeOptions options);
        // Ends when the message's handshake is done: at once (QoS 0), PUBACK (1), PUBCOMP (2).
        Task<MqttClientPublishResult> PublishAsync(MqttApplicationMessage applicationMessage);
        // In MQTTnet 3 these three are extension methods; here they set the one handler of each kind.
        IMqttClient UseConnectedHandler(Action<MqttClientConnectedEventArgs> handler);
        // Raised once for each connection that ConnectAsync made, when it ends for any reason.
        IMqttClient UseDisconnectedHandler(Action<MqttClientDisconnectedEventArgs> handler);
        // Raised for each PUBLISH from the broker, one at a time in arrival order, on a pool thread.
        IMqttClient UseApplicationMessageReceivedHandler(Action<MqttApplicationMessageReceivedEventArgs> handler);
    }

    sealed class MqttClient : IMqttClient
    {
        // Packet types (the high nibble of the fixed header).
        const int CONNACK = 2, PUBLISH = 3, PUBACK = 4, PUBREC = 5, PUBREL = 6, PUBCOMP = 7, SUBACK = 9;

        // One TCP connection.
        sealed class Conn
        {
            // Serializes writes without blocking threads (Mono's SslStream.Write needs the thread pool).
            public readonly SemaphoreSlim WriteLock = new SemaphoreSlim(1, 1);
            public TcpClient Tcp;
            public Stream Stream;
            public Timer Ping;
            public int Closed;
            // Waiting calls by (packet type << 16 | packet identifier) of the answer they wait for.
            public readonly Dictionary<int, TaskCompletionSource<bool>> Pending = new Dictionary<int, TaskCompletionSource<bool>>();
            // Identifiers of QoS 2 messages received and not yet released (read loop only).
            public readonly HashSet<int> Qos2In = new HashSet<int>();
        }

        readonly object _gate = new object();
        Conn _conn;
        bool _connecting;
        int _lastId;
        Action<MqttClientConnectedEventArgs> _onConnected;
        Action<MqttClientDisconnectedEventArgs> _onDisconnected;
        Action<MqttApplicationMessageReceivedEventArgs> _onReceived;

        public IMqttClient UseConnectedHandler(Action<MqttClientConnectedEventArgs> handler) { _onConnected = handler; return this; }
        public IMqttClient UseDisconnectedHandler(Action<MqttClientDisconnectedEventArgs> handler) { _onDisconnected = handler; return this; }
        public IMqttClient UseApplicationMessageReceivedHandler(Action<MqttApplicationMessageReceivedEventArgs> handler) { _onReceived = handler; return this; }

        public async Task ConnectAsync(IMqttClientOptions o, CancellationToken cancellationToken)
        {
            if (o == null) throw new ArgumentNullException(nameof(o));
            lock (_gate)
            {
                if (_conn != null || _connecting) throw new InvalidOperationException("The client is already connected.");
                _connecting = true;
            }
            var c = new Conn();
            try
            {
                using (cancellationToken.Register(() => Close(c)))
                {
                    c.Tcp = await Task.Run(() => new TcpClient(o.Server, o.Port) { NoDelay = true }).ConfigureAwait(false);
                    Stream s = c.Tcp.GetStream();
                    var tls = o.TlsOptions;
                    if (tls != null && tls.UseTls)
                    {
                        var certs = new X509CertificateCollection((tls.Certificates ?? new X509Certificate[0]).ToArray());
                        var ssl = new SslStream(s, false,
                            (sender, cert, chain, errors) => tls.CertificateValidationHandler != null
                                ? tls.CertificateValidationHandler(new MqttClientCertificateValidationCallbackContext { Certificate = cert, SslPolicyErrors = errors })
                                : errors == SslPolicyErrors.None || tls.AllowUntrustedCertificates
                                  || (errors == SslPolicyErrors.RemoteCertificateChainErrors && tls.IgnoreCertificateChainErrors),
                            (sender, host, local, remote, issuers) =>
                                local.OfType<X509Certificate2>().FirstOrDefault(x => x.HasPrivateKey));
                        s = ssl;
                        await Within(ssl.AuthenticateAsClientAsync(o.Server, certs, SslProtocols.Tls12, !tls.IgnoreCertificateRevocationErrors)).ConfigureAwait(false);
                    }
                    c.Stream = s;

                    int flags = o.CleanSession ? 0x02 : 0;
                    var body = new List<byte[]> { Str("MQTT"), new byte[] { 4, 0 }, U16((int)o.KeepAlivePeriod.TotalSeconds), Str(o.ClientId ?? "") };
                    if (o.UserName != null)
                    {
                        flags |= 0x80;
                        body.Add(Str(o.UserName));
                        if (o.Password != null) { flags |= 0x40; body.Add(Bin(Encoding.UTF8.GetBytes(o.Password))); }
                    }
                    body[1][1] = (byte)flags;
                    await SendAsync(c, Packet(0x10, body.ToArray())).ConfigureAwait(false);

                    var read = ReadPacketAsync(s);
                    await Within(read).ConfigureAwait(false);
                    byte[] ack = read.Result.Item2;
                    // A refused or malformed CONNACK throws IOException here, where MQTTnet 3
                    // throws its MqttConnectingFailedException carrying the result.
                    if (read.Result.Item1 >> 4 != CONNACK || ack.Length < 2) throw new IOException("The broker did not answer CONNECT with CONNACK.");
                    if (ack[1] != 0) throw new IOException("The broker refused the connection (CONNACK return code " + ack[1] + ").");
                }
                cancellationToken.ThrowIfCancellationRequested();
                int ms = (int)o.KeepAlivePeriod.TotalMilliseconds / 2;
                // Only PINGREQ is sent, every half keep-alive period, and the read loop ignores
                // PINGRESP, so an unanswered ping never ends the connection; MQTTnet 3's
                // keep-alive check disconnects when the broker does not answer a ping.
                if (ms > 0) c.Ping = new Timer(state => { _ = SendAsync(c, new byte[] { 0xC0, 0 }); }, null, ms, ms);
                lock (_gate) { _conn = c; _connecting = false; }
            }
            catch
            {
                lock (_gate) _connecting = false;
                Close(c);
                throw;
            }

            _ = Task.Run(() => ReadLoop(c));
            try
            {
                _onConnected?.Invoke(new MqttClientConnectedEventArgs());
            }
            catch
            {
                Drop(c);
                throw;
            }
        }

        public async Task DisconnectAsync()
        {
            Conn c;
            lock (_gate) c = _conn;
            if (c == null) return;
            try { await SendAsync(c, new byte[] { 0xE0, 0 }).ConfigureAwait(false); } catch { }
            Drop(c);
        }

        public async Task SubscribeAsync(MqttClientSubscribeOptions options)
        {
            if (options?.TopicFilters == null || options.TopicFilters.Count == 0)
                throw new ArgumentException("At least one topic filter is needed.");
            var c = Current();
            int id = NextId();
            var parts = new List<byte[]> { U16(id) };
            foreach (var f in options.TopicFilters)
            {
                parts.Add(Str(f.Topic));
                parts.Add(new[] { (byte)f.QualityOfServiceLevel });
            }
            var wait = Expect(c, SUBACK, id);
            await SendAsync(c, Packet(0x82, parts.ToArray())).ConfigureAwait(false);
            // The SUBACK's return codes are not read, so a filter the broker refuses with 0x80
            // still lets this task end normally.
            await wait.ConfigureAwait(false);
        }

        public async Task<MqttClientPublishResult> PublishAsync(MqttApplicationMessage m)
        {
            if (m == null) throw new ArgumentNullException(nameof(m));
            var c = Current();
            int qos = (int)m.QualityOfServiceLevel;
            if (qos < 0 || qos > 2) throw new ArgumentException("QoS must be 0, 1 or 2.");
            byte[] payload = m.Payload ?? new byte[0];
            if (qos == 0)
            {
                await SendAsync(c, Packet(0x30, Str(m.Topic), payload)).ConfigureAwait(false);
            }
            else
            {
                int id = NextId();
                var wait = Expect(c, qos == 1 ? PUBACK : PUBCOMP, id);
                await SendAsync(c, Packet(0x30 | qos << 1, Str(m.Topic), U16(id), payload)).ConfigureAwait(false);
                await wait.ConfigureAwait(false);
            }
            return new MqttClientPublishResult();
        }

        Conn Current()
        {
            lock (_gate)
            {
                if (_conn == null) throw new InvalidOperationException("The client is not connected.");
                return _conn;
            }
        }

        int NextId()
        {
            lock (_gate) return _lastId = _lastId % 65535 + 1;
        }

        Task Expect(Conn c, int type, int id)
        {
            var t = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (c.Pending)
            {
                if (c.Closed != 0) throw new IOException("The connection is closed.");
                c.Pending[type << 16 | id] = t;
            }
            return t.Task;
        }

        void Answered(Conn c, int type, byte[] body)
        {
            if (body.Length < 2) throw new IOException("A packet without identifier.");
            TaskCompletionSource<bool> t;
            lock (c.Pending)
            {
                int key = type << 16 | Id(body, 0);
                if (!c.Pending.TryGetValue(key, out t)) return;
                c.Pending.Remove(key);
            }
            t.TrySetResult(true);
        }

        async Task ReadLoop(Conn c)
        {
            try
            {
                while (true)
                {
                    var p = await ReadPacketAsync(c.Stream).ConfigureAwait(false);
                    byte[] b = p.Item2;
                    switch (p.Item1 >> 4)
                    {
                        case PUBLISH: await Received(c, p.Item1, b).ConfigureAwait(false); break;
                        case PUBREC: await SendAsync(c, Packet(0x62, U16(Id(b, 0)))).ConfigureAwait(false); break;
                        case PUBREL:
                            c.Qos2In.Remove(Id(b, 0));
                            await SendAsync(c, Packet(0x70, U16(Id(b, 0)))).ConfigureAwait(false);
                            break;
                        case PUBACK:
                        case PUBCOMP:
                        case SUBACK: Answered(c, p.Item1 >> 4, b); break;
                    }
                }
            }
            catch { }
            Drop(c);
        }

        Task Received(Conn c, int header, byte[] b)
        {
            int qos = header >> 1 & 3, n = Id(b, 0), pos = 2 + n, id = 0;
            string topic = Encoding.UTF8.GetString(b, 2, n);
            if (qos > 0) { id = Id(b, pos); pos += 2; }
            var payload = new byte[b.Length - pos];
            Buffer.BlockCopy(b, pos, payload, 0, payload.Length);
            // A QoS 2 message sent again before its PUBREL is answered but not delivered twice.
            if (qos < 2 || c.Qos2In.Add(id))
            {
                var m = new MqttApplicationMessage { Topic = topic, Payload = payload, QualityOfServiceLevel = (Protocol.MqttQualityOfServiceLevel)qos };
                try { _onReceived?.Invoke(new MqttApplicationMessageReceivedEventArgs(m)); } catch { }
            }
            return qos == 0 ? Task.CompletedTask : SendAsync(c, Packet(qos == 1 ? 0x40 : 0x50, U16(id)));
        }

        // Ends the connection once: closes it, fails the calls waiting on it, raises the handler.
        void Drop(Conn c)
        {
            if (Interlocked.Exchange(ref c.Closed, 1) != 0) return;
            lock (_gate) if (_conn == c) _conn = null;
            Close(c);
            List<TaskCompletionSource<bool>> waiting;
            lock (c.Pending) { waiting = c.Pending.Values.ToList(); c.Pending.Clear(); }
            foreach (var t in waiting) t.TrySetException(new IOException("The connection was closed."));
            try { _onDisconnected?.Invoke(new MqttClientDisconnectedEventArgs()); } catch { }
        }

        static void Close(Conn c)
        {
            c.Ping?.Dispose();
            try { c.Stream?.Dispose(); } catch { }
            try { c.Tcp?.Close(); } catch { }
        }

        // Writes one packet; a failed write ends the connection.
        async Task SendAsync(Conn c, byte[] packet)
        {
            try
            {
                await c.WriteLock.WaitAsync().ConfigureAwait(false);
                try
                {
                    await c.Stream.WriteAsync(packet, 0, packet.Length).ConfigureAwait(false);
                    await c.Stream.FlushAsync().ConfigureAwait(false);
                }
                finally { c.WriteLock.Release(); }
            }
            catch
            {
                if (c == _conn) Drop(c);
                throw;
            }
        }

        // Fails with TimeoutException when the broker does not answer within 10 s.
        static async Task Within(Task t)
        {
            // The 10 s limit is fixed here; MQTTnet 3 takes it from the options'
            // CommunicationTimeout.
            if (await Task.WhenAny(t, Task.Delay(10000)).ConfigureAwait(false) != t)
                throw new TimeoutException("The broker did not answer in time.");
            await t.ConfigureAwait(false);
        }

        static async Task<Tuple<int, byte[]>> ReadPacketAsync(Stream s)
        {
            int header = (await ReadFull(s, 1).ConfigureAwait(false))[0];
            int len = 0;
            for (int i = 0, mul = 1; ; i++, mul *= 128)
            {
                if (i == 4) throw new IOException("Bad remaining length.");
                int d = (await ReadFull(s, 1).ConfigureAwait(false))[0];
                len += (d & 127) * mul;
                if ((d & 128) == 0) break;
            }
            return Tuple.Create(header, await ReadFull(s, len).ConfigureAwait(false));
        }

        static async Task<byte[]> ReadFull(Stream s, int n)
        {
            var b = new byte[n];
            for (int got = 0; got < n; )
            {
                int r = await s.ReadAsync(b, got, n - got).ConfigureAwait(false);
                if (r <= 0) throw new EndOfStreamException("The broker closed the connection.");
                got += r;
            }
            return b;
        }

        static byte[] Packet(int header, params byte[][] parts)
        {
            int len = parts.Sum(p => p.Length);
            var ms = new MemoryStream();
            ms.WriteByte((byte)header);
            do
            {
                int d = len % 128;
                len /= 128;
                ms.WriteByte((byte)(len > 0 ? d | 128 : d));
            } while (len > 0);
            foreach (var p in parts) ms.Write(p, 0, p.Length);
            return ms.ToArray();
        }

        static int Id(byte[] b, int pos) { return b[pos] << 8 | b[pos + 1]; }
        static byte[] U16(int v) { return new[] { (byte)(v >> 8), (byte)v }; }
        static byte[] Str(string s) { return Bin(Encoding.UTF8.GetBytes(s ?? "")); }

        static byte[] Bin(byte[] b)
        {
            if (b.Length > 65535) throw new ArgumentException("A string or password longer than 65535 bytes.");
            var r = new byte[b.Length + 2];
            r[0] = (byte)(b.Length >> 8);
            r[1] = (byte)b.Length;
            Buffer.BlockCopy(b, 0, r, 2, b.Length);
            return r;
        }
    }
}
