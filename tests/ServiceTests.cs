/*
 * Runs the card-registration, coupon and point-upload clients against the substitute service. Each
 * test uses its own store id, so the service keeps its records apart. ServiceDown wraps a call
 * with the default web proxy pointed at a loopback port, to check how each client reports a failed
 * connection. The base constructor empties the data folder first, so the store id is written into
 * fresh settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Xunit;

namespace valtavex
{
    /// <summary>
    /// Webサービスの代替（hosts.sh が起動し、http_proxy で向ける）を相手にしたテスト
    /// </summary>
    public class ServiceTests : TestData
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own store id and
        /// starts with no records on the service side.
        /// </summary>
        private readonly string store = "T" + Guid.NewGuid().ToString("N");

        public ServiceTests()
        {
            // 店舗ごとにサービス側の記録が分かれる
            new DbSettings().saveSettings("storeid", store);
        }

        // サービスに届かない状態で実行する
        private static void ServiceDown(Action action)
        {
            // The previous proxy is kept so the finally block can put it back even when the action
            // throws. DefaultWebProxy is static, so leaving it changed would break later tests.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            try
            {
                action();
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
        }

        [Fact]
        public void PutIdmRegistersTheCardAndRefusesAnotherMembersClaim()
        {
            NetPutIdm net = new NetPutIdm();
            net.putIdm("B001", "0123456789ABCDEF", "");
            Assert.Equal(0, net.getCode());
            Assert.Equal("登録しました", net.getMessage());

            // Registering the same card id under a second member is refused with code 2 and its
            // own message.
            net.putIdm("B002", "0123456789ABCDEF", "");
            Assert.Equal(2, net.getCode());
            Assert.Equal("このカードは別の会員に登録されています", net.getMessage());

            // An empty member id gives code 1.
            net.putIdm("", "0123456789ABCDEF", "");
            Assert.Equal(1, net.getCode());

            // With no connection the client reports code 999 through getCode instead of throwing.
            ServiceDown(() => net.putIdm("B001", "0123456789ABCDEF", ""));
            Assert.Equal(999, net.getCode());
        }

        [Fact]
        public void UploadedCouponsComeBackForTheirMemberOnlyWhileValid()
        {
            OnlineCoupon oc = new OnlineCoupon();
            Assert.Equal("", oc.uploadData("CP-SPRING", "P1", new List<string> { "M1", "M2" }));
            Assert.Equal("", oc.uploadData("CP-OLD", "P2", new List<string> { "M1" }));
            Assert.Equal("", oc.uploadData("NWC-", "", new List<string> { "M1" }));
            // "M1,M3" is sent as one member id that contains a comma. The service answers with a
            // message starting UNX, and M3 later gets no coupon.
            Assert.StartsWith("UNX", oc.uploadData("CP-SPRING", "P3", new List<string> { "M1,M3" }));
            // The temporary coupon detail file must not be left behind after the uploads.
            Assert.False(File.Exists(def.MM_PATH_TMP_COUPONDETAIL));

            // Of the three coupons accepted for M1, only CP-SPRING comes back. It carries the
            // title and limit from the service, P1 as row_id and M1 as id.
            List<TblCoupon> coupons = new DbCoupon().downloadDataById("M1");
            TblCoupon c = Assert.Single(coupons);
            Assert.Equal("CP-SPRING", c.coupon_no);
            Assert.Equal("春の感謝クーポン", c.title);
            Assert.Equal("2099/03/31 23:59:59", c.limit_date);
            Assert.Equal("P1", c.row_id);
            Assert.Equal("M1", c.id);
            Assert.Empty(new DbCoupon().downloadDataById("M3"));
        }

        [Fact]
        public void CouponInfoBuildsThePrBlockOrFallsBackToDefaults()
        {
            OnlineCoupon oc = new OnlineCoupon();
            // With the service reachable, the PR block joins title and detail lines with newlines
            // and adds the coupon ID and expiry lines.
            string cm = oc.getCM();
            Assert.Contains("[PR]", cm);
            Assert.Contains("春の感謝クーポン" + Environment.NewLine + "全品10%引き" + Environment.NewLine + "他のクーポンとの併用はできません", cm);
            Assert.Contains("クーポンID：CP-SPRING", cm);
            Assert.Contains("有効期限：2099/03/31 23:59:59", cm);

            // With the connection down, getCM falls back to the default text without a coupon ID,
            // and the coupon id becomes DEFAULT.
            ServiceDown(() => cm = oc.getCM());
            Assert.Contains("eTipで店舗スタッフのサービスを評価しよう！" + Environment.NewLine + "http://www.etip.jp/", cm);
            Assert.DoesNotContain("クーポンID", cm);
            Assert.Equal("DEFAULT", oc.getCouponId());
        }

        [Fact]
        public void SyncInternetUploadsPointsOrReturnsTheMessage()
        {
            Write(def.MM_PATH_POINT_CSV, "C1,120,2026.12.01 10:00:00,,,M001,0,2026.01.01,3000,");
            // A successful sync returns null rather than a message.
            Assert.Null(new MmUtil().syncInternet());
            // The substitute service stores the upload under a folder named after the store, and
            // the stored text must match the local CSV.
            string stored = Path.Combine("/tmp/valtavex-hosts/service", store, "point.csv");
            Assert.Equal(File.ReadAllText(def.MM_PATH_POINT_CSV), File.ReadAllText(stored));

            // A row the service cannot read as point data gives a message starting UNX. With no
            // connection, any non-null message is accepted.
            Write(def.MM_PATH_POINT_CSV, "氏名,ポイント");
            Assert.StartsWith("UNX", new MmUtil().syncInternet());

            string message = null;
            ServiceDown(() => message = new MmUtil().syncInternet());
            Assert.NotNull(message);
        }
    }
}
