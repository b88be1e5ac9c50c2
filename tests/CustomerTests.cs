/*
 * Checks the customer store end to end against its CSV files: replacing a row by id, plain export
 * and encrypted re-import, renaming an id, the keyword, furigana and phone searches, re-keying,
 * reading the v1 format and the per-field debug dump. Each test writes rows through
 * saveWithEncrypt, or straight into a file with Write. It then reads them back through DbCustomer,
 * or as raw text with Lines. Methods that change files return null on success and a message string
 * on failure, which the Assert.Null and StartsWith checks rely on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace valtavex
{
    public class CustomerTests : TestData
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so each test works with its own
        /// DbCustomer.
        /// </summary>
        private readonly DbCustomer db = new DbCustomer();
        /// <summary>
        /// Taken when the instance is created, in the yyyy.MM.dd form that initial_date is compared
        /// against.
        /// </summary>
        private readonly string today = DateTime.Now.ToString("yyyy.MM.dd");

        /// <summary>
        /// Joins the ids in list order, so each assertion checks both which rows came back and
        /// their order, e.g. "C1,C2".
        /// </summary>
        private static string Ids(List<TblCustomer> list)
        {
            return string.Join(",", list.Select(c => c.id));
        }

        [Fact]
        public void SaveReplacesTheRowWithTheSameIdAndAppendsANewOneWithToday()
        {
            db.saveWithEncrypt(Customer("C1", "M001", "山田太郎", "", ""));
            db.saveWithEncrypt(Customer("C2", "M002", "佐藤花子", "", ""));
            // Saving C1 again changes its row in place: C1 stays first and its name becomes 山田一郎.
            // C2 is second and carries today's initial_date.
            db.saveWithEncrypt(Customer("C1", "M001", "山田一郎", "", ""));

            List<TblCustomer> all = db.loadAllData();
            Assert.Equal("C1,C2", Ids(all));
            Assert.Equal("山田一郎", all[0].name);
            Assert.Equal(today, all[1].initial_date);
        }

        [Fact]
        public void ExportWritesPlainFieldsAndImportRestoresThem()
        {
            // A 16-hex-digit IC chip id comes out of the export with an IDM prefix, while BAR001
            // comes out as it is. Import strips the prefix again, since the row is later loaded as
            // 0123456789ABCDEF.
            db.saveWithEncrypt(Customer("0123456789ABCDEF", "M001", "山田太郎", "0312345678", "taro@example.jp"));
            db.saveWithEncrypt(Customer("BAR001", "M002", "佐藤花子", "09011112222", ""));
            string file = Path.Combine(def.MM_PATH_DATA_DIR, "export.csv");
            Assert.Null(db.saveWithoutEncrypt(file));

            string[] lines = Lines(file);
            Assert.StartsWith("ICチップID,会員ID,氏名,", lines[0]);
            Assert.StartsWith("IDM0123456789ABCDEF,M001,山田太郎,", lines[1]);
            Assert.StartsWith("BAR001,M002,佐藤花子,", lines[2]);

            // 表計算ソフトで先頭の0が落ちた電話番号
            Write(file, lines[0], lines[1].Replace("0312345678", "312345678"), lines[2]);
            // With the store file gone, every row read back below can only have come from the
            // import.
            File.Delete(def.MM_PATH_CUSTOMER_CSV);
            Assert.Null(db.import(file));
            TblCustomer c = db.loadWithDecrypt("0123456789ABCDEF");
            Assert.Equal("山田太郎", c.name);
            // The import restores the dropped leading zero: 312345678 becomes 0312345678 again.
            Assert.Equal("0312345678", c.tel);
            Assert.Equal("佐藤花子", db.loadWithDecrypt("BAR001").name);
            // The store file is read as Shift_JIS and must not hold the plain name, so the import
            // writes through encryption.
            Assert.DoesNotContain("山田太郎", File.ReadAllText(def.MM_PATH_CUSTOMER_CSV, Sjis));

            // The header does not count as a row. The short third line of the file is therefore
            // reported as 2行目, the second data row.
            Write(file, lines[0], lines[1], "BAD,不足した行");
            Assert.StartsWith("E_CUST_IMPORT:2行目", db.import(file));
        }

        [Fact]
        public void ReplaceIdRenamesOnlyTheOldId()
        {
            db.saveWithEncrypt(Customer("C1", "M001", "山田太郎", "", ""));
            db.saveWithEncrypt(Customer("C2", "M002", "佐藤花子", "", ""));
            // Only C1 is renamed, and the renamed row keeps its place ahead of C2.
            Assert.Null(db.replaceId("C1", "C9"));
            Assert.Equal("C9,C2", Ids(db.loadAllData()));
            Assert.Equal("山田太郎", db.loadWithDecrypt("C9").name);
            Assert.False(db.isExist("C1"));
        }

        /// <summary>
        /// Builds three customers. C2 has notifyMailFlg 0, and C3 has no phone, mail, birth date or
        /// points. Point rows hold the id, the points (120 and 30), the last use time and, in the
        /// ninth field, the amounts (5000 and 800) that the amount conditions compare.
        /// </summary>
        private void SearchData()
        {
            TblCustomer c1 = Customer("C1", "M001", "山田太郎", "03-1234-5678", "taro@example.jp");
            c1.furigana = "やまだたろう";
            c1.birth = "1980/05/10";
            TblCustomer c2 = Customer("C2", "M002", "佐藤花子", "090-1111-2222", "hanako@example.jp");
            c2.furigana = "さとうはなこ";
            c2.birth = "1990/12/01";
            c2.notifyMailFlg = "0";
            TblCustomer c3 = Customer("C3", "K003", "山田次郎", "", "");
            c3.furigana = "やまだじろう";
            db.saveWithEncrypt(c1);
            db.saveWithEncrypt(c2);
            db.saveWithEncrypt(c3);
            // C1は10日前、C2は昨日が最終利用。C3はポイントなし
            Write(def.MM_PATH_POINT_CSV,
                "C1,120," + DateTime.Now.AddDays(-10).ToString("yyyy.MM.dd HH:mm:ss") + ",,,M001,0,,5000,",
                "C2,30," + DateTime.Now.AddDays(-1).ToString("yyyy.MM.dd HH:mm:ss") + ",,,M002,0,,800,");
        }

        /// <summary>
        /// Every condition defaults to empty or false, which applies no filter. The eighth argument
        /// of loadDataByKeywords is always passed as empty here.
        /// </summary>
        private string Search(string name = "", string stapoId = "", string tel = "", string nouse = "", string use = "",
            string up = "", string down = "", bool mail = false, string birth = "", string upAmount = "", string downAmount = "")
        {
            return Ids(db.loadDataByKeywords(name, stapoId, tel, nouse, use, up, down, "", mail, birth, upAmount, downAmount));
        }

        [Fact]
        public void KeywordSearchAppliesEachCondition()
        {
            SearchData();
            // With no condition, all three come back in stored order.
            Assert.Equal("C1,C2,C3", Search());
            // The kanji names do not contain やまだ, so the name condition matches the furigana here.
            Assert.Equal("C1,C3", Search(name: "やまだ"));
            Assert.Equal("C1,C2", Search(stapoId: "M00"));
            // Hyphens in the stored 03-1234-5678 are ignored. A partial number with hyphens also
            // matches.
            Assert.Equal("C1", Search(tel: "0312345678"));
            Assert.Equal("C1", Search(tel: "03-1234"));
            // up 100 keeps C1 (120). down 50 keeps C2 (30) and C3, which has no point row.
            Assert.Equal("C1", Search(up: "100"));
            Assert.Equal("C2,C3", Search(down: "50"));
            // Same for amounts: 5000 is above 1000, while 800 and the missing row of C3 are below
            // it.
            Assert.Equal("C1", Search(upAmount: "1000"));
            Assert.Equal("C2,C3", Search(downAmount: "1000"));
            // nouse 5 keeps C1 (last use 10 days ago) and C3 (never used). use 3 keeps C2 (used
            // yesterday).
            Assert.Equal("C1,C3", Search(nouse: "5"));
            Assert.Equal("C2", Search(use: "3"));
            // birth 5 matches the month of 1980/05/10.
            Assert.Equal("C1", Search(birth: "5"));
            // The mail filter drops C2, whose flag is 0, and keeps C3 although its address is
            // empty.
            Assert.Equal("C1,C3", Search(mail: true));
            // Both conditions must hold: C1 fails down 50 with 120 points, and C3 passes both.
            Assert.Equal("C3", Search(name: "やまだ", down: "50"));
        }

        [Fact]
        public void FuriganaAndPhoneLookupsAndDuplicateMemberNumber()
        {
            SearchData();
            Assert.Equal("C2", Ids(db.loadDataByFurigana("はなこ")));
            Assert.Equal("C1,C3", Ids(db.loadDataByFurigana("やまだ")));
            // The stored 090-1111-2222 is found by its bare digits. An unknown or empty number
            // gives null.
            Assert.Equal("C2", db.loadDataByTelNumber("09011112222").id);
            Assert.Null(db.loadDataByTelNumber("0120000000"));
            Assert.Null(db.loadDataByTelNumber(""));
            // Returns 1 when the member number M001 already belongs to another customer (C1), and
            // 0 when the only holder is the customer itself.
            Assert.Equal(1, db.checkDupStapoId("C9", "M001"));
            Assert.Equal(0, db.checkDupStapoId("C1", "M001"));
        }

        [Fact]
        public void ConvertCryptReKeysAndCanWritePlain()
        {
            db.saveWithEncrypt(Customer("C1", "M001", "山田太郎", "0312345678", ""));
            // The creation time read before re-keying must come out unchanged after it.
            string created = db.load("C1").create_datetime;
            Assert.Null(db.convertCrypt(def.getSkey(), "新しい鍵"));
            TblCustomer c = db.decrypt(db.load("C1"), "新しい鍵");
            Assert.Equal("山田太郎", c.name);
            Assert.Equal(created, c.create_datetime);

            // An empty new key writes the rows in plain text, so the name shows in the raw line.
            Assert.Null(db.convertCrypt("新しい鍵", ""));
            Assert.StartsWith("C1,M001,山田太郎,", Lines(def.MM_PATH_CUSTOMER_CSV)[0]);
        }

        [Fact]
        public void ConvertV1toV2ReadsDesAndWritesTheCurrentFormat()
        {
            string v1 = def.MM_SKEY_LOCAL_PASSWD_v1;
            // A row in the old layout, with name, phone and furigana DES-encrypted under the v1
            // key. The conversion must leave them readable with the current key.
            Write(def.MM_PATH_CUSTOMER_CSV, "C1,M001," + Des(v1, "山田太郎") + ",,,"
                + Des(v1, "0312345678") + ",M,,,,,,,,," + Des(v1, "やまだたろう") + ",1,2013.01.01 10:00:00,,,,,,,,,");
            Assert.Null(db.convertV1toV2(v1, def.getSkey()));
            TblCustomer c = db.loadWithDecrypt("C1");
            Assert.Equal("山田太郎", c.name);
            Assert.Equal("0312345678", c.tel);
            Assert.Equal("やまだたろう", c.furigana);
        }

        [Fact]
        public void DebugDumpMarksEachFieldThatDoesNotDecrypt()
        {
            TblCustomer c = Customer("C1", "M001", "山田太郎", "0312345678", "");
            c.company = "本社";
            c.division = "営業部";
            db.saveWithEncrypt(c);
            // Field 18 of the stored row holds 勤務先, as the NG result below shows. Plain text there
            // cannot decrypt, while the other fields still do.
            string[] row = Lines(def.MM_PATH_CUSTOMER_CSV)[0].Split(',');
            row[18] = "平文の勤務先";
            Write(def.MM_PATH_CUSTOMER_CSV, string.Join(",", row));

            string file = Path.Combine(def.MM_PATH_DATA_DIR, "debug.csv");
            Assert.Null(db.saveForDebug(file));
            string[] lines = Lines(file);
            // In the dump, the second line is the header and the third holds an OK or NG at the
            // same position as each header column.
            string[] header = lines[1].Split(',');
            string[] dump = lines[2].Split(',');
            Assert.Equal(header.Length, dump.Length);
            Assert.Equal("NG", dump[Array.IndexOf(header, "勤務先")]);
            Assert.Equal("OK", dump[Array.IndexOf(header, "所属")]);
            Assert.Equal("OK", dump[Array.IndexOf(header, "顧客ランク")]);
            Assert.Equal("OK", dump[Array.IndexOf(header, "氏名")]);
        }
    }
}
