/*
 * Fetches a promotional coupon from an online XML service and formats it as text to append to
 * other output, and uploads coupon detail lines to the server. getCM stores the coupon id it
 * receives in a field, and getCouponId returns an empty string until getCM has run. getCmByLic
 * reads the licence level through ClsLic and returns the promotion for the free, trial and unset
 * levels.
 */
namespace valtavex
{
    using System;
    using System.Text.RegularExpressions;
    using System.Xml;

    internal class OnlineCoupon
    {
        private string coupon_id = "";

        public OnlineCoupon()
        {
        }

        //**
        //* CM取得
        //**
        public string getCM()
        {
            string retCm;

            string title;
            string description;
            string end_datetime;

            MmDef mc = new MmDef();
            MmUtil mmUtil = new MmUtil();
            string urlString = mmUtil.getUrlWithLogin(mc.MM_URL_GET_COUPON_INFO);

            XmlDocument xmlRead = new XmlDocument();
            try
            {
                xmlRead.Load(urlString);

                title = xmlRead.DocumentElement.SelectSingleNode("/coupon/title").InnerText;
                coupon_id = xmlRead.DocumentElement.SelectSingleNode("/coupon/coupon_id").InnerText;
                description = xmlRead.DocumentElement.SelectSingleNode("/coupon/description").InnerText;
                // The service marks line breaks with a token, which is replaced here by the
                // platform newline.
                description = description.Replace("$CRLF$", Environment.NewLine);
                end_datetime = xmlRead.DocumentElement.SelectSingleNode("/coupon/end_datetime").InnerText;
            }
            catch (Exception e)
            {
                // A failure to load the document or find a node clears all four values, so the
                // defaults below take over.
                string a = e.Message;

                title = "";
                coupon_id = "";
                description = "";
                end_datetime = "";
            }

            // Empty values fall back to a fixed title and description, and an empty id or the
            // literal id checked below becomes DEFAULT.
            if (title == "")
            {
                title = "eTipで店舗スタッフのサービスを評価しよう！";
            }
            if (description == "")
            {
                description = "http://www.etip.jp/";
            }
            if (coupon_id == "" || coupon_id == "NWC-")
            {
                coupon_id = "DEFAULT";
            }

            retCm = Environment.NewLine + Environment.NewLine +
                    "------------------[PR]------------------" + Environment.NewLine +
                    title + Environment.NewLine +
                    description + Environment.NewLine;

            // The coupon id and limit lines are added only when a limit date came back, so the
            // default text has no coupon block.
            if (end_datetime != "")
            {
                retCm = retCm + Environment.NewLine +
                        "クーポンID：" + coupon_id + Environment.NewLine +
                        "有効期限：" + end_datetime + Environment.NewLine +
                        "お店でリーダーにタッチ！" + Environment.NewLine;
            }

            retCm = retCm +
                    "----------------------------------------" + Environment.NewLine;

            return (retCm);
        }

        //**
        //* クーポン明細をアップロードする
        //**
        public string uploadData(string coupon_id, string prom_id, System.Collections.Generic.List<string> tblbk)
        {
            string response_txt = "";

            MmDef mc = new MmDef();
            MmUtil mmUtil = new MmUtil();


            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
            System.IO.StreamWriter wr;

            wr = new System.IO.StreamWriter(mc.MM_PATH_TMP_COUPONDETAIL, false, enc);

            string fileString = "";
            foreach (string tbl in tblbk)
            {
                // One line per entry: the coupon id, the entry text and the promotion id,
                // separated by commas. The coupon_id used here is the parameter, not the field.
                fileString = coupon_id + "," + tbl + "," + prom_id;
                wr.WriteLine(fileString);
            }

            wr.Close();

            System.Net.WebClient wc = new System.Net.WebClient();
            string url = mmUtil.getUrlWithLogin(mc.MM_URL_REG_COUPON_DATA);

            byte[] serverResponse = wc.UploadFile(url, mc.MM_PATH_TMP_COUPONDETAIL);
            // The response is decoded as ASCII just to test its prefix. One starting with UNX is
            // converted from EUC-JP to UTF-7 bytes and decoded again to be returned; any other
            // response yields an empty string.
            string resBuf = System.Text.Encoding.ASCII.GetString(serverResponse);

            if (Regex.IsMatch(resBuf, "^UNX"))
            {   //サーバーエラー

                serverResponse = System.Text.Encoding.Convert(System.Text.Encoding.GetEncoding("EUC-JP"), System.Text.Encoding.GetEncoding("UTF-7"), serverResponse);
                resBuf = System.Text.Encoding.UTF7.GetString(serverResponse);

                response_txt = resBuf;
            }

            System.IO.File.Delete(mc.MM_PATH_TMP_COUPONDETAIL);

            return response_txt;
        }

        public string getCouponId()
        {
            return coupon_id;
        }

        public string getCmByLic()
        {
            ClsLic lic = new ClsLic();
            int licType = lic.getLicType();
            // The free, trial and unset (0) levels get the promotion; standard, pro and the -1
            // result for an unknown code get an empty string.
            if (licType == lic.LIC_FREE || licType == lic.LIC_REST || licType == lic.LIC_TRIAL)
            {
                return getCM();
            }
            else
            {
                return "";
            }
        }
    }
}
