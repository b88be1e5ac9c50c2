/*
 * Runs a card-touch recording screen. The user picks one of four categories with button-style
 * radio buttons, and while the form is active a loop polls a FeliCa reader. Each newly placed
 * card's IDm is saved with the chosen category through DbCont, a beep plays, and the customer is
 * mailed when both their flag and the category's setting allow it. Callers must set button texts
 * and disable categories before showing the form, because Load reads the s1–s4 flags. The loop
 * ends only through the cancel button.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Media;
using System.Collections.Generic;

namespace valtavex
{
    public partial class FormCont : Form
    {
        /// <summary>
        /// Set by the cancel button and checked at the top of each loop pass; the click itself is
        /// only processed during the loop's DoEvents calls.
        /// </summary>
        private bool canceled = false;
        private bool reading = false;     // 読み取りの繰り返しが動いている
        /// <summary>
        /// Each flag is true while its category is selectable; Load counts the true flags, and the
        /// setSnDisable methods clear them together with the button's Enabled.
        /// </summary>
        public bool s1 = true;
        public bool s2 = true;
        public bool s3 = true;
        public bool s4 = true;
        public FormCont()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Pre-selects a category only when exactly one is enabled. Each Checked = true fires
        /// CheckedChanged, which copies that button's text into the label. With none or several
        /// enabled, all buttons are unchecked and the label is reset: for example, s1 and s3 true
        /// gives count 2 and no selection, so the user must choose.
        /// </summary>
        private void FormCont_Load(object sender, EventArgs e)
        {
            int count = 0;
            if (s1)
            {
                count++;
                labelContSelection.Text = radioButton1.Text;
                radioButton1.Checked = true;
            }
            if (s2)
            {
                count++;
                labelContSelection.Text = radioButton2.Text;
                radioButton2.Checked = true;
            }
            if (s3)
            {
                count++;
                labelContSelection.Text = radioButton3.Text;
                radioButton3.Checked = true;
            }
            if (s4)
            {
                count++;
                labelContSelection.Text = radioButton4.Text;
                radioButton4.Checked = true;
            }
            if (count == 0 || count >= 2)
            {
                radioButton1.Checked = false;
                radioButton2.Checked = false;
                radioButton3.Checked = false;
                radioButton4.Checked = false;

                labelContSelection.Text = "(未選択)";
            }

        }
        /// カードのIDmを読み込んで、16進数文字列に変換して返す
        private string read(FelicaLib.Felica felica)
        {
            felica.Polling((int)FelicaLib.SystemCode.Any);
            byte[] data = felica.IDm();
            string idm = "";
            // Each byte becomes two uppercase hex digits with a leading zero, so bytes 0x01, 0x2E
            // give "012E"; the loop compares these strings to detect a new card.
            for (int i = 0; i < data.Length; i++)
            {
                idm += data[i].ToString("X2");
            }
            return idm;
        }

        /// <summary>
        /// Must be called before the form is shown to keep this category out of Load's initial
        /// selection; called later, it only disables the button.
        /// </summary>
        public void setS1Disable()
        {
            radioButton1.Enabled = false;
            s1 = false;
        }

        public void setS2Disable()
        {
            radioButton2.Enabled = false;
            s2 = false;
        }

        public void setS3Disable()
        {
            radioButton3.Enabled = false;
            s3 = false;
        }

        public void setS4Disable()
        {
            radioButton4.Enabled = false;
            s4 = false;
        }

        public void setS1String(string tmpstr)
        {
            radioButton1.Text = tmpstr;
        }
        public void setS2String(string tmpstr)
        {
            radioButton2.Text = tmpstr;
        }
        public void setS3String(string tmpstr)
        {
            radioButton3.Text = tmpstr;
        }
        public void setS4String(string tmpstr)
        {
            radioButton4.Text = tmpstr;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            canceled = true;
            Close();
        }

        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            labelContSelection.Text = radioButton1.Text;
        }

        private void radioButton2_CheckedChanged(object sender, EventArgs e)
        {
            labelContSelection.Text = radioButton2.Text;
        }

        private void radioButton3_CheckedChanged(object sender, EventArgs e)
        {
            labelContSelection.Text = radioButton3.Text;
        }

        private void radioButton4_CheckedChanged(object sender, EventArgs e)
        {
            labelContSelection.Text = radioButton4.Text;
        }
        /// <summary>
        /// Maps the first checked button to "1"–"4", or to "0" when none is checked; the loop
        /// treats "0" as no category chosen and records nothing.
        /// </summary>
        private string getCategory()
        {
            if (radioButton1.Checked == true)
            {
                return "1";
            }
            else if (radioButton2.Checked == true)
            {
                return "2";
            }
            else if (radioButton3.Checked == true)
            {
                return "3";
            }
            else if (radioButton4.Checked == true)
            {
                return "4";

            }

            return "0";
        }

        /// <summary>
        /// Runs the whole read loop on the UI thread, kept responsive only by the DoEvents calls;
        /// it returns only on cancel, and the form is redrawn only in between. Activated again
        /// while the loop runs, it returns at once and the running loop goes on.
        /// </summary>
        private void FormCont_Activated(object sender, EventArgs e)
        {
            if (reading)
            {
                return;
            }
            reading = true;
            DbCustomer dbcus = new DbCustomer();
            TblCustomer tblcus = new TblCustomer();
            string idm = "";
            string ret_idm_old = "";


            TblCont tbl = new TblCont();
            DbCont dbcont = new DbCont();

            while (true)
            {
                if (canceled)     // キャンセルされた
                {
                    return;
                }

                try
                {
                    idm = "";
                    using (FelicaLib.Felica felica = new FelicaLib.Felica())
                    {
                        // Felicaを読む
                        idm = read(felica);
                    }

                    // A card is recorded once per placement: the same IDm read on later passes is
                    // skipped until a failed read clears ret_idm_old.
                    if (idm != ret_idm_old)
                    {
                        tbl.category = getCategory();
                        if (tbl.category == "0")
                        {
                            // アイコンが未選択なら何もしない。
                            labelContSelection.Text = "ボタンを押して選択してください";
                            // カードは記録していないので、選択されるまで画面を更新して待ち、同じカードを読み直す。
                            Application.DoEvents();
                            Thread.Sleep(200);
                            continue;
                        }
                        tbl.id = idm;
                        // 記録したカードは、メール送信が失敗しても置かれている間は再び記録しない。
                        ret_idm_old = idm;
                        // Saving comes before the customer lookup and mail, so the card stays
                        // recorded even if those later steps throw into the catch below.
                        dbcont.save(tbl);

                        // ビープ音を鳴らす
                        SystemSounds.Asterisk.Play();

                        // customerファイルのチェック＆項目取得。
                        tblcus = dbcus.loadWithDecrypt(tbl.id);

                        // Mail goes out only when the customer's flag is exactly "1"; sendMail
                        // then applies a second, per-category switch from settings.
                        if (tblcus.notifyMailFlg == "1")
                        {
                            // メール通知
                            sendMail(tblcus);
                        }
                    }
                }
                catch (Exception ex)
                {
                    string tmp = ex.Message;
                    // 読み取りに失敗した（カードが離された）ら、次に置かれたカードは同じカードでも記録する。
                    if (idm == "")
                    {
                        ret_idm_old = "";
                    }
                    Application.DoEvents();

                    Thread.Sleep(200);

                    Application.DoEvents();
                }

                // 画面の更新
                Application.DoEvents();

                // Each pass waits about 200 ms between DoEvents calls, plus another 200 ms after a
                // failed read. This sets the polling rate and lets the window repaint and take
                // clicks.
                Thread.Sleep(200);

                // 画面の更新
                Application.DoEvents();
            }
        }


        /// <summary>
        /// Recomputes the category from the checked button; with none checked, s_category stays
        /// empty and the settings key read below becomes "contMailFlg".
        /// </summary>
        private void sendMail(TblCustomer tbl)
        {
            string s_category = "";

            if (radioButton1.Checked == true)
            {
                s_category = "1";
            }
            else if (radioButton2.Checked == true)
            {
                s_category = "2";
            }
            else if (radioButton3.Checked == true)
            {
                s_category = "3";
            }
            else if (radioButton4.Checked == true)
            {
                s_category = "4";

            }

            // 送信確認。
            DbSettings dbs = new DbSettings();
            // Mail for a category is sent only when its setting is exactly "1", for example
            // "contMail2Flg" for button 2.
            string s_filter = dbs.loadSettings("contMail" + s_category + "Flg");

            if ( s_filter != "1")
            {
                return;
            }

            MmDef mmdef = new MmDef();
            DbMailBody dbmb = new DbMailBody();


            // The body file is the base path plus the category and ".txt", for example base +
            // "2.txt". A failed read gives null, and in C# null + s_cm is just the coupon text.
            string s_bodystr = dbmb.getMailBody(mmdef.MM_PATH_CONT_MAIL_BODY_BASE + s_category + ".txt");

            // クーポン情報を追加
            OnlineCoupon oc = new OnlineCoupon();
            string s_cm = oc.getCmByLic();

            ClsSendMail csm = new ClsSendMail();

            List<TblCustomer> tbls = new List<TblCustomer>();

            tbls.Add(tbl);

            csm.sendMail2(
                tbls,
                "StaPoタッチ通知メール",
                s_bodystr + s_cm);
        }
    }
}
