/*
 * Utility routines for the data files and settings: a mod-10 check digit test, copying the data
 * files to and from a temporary folder, point expiry day counts, building login query URLs, Base64
 * and Shift_JIS text helpers, upload of point.csv, and numbered-generation backups. Settings come
 * from DbSettings and paths from MmDef, and the methods that need them create their own instances.
 * getPointLimitDay stores the computed expiry date in the one instance field, so
 * getPointLimitDateStr must be called afterwards on the same instance. tmpBackup and tmpRestore
 * use the same temp file names and must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace valtavex {
    class MmUtil {
        /// <summary>
        /// Holds the expiry date as yyyy/MM/dd from the last getPointLimitDay call that reached a
        /// date branch; starts empty and is not cleared on the 99999 or no-match paths.
        /// </summary>
        private string pointLimitDate = "";

        /// <summary>
        /// チェックディジットチェック
        /// </summary>
        public bool check_bit(String target) {
            // An empty string passes. Otherwise every character but the last is summed as a digit
            // and the sum mod 10 must equal the last digit: "1236" gives 1+2+3=6, matching 6, so
            // true, while "1234" gives false. A one-character input has sum 0, so only "0" passes;
            // a non-digit makes int.Parse throw FormatException, and null throws at Equals.
            if (target.Equals("")) {
                return true;
            }
            int sum = 0;
            // ここで指定された文字列チェック
            for (int i = 0; i < target.Length - 1; i++) {
                sum = sum + int.Parse(target.Substring(i, 1));
            }
            int mod = sum % 10;
            int checkChar = int.Parse(target.Substring(target.Length - 1, 1));
            if (mod == checkChar) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Copies each data file that exists into MM_PATH_TMP under a fixed name, overwriting
        /// earlier copies; absent files are skipped and leave any older temp copy in place. Returns
        /// null on success or the exception message, in which case files copied before the failure
        /// stay copied. Directory creation sits outside the try, so its errors are thrown rather
        /// than returned.
        /// </summary>
        public string tmpBackup() {
            MmDef def = new MmDef();
            // テンポラリディレクトリがなければ作成
            if (!System.IO.Directory.Exists(def.MM_PATH_TMP)) {
                System.IO.Directory.CreateDirectory(def.MM_PATH_TMP);
            }
            // These temp names must match the ones in tmpRestore, since the two methods pair files
            // only by these strings.
            String copyPoint = def.MM_PATH_TMP + "/point.csv";
            String copyPointTrs = def.MM_PATH_TMP + "/point_trs.csv";
            String copyCustomer = def.MM_PATH_TMP + "/customer.csv";
            String copyTel = def.MM_PATH_TMP + "/tel.csv";
            String copyIni = def.MM_PATH_TMP + "/valtavex.ini";
            String copyMailBody = def.MM_PATH_TMP + "/automailbody.txt";
            String copyCoupon = def.MM_PATH_TMP + "/coupon.csv";
            String copyPromo = def.MM_PATH_TMP + "/promotion.csv";
            String copyProduct = def.MM_PATH_TMP + "/product.csv";
            String copyPos = def.MM_PATH_TMP + "/pos.csv";

            try {
                // コピー実行
                if (System.IO.File.Exists(def.MM_PATH_POINT_CSV)) {
                    System.IO.File.Copy(def.MM_PATH_POINT_CSV, copyPoint, true);
                }
                if (System.IO.File.Exists(def.MM_PATH_POINT_TRS_CSV)) {
                    System.IO.File.Copy(def.MM_PATH_POINT_TRS_CSV, copyPointTrs, true);
                }
                if (System.IO.File.Exists(def.MM_PATH_CUSTOMER_CSV)) {
                    System.IO.File.Copy(def.MM_PATH_CUSTOMER_CSV, copyCustomer, true);
                }
                if (System.IO.File.Exists(def.MM_PATH_TELHISTORY_CSV)) {
                    System.IO.File.Copy(def.MM_PATH_TELHISTORY_CSV, copyTel, true);
                }
                if (System.IO.File.Exists(def.MM_PATH_VALTAVEX_INI)) {
                    System.IO.File.Copy(def.MM_PATH_VALTAVEX_INI, copyIni, true);
                }
                if (System.IO.File.Exists(def.MM_PATH_AUTO_MAIL_BODY)) {
                    System.IO.File.Copy(def.MM_PATH_AUTO_MAIL_BODY, copyMailBody, true);
                }
                if (System.IO.File.Exists(def.MM_PATH_COUPON_CSV)) {
                    System.IO.File.Copy(def.MM_PATH_COUPON_CSV, copyCoupon, true);
                }
                if (System.IO.File.Exists(def.MM_PATH_PROMOTION_CSV)) {
                    System.IO.File.Copy(def.MM_PATH_PROMOTION_CSV, copyPromo, true);
                }
                if (System.IO.File.Exists(def.MM_PATH_PRODUCT_CSV)) {
                    System.IO.File.Copy(def.MM_PATH_PRODUCT_CSV, copyProduct, true);
                }
                if (System.IO.File.Exists(def.MM_PATH_POS_CSV)) {
                    System.IO.File.Copy(def.MM_PATH_POS_CSV, copyPos, true);
                }
            }
            catch (Exception ex) {
                return ex.Message;
            }
            // 正常終了戻り
            return null;
        }

        /// <summary>
        /// Reverse of tmpBackup: each temp copy that exists overwrites its live file, using the
        /// same name pairing. Returns null or the exception message; a failure leaves files
        /// restored before it already overwritten.
        /// </summary>
        public string tmpRestore() {
            MmDef def = new MmDef();

            // テンポラリディレクトリがなければ作成
            if (!System.IO.Directory.Exists(def.MM_PATH_TMP)) {
                System.IO.Directory.CreateDirectory(def.MM_PATH_TMP);
            }
            String copyPoint = def.MM_PATH_TMP + "/point.csv";
            String copyPointTrs = def.MM_PATH_TMP + "/point_trs.csv";
            String copyCustomer = def.MM_PATH_TMP + "/customer.csv";
            String copyTel = def.MM_PATH_TMP + "/tel.csv";
            String copyIni = def.MM_PATH_TMP + "/valtavex.ini";
            String copyMailBody = def.MM_PATH_TMP + "/automailbody.txt";
            String copyCoupon = def.MM_PATH_TMP + "/coupon.csv";
            String copyPromo = def.MM_PATH_TMP + "/promotion.csv";
            String copyProduct = def.MM_PATH_TMP + "/product.csv";
            String copyPos = def.MM_PATH_TMP + "/pos.csv";
            try {
                // コピー実行
                if (System.IO.File.Exists(copyPoint)) {
                    System.IO.File.Copy(copyPoint, def.MM_PATH_POINT_CSV, true);
                }
                if (System.IO.File.Exists(copyPointTrs)) {
                    System.IO.File.Copy(copyPointTrs, def.MM_PATH_POINT_TRS_CSV, true);
                }
                if (System.IO.File.Exists(copyCustomer)) {
                    System.IO.File.Copy(copyCustomer, def.MM_PATH_CUSTOMER_CSV, true);
                }
                if (System.IO.File.Exists(copyTel)) {
                    System.IO.File.Copy(copyTel, def.MM_PATH_TELHISTORY_CSV, true);
                }
                if (System.IO.File.Exists(copyIni)) {
                    System.IO.File.Copy(copyIni, def.MM_PATH_VALTAVEX_INI, true);
                }
                if (System.IO.File.Exists(copyMailBody)) {
                    System.IO.File.Copy(copyMailBody, def.MM_PATH_AUTO_MAIL_BODY, true);
                }
                if (System.IO.File.Exists(copyCoupon)) {
                    System.IO.File.Copy(copyCoupon, def.MM_PATH_COUPON_CSV, true);
                }
                if (System.IO.File.Exists(copyPromo)) {
                    System.IO.File.Copy(copyPromo, def.MM_PATH_PROMOTION_CSV, true);
                }
                if (System.IO.File.Exists(copyProduct)) {
                    System.IO.File.Copy(copyProduct, def.MM_PATH_PRODUCT_CSV, true);
                }
                if (System.IO.File.Exists(copyPos)) {
                    System.IO.File.Copy(copyPos, def.MM_PATH_POS_CSV, true);
                }
            }
            catch (Exception ex) {
                return ex.Message;
            }

            // 正常終了戻り
            return null;
        }

        /// <summary>
        /// Returns the days from today to the point expiry, negative once it has passed, or 99999
        /// when the record has no initial date or the pointLimitMonth setting is empty.
        /// </summary>
        public int getPointLimitDay(TblPoint tbl) {
            DbSettings db = new DbSettings();
            TimeSpan timeSpan = new TimeSpan();

            // 有効期限設定取得
            String optionSetting = db.loadSettings("pointLimitMonth");
            if (tbl.initial_date == null || tbl.initial_date == "" || optionSetting == "") {
                // 設定がなければ99999
                return 99999;
            }
            // 期限切れチェック
            String type = db.loadSettings("pointLimitType");
            // pointLimitType picks the base date: initial_date for the issue-date rule,
            // create_datetime for the last-use rule, each plus the configured number of months. If
            // the type matches neither, timeSpan stays zero, so 0 is returned and pointLimitDate
            // keeps its old value.
            if (!tbl.initial_date.Equals("") && "発行日よりNヵ月".Equals(type) && optionSetting != "") {
                int n = int.Parse(optionSetting);
                DateTime d = DateTime.Parse(tbl.initial_date);
                DateTime lim = d.AddMonths(n);
                pointLimitDate = lim.ToString("yyyy/MM/dd");
                DateTime now = DateTime.Now;
                // Both dates are cut to their day by formatting as yyyy/MM/dd and parsing back, so
                // time of day cannot shift the count: a base date plus 3 months that lands 5 days
                // after today yields 5, and landing on today yields 0.
                DateTime nowd = DateTime.Parse(now.ToString("yyyy/MM/dd"));
                DateTime limd = DateTime.Parse(lim.ToString("yyyy/MM/dd"));
                timeSpan = limd - nowd;
            }
            else if (!tbl.create_datetime.Equals("") && "最終利用日よりNヵ月".Equals(type) && optionSetting != "") {
                int n = int.Parse(optionSetting);
                DateTime d = DateTime.Parse(tbl.create_datetime);
                DateTime lim = d.AddMonths(n);
                pointLimitDate = lim.ToString("yyyy/MM/dd");
                DateTime now = DateTime.Now;
                DateTime nowd = DateTime.Parse(now.ToString("yyyy/MM/dd"));
                DateTime limd = DateTime.Parse(lim.ToString("yyyy/MM/dd"));
                timeSpan = limd - nowd;
            }
            return timeSpan.Days;
        }

        /// <summary>
        /// Only meaningful after getPointLimitDay on this same instance; returns the empty string
        /// before then.
        /// </summary>
        public string getPointLimitDateStr() {
            return pointLimitDate;
        }

        /// <summary>
        /// Builds a URL carrying login parameters; the body matches getUploadUrl step for step, so
        /// a change to the parameter format needs making in both.
        /// </summary>
        public string getUrlWithLogin(String baseUrl) {
            MmDef mmDef = new MmDef();
            DbSettings db = new DbSettings();

            // 暗号鍵
            String clientLocalPass = mmDef.MM_SKEY_LOCAL_PASSWD;
            String clientRemotePass = mmDef.MM_SKEY_REMOTE_PASSWD;

            // ログインID,パスワード,DBパスワード
            String userId = db.loadSettings("userid");
            String userPasswd = db.loadSettings("passwd");
            String systemPasswd = db.loadSettings("loginPasswd");   // 管理者用パスワード

            // エンコード
            MmCrypt crypt = new MmCrypt();
            // The stored password is first decrypted with the local key, then encoded for the URL
            // with the remote key; the admin password added at the end is encoded from the stored
            // value directly, with no decrypt step.
            String passwd = crypt.encrypt_for_url(crypt.decrypt(clientLocalPass, userPasswd), clientRemotePass);

            // 店舗コード
            String storeId = db.loadSettings("storeid");
            // An empty store ID is sent as DEFAULT.
            if (storeId.Equals("")) {
                storeId = "DEFAULT";
            }

            // URLにクエリがあったら、&から追加
            String o;
            // Without a '?', a placeholder a=a parameter opens the query so every following
            // parameter can start with '&': a base ending in /page becomes
            // /page?a=a&st=DEFAULT&u=... when no store ID is set. st and u are escaped with
            // Uri.EscapeDataString, while ss and ss2 are appended exactly as encrypt_for_url
            // returns them.
            if (baseUrl.IndexOf("?") >= 0) {
                o = baseUrl;
            }
            else {
                o = baseUrl + "?a=a";
            }

            // ログイン状態に付加して返す（管理者用パスワードもパスワードと同じく暗号化する）
            return o +
                "&st=" + Uri.EscapeDataString(storeId) +
                "&u=" + Uri.EscapeDataString(userId) +
                "&ss=" + passwd +
                "&ss2=" + crypt.encrypt_for_url(systemPasswd, clientRemotePass);
        }

        /// <summary>
        /// リスト内文字列置換
        /// </summary>
        /// <param name="strs"></param>
        /// <param name="bef"></param>
        /// <param name="aft"></param>
        /// <returns></returns>
        public List<String> replace(List<String> strs, String bef, String aft) {
            // Returns a new list and leaves strs unchanged; each element goes through
            // string.Replace, so an empty bef throws ArgumentException and a null element throws
            // NullReferenceException.
            List<String> o = new List<String>();
            foreach (String s in strs) {
                o.Add(s.Replace(bef, aft));
            }
            return o;
        }

        /// <summary>
        /// 全角数字を半角に変換
        /// </summary>
        /// <returns></returns>
        public String cnvZenHan(String str) {
            // The two strings are index-aligned: a character found at position n in strFrom is
            // replaced by strTo[n], so "１２a" becomes "12a"; other characters, full-width letters
            // included, pass through and the length never changes.
            String strFrom = "０１２３４５６７８９";
            String strTo = "0123456789";

            // 変換文字列格納用StringBuilder作成
            StringBuilder sb = new StringBuilder(str);

            // 全角の数がいくつあるか
            for (int i = 0; i < sb.Length; i++) {
                // 全角文字の位置にあたる半角文字を格納
                int num = strFrom.IndexOf(sb[i]);
                // 全角数字だったら半角に置き換える
                if (num != -1) {
                    sb[i] = strTo[num];
                }
            }

            return sb.ToString();
        }

        public void backupDataFile(String[] filenames) {
            MmDef def = new MmDef();
            DbSettings db = new DbSettings();
            // Generation settings default to max 10 and current 0. The counter is advanced before
            // copying and wraps to 0 once it exceeds max, so suffixes run 0 through max, 11 slots
            // with the default: from current 10 the next backup uses 0 and overwrites that
            // generation's copies.
            String maxGen = db.loadSettings("backupMaxGeneration");
            String curGen = db.loadSettings("backupCurrentGeneration");
            int maxg = 10;
            int currg = 0;
            if (maxGen != "") {
                maxg = int.Parse(maxGen);
            }
            if (curGen != "") {
                currg = int.Parse(curGen);
            }
            currg++;
            if (currg > maxg) {
                currg = 0;
            }
            // Saved before any copy, so a failure during copying still advances the generation for
            // the next call; File.Copy exceptions are not caught here.
            db.saveSettings("backupCurrentGeneration", currg.ToString());
            // バックアップディレクトリ作成
            if (!System.IO.Directory.Exists(def.MM_PATH_BACKUP_DIR)) {
                System.IO.Directory.CreateDirectory(def.MM_PATH_BACKUP_DIR);
            }
            // バックアップ実施
            for (int i = 0; i < filenames.Length; i++) {
                String src = filenames[i];
                if (System.IO.File.Exists(src)) {
                    // The destination is the backup folder plus the source's bare file name and
                    // the generation, so a source named point.csv at generation 3 becomes
                    // point.csv.3; sources that do not exist are skipped.
                    String dest = def.MM_PATH_BACKUP_DIR + "/" + System.IO.Path.GetFileName(filenames[i]) + "." + currg.ToString();
                    System.IO.File.Copy(src, dest, true);
                }
            }
        }

        /// <summary>
        /// Text is taken as UTF-8 bytes before Base64, which base64Decode reverses; base64Decode
        /// throws FormatException on input that is not valid Base64.
        /// </summary>
        public string base64Encode(string str) {
            Encoding enc = Encoding.GetEncoding("UTF-8");
            byte[] bytes = enc.GetBytes(str);
            return Convert.ToBase64String(bytes);
        }

        public string base64Decode(string str) {
            Encoding enc = Encoding.GetEncoding("UTF-8");
            byte[] bytes = Convert.FromBase64String(str);
            return enc.GetString(bytes);
        }

        /// <summary>
        /// Reads the whole file as Shift_JIS; any failure, such as a missing file, is swallowed and
        /// returns the empty string, so an error cannot be told apart from an empty file.
        /// </summary>
        public string readTextFile(String filename) {
            // シフトJISで読み込み
            String strBuf = "";
            try {
                System.Text.Encoding enc =
                        System.Text.Encoding.GetEncoding("Shift_JIS");
                System.IO.StreamReader reader =
                    new System.IO.StreamReader(filename, enc);
                strBuf = reader.ReadToEnd();
                reader.Close();
            }
            catch (Exception e) {
                string message = e.Message;
            }
            return strBuf;
        }

        /// <summary>
        /// Overwrites the file in Shift_JIS with strbuf plus the trailing newline from WriteLine;
        /// returns 0 on success and 1 on any exception.
        /// </summary>
        public int writeTextFile(String filename, String strbuf) {
            // シフトJISファイルに出力
            try {
                // Encodingを指定して、書き込むためのStreamWriterを作成
                System.Text.Encoding enc =
                    System.Text.Encoding.GetEncoding("Shift_JIS");
                System.IO.StreamWriter sr =
                    new System.IO.StreamWriter(filename,
                        false, enc);
                sr.WriteLine(strbuf);
                sr.Close();
            }
            catch (Exception e) {
                string message = e.Message;
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// インターネット同期
        /// </summary>
        /// <returns>とりあえずエラーメッセージを返す</returns>
        public string syncInternet() {
            MmDef mmDef = new MmDef();

            // point.csvが無いなら作成する
            if (!System.IO.File.Exists(mmDef.MM_PATH_POINT_CSV)) {
                // An empty point.csv is created when absent so UploadFile always has a file to
                // send.
                System.IO.StreamWriter sw = new System.IO.StreamWriter(mmDef.MM_PATH_POINT_CSV);
                sw.Close();
            }

            // 戻り値用
            string r = null;

            // ファイル送信用クラスのインスタンスを作成
            System.Net.WebClient wc = new System.Net.WebClient();
            string url = "";
            try {
                // 送信
                url = getUploadUrl(mmDef.getMM_URL_RFM_REGINFO());
                // UploadFileはbyte配列を返す
                byte[] resData = wc.UploadFile(url, mmDef.MM_PATH_POINT_CSV);

                // 一部のエラーのときレスポンスボディにエラーメッセージが返ってくるので変換
                string resBody = System.Text.Encoding.ASCII.GetString(resData);
                // The response is read as ASCII only to test for a leading UNX; such a body is
                // converted from UTF-8 to UTF-7 bytes and decoded as UTF-7, which yields the body
                // text as the returned message. Any other response counts as success and returns
                // null.
                if (System.Text.RegularExpressions.Regex.IsMatch(resBody, "^UNX")) {
                    resData = System.Text.Encoding.Convert(System.Text.Encoding.GetEncoding("UTF-8"), System.Text.Encoding.GetEncoding("UTF-7"), resData);
                    // byte配列を文字列に変換
                    r = System.Text.Encoding.UTF7.GetString(resData);
                }
                else {
                    r = null;
                }
            }

            // サーバに接続できなかったときなど
            catch (System.Net.WebException e) {
                // Only WebException is turned into a message here; other exceptions, including any
                // from getUploadUrl, propagate to the caller.
                r = e.Message;
            }

            // UTF7文字列を返却
            return r;
        }

        /// <summary>
        /// URLからログイン状態を作成し、返却する
        /// </summary>
        /// <param name="baseUrl">ベースURL</param>
        /// <returns>ログイン状態を付加したURL</returns>
        public String getUploadUrl(String baseUrl) {
            // Same login parameters and encoding as getUrlWithLogin, including the DEFAULT store
            // ID and the a=a placeholder when the base has no query.
            MmDef mmDef = new MmDef();
            DbSettings db = new DbSettings();

            // 暗号鍵
            String clientLocalPass = mmDef.MM_SKEY_LOCAL_PASSWD;
            String clientRemotePass = mmDef.MM_SKEY_REMOTE_PASSWD;

            // ログインID,パスワード,DBパスワード
            String userId = db.loadSettings("userid");
            String userPasswd = db.loadSettings("passwd");
            String systemPasswd = db.loadSettings("loginPasswd");   // 管理者用パスワード

            // エンコード
            MmCrypt crypt = new MmCrypt();
            String passwd = crypt.encrypt_for_url(crypt.decrypt(clientLocalPass, userPasswd), clientRemotePass);

            // 店舗コード
            String storeId = db.loadSettings("storeid");
            if (storeId.Equals("")) {
                storeId = "DEFAULT";
            }

            // URLにクエリがあったら、&から追加
            String o;
            if (baseUrl.IndexOf("?") >= 0) {
                o = baseUrl;
            }
            else {
                o = baseUrl + "?a=a";
            }
            // ログイン状態に付加して返す（管理者用パスワードもパスワードと同じく暗号化する）
            return o +
                "&st=" + Uri.EscapeDataString(storeId) +
                "&u=" + Uri.EscapeDataString(userId) +
                "&ss=" + passwd +
                "&ss2=" + crypt.encrypt_for_url(systemPasswd, clientRemotePass);
        }

        public void backupAll() {

            MmDef mm = new MmDef();
            // Fifteen paths, including the four numbered mail body files, go into one
            // backupDataFile call so they all share one generation suffix; paths that do not exist
            // are skipped there.
            String[] fnames = new String[15];
            fnames[0] = mm.MM_PATH_POINT_CSV;
            fnames[1] = mm.MM_PATH_POINT_TRS_CSV;
            fnames[2] = mm.MM_PATH_CUSTOMER_CSV;
            fnames[3] = mm.MM_PATH_VALTAVEX_INI;
            fnames[4] = mm.MM_PATH_TELHISTORY_CSV;
            fnames[5] = mm.MM_PATH_AUTO_MAIL_BODY;
            fnames[6] = mm.MM_PATH_PROMOTION_CSV;
            fnames[7] = mm.MM_PATH_PRODUCT_CSV;
            fnames[8] = mm.MM_PATH_POS_CSV;
            fnames[9] = mm.MM_PATH_COUPON_CSV;
            fnames[10] = mm.MM_PATH_CONT_MAIL_BODY_BASE + "1.txt";
            fnames[11] = mm.MM_PATH_CONT_MAIL_BODY_BASE + "2.txt";
            fnames[12] = mm.MM_PATH_CONT_MAIL_BODY_BASE + "3.txt";
            fnames[13] = mm.MM_PATH_CONT_MAIL_BODY_BASE + "4.txt";
            fnames[14] = mm.MM_PATH_DESCLIST_CSV;
            backupDataFile(fnames);
       }
    }
}
