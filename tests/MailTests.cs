/*
 * Sends real mail through ClsSendMail to local SMTP and POP3 servers and checks what arrives as
 * files in a Maildir folder. The constructor empties that folder and stores default mail settings
 * before each test. Received parses every delivered file and decodes MIME-encoded subjects and
 * bodies, so assertions compare plain text. The tests cover a single message, customer mailings
 * with placeholders filled in, POP-before-SMTP authentication and the port setting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace valtavex
{
    public class MailTests : TestData
    {
        /// <summary>
        /// Each file in this folder is one delivered message.
        /// </summary>
        private const string MAILDIR = "/tmp/valtavex-hosts/maildir/new";

        /// <summary>
        /// xUnit runs this before every test, so each test starts with no delivered mail. The
        /// defaults are SMTP on port 10025, no POP authentication and the password secret.
        /// </summary>
        public MailTests()
        {
            foreach (string f in Directory.GetFiles(MAILDIR))
            {
                File.Delete(f);
            }
            Settings("127.0.0.1", "10025", "0", "secret");
        }

        // hosts.sh のSMTP・POP3に向けたメール設定（サーバ・利用者・パスワード・送信元は暗号化して保存）
        private void Settings(string server, string smtpPort, string needPopAuth, string passwd)
        {
            DbSettings db = new DbSettings();
            MmCrypt crypt = new MmCrypt();
            db.saveSettings("smtpServer", crypt.crypt(def.MM_SKEY_LOCAL_PASSWD, server));
            db.saveSettings("popServer", crypt.crypt(def.MM_SKEY_LOCAL_PASSWD, server));
            db.saveSettings("smtpUserid", crypt.crypt(def.MM_SKEY_LOCAL_PASSWD, "shop"));
            db.saveSettings("smtpPasswd", crypt.crypt(def.MM_SKEY_LOCAL_PASSWD, passwd));
            db.saveSettings("mailAddress", crypt.crypt(def.MM_SKEY_LOCAL_PASSWD, "shop@example.jp"));
            // Ports and the POP flag are stored in plain text. needPopAuth 1 makes sending log in
            // to POP first with the stored password.
            db.saveSettings("smtpPort", smtpPort);
            db.saveSettings("popPort", "10110");
            db.saveSettings("needPopAuth", needPopAuth);
        }

        // 受信したメール（件名・本文はMIMEを復号する）
        private class Mail
        {
            public string From, To, Subject, Body;
        }

        private static List<Mail> Received()
        {
            List<Mail> list = new List<Mail>();
            foreach (string f in Directory.GetFiles(MAILDIR))
            {
                // ISO-8859-1 maps every byte to one char, so the raw bytes survive until charset
                // decoding.
                string raw = Encoding.GetEncoding("iso-8859-1").GetString(File.ReadAllBytes(f));
                // Headers end at the first blank line. Folded header lines are joined with a
                // space, so each header is on one line for h.
                int sep = raw.IndexOf("\n\n");
                string head = raw.Substring(0, sep).Replace("\n ", " ");
                // Returns the value of the named header, or an empty string when it is absent.
                Func<string, string> h = name => Regex.Match(head, "^" + name + ": (.*)$", RegexOptions.Multiline).Groups[1].Value;
                Mail m = new Mail();
                m.From = h("From");
                m.To = h("To");
                // Decodes each encoded word of the form =?charset?B or Q?text?=. B is Base64, and
                // Q is quoted-printable with _ standing for a space.
                m.Subject = Regex.Replace(h("Subject"), @"=\?([^?]+)\?([BbQq])\?([^?]*)\?=", w =>
                    Encoding.GetEncoding(w.Groups[1].Value).GetString(w.Groups[2].Value.ToUpper() == "B"
                        ? Convert.FromBase64String(w.Groups[3].Value) : Unquote(w.Groups[3].Value.Replace('_', ' '))));
                string body = raw.Substring(sep + 2);
                // Bytes are recovered by the Content-Transfer-Encoding. They are then read with
                // the charset from Content-Type, and CRLF is turned into LF.
                byte[] bytes = h("Content-Transfer-Encoding") == "base64" ? Convert.FromBase64String(body)
                    : h("Content-Transfer-Encoding") == "quoted-printable" ? Unquote(body) : Encoding.GetEncoding("iso-8859-1").GetBytes(body);
                m.Body = Encoding.GetEncoding(Regex.Match(h("Content-Type"), "charset=\"?([^\";]+)").Groups[1].Value).GetString(bytes).Replace("\r\n", "\n");
                list.Add(m);
            }
            // Sorting by recipient gives a fixed order: hanako@ comes before taro@.
            return list.OrderBy(m => m.To).ToList();
        }

        // quoted-printable の復号
        private static byte[] Unquote(string s)
        {
            // Removes soft line breaks first, so that =E3= followed by a line break and 81 becomes
            // =E3=81, i.e. bytes E3 81.
            s = Regex.Replace(s, "=\r?\n", "");
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < s.Length; i++)
            {
                // Needs two hex digits after the =; anything else is taken as a literal byte.
                if (s[i] == '=' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
                {
                    bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                {
                    bytes.Add((byte)s[i]);
                }
            }
            return bytes.ToArray();
        }

        [Fact]
        public void SendMailDeliversSubjectAndBodyFromTheShop()
        {
            new ClsSendMail().sendMail("taro@example.jp", "ポイントのお知らせ", "山田様\r\n残高は120ポイントです");
            Mail m = Received().Single();
            Assert.Equal("shop@example.jp", m.From);
            Assert.Equal("taro@example.jp", m.To);
            Assert.Equal("ポイントのお知らせ", m.Subject);
            // The CRLF sent arrives as LF after decoding, and a trailing line end is trimmed.
            Assert.Equal("山田様\n残高は120ポイントです", m.Body.TrimEnd('\n'));

            // 宛先が不正なら送らずにエラーにする
            Exception ex = Assert.ThrowsAny<Exception>(() => new ClsSendMail().sendMail("taro@@example", "件名", "本文"));
            Assert.StartsWith("E-MMMAIL0002", ex.Message);
            Assert.Single(Received());
        }

        [Fact]
        public void CustomerMailsGoOnlyToAllowedAddressesWithTheirOwnNameAndPage()
        {
            DbCustomer db = new DbCustomer();
            db.saveWithEncrypt(Customer("C1", "M001", "山田太郎", "", "taro@example.jp"));
            // C2 has no name, so @CUST_NAME@ becomes the address. C3 has refused mail and C4 has
            // no address, so neither is sent anything.
            db.saveWithEncrypt(Customer("C2", "M002", "", "", "hanako@example.jp"));
            TblCustomer refused = Customer("C3", "M003", "鈴木次郎", "", "jiro@example.jp");
            refused.notifyMailFlg = "0";
            db.saveWithEncrypt(refused);
            db.saveWithEncrypt(Customer("C4", "M004", "高橋", "", ""));
            // The store id goes into each customer's my page URL.
            new DbSettings().saveSettings("storeid", "S01");
            string body = "@CUST_NAME@様\r\n@MY_PAGE_URL@";
            string[] expected = {
                "山田太郎様\n" + def.getMyPageUrl("S01", "C1", "taro@example.jp"),
                "hanako@example.jp様\n" + def.getMyPageUrl("S01", "C2", "hanako@example.jp") };

            new ClsSendMail().sendMail2(db.loadAllData(), "タッチ通知", body);
            List<Mail> mails = Received();
            // Sorted by recipient, so mails[1] is taro's and is compared with expected[0].
            Assert.Equal(new[] { "hanako@example.jp", "taro@example.jp" }, mails.Select(m => m.To));
            Assert.Equal(expected[0], mails[1].Body.TrimEnd('\n'));
            Assert.Equal(expected[1], mails[0].Body.TrimEnd('\n'));

            foreach (string f in Directory.GetFiles(MAILDIR))
            {
                File.Delete(f);
            }
            // Given ids instead of customers, sendNormalMail must reach the same two recipients
            // with the same bodies.
            new ClsSendMail().sendNormalMail(new List<string> { "C1", "C2", "C3", "C4" }, "お知らせ", body);
            mails = Received();
            Assert.Equal(new[] { "hanako@example.jp", "taro@example.jp" }, mails.Select(m => m.To));
            Assert.Equal(expected[0], mails[1].Body.TrimEnd('\n'));
            Assert.Equal(expected[1], mails[0].Body.TrimEnd('\n'));
        }

        [Fact]
        public void PopBeforeSmtpLetsOnlyTheRightPasswordThrough()
        {
            // POP before SMTP with the right password lets the message through.
            Settings("127.0.0.1", "10025", "1", "secret");
            new ClsSendMail().sendMail("taro@example.jp", "件名", "本文");
            Assert.Single(Received());

            Settings("127.0.0.1", "10025", "1", "wrong");
            // A wrong POP password stops sending with E-MMMAIL0001, and still only one message
            // exists.
            Exception ex = Assert.ThrowsAny<Exception>(() => new ClsSendMail().sendMail("jiro@example.jp", "件名", "本文"));
            Assert.StartsWith("E-MMMAIL0001", ex.Message);
            Assert.Single(Received());
        }

        [Fact]
        public void EmptyPortKeepsTheDefaultAndNonNumericPortThrows()
        {
            // 既定の25番には何も待ち受けていない
            Settings("127.0.0.1", "", "0", "secret");
            // An empty port setting leaves the client on port 25.
            Assert.ThrowsAny<System.Net.Mail.SmtpException>(() => new ClsSendMail().sendMail("taro@example.jp", "件名", "本文"));
            // Full-width digits are not accepted as a port number and raise FormatException.
            Settings("127.0.0.1", "２５", "0", "secret");
            Assert.Throws<FormatException>(() => new ClsSendMail().sendMail("taro@example.jp", "件名", "本文"));
            // Neither attempt delivered anything.
            Assert.Empty(Received());
        }
    }
}
