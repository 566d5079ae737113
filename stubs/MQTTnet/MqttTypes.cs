// A small replacement for the MQTTnet 3 client API, written for MqttMonitor's one caller
// (src/MqttClientPort.cs), MQTT 3.1.1 only. This file: the messages, options and enums it names,
// each in the namespace of the real MQTTnet 3. The client itself is in MqttClient.cs.
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using MQTTnet.Client;
using MQTTnet.Client.Options;
using MQTTnet.Formatter;
using MQTTnet.Protocol;

namespace MQTTnet.Protocol
{
    public enum MqttQualityOfServiceLevel { AtMostOnce = 0, AtLeastOnce = 1, ExactlyOnce = 2 }
}

namespace MQTTnet.Formatter
{
    // Only 3.1.1 is spoken; the value is the protocol level byte of CONNECT.
    public enum MqttProtocolVersion { V311 = 4 }
}

namespace MQTTnet
{
    public class MqttFactory
    {
        public IMqttClient CreateMqttClient() { return new MqttClient(); }
    }

    public class MqttTopicFilter
    {
        public string Topic { get; set; }
        public MqttQualityOfServiceLevel QualityOfServiceLevel { get; set; }
    }

    /// <summary>
    /// MQTTnet 3's message also has Retain, which this one lacks, so every message goes out with
    /// the retain flag clear and the flag on received ones is dropped.
    /// </summary>
    public class MqttApplicationMessage
    {
        public string Topic { get; set; }
        public byte[] Payload { get; set; }
        public MqttQualityOfServiceLevel QualityOfServiceLevel { get; set; }
    }

    public class MqttApplicationMessageBuilder
    {
        readonly MqttApplicationMessage _m = new MqttApplicationMessage { Payload = new byte[0] };

        public MqttApplicationMessageBuilder WithTopic(string topic) { _m.Topic = topic; return this; }
        public MqttApplicationMessageBuilder WithPayload(string payload)
        {
            _m.Payload = payload == null ? new byte[0] : Encoding.UTF8.GetBytes(payload);
            return this;
        }
        public MqttApplicationMessageBuilder WithQualityOfServiceLevel(MqttQualityOfServiceLevel qos) { _m.QualityOfServiceLevel = qos; return this; }
        public MqttApplicationMessage Build()
        {
            if (string.IsNullOrEmpty(_m.Topic)) throw new ArgumentException("The topic is not set.");
            return _m;
        }
    }

    public class MqttApplicationMessageReceivedEventArgs : EventArgs
    {
        public MqttApplicationMessageReceivedEventArgs(MqttApplicationMessage message) { ApplicationMessage = message; }
        public MqttApplicationMessage ApplicationMessage { get; }
    }
}

namespace MQTTnet.Client.Connecting
{
    public class MqttClientConnectedEventArgs : EventArgs { }
}

namespace MQTTnet.Client.Disconnecting
{
    /// <summary>
    /// Empty here; MQTTnet 3's arguments carry the exception and whether the client was connected.
    /// </summary>
    public class MqttClientDisconnectedEventArgs : EventArgs { }
}

namespace MQTTnet.Client.Subscribing
{
    public class MqttClientSubscribeOptions
    {
        public List<MqttTopicFilter> TopicFilters { get; set; } = new List<MqttTopicFilter>();
    }
}

namespace MQTTnet.Client.Publishing
{
    // What PublishAsync returns once the broker has acknowledged the message as its QoS asks.
    public class MqttClientPublishResult { }
}

namespace MQTTnet.Client.Options
{
    public interface IMqttClientOptions
    {
        string Server { get; }
        int Port { get; }
        string ClientId { get; }
        string UserName { get; }
        string Password { get; }
        bool CleanSession { get; }
        TimeSpan KeepAlivePeriod { get; }
        MqttProtocolVersion ProtocolVersion { get; }
        MqttClientOptionsBuilderTlsParameters TlsOptions { get; }
    }

    class MqttClientOptions : IMqttClientOptions
    {
        public string Server { get; set; }
        public int Port { get; set; } = 1883;
        public string ClientId { get; set; } = Guid.NewGuid().ToString("N");
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool CleanSession { get; set; } = true;
        public TimeSpan KeepAlivePeriod { get; set; } = TimeSpan.FromSeconds(15);
        public MqttProtocolVersion ProtocolVersion { get; set; } = MqttProtocolVersion.V311;
        public MqttClientOptionsBuilderTlsParameters TlsOptions { get; set; }
    }

    public class MqttClientOptionsBuilder
    {
        readonly MqttClientOptions _o = new MqttClientOptions();

        public MqttClientOptionsBuilder WithTcpServer(string server, int port) { _o.Server = server; _o.Port = port; return this; }
        public MqttClientOptionsBuilder WithClientId(string clientId) { _o.ClientId = clientId; return this; }
        public MqttClientOptionsBuilder WithCredentials(string userName, string password) { _o.UserName = userName; _o.Password = password; return this; }
        public MqttClientOptionsBuilder WithCleanSession(bool value) { _o.CleanSession = value; return this; }
        public MqttClientOptionsBuilder WithTls(MqttClientOptionsBuilderTlsParameters parameters) { _o.TlsOptions = parameters; return this; }
        public MqttClientOptionsBuilder WithProtocolVersion(MqttProtocolVersion value) { _o.ProtocolVersion = value; return this; }
        public IMqttClientOptions Build() { return _o; }
    }

    /// <summary>
    /// MQTTnet 3 has an SslProtocol property here as well; without it the client always asks for
    /// TLS 1.2.
    /// </summary>
    public class MqttClientOptionsBuilderTlsParameters
    {
        public bool UseTls { get; set; }
        public bool AllowUntrustedCertificates { get; set; }
        public bool IgnoreCertificateChainErrors { get; set; }
        public bool IgnoreCertificateRevocationErrors { get; set; }
        // Client certificates: the first X509Certificate2 with a private key is sent to the broker.
        public IEnumerable<X509Certificate> Certificates { get; set; }
        // When set, it alone decides whether the broker's certificate is accepted.
        public Func<MqttClientCertificateValidationCallbackContext, bool> CertificateValidationHandler { get; set; }
    }

    public class MqttClientCertificateValidationCallbackContext
    {
        public X509Certificate Certificate { get; set; }
        public SslPolicyErrors SslPolicyErrors { get; set; }
    }
}
