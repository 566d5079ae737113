/*
 * Carries one request from the public methods of MqttClientPort to its worker loop. Only PUBLISH
 * uses Topic, QoS and Message; a new instance starts as NONE with empty text and QoS 0.
 */
namespace MqttMonitor
{
    /// <summary>
    /// 別スレッド要求クラス
    /// </summary>
    class MqttMsg
    {
        // 要求の種類
        public enum MQTTREQ
        {
            CONNECT,
            DISCONNECT,
            PUBLISH,
            TERMINATE,
            NONE
        }
        // PUBLISH要求のパラメタ
        public MQTTREQ Request { get; set; }
        public string Topic { get; set; }
        public int QoS { get; set; }
        public string Message { get; set;}

        public MqttMsg()
        {
            Request = MQTTREQ.NONE;
            Topic = "";
            QoS = 0;
            Message = "";
        }
    }
}
