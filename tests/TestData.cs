/*
 * Gives each test a fresh data folder that holds only the shipped ini. It also provides helpers
 * for Shift_JIS files, finding form controls, building DES ciphertext and making a customer
 * record.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace valtavex
{
    /// <summary>
    /// 各テストの前にデータフォルダを出荷時の状態（valtavex.iniのみ）に戻す。
    /// </summary>
    public class TestData
    {
        /// <summary>
        /// Every data file the tests read or write goes through this encoding.
        /// </summary>
        internal static readonly Encoding Sjis = Encoding.GetEncoding("Shift_JIS");
        internal readonly MmDef def = new MmDef();

        /// <summary>
        /// Runs before each derived test's own constructor. The folder is shared by all tests and
        /// deleted outright, which is one reason parallel test runs are turned off for the
        /// assembly.
        /// </summary>
        public TestData()
        {
            if (Directory.Exists(def.MM_PATH_DATA_DIR))
            {
                Directory.Delete(def.MM_PATH_DATA_DIR, true);
            }
            Directory.CreateDirectory(def.MM_PATH_DATA_DIR);
            // The folder was just created, so File.Copy cannot hit an existing target. It does
            // throw if the shipped ini is missing from the output folder.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "shipped", "valtavex.ini"), def.MM_PATH_VALTAVEX_INI);
        }

        internal static string[] Lines(string path)
        {
            return File.ReadAllLines(path, Sjis);
        }

        internal static void Write(string path, params string[] lines)
        {
            File.WriteAllLines(path, lines, Sjis);
        }

        // 画面のコントロールを名前で取得する
        internal static T Find<T>(Control parent, string name) where T : Control
        {
            // Searches nested containers too. An unknown name throws IndexOutOfRangeException
            // rather than returning null.
            return (T)parent.Controls.Find(name, true)[0];
        }

        // 旧方式（DES）の暗号文を作る（鍵の先頭8バイトを鍵とIVに使う）
        internal static string Des(string sKey, string str)
        {
            // A key shorter than 8 UTF-8 bytes is padded with zero bytes, and a longer one is cut
            // at 8. The same 8 bytes serve as key and IV under the default CBC mode and PKCS7
            // padding, and the ciphertext is returned as Base64.
            byte[] key = new byte[8];
            byte[] src = Encoding.UTF8.GetBytes(sKey);
            Buffer.BlockCopy(src, 0, key, 0, Math.Min(8, src.Length));
            byte[] plain = Encoding.UTF8.GetBytes(str);
            using (DES des = DES.Create())
            {
                return Convert.ToBase64String(des.CreateEncryptor(key, key).TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        internal static TblCustomer Customer(string id, string stapoid, string name, string tel, string mail)
        {
            // Fields not passed in are set to empty strings so none is null when saved.
            // notifyMailFlg is set to 1.
            TblCustomer tbl = new TblCustomer();
            tbl.id = id; tbl.stapoid = stapoid; tbl.name = name; tbl.tel = tel; tbl.mail_address = mail;
            tbl.zip = ""; tbl.address = ""; tbl.sex = ""; tbl.birth = ""; tbl.age = ""; tbl.rank = "";
            tbl.memo1 = ""; tbl.memo2 = ""; tbl.memo3 = ""; tbl.furigana = ""; tbl.notifyMailFlg = "1";
            tbl.company = ""; tbl.division = "";
            return tbl;
        }
    }
}
