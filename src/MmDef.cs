/*
 * Defines paths under the "data" folder beside the executable, key strings and service endpoint
 * addresses. Each instance builds its paths in the constructor, so code that needs a path creates
 * a new MmDef. getSkey prefers a key stored encrypted in the settings file and falls back to the
 * built-in local key when that setting is empty. getMM_URL_RFM_REGINFO and getMyPageUrl join the
 * shared base address with a script name or with escaped query values.
 */
using System;
using System.IO;

namespace valtavex
{
    /// <summary>
    /// データファイルのパス、暗号鍵、サービスURLの定義
    /// </summary>
    class MmDef
    {
        // データフォルダ（プログラムのフォルダのdata）
        public string MM_PATH_DATA_DIR = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

        /// <summary>
        /// Every path field in this block is assigned in the constructor from MM_PATH_DATA_DIR.
        /// </summary>
        public string MM_PATH_POINT_CSV;
        public string MM_PATH_POINT_TRS_CSV;
        public string MM_PATH_CUSTOMER_CSV;
        public string MM_PATH_TELHISTORY_CSV;
        public string MM_PATH_VALTAVEX_INI;
        public string MM_PATH_AUTO_MAIL_BODY;
        public string MM_PATH_COUPON_CSV;
        public string MM_PATH_PROMOTION_CSV;
        public string MM_PATH_PRODUCT_CSV;
        public string MM_PATH_POS_CSV;
        public string MM_PATH_CONT_CSV;
        public string MM_PATH_CONT_MAIL_BODY_BASE;
        public string MM_PATH_DESCLIST_CSV;
        public string MM_PATH_HTML_TMP_FILE;
        public string MM_PATH_TMP_COUPONDETAIL;
        public string MM_PATH_APP_DIR;
        public string MM_PATH_TMP;
        public string MM_PATH_BACKUP_DIR;

        /// <summary>
        /// Kept as a separate field so the bare file name can be used apart from its full path.
        /// </summary>
        public string MM_FILENAME_PRODUCT_CSV = "product.csv";

        // 暗号鍵（設定ファイル用、旧DES方式用、サーバ送信用）
        public string MM_SKEY_LOCAL_PASSWD = "vtx-local-aes-2k13";
        public string MM_SKEY_LOCAL_PASSWD_v1 = "vtxlocal";
        public string MM_SKEY_REMOTE_PASSWD = "vtx-remote-2k13";

        // サービスURL
        private const string MM_URL_BASE = "http://www.service.example/api/stapo/";
        /// <summary>
        /// MM_URL_BASE is a const, so it can be used in these field initializers.
        /// </summary>
        public string MM_URL_GET_COUPON_DATA = MM_URL_BASE + "stapo_get_coupon.php";
        public string MM_URL_GET_COUPON_INFO = MM_URL_BASE + "stapo_get_cm.php";
        public string MM_URL_REG_COUPON_DATA = MM_URL_BASE + "stapo_reg_coupon.php";

        public MmDef()
        {
            // Field initializers run before the constructor body, so MM_PATH_DATA_DIR is already
            // set when these paths are combined.
            MM_PATH_POINT_CSV = Path.Combine(MM_PATH_DATA_DIR, "point.csv");
            MM_PATH_POINT_TRS_CSV = Path.Combine(MM_PATH_DATA_DIR, "point_trs.csv");
            MM_PATH_CUSTOMER_CSV = Path.Combine(MM_PATH_DATA_DIR, "customer.csv");
            MM_PATH_TELHISTORY_CSV = Path.Combine(MM_PATH_DATA_DIR, "tel.csv");
            MM_PATH_VALTAVEX_INI = Path.Combine(MM_PATH_DATA_DIR, "valtavex.ini");
            MM_PATH_AUTO_MAIL_BODY = Path.Combine(MM_PATH_DATA_DIR, "automailbody.txt");
            MM_PATH_COUPON_CSV = Path.Combine(MM_PATH_DATA_DIR, "coupon.csv");
            MM_PATH_PROMOTION_CSV = Path.Combine(MM_PATH_DATA_DIR, "promotion.csv");
            MM_PATH_PRODUCT_CSV = Path.Combine(MM_PATH_DATA_DIR, MM_FILENAME_PRODUCT_CSV);
            MM_PATH_POS_CSV = Path.Combine(MM_PATH_DATA_DIR, "pos.csv");
            MM_PATH_CONT_CSV = Path.Combine(MM_PATH_DATA_DIR, "cont.csv");
            // 末尾にカテゴリ番号と".txt"を付けて使う
            MM_PATH_CONT_MAIL_BODY_BASE = Path.Combine(MM_PATH_DATA_DIR, "contmailbody");
            MM_PATH_DESCLIST_CSV = Path.Combine(MM_PATH_DATA_DIR, "desclist.csv");
            MM_PATH_HTML_TMP_FILE = Path.Combine(MM_PATH_DATA_DIR, "report.html");
            MM_PATH_TMP_COUPONDETAIL = Path.Combine(MM_PATH_DATA_DIR, "coupondetail.csv");
            // The app, tmp and backup entries are folder paths rather than files.
            MM_PATH_APP_DIR = Path.Combine(MM_PATH_DATA_DIR, "app");
            MM_PATH_TMP = Path.Combine(MM_PATH_DATA_DIR, "tmp");
            MM_PATH_BACKUP_DIR = Path.Combine(MM_PATH_DATA_DIR, "backup");
        }

        //**
        //* 顧客・プロモーション・メール文面の暗号鍵（鍵の変更後は設定ファイルの値、未設定なら組込みの鍵）
        //**
        public string getSkey()
        {
            DbSettings dbSettings = new DbSettings();
            // Each call reads the settings file again, so a changed key takes effect at once.
            string skey = dbSettings.loadSettingsWithDecrypt("skey");
            // Only an empty string triggers the fallback to the built-in local key.
            if (skey == "")
            {
                skey = MM_SKEY_LOCAL_PASSWD;
            }
            return skey;
        }

        //**
        //* ポイント情報アップロード先URL
        //**
        public string getMM_URL_RFM_REGINFO()
        {
            // Built on each call by the same concatenation as the URL fields above.
            return MM_URL_BASE + "stapo_reg_point.php";
        }

        //**
        //* 顧客のマイページURL
        //**
        public string getMyPageUrl(string storeId, string id, string email)
        {
            // Each value is escaped, so characters such as '&' or '+' in an email cannot break the
            // query. For example, "a+b@x" is sent as "a%2Bb%40x".
            return MM_URL_BASE + "stapo_mypage.php?st=" + Uri.EscapeDataString(storeId) +
                "&id=" + Uri.EscapeDataString(id) +
                "&m=" + Uri.EscapeDataString(email);
        }
    }
}
