/*
 * Drives the Windows Forms screens as a user would: the touch log reading cards through the FeliCa
 * stub, the call history list, the mail body editors, the app list grid, caller id and the usage
 * report. Forms are really shown, controls are reached by name through Find and pressed with
 * PerformClick, and results are checked on screen and in the files written. Where a screen blocks
 * in a modal loop or waits for events no window manager sends, timers on the form's own thread act
 * in its place. WaitFor polls from the test thread until the expected state appears.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace valtavex
{
    public class ScreenTests : TestData
    {
        // 条件が満たされるまで待つ（最大5秒）
        private static bool WaitFor(Func<bool> cond)
        {
            // Checks up to 50 times, 100 ms apart, then once more, so a condition that turns true
            // about 1.2 s in ends the wait after about 12 rounds.
            for (int i = 0; i < 50 && !cond(); i++)
            {
                Thread.Sleep(100);
            }
            return cond();
        }

        private int ContLines()
        {
            // No file yet counts as zero lines.
            return File.Exists(def.MM_PATH_CONT_CSV) ? Lines(def.MM_PATH_CONT_CSV).Length : 0;
        }

        [Fact]
        public void TouchLogAddsOneLinePerNewCardWithCategoryChosen()
        {
            string card = Path.Combine(def.MM_PATH_DATA_DIR, "card.txt");
            // The stub reader takes its card from this file. The file does not exist yet, so no
            // card is on the reader.
            Environment.SetEnvironmentVariable("FELICA_CARD", card);
            // タッチ通知メールの対象（送信はライセンス確認で止まる）
            new DbCustomer().saveWithEncrypt(Customer("0123456789ABCDEF", "M001", "山田太郎", "", "taro@example.jp"));
            new DbSettings().saveSettings("contMail2Flg", "1");
            // Assigned on the UI thread and read from the test thread. The lambdas capture the
            // variable, so they see the form once it exists.
            FormCont form = null;
            // ウィンドウマネージャのないXvfbではActivatedが来ないので、前面になったときと同じく発生させる
            Action activated = () => typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { EventArgs.Empty });
            // ShowDialog blocks in its own message loop on this thread, leaving the test thread
            // free to place cards and wait. The timers created here tick on that loop.
            Thread ui = new Thread(() =>
            {
                form = new FormCont();
                System.Windows.Forms.Timer activate = new System.Windows.Forms.Timer();
                activate.Interval = 100;
                // Ticks once, raising activation shortly after the dialog is up.
                activate.Tick += (s, e) =>
                {
                    activate.Stop();
                    activated();
                };
                activate.Start();
                // カードを置いたまま選択を促されたら、画面のメッセージループから分類を選ぶ
                System.Windows.Forms.Timer choose = new System.Windows.Forms.Timer();
                choose.Interval = 100;
                // Polls until the prompt text appears, then picks radioButton2. This is why the
                // category recorded below is 2.
                choose.Tick += (s, e) =>
                {
                    if (Find<Label>(form, "labelContSelection").Text == "ボタンを押して選択してください")
                    {
                        choose.Stop();
                        Find<RadioButton>(form, "radioButton2").Checked = true;
                    }
                };
                choose.Start();
                form.ShowDialog();
            });
            ui.Start();
            try
            {
                // Invoke and BeginInvoke below need the form's handle to exist.
                Assert.True(WaitFor(() => form != null && form.IsHandleCreated));
                // Writing the id into the file places the card on the reader.
                File.WriteAllText(card, "0123456789ABCDEF");
                Assert.True(WaitFor(() => ContLines() == 1));
                form.BeginInvoke(activated);   // 読み取り中に再び前面になっても、読み取りは重ねて始まらない
                Thread.Sleep(1000);
                Assert.Equal(1, ContLines());   // 置いたままのカードは、メールが失敗しても1回だけ
                // The third field is the chosen category.
                Assert.Equal("2", Lines(def.MM_PATH_CONT_CSV)[0].Split(',')[2]);

                File.WriteAllText(card, "00112233445566FF");
                Assert.True(WaitFor(() => ContLines() == 2));
                // The second field is the IDm, and the first starts with today's date.
                string[] cols = Lines(def.MM_PATH_CONT_CSV)[1].Split(',');
                Assert.Equal("00112233445566FF", cols[1]);
                Assert.Equal("2", cols[2]);
                Assert.Equal(DateTime.Now.ToString("yyyy.MM.dd"), cols[0].Substring(0, 10));

                // 離して置き直した同じカードは、また記録する
                File.Delete(card);
                // The pause gives the reader time to see the card gone before it is placed again.
                Thread.Sleep(1000);
                File.WriteAllText(card, "00112233445566FF");
                Assert.True(WaitFor(() => ContLines() == 3));
            }
            finally
            {
                // Clicks button1 on the form's own thread to end the dialog, so that ui.Join can
                // return.
                File.Delete(card);   // 読み取りの繰り返しが止まらなくても画面が応答するように
                form.Invoke((MethodInvoker)(() => Find<Button>(form, "button1").PerformClick()));
                ui.Join();
                // Without the variable, the stub reports no reader, so later tests start without
                // one.
                Environment.SetEnvironmentVariable("FELICA_CARD", null);
            }
        }

        // 次に開くメッセージボックスを閉じ、その見出しを返す
        private static Func<string> CloseNextMessageBox()
        {
            string caption = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        timer.Stop();
                        caption = f.Text;
                        f.Close();
                        return;
                    }
                }
            };
            timer.Start();
            return () => { timer.Stop(); return caption; };
        }

        [Fact]
        public void CallHistoryShowsCustomerAndSelectLoadsOnlyMatchedRows()
        {
            new DbCustomer().saveWithEncrypt(Customer("C1", "M001", "山田太郎", "03-1234-5678", "taro@example.jp"));
            // Each history line holds the call time, the number and a second time. The first
            // number matches C1's stored 03-1234-5678 once hyphens are dropped.
            Write(def.MM_PATH_TELHISTORY_CSV,
                "2026.12.01 10:00:00,0312345678,2026.12.01 10:00:00",
                "2026.12.02 10:00:00,0999999999,2026.12.02 10:00:00");
            using (Form1 main = new Form1())
            {
                main.Show();
                Find<Button>(main, "buttonTelHistory").PerformClick();
                // The history window opens as a form owned by the main form, and it must be the
                // only one.
                FormTelHistory form = (FormTelHistory)Assert.Single(main.OwnedForms);
                DataGridView grid = Find<DataGridView>(form, "dataGridViewTelHistory");
                Assert.Equal(2, grid.Rows.Count);
                // 新しい着信が先頭
                Assert.Equal("0999999999", grid.Rows[0].Cells[1].Value);
                // An unknown number shows an empty name.
                Assert.Equal("", grid.Rows[0].Cells[2].Value);
                Assert.Equal("山田太郎", grid.Rows[1].Cells[2].Value);

                grid.CurrentCell = grid.Rows[0].Cells[0];
                Func<string> shown = CloseNextMessageBox();
                // Opening the unknown caller shows a 呼出エラー box and leaves the main form's name
                // empty.
                Find<Button>(form, "buttonOpen").PerformClick();
                Assert.Equal("呼出エラー", shown());
                Assert.Equal("", Find<TextBox>(main, "textBoxName").Text);

                grid.CurrentCell = grid.Rows[1].Cells[0];
                Find<Button>(form, "buttonOpen").PerformClick();
                // Opening the known caller loads the customer into the main form.
                Assert.Equal("山田太郎", Find<TextBox>(main, "textBoxName").Text);
                form.Close();
            }
        }

        [Fact]
        public void BodyEditorsSaveOneEncryptedLinePerLineAndShowItAgain()
        {
            string file = def.MM_PATH_CONT_MAIL_BODY_BASE + "3.txt";
            FormEditMailBody edit = new FormEditMailBody(file);
            edit.Show();
            Find<TextBox>(edit, "textBoxEditMailBody").Lines = new string[] { "@CUST_NAME@様", "ご来店ありがとうございます" };
            Find<Button>(edit, "button1").PerformClick();
            FormNotifyMailBody notify = new FormNotifyMailBody();
            notify.Show();
            Find<TextBox>(notify, "textBoxNotifyMailBody").Lines = new string[] { "ポイント残高のお知らせ", "", "またのご来店を" };
            Find<Button>(notify, "button1").PerformClick();

            MmCrypt crypt = new MmCrypt();
            string[] lines = Lines(file);
            Assert.Equal(2, lines.Length);
            Assert.Equal("ご来店ありがとうございます", crypt.decrypt(def.getSkey(), lines[1]));
            Assert.DoesNotContain("ご来店", lines[1]);
            // The automatic-mail body keeps its empty middle line, giving three lines.
            Assert.Equal(3, Lines(def.MM_PATH_AUTO_MAIL_BODY).Length);

            // A newly opened editor reads the file back and joins the lines with
            // Environment.NewLine.
            Assert.Equal("@CUST_NAME@様\r\nご来店ありがとうございます".Replace("\r\n", Environment.NewLine),
                Find<TextBox>(new FormEditMailBody(file), "textBoxEditMailBody").Text);
            Assert.Equal(new string[] { "ポイント残高のお知らせ", "", "またのご来店を" },
                Find<TextBox>(new FormNotifyMailBody(), "textBoxNotifyMailBody").Lines);
        }

        private void App(string name, params string[] lines)
        {
            // The app folder is created first, so Write has somewhere to put the file.
            Directory.CreateDirectory(def.MM_PATH_APP_DIR);
            Write(Path.Combine(def.MM_PATH_APP_DIR, name + ".ini"), lines);
        }

        [Fact]
        public void AppsGridListsDefinitionsWithTheirState()
        {
            string today = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
            string yesterday = DateTime.Now.AddDays(-1).ToString("yyyy.MM.dd HH:mm:ss");
            // a and b differ only in the date of their last run, yesterday against today.
            App("a", "#TITLE", "毎日", "#AUTHOR", "本部", "#TIMING", "ONCEADAY", "#EXEC_DATETIME", yesterday);
            App("b", "#TITLE", "本日済", "#AUTHOR", "本部", "#TIMING", "ONCEADAY", "#EXEC_DATETIME", today);
            App("c", "#TITLE", "一回済", "#AUTHOR", "本部", "#TIMING", "ONCE", "#EXEC_DATETIME", "2026.01.05 09:00:00");
            App("d", "#TITLE", "要修正", "#AUTHOR", "本部", "#MAILBODY", "@@@REPLACE@@@");
            App("e", "#TITLE", "期限切れ", "#AUTHOR", "本部", "#EXPIRY_DATE", "2000/01/01");
            App("f", "#TITLE", "新しい", "#AUTHOR", "本部", "#API_VERSION", "2.1.0");
            App("g", "#AUTHOR", "本部", "#API_VERSION", "2.0.1");
            using (Form1 main = new Form1())
            {
                main.Show();
                DataGridView grid = Find<DataGridView>(main, "dataGridViewApp");
                // Rows are keyed by title (column 2) so their order does not matter. A duplicate
                // title would make Add throw.
                var rows = new System.Collections.Generic.SortedDictionary<string, DataGridViewRow>();
                foreach (DataGridViewRow row in grid.Rows)
                {
                    rows.Add((string)row.Cells[2].Value, row);
                }
                // Only four rows: the definitions e, f and g are not listed.
                Assert.Equal(new string[] { "一回済", "本日済", "毎日", "要修正" }, rows.Keys);
                // Column 0 is the run check box and column 1 the state. A daily app last run
                // yesterday is checked, has no state and can be edited.
                Assert.Equal(true, rows["毎日"].Cells[0].Value);
                Assert.Equal("", rows["毎日"].Cells[1].Value);
                Assert.False(rows["毎日"].ReadOnly);
                // Apps already run show the date of that run; the one needing its body fixed shows
                // 要修正.
                Assert.Equal(today.Substring(0, 10), rows["本日済"].Cells[1].Value);
                Assert.Equal("2026.01.05", rows["一回済"].Cells[1].Value);
                Assert.Equal("要修正", rows["要修正"].Cells[1].Value);
                foreach (string locked in new string[] { "本日済", "一回済", "要修正" })
                {
                    Assert.Equal(false, rows[locked].Cells[0].Value);
                    Assert.True(rows[locked].ReadOnly);
                }
            }
        }

        [Fact]
        public void CallerIdRecordsTheCallAndShowsTheCaller()
        {
            new DbCustomer().saveWithEncrypt(Customer("C2", "M002", "佐藤花子", "090-1111-2222", "hanako@example.jp"));
            using (Form1 main = new Form1())
            {
                main.Show();
                // 開けないポートでは受信しない
                Assert.False(new AlohaUSB(main.aloha_onPhoneCall, "COM99").isActive());
                // シリアルポートのスレッドから呼ばれる
                Thread port = new Thread(() => main.aloha_onPhoneCall("09011112222"));
                port.Start();
                // Any work the handler passes to the form's thread runs only while this thread
                // pumps messages; blocking in Join could wait forever.
                while (port.IsAlive)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.Equal("佐藤花子", Find<TextBox>(main, "textBoxName").Text);
            }
            // The call is logged with its number and today's date.
            string[] cols = Lines(def.MM_PATH_TELHISTORY_CSV)[0].Split(',');
            Assert.Equal("09011112222", cols[1]);
            Assert.Equal(DateTime.Now.ToString("yyyy.MM.dd"), cols[0].Substring(0, 10));
        }

        [Fact]
        public void UsageListHasOneRowPerMemberWithPoints()
        {
            new DbCustomer().saveWithEncrypt(Customer("C1", "M001", "山田太郎", "", ""));
            new DbCustomer().saveWithEncrypt(Customer("C2", "M002", "佐藤花子", "", ""));
            // The ANONYMOUS row and the row with an empty id must not become report rows. C1 has
            // 120 points and C2 has 30.
            Write(def.MM_PATH_POINT_CSV, "ANONYMOUS,5", ",3", "C1,120", "C2,30");
            // Monoではレポートを開けない（Process.Startが失敗する）が、ファイルは残る
            Assert.ThrowsAny<Exception>(() => new ClsAllList().dispAllList());
            // The report file stays on disk even though opening it failed, and it is read as
            // Shift_JIS.
            string html = File.ReadAllText(def.MM_PATH_HTML_TMP_FILE, Sjis);
            Assert.Contains("<tr><td>1</td><td>C1</td><td>M001</td><td>山田太郎</td><td>120</td></tr>", html);
            Assert.Contains("<tr><td>2</td><td>C2</td><td>M002</td><td>佐藤花子</td><td>30</td></tr>", html);
            Assert.DoesNotContain("ANONYMOUS", html);
            // Splitting on <tr gives one more part than there are rows. Three rows means one row
            // besides the two member rows.
            Assert.Equal(3, html.Split(new string[] { "<tr" }, StringSplitOptions.None).Length - 1);
        }
    }
}
