/*
 * Holds one MQTT endpoint's settings (broker, port, topic, QoS, credentials, certificate paths)
 * and, for subscribers, the options for writing received messages to a file. The constructor runs
 * Clear, so every property starts from a known default. Copy transfers settings but leaves the
 * runtime state alone: IsConnect, LastMessage, the Message buffer and the save writer. SetMessage
 * puts each sent or received message into a rolling text buffer and the application log.
 * SaveSubscribeMessage opens the save file on its first call, then keeps the writer open and
 * flushes after every line until CloseSubSaveFile or Close.
 */
using System;
using System.Linq;
using System.Text;

namespace MqttMonitor
{
    /// <summary>
    /// MQTTポート
    /// </summary>
    public class MqttPort
    {
        /// <summary>
        /// Brokerアドレス
        /// </summary>
        public string Broker { get; set; }

        /// <summary>
        /// ポート番号
        /// </summary>
        public int PortNum { get; set; }

        /// <summary>
        /// トピック
        /// </summary>
        public string Topic { get; set; }

        /// <summary>
        /// QoS
        /// </summary>
        public int QoS { get; set; }

        /// <summary>
        /// ユーザー名
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// パスワード
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// サーバー証明書
        /// </summary>
        public string CACert { get; set; }

        /// <summary>
        /// クライアント証明書
        /// </summary>
        public string CLCert { get; set; }

        /// <summary>
        /// 保存ファイル名
        /// </summary>
        public string SaveFileName { get; set; }

        /// <summary>
        /// タイムスタンプの付加
        /// </summary>
        public bool AddTimestamp { get; set; }

        /// <summary>
        /// ファイルへの追記
        /// </summary>
        public bool AppendMode { get; set; }

        /// <summary>
        /// 接続状態
        /// </summary>
        public bool IsConnect { get; set; }

        /// <summary>
        /// 最後のメッセージ
        /// </summary>
        public string LastMessage { get; set; }

        /// <summary>
        /// 受信したメッセージ
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// サブスクライバー用保存ファイル
        /// </summary>
        private System.IO.StreamWriter subSaveFile;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MqttPort()
        {
            // Clear gives every string property "" rather than null; AddMessage reads
            // Message.Length, which would throw on null.
            Clear();
        }

        /// <summary>
        /// ポートを閉じる
        /// </summary>
        public void Close()
        {
            // Only the save file is released; settings and the message buffer stay as they are.
            CloseSubSaveFile();
        }

        /// <summary>
        /// ポート情報をクリアする
        /// </summary>
        public void Clear()
        {
            Broker = "";
            PortNum = 1883;
            Topic = "";
            QoS = 0;
            UserName = "";
            Password = "";
            CACert = "";
            CLCert = "";
            SaveFileName = "";
            AddTimestamp = false;
            AppendMode = false;

            IsConnect = false;
            LastMessage = "";
            Message = "";
            // Setting the field to null does not close a writer; CloseSubSaveFile is the method
            // that closes it.
            subSaveFile = null;
        }

        /// <summary>
        /// 送受信情報以外をコピーする
        /// </summary>
        /// <param name="src"></param>
        public void Copy(MqttPort src)
        {
            // IsConnect, LastMessage, Message and the save writer of this instance are not
            // touched, so runtime state survives a settings copy.
            Broker = src.Broker;
            PortNum = src.PortNum;
            Topic = src.Topic;
            QoS = src.QoS;
            UserName = src.UserName;
            Password = src.Password;
            CACert = src.CACert;
            CLCert = src.CLCert;
            SaveFileName = src.SaveFileName;
            AddTimestamp = src.AddTimestamp;
            AppendMode = src.AppendMode;
        }

        /// <summary>
        /// メッセージを設定する
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="pub"></param>
        public void SetMessage(string msg, bool pub)
        {
            // LastMessage keeps only the newest message, while Message accumulates a bounded
            // history through AddMessage.
            LastMessage = msg;
            Message = AddMessage(Message, msg);

            // pub only chooses the log prefix; both directions are buffered the same way.
            if(pub)
            {
                AppLog.Message("(Publish) broker=" + this.Broker + ", topic=" + this.Topic + ", msg=" + msg + "\r\n");
            }
            else
            {
                AppLog.Message("(Subscribe) broker=" + this.Broker + ", topic=" + this.Topic + ", msg=" + msg + "\r\n");
            }
        }

        /// <summary>
        /// メッセージを追加する
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private string AddMessage(string buf, string msg)
        {
            // The trim runs before the append, so the buffer can exceed 30000 characters by the
            // length of one message. Example: a 30500-character buffer with its first line break
            // at or after index 10000 at 10020 is cut to the 20480 characters from that break
            // onward, then the new message is added.
            if (buf.Length > 30000)
            {
                int pos = buf.IndexOf("\r\n", 10000);

                // IndexOf with a start index of 10000 cannot return 0, so this branch handles -1
                // (no line break after 10000), and the cut then falls at 10000, possibly mid-line.
                if (pos <= 0)
                {
                    pos = 10000;
                }

                // Substring(pos) keeps the "\r\n" at pos, so the trimmed buffer begins with a line
                // break.
                buf = buf.Substring(pos);
            }

            buf = buf + msg + "\r\n";

            return buf;
        }

        #region サブスクライバー用保存ファイル

        /// <summary>
        /// サブスクライバー用保存ファイルのオープン
        /// </summary>
        public void OpenSubSaveFile()
        {
            // Any existing writer is closed before reopening, so at most one handle to the file is
            // held.
            if(subSaveFile != null)
            {
                CloseSubSaveFile();
            }

            // An empty name disables saving; subSaveFile stays null, which SaveSubscribeMessage
            // treats as nothing to write.
            if (string.IsNullOrEmpty(SaveFileName))
            {
                return;
            }

            try
            {
                // With AppendMode false the StreamWriter truncates the file. This happens once per
                // open, not once per message.
                if (AppendMode)
                {
                    subSaveFile = new System.IO.StreamWriter(SaveFileName, true);
                }
                else
                {
                    subSaveFile = new System.IO.StreamWriter(SaveFileName, false);
                }
            }
            catch (Exception e)
            {
                // On failure the field stays null, so SaveSubscribeMessage tries to open the file
                // again for each later message.
                AppLog.Message(e.ToString());
            }
        }

        /// <summary>
        /// サブスクライバー用保存ファイルのクローズ
        /// </summary>
        public void CloseSubSaveFile()
        {
            if(subSaveFile == null)
            {
                return;
            }

            try
            {
                subSaveFile.Close();
                subSaveFile.Dispose();
                subSaveFile = null;
            }
            catch (Exception e)
            {
                AppLog.Message(e.ToString());
            }
        }

        /// <summary>
        /// 受信メッセージの保存
        /// </summary>
        public void SaveSubscribeMessage(string msg)
        {
            // The file is opened lazily: the first message opens it and later messages reuse the
            // same writer.
            if (subSaveFile == null)
            {
                OpenSubSaveFile();
            }

            // The writer is still null when no file name is set or the open failed; the message is
            // then not written to the file.
            if (subSaveFile == null)
            {
                return;
            }

            System.Text.StringBuilder buf = new System.Text.StringBuilder();

            // The prefix uses local time with zero-padded fields, for example hour 7 becomes "07"
            // (D2) and 5 milliseconds becomes "005" (D3).
            if (AddTimestamp)
            {
                DateTime now = DateTime.Now;

                buf.Append("[");
                buf.Append(now.Year.ToString("D4"));
                buf.Append("/");
                buf.Append(now.Month.ToString("D2"));
                buf.Append("/");
                buf.Append(now.Day.ToString("D2"));
                buf.Append(" ");
                buf.Append(now.Hour.ToString("D2"));
                buf.Append(":");
                buf.Append(now.Minute.ToString("D2"));
                buf.Append(":");
                buf.Append(now.Second.ToString("D2"));
                buf.Append(".");
                buf.Append(now.Millisecond.ToString("D3"));
                buf.Append("] ");
            }

            buf.Append(msg);
            buf.Append("\r\n");

            try
            {
                subSaveFile.Write(buf.ToString());
                // Flushing after each write puts every line on disk at once, instead of holding it
                // until the writer is closed.
                subSaveFile.Flush();
            }
            catch (Exception e)
            {
                AppLog.Message(e.ToString());
            }
        }
        #endregion
    }
}
