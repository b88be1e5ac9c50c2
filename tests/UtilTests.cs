/*
 * Exercises MmUtil helpers: check digits, temporary backup and restore, rotating generation
 * backups, and point expiry driven by settings. It also covers text conversion, Shift_JIS files,
 * and the login query added to service URLs. Each test starts from the reset data folder, so
 * settings saved here affect only that test.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace valtavex
{
    public class UtilTests : TestData
    {
        private readonly MmUtil util = new MmUtil();

        [Fact]
        public void CheckDigitIsTheSumOfTheOtherDigitsModTen()
        {
            // 1+2+3+6 = 12, and 12 mod 10 is 2, which matches the last digit of 12362. A last
            // digit of 8 fails, and an empty string passes.
            Assert.True(util.check_bit("12362"));
            Assert.False(util.check_bit("12368"));
            Assert.True(util.check_bit(""));
        }

        [Fact]
        public void TmpBackupThenRestoreBringsTheFilesBack()
        {
            Write(def.MM_PATH_CUSTOMER_CSV, "C1,M001");
            Write(def.MM_PATH_POS_CSV, "20261201-1,M1");
            // Both calls return null on success. The restore brings back the overwritten customer
            // file and recreates the deleted POS file.
            Assert.Null(util.tmpBackup());
            Write(def.MM_PATH_CUSTOMER_CSV, "壊れたデータ");
            File.Delete(def.MM_PATH_POS_CSV);
            Assert.Null(util.tmpRestore());
            Assert.Equal(new[] { "C1,M001" }, Lines(def.MM_PATH_CUSTOMER_CSV));
            Assert.Equal(new[] { "20261201-1,M1" }, Lines(def.MM_PATH_POS_CSV));
        }

        [Fact]
        public void BackupAllKeepsGenerationsAndWrapsAfterTheMaximum()
        {
            DbSettings db = new DbSettings();
            // With a maximum of 2, the generation index runs from 0 to 2 and wraps, so the suffix
            // .3 never appears.
            db.saveSettings("backupMaxGeneration", "2");
            for (int i = 1; i <= 4; i++)
            {
                Write(def.MM_PATH_CUSTOMER_CSV, "世代" + i);
                util.backupAll();
            }
            // 世代は 1, 2, 0, 1 の順に使われる
            Assert.Equal("1", db.loadSettings("backupCurrentGeneration"));
            // The fourth run reused generation 1 and replaced 世代1 with 世代4. Generations 2 and 0
            // keep the second and third copies.
            Assert.Equal(new[] { "世代4" }, Lines(Path.Combine(def.MM_PATH_BACKUP_DIR, "customer.csv.1")));
            Assert.Equal(new[] { "世代2" }, Lines(Path.Combine(def.MM_PATH_BACKUP_DIR, "customer.csv.2")));
            Assert.Equal(new[] { "世代3" }, Lines(Path.Combine(def.MM_PATH_BACKUP_DIR, "customer.csv.0")));
            Assert.False(File.Exists(Path.Combine(def.MM_PATH_BACKUP_DIR, "customer.csv.3")));
        }

        [Fact]
        public void PointLimitDayFollowsTheLimitType()
        {
            TblPoint tbl = new TblPoint("C1", 100);
            tbl.initial_date = DateTime.Now.AddDays(-40).ToString("yyyy.MM.dd");
            tbl.create_datetime = DateTime.Now.AddDays(-10).ToString("yyyy.MM.dd HH:mm:ss");
            // With no point limit settings saved, the method returns 99999 whatever the dates.
            Assert.Equal(99999, util.getPointLimitDay(tbl));

            DbSettings db = new DbSettings();
            db.saveSettings("pointLimitMonth", "2");
            db.saveSettings("pointLimitType", "発行日よりNヵ月");
            // Counted from the issue date, 40 days back plus 2 months lands about 20 days ahead,
            // so roughly 20 days remain. getPointLimitDateStr gives that same day as yyyy/MM/dd.
            Assert.Equal((DateTime.Today.AddDays(-40).AddMonths(2) - DateTime.Today).Days, util.getPointLimitDay(tbl));
            Assert.Equal(DateTime.Today.AddDays(-40).AddMonths(2).ToString("yyyy/MM/dd"), util.getPointLimitDateStr());

            db.saveSettings("pointLimitType", "最終利用日よりNヵ月");
            // Counted from the last use, create_datetime 10 days back plus 2 months leaves about
            // 50 days.
            Assert.Equal((DateTime.Today.AddDays(-10).AddMonths(2) - DateTime.Today).Days, util.getPointLimitDay(tbl));
        }

        [Fact]
        public void TextConversionsAndShiftJisFiles()
        {
            // Full-width digits become half-width, and the Base64 pair must round-trip Japanese
            // text.
            Assert.Equal("090-1234-5678", util.cnvZenHan("０９０-１２３４-５６７８"));
            Assert.Equal("ポイント残高", util.base64Decode(util.base64Encode("ポイント残高")));

            string file = Path.Combine(def.MM_PATH_DATA_DIR, "text.txt");
            Assert.Equal(0, util.writeTextFile(file, "お知らせ"));
            // writeTextFile returns 0 and writes Shift_JIS with a trailing newline, which
            // readTextFile returns unchanged. A missing folder gives 1 instead of an exception.
            Assert.Equal(Sjis.GetBytes("お知らせ" + Environment.NewLine), File.ReadAllBytes(file));
            Assert.Equal("お知らせ" + Environment.NewLine, util.readTextFile(file));
            Assert.Equal(1, util.writeTextFile(Path.Combine(def.MM_PATH_DATA_DIR, "none", "text.txt"), "x"));
        }

        [Fact]
        public void UrlWithLoginAddsStoreUserAndEncryptedPassword()
        {
            DbSettings db = new DbSettings();
            db.saveSettings("userid", "shop1");
            db.saveSettings("passwd", new MmCrypt().crypt(def.MM_SKEY_LOCAL_PASSWD, "パスワード"));
            db.saveSettings("loginPasswd", "admin");
            // A URL without a query gets ?a=a, then the store, user and encrypted passwords. With
            // no storeid saved, the store is DEFAULT.
            string url = util.getUrlWithLogin("http://www.service.example/api/stapo/a.php");
            Assert.StartsWith("http://www.service.example/api/stapo/a.php?a=a&st=DEFAULT&u=shop1&ss=", url);
            // パスワードも管理者用パスワードも暗号化して送る
            Func<string, string, string> secret = (u, name) =>
                new MmCrypt().decrypt(def.MM_SKEY_REMOTE_PASSWD, Uri.UnescapeDataString(Regex.Match(u, "&" + name + "=([^&]*)").Groups[1].Value));
            // The helper pulls a parameter out of the URL, unescapes it and decrypts it with the
            // remote key, so both values must come back as saved.
            Assert.Equal("パスワード", secret(url, "ss"));
            Assert.Equal("admin", secret(url, "ss2"));
            // The upload URL carries the encrypted admin password as well.
            Assert.Equal("admin", secret(util.getUploadUrl("http://x/b.php"), "ss2"));

            db.saveSettings("storeid", "S&1");
            // An existing query is extended with &, and the store id is URL-escaped, so S&1
            // becomes S%261.
            Assert.StartsWith("http://x/b.php?id=1&st=S%261&u=shop1&ss=", util.getUrlWithLogin("http://x/b.php?id=1"));
        }
    }
}
