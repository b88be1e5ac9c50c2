/*
 * Sends a mail over SMTP with settings held in the object's fields, which callers fill through the
 * set methods before calling send. When popFlg is set, send first logs in to the POP3 server and
 * stops with an exception if that fails, then builds the message, configures an SmtpClient with
 * the stored server, port, credentials and SSL choice, and sends it. pop_check carries out the raw
 * POP3 exchange over a TCP socket.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Net.Mail;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;

namespace valtavex
{
    class MmMail
    {

        /// <summary>
        /// Defaults are the standard SMTP and POP3 ports; setSmtpPort and setPopPort replace them.
        /// </summary>
        private int smtp_port = 25;
        private int pop_port = 110;

        private String smtp_server;
        private String pop_server;

        private String smtp_userid;
        private String smtp_passwd;

        private String pop_userid;
        private String pop_passwd;

        /// <summary>
        /// popFlg turns on the POP login check before sending; needSSL sets EnableSsl on the SMTP
        /// client.
        /// </summary>
        private bool popFlg;
        private bool needSSL;

        public MmMail()
        {

        }

        public void setSmtpServerInfo(String server, String userid, String passwd)
        {
            this.smtp_server = server;
            this.smtp_userid = userid;
            this.smtp_passwd = passwd;
        }
        public void setPopServerInfo(String server, String userid, String passwd)
        {
            this.pop_server = server;
            this.pop_userid = userid;
            this.pop_passwd = passwd;
        }

        public void setSmtpPort(int port)
        {
            this.smtp_port = port;
        }
        public void setPopPort(int port)
        {
            this.pop_port = port;
        }
        public void setPopFlg(bool flg)
        {
            this.popFlg = flg;
        }

        public void setNeedSSL(bool flg)
        {
            this.needSSL = flg;
        }

        private bool OnRemoteCertificateValidationCallback(Object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }




        //	
        //	メール送信処理
        //	
        public void send(String from_address, String to_address, String title, String body)
        {

            //証明書検証用資料
            RemoteCertificateValidationCallback validationCallback
                = new RemoteCertificateValidationCallback(
                OnRemoteCertificateValidationCallback);

            bool ret;
            // A failed POP login throws E-MMMAIL0001 before any SMTP work is done.
            if (popFlg)
            {
                //
                //POPチェック
                //
                ret = pop_check();
                if (ret == false)
                {
                    //
                    //POPチェックエラー
                    //
                    throw new Exception("E-MMMAIL0001:POP認証に失敗しました");
                }
            }

            MailMessage msg;
            // MailMessage throws on a malformed or empty address; that error is rethrown as
            // E-MMMAIL0002 with the original kept as InnerException.
            try
            {
                //SMTP設定
                msg = new MailMessage(
                    from_address,
                    to_address
                );
            }
            catch (Exception ex)
            {
                //
                //メールアドレスエラー
                //
                throw new Exception("E-MMMAIL0002:メールアドレスが不正です", ex);
            }


            //件名をBase64でエンコードする
            //暗号化すると絵文字等の文字化けが発生するため今回は暗号化しないで実行する
            byte[] bs = System.Text.Encoding.GetEncoding("iso-2022-jp").GetBytes(title);
            string encTOPIC = "=?iso-2022-jp?B?" + System.Convert.ToBase64String(bs) + "?=";

            // Only the body encoding is set to iso-2022-jp; the subject is assigned as the plain
            // title text.
            msg.BodyEncoding = System.Text.Encoding.GetEncoding("iso-2022-jp");

            msg.Subject = title;
            msg.Body = body;

            SmtpClient client = new SmtpClient(smtp_server, smtp_port);

            client.Host = smtp_server;
            client.Credentials =
                new NetworkCredential(
                    smtp_userid,
                    smtp_passwd);


            if (this.needSSL)
            {
                client.EnableSsl = true;
            }
            else
            {
                client.EnableSsl = false;
            }

            // Timeout is in milliseconds, so a send may wait 100 seconds before failing; errors
            // from Send are not caught and reach the caller.
            client.Timeout = 100000;
            client.Port = smtp_port;

            client.Send(msg);
            msg.Dispose();
        }
        
        //	
        //	POP接続確認用
        //　
        public bool pop_check()
        {
            // Reads the server greeting, sends USER and PASS, and returns true only if both
            // replies start with "+OK", then sends QUIT and closes the socket.
            try
            {
                // POP3接続後USER
                TcpClient tc = new TcpClient(pop_server, pop_port);
                NetworkStream stream = tc.GetStream();

                string us, ps, quit_command;
                // Commands end in a bare newline and are sent as ASCII.
                us = "USER " + pop_userid + "\n";
                ps = "PASS " + pop_passwd + "\n";
                quit_command = "QUIT\n";

                byte[] usBytes = System.Text.Encoding.ASCII.GetBytes(us);
                byte[] psBytes = System.Text.Encoding.ASCII.GetBytes(ps);
                byte[] quioByte = System.Text.Encoding.ASCII.GetBytes(quit_command);

                byte[] buf = new byte[256];
                string responce = string.Empty;

                // 接続直後の応答 -----+OK POP3 Mail Receiver
                int readLength = stream.Read(buf, 0, buf.Length);

                // USERコマンドの実行と結果受信 ---+OK
                stream.Write(usBytes, 0, usBytes.Length);
                // Each reply is taken from a single Read of at most 256 bytes and only its start
                // is checked, so the status line is expected to arrive in one read.
                readLength = stream.Read(buf, 0, buf.Length);

                responce = string.Empty;
                responce = System.Text.Encoding.ASCII.GetString(buf, 0, readLength);
                if (!responce.StartsWith("+OK"))
                {
                    return false;
                }

                // PASSコマンドの実行と結果受信 ---+OK user successfully logged on
                stream.Write(psBytes, 0, psBytes.Length);
                readLength = stream.Read(buf, 0, buf.Length);

                responce = string.Empty;
                responce = System.Text.Encoding.ASCII.GetString(buf, 0, readLength);
                if (!responce.StartsWith("+OK"))
                {
                    return false;
                }

                stream.Write(quioByte, 0, quioByte.Length);

                stream.Close();
                tc.Close();

                return true;

            }
            catch
            {
                // Any connection or stream error, such as an unreachable server, is reported as
                // false rather than thrown.
                return false;
            }

        }
    }


}
