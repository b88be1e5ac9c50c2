/*
 * Checks the smaller file stores one at a time: coupons, POS lines, products, promotions,
 * settings, app definition .ini files and mail body files, plus the elapsed-day filter used for
 * apps. Each test builds its data through the store's own save methods or by writing raw lines
 * with Write. It then asserts on what the store returns and on the raw file lines, so both the
 * reading rules and the exact written layout are pinned down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace valtavex
{
    /// <summary>
    /// クーポン・POS・商品・プロモーション・設定・アプリ定義・メール文面のファイル
    /// </summary>
    public class DataTests : TestData
    {
        /// <summary>
        /// Sets only four fields. The others are written as empty, which gives the eight trailing
        /// empty fields in the expected line below.
        /// </summary>
        private static TblCoupon Coupon(string id, string no, string limit, string used)
        {
            TblCoupon tbl = new TblCoupon();
            tbl.id = id; tbl.coupon_no = no; tbl.limit_date = limit; tbl.use_date = used;
            return tbl;
        }

        [Fact]
        public void CouponsAreSavedUpdatedListedAndRenamed()
        {
            DbCoupon db = new DbCoupon();
            // Limit dates use yyyy/MM/dd, so yesterday's date marks an expired coupon and today's
            // one that is still valid.
            string past = DateTime.Now.AddDays(-1).ToString("yyyy/MM/dd");
            string today = DateTime.Now.ToString("yyyy/MM/dd");
            db.saveData(Coupon("M1", "CP1", "2099/12/31", ""));
            db.saveData(Coupon("M1", "CP2", past, ""));
            db.saveData(Coupon("M1", "CP3", today, ""));
            db.saveData(Coupon("M2", "CP1", "2099/12/31", ""));
            // The four saveData calls append; the first updateData rewrites the third line in
            // place and the second appends, giving 5 lines with CP3 still at index 2.
            db.updateData(Coupon("M1", "CP3", today, "2026/12/01"));   // 同じ会員・クーポンは置き換え
            db.updateData(Coupon("M1", "CP4", today, ""));             // ない場合は追加
            Assert.Equal(5, Lines(def.MM_PATH_COUPON_CSV).Length);
            Assert.Equal("M1,CP3," + today + ",2026/12/01,,,,,,,,", Lines(def.MM_PATH_COUPON_CSV)[2]);

            // For M1, CP2 is left out (expired yesterday) and so is CP3 (has a use date). CP1
            // (2099) and CP4 (valid today, unused) remain.
            Assert.Equal(new[] { "CP1", "CP4" }, db.loadDataById("M1").Select(c => c.coupon_no));

            // Renames member M1 in every coupon row, leaving M2's row untouched.
            Assert.Null(db.replaceId("M1", "M9"));
            Assert.Empty(db.loadDataById("M1"));
            Assert.Equal(new[] { "CP1", "CP4" }, db.loadDataById("M9").Select(c => c.coupon_no));
            Assert.Single(db.loadDataById("M2"));
        }

        [Fact]
        public void CouponUpdateWritesBackEveryLineOrLeavesTheFileAlone()
        {
            DbCoupon db = new DbCoupon();
            // 10000行を超えても全行を書き戻す
            string[] many = Enumerable.Range(0, 10001).Select(i => "M" + i + ",CP1").ToArray();
            Write(def.MM_PATH_COUPON_CSV, many);
            TblCoupon added = Coupon("M9", "CP9", "2099/12/31", "");
            db.updateData(added);
            Assert.Equal(many.Concat(new[] { db.writeTable(added) }), Lines(def.MM_PATH_COUPON_CSV));

            // 会員IDだけの行があれば書き直さずにエラーにし、ファイルを開いたままにしない
            Write(def.MM_PATH_COUPON_CSV, "M1,CP1", "M9", "M2,CP1");
            // The bare M9 line makes the update throw, and the file keeps its three lines
            // unchanged.
            Assert.ThrowsAny<Exception>(() => db.updateData(added));
            Assert.Equal(new[] { "M1,CP1", "M9", "M2,CP1" }, Lines(def.MM_PATH_COUPON_CSV));
            // This append only works if the failed update let go of the file, leaving 3 + 1 = 4
            // lines.
            db.saveData(added);
            Assert.Equal(4, Lines(def.MM_PATH_COUPON_CSV).Length);
        }

        /// <summary>
        /// Member M1, quantity 1, with the line price equal to the unit price.
        /// </summary>
        private static TblPos Pos(string rowId, string price)
        {
            TblPos tbl = new TblPos();
            tbl.row_id = rowId; tbl.id = "M1"; tbl.unit_price = price; tbl.num = "1"; tbl.price = price;
            return tbl;
        }

        [Fact]
        public void PosLinesCarryTheCardAndSumUpByDay()
        {
            DbPos db = new DbPos();
            List<TblPos> receipt = new List<TblPos> { Pos("20261201-1", "300"), Pos("20261201-2", "200") };
            // savePos stamps the card on every TblPos in the list and writes it as the ninth field
            // of each line.
            db.savePos(receipt, "IDM-A");
            db.savePos(new List<TblPos> { Pos("20261201-3", "1000") }, "IDM-B");
            db.savePos(new List<TblPos> { Pos("20261201-4", "50") }, "IDM-A");
            db.savePos(new List<TblPos> { Pos("20261130-1", "9999") }, "IDM-C");
            Assert.Equal("IDM-A", receipt[1].idm);
            Assert.Equal("IDM-A", Lines(def.MM_PATH_POS_CSV)[1].Split(',')[8]);

            // The day comes from the row_id prefix: the 20261130 line is left out, and 300 + 200 +
            // 1000 + 50 = 1550. The count of 2 equals the distinct cards IDM-A and IDM-B, not the
            // four lines or three calls.
            db.getSummaryByDate("20261201");
            Assert.Equal(1550, db.getAmount());
            Assert.Equal(2, db.getNum());
        }

        [Fact]
        public void ProductIsFoundByIdOnlyInAWholeRow()
        {
            DbProduct db = new DbProduct();
            Assert.Null(db.getDataById("P1"));   // ファイルなし
            // P2 has only three fields, so it is not returned although its id matches. P1 has the
            // full fifteen.
            Write(def.MM_PATH_PRODUCT_CSV, "P2,短い行,100", "P1,コーヒー,350,120,10,メーカー,,,,,,,,,2026.01.01 00:00:00");
            TblProduct p = db.getDataById("P1");
            Assert.Equal("コーヒー", p.name);
            Assert.Equal("350", p.unit_price);
            Assert.Null(db.getDataById("P2"));
            Assert.Null(db.getDataById("P3"));
        }

        [Fact]
        public void PromotionsAreStoredEncryptedFoundByTargetRenamedAndReKeyed()
        {
            DbPromotion db = new DbPromotion();
            TblPromotion tbl = new TblPromotion();
            // target lists customer ids, each ended by a semicolon.
            tbl.id = "COUP1"; tbl.title = "誕生日クーポン"; tbl.body = "おめでとうございます"; tbl.target = "C1;C2;"; tbl.condition = "ELAPS_DAY_EQ:3";
            db.saveData(tbl);
            // The title is not in the raw Shift_JIS file, so promotions are stored encrypted.
            Assert.DoesNotContain("誕生日クーポン", File.ReadAllText(def.MM_PATH_PROMOTION_CSV, Sjis));

            // Found because C2 appears in the target list, and returned decrypted.
            TblPromotion found = Assert.Single(db.loadDataByIds("C2"));
            Assert.Equal("誕生日クーポン", found.title);
            Assert.Equal("ELAPS_DAY_EQ:3", found.condition);
            Assert.Empty(db.loadDataByIds("C3"));

            Assert.Null(db.replaceId("C2", "C9"));
            // Only the matching entry of the target list changes; C1 and the separators stay.
            Assert.Equal("C1;C9;", db.loadData("COUP1").target);

            Assert.Null(db.convertCrypt(def.getSkey(), "新しい鍵"));
            Assert.Equal("おめでとうございます", db.decrypt(db.loadData("COUP1"), "新しい鍵").body);
        }

        [Fact]
        public void SettingsUpdateOrAppendAndTheLastOneWins()
        {
            DbSettings db = new DbSettings();
            // A name already present is changed on its own line and a new name is appended. The
            // version line stays at the top.
            db.saveSettings("storeid", "S01");
            db.saveSettings("smtpPort", "25");
            db.saveSettings("storeid", "S02");
            Assert.Equal(new[] { "version,1.2.0.1", "storeid,S02", "smtpPort,25" }, Lines(def.MM_PATH_VALTAVEX_INI));
            // A name that is not in the file gives an empty string.
            Assert.Equal("", db.loadSettings("popPort"));

            // With two smtpPort lines, the later one (587) is the one read.
            File.AppendAllText(def.MM_PATH_VALTAVEX_INI, "smtpPort,587\n");
            Assert.Equal("587", db.loadSettings("smtpPort"));

            // loadSettingsWithDecrypt decrypts with MM_SKEY_LOCAL_PASSWD, the key this value is
            // encrypted under.
            db.saveSettings("passwd", new MmCrypt().crypt(def.MM_SKEY_LOCAL_PASSWD, "pw"));
            Assert.Equal("pw", db.loadSettingsWithDecrypt("passwd"));
        }

        [Fact]
        public void SettingsConvertV1toV2ReEncryptsTheFourDesSettings()
        {
            DbSettings db = new DbSettings();
            foreach (string name in new[] { "passwd", "urlTrs", "urlPoint", "urlInfo" })
            {
                // Each value is stored DES-encrypted under the v1 key. After convertV1toV2, all
                // four must decrypt with the current key.
                db.saveSettings(name, Des(def.MM_SKEY_LOCAL_PASSWD_v1, name + "の値"));
            }
            db.convertV1toV2();
            foreach (string name in new[] { "passwd", "urlTrs", "urlPoint", "urlInfo" })
            {
                Assert.Equal(name + "の値", db.loadSettingsWithDecrypt(name));
            }
        }

        [Fact]
        public void AppIniSectionsAreReadReplacedAndAppended()
        {
            DbAppIni db = new DbAppIni();
            string file = Path.Combine(def.MM_PATH_DATA_DIR, "app.ini");
            // 置き換える節の後ろの節もそのまま書き戻される
            Write(file, "#TITLE", "お知らせ", "#EXEC_DATETIME", "2026.01.01 09:00:00", "#SUBJECT", "件名", "#MAILBODY", "1行目", "2行目");
            // loadAttr returns every value line of the section. A missing section gives an empty
            // result.
            Assert.Equal(new[] { "1行目", "2行目" }, db.loadAttr(file, "MAILBODY"));
            Assert.Empty(db.loadAttr(file, "EXPIRY_DATE"));
            Assert.True(db.isExecutable(file));

            // An existing section gets its value replaced in place; a section not yet present is
            // appended at the end.
            db.saveAttr(file, "EXEC_DATETIME", "2026.12.14 10:00:00");
            db.saveAttr(file, "STATE", "済");
            Assert.Equal(new[] { "#TITLE", "お知らせ", "#EXEC_DATETIME", "2026.12.14 10:00:00", "#SUBJECT", "件名", "#MAILBODY", "1行目", "2行目", "#STATE", "済" }, Lines(file));

            Write(file, "#TITLE", "お知らせ", "#MAILBODY", "@@@REPLACE@@@様");
            // A mail body still holding the @@@REPLACE@@@ marker makes the definition not
            // executable.
            Assert.False(db.isExecutable(file));
        }

        [Fact]
        public void MailBodyIsDecryptedLineByLineAndReKeyed()
        {
            MmCrypt crypt = new MmCrypt();
            string file = def.MM_PATH_CONT_MAIL_BODY_BASE + "1.txt";
            DbMailBody db = new DbMailBody();
            // A body file that does not exist gives null.
            Assert.Null(db.getMailBody(file));
            // Each line is encrypted on its own. getMailBody decrypts line by line and joins with
            // Environment.NewLine.
            Write(file, crypt.crypt(def.getSkey(), "@CUST_NAME@様"), crypt.crypt(def.getSkey(), "ご来店ありがとうございます"));
            Assert.Equal("@CUST_NAME@様" + Environment.NewLine + "ご来店ありがとうございます", db.getMailBody(file));

            // Every line is re-encrypted under the new key and must decrypt with it alone.
            db.convertMailBody(file, def.getSkey(), "新しい鍵");
            Assert.Equal(new[] { "@CUST_NAME@様", "ご来店ありがとうございます" }, Lines(file).Select(l => crypt.decrypt("新しい鍵", l)));

            // 新しい鍵が空なら平文で書き直す
            db.convertMailBody(file, "新しい鍵", "");
            Assert.Equal(new[] { "@CUST_NAME@様", "ご来店ありがとうございます" }, Lines(file));
        }

        [Fact]
        public void AppConditionKeepsCustomersIssuedThatManyDaysAgo()
        {
            List<TblCustomer> list = new List<TblCustomer>();
            // Customers issued 3, 2 and 30 days ago, plus C0, which keeps the helper's
            // initial_date.
            foreach (int days in new[] { 3, 2, 30 })
            {
                TblCustomer c = Customer("C" + days, "", "", "", "");
                c.initial_date = DateTime.Now.AddDays(-days).ToString("yyyy.MM.dd");
                list.Add(c);
            }
            list.Add(Customer("C0", "", "", "", ""));
            // Only the customer issued exactly 3 days ago is kept. A null argument to ClsTabApp is
            // enough for this call.
            Assert.Equal(new[] { "C3" }, new ClsTabApp(null).exec_elaps_day(list, 3).Select(c => c.id));
        }
    }
}
