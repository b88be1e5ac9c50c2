/*
 * Main window: on load it fills the app grid and starts receiving caller numbers on the COM port
 * named in settings. When a call arrives on the serial-port thread, the number is parked in
 * telNumber. onPhoneCall is then run on the UI thread, where it logs the call and shows the
 * matching customer's details. The app buttons set try mode, then run the grid's apps, and the
 * other buttons open mail-body editors, the call history or the usage list.
 */
using System;
using System.Windows.Forms;

namespace valtavex
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Created in Form1_Load and used by both app buttons.
        /// </summary>
        private ClsTabApp tabApp;       // アプリ一覧
        private AlohaUSB aloha;         // 着信番号表示ボックス
        /// <summary>
        /// Hands the number from the serial thread to onPhoneCall on the UI thread.
        /// </summary>
        private string telNumber;       // 受信した着信番号

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // アプリ一覧の表示
            tabApp = new ClsTabApp(dataGridViewApp);
            tabApp.tabSetup();
            tabApp.tabDisp();

            // 着信番号の受信開始（COMポートの設定がない場合は受信しない）
            DbSettings dbSettings = new DbSettings();
            // The port name comes from the "comPort" setting, and aloha_onPhoneCall is registered
            // as the callback for each received number.
            aloha = new AlohaUSB(new AlohaEventHandler(aloha_onPhoneCall), dbSettings.loadSettings("comPort"));
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            // ポートの開放
            aloha.portDispose();
        }

        //**
        //* 顧客情報を読み込んで表示する
        //**
        public void pload_data(string id)
        {
            DbCustomer dbCustomer = new DbCustomer();
            // The customer is read with decryption, and its fields are copied straight into the
            // read-only boxes.
            TblCustomer tbl = dbCustomer.loadWithDecrypt(id);
            textBoxStapoId.Text = tbl.stapoid;
            textBoxName.Text = tbl.name;
            textBoxTel.Text = tbl.tel;
            textBoxMail.Text = tbl.mail_address;
        }

        // 着信（シリアルポートのスレッドから呼ばれる）
        internal void aloha_onPhoneCall(string telNumber)
        {
            this.telNumber = telNumber;
            // Invoke blocks until onPhoneCall finishes on the UI thread. A second call therefore
            // cannot overwrite telNumber while the first is still being handled.
            Invoke(new onPhoneCallDelegate(onPhoneCall));
        }

        // 着信履歴に記録し、発信者の顧客を表示する
        private void onPhoneCall()
        {
            TblTelHistory tbl = new TblTelHistory();
            // The call time is taken when the UI thread handles the call, in the same format that
            // save uses for its stamp.
            tbl.call_datetime = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
            tbl.tel = telNumber;
            DbTelHistory dbTelHistory = new DbTelHistory();
            dbTelHistory.save(tbl);

            DbCustomer dbCustomer = new DbCustomer();
            TblCustomer tblcus = dbCustomer.loadDataByTelNumber(telNumber);
            // Unknown numbers are still logged, but the displayed customer is left unchanged.
            if (tblcus != null)
            {
                pload_data(tblcus.id);
            }
        }

        // アプリ確認
        private void buttonAppTry_Click(object sender, EventArgs e)
        {
            // Confirm and Execute differ only in the flag passed to setTryFlg before the same
            // execApp call.
            tabApp.setTryFlg(true);
            tabApp.execApp(dataGridViewApp);
        }

        // アプリ実行
        private void buttonAppExec_Click(object sender, EventArgs e)
        {
            tabApp.setTryFlg(false);
            tabApp.execApp(dataGridViewApp);
        }

        // タッチ記録
        private void buttonCont_Click(object sender, EventArgs e)
        {
            FormCont formCont = new FormCont();
            // Opened modally, so the main window waits until the dialog closes.
            formCont.ShowDialog(this);
        }

        // 着信履歴
        private void buttonTelHistory_Click(object sender, EventArgs e)
        {
            // Opened modelessly with this form as owner, so the history window stays on top while
            // the main window remains usable.
            FormTelHistory formTelHistory = new FormTelHistory();
            formTelHistory.Owner = this;
            formTelHistory.Show();
        }

        // 自動送信メール文面
        private void buttonAutoMailBody_Click(object sender, EventArgs e)
        {
            FormNotifyMailBody formNotifyMailBody = new FormNotifyMailBody();
            formNotifyMailBody.ShowDialog(this);
        }

        // タッチ通知メール文面（ボタンのTagがカテゴリ番号）
        private void buttonContMail_Click(object sender, EventArgs e)
        {
            MmDef mmDef = new MmDef();
            // The Tag of each of the four buttons picks the file. For example, buttonContMail3
            // edits contmailbody3.txt in the data folder.
            FormEditMailBody formEditMailBody = new FormEditMailBody(mmDef.MM_PATH_CONT_MAIL_BODY_BASE + ((Button)sender).Tag + ".txt");
            formEditMailBody.ShowDialog(this);
        }

        // 利用状況一覧
        private void buttonAllList_Click(object sender, EventArgs e)
        {
            ClsAllList clsAllList = new ClsAllList();
            clsAllList.dispAllList();
        }
    }
}
