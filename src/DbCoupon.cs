/*
 * Keeps a member's coupons in a Shift_JIS CSV file and also fetches valid coupons from an online
 * XML service. Each row holds member id, coupon number, limit date and use date, followed by eight
 * empty fields. readTable and the two write methods convert between a split row and a TblCoupon.
 * Each file method opens and reads or rewrites the whole file on its own, and the class keeps no
 * fields, so calls need no particular order. saveData appends a row, updateData replaces matching
 * rows or appends, replaceId moves rows to another member id, and loadDataById and
 * downloadDataById return one member's still-valid coupons.
 */
namespace valtavex
{
    using System.Windows.Forms;

    class DbCoupon
    {
        public DbCoupon()
        {
        }

        //**
        //* クーポン情報をCSVファイルに保存する
        //**
        public void saveData(TblCoupon tbl)
        {
            MmDef mc = new MmDef();

            string tmpbuf;
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
            // Append mode puts the row after the existing ones and creates the file if it is
            // missing. No check for an existing row with the same key is made here; updateData
            // does that.
            System.IO.StreamWriter wr = new System.IO.StreamWriter(mc.MM_PATH_COUPON_CSV, true, enc);

            tmpbuf = writeTable(tbl);
            wr.WriteLine(tmpbuf);

            wr.Close();
        }

        //**
        //* クーポン情報をCSVファイルに更新する（ない場合は追加する）
        //**
        public void updateData(TblCoupon tbl)
        {
            string[] tmpbuf;
            // The buffer starts at 10000 lines and doubles whenever it fills, so after the loop
            // inbuf[inlen] is a free slot for the appended row.
            string[] inbuf = new string[10000];         //** 読み込みバッファ
            int inlen = 0;                              //** 読み込んだ行数
            bool updFlg = false;                        //** true=更新済み
            MmDef mc = new MmDef();

            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");

            //** クーポンcsvファイル読み込み
            System.IO.StreamReader rdr = null;
            try
            {
                rdr = new System.IO.StreamReader(mc.MM_PATH_COUPON_CSV, enc);//入力保存用CSVファイル

                while (rdr.Peek() != -1)
                {   // 読み出しバッファに読み込む

                    inbuf[inlen] = rdr.ReadLine();
                    tmpbuf = inbuf[inlen].Split(',');

                    // A row matches when both member id and coupon number equal the given table's.
                    // Every matching row is replaced, not just the first, and all other rows are
                    // kept exactly as read.
                    if ((tmpbuf[0].Equals(tbl.id)) && (tmpbuf[1] == tbl.coupon_no))
                    {   //何かの理由で一致していたら
                        inbuf[inlen] = writeTable(tbl);
                        updFlg = true;
                    }

                    inlen++;
                    // The buffer grows when full, so every line is read and written back.
                    if (inlen == inbuf.Length)
                    {
                        System.Array.Resize(ref inbuf, inlen * 2);
                    }
                }
                rdr.Close();
            }
            catch (System.IO.FileNotFoundException e)
            {
                // A missing file lands here with inlen at 0, so the rewrite below creates the file
                // holding only the new line. Any other read error is passed on and the file is
                // not rewritten.
                string a = e.Message;
            }
            finally
            {
                // Closing again after the in-loop Close does no harm; when an exception goes on to
                // the caller, this is what releases the file.
                if (rdr != null)
                {
                    rdr.Close();
                }
            }

            int len = inlen;
            if(!updFlg)
            {   //** 読み込みバッファにデータがない場合は追加
                // Rows read keep their order and the new row goes last.
                inbuf[inlen] = writeTable(tbl);
                len++;
            }

            //** クーポンcsvファイル書き込み
            System.IO.StreamWriter wr = new System.IO.StreamWriter(mc.MM_PATH_COUPON_CSV, false, enc);//入力保存用CSVファイル

            inlen = 0;
            // Writes exactly len lines: the number read, plus one when nothing matched.
            for(inlen=0; inlen<len; inlen++)
            {
                wr.WriteLine(inbuf[inlen]);
            }
            wr.Close();
        }

        //**
        //* 会員IDよりクーポン情報をファイルより取得する
        //**
        public System.Collections.Generic.List<TblCoupon> loadDataById(string id)
        {
            string ids;
            int termDay;
            System.DateTime endDate;
            System.Collections.Generic.List<TblCoupon> tblcoupons = new System.Collections.Generic.List<TblCoupon>();
            MmDef mc = new MmDef();

            //本日を取得
            System.DateTime dt = System.DateTime.Now;
            // Formatting to a date string and parsing it back drops the time of day, so a limit
            // date equal to today gives 0 days and is still kept.
            System.DateTime dtToday = System.DateTime.Parse(dt.ToString("yyyy/MM/dd"));
            System.IO.StreamReader rdr = null;
            try
            {
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
                rdr = new System.IO.StreamReader(mc.MM_PATH_COUPON_CSV, enc);

                while (rdr.Peek() != -1)
                {
                    string tmpline = rdr.ReadLine();
                    string[] tmpbuf = tmpline.Split(',');

                    ids = tmpbuf[0];
                    // Field 2 must parse as a date. A bad row throws, which ends the scan and
                    // returns the coupons found so far.
                    endDate = System.DateTime.Parse(tmpbuf[2]);
                    System.TimeSpan ts = endDate - dtToday;
                    termDay = ts.Days;

                    // A limit 3 days ahead gives termDay 3 and is kept; one that ended yesterday
                    // gives -1 and is skipped.
                    if (ids == id && termDay >= 0 && tmpbuf[3] == "")
                    {   //**IDが同じで使用済みでないものはテーブルに追加する
                        TblCoupon tblcoupon = readTable(tmpbuf);
                        tblcoupons.Add(tblcoupon);
                    }
                }
                rdr.Close();
            }
            catch (System.Exception e)
            {
                // A missing file or an unreadable row leaves the list as built so far, so an empty
                // result can mean either no coupons or an error.
                string a = e.Message;
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                }
            }

            return tblcoupons;
        }

        //**
        //* 会員IDよりクーポン情報をダウンロードして取得する
        //**
        public System.Collections.Generic.List<TblCoupon> downloadDataById(string id)
        {
            int termDay;
            System.DateTime endDate;
            System.Collections.Generic.List<TblCoupon> tblcoupons = new System.Collections.Generic.List<TblCoupon>();
            MmDef mc = new MmDef();

            //本日を取得
            System.DateTime dt = System.DateTime.Now;
            System.DateTime dtToday = System.DateTime.Parse(dt.ToString("yyyy/MM/dd"));

            MmUtil mmUtil = new MmUtil();
            // The member id is added as a query parameter to the URL that getUrlWithLogin builds.
            string urlString = mmUtil.getUrlWithLogin(mc.MM_URL_GET_COUPON_DATA) + "&id=" + id;

            System.Xml.XmlDocument xmlRead = new System.Xml.XmlDocument();
            try
            {
                xmlRead.Load(urlString);
                // A non-empty message element means the server refused the request. The method
                // then returns null rather than a list, so callers must handle both null and an
                // empty list.
                string errMsg = xmlRead.DocumentElement.SelectSingleNode("/body/message").InnerText;
                if (errMsg != "")
                {   //** 取得エラー時はメッセージを表示して終了
                    MessageBox.Show(errMsg + "オンラインクーポンは表示できませんが、処理を継続します。");
                    return null;
                }

                int num = int.Parse(xmlRead.DocumentElement.SelectSingleNode("/body/num").InnerText);

                // num sets how many entries are read. Each field is picked by its 1-based position
                // among all matching nodes in the document, so the i-th title, id, description,
                // date and row id are taken to belong together.
                for (int i = 1; i <= num; i++)
                {
                    string title = xmlRead.DocumentElement.SelectSingleNode("(/body/coupons/coupon/title)[" + i + "]").InnerText;
                    string couponNo = xmlRead.DocumentElement.SelectSingleNode("(/body/coupons/coupon/coupon_id)[" + i + "]").InnerText;
                    string description = xmlRead.DocumentElement.SelectSingleNode("(/body/coupons/coupon/description)[" + i + "]").InnerText;
                    string endDate_txt = xmlRead.DocumentElement.SelectSingleNode("(/body/coupons/coupon/end_datetime)[" + i + "]").InnerText;
                    string rowId = xmlRead.DocumentElement.SelectSingleNode("(/body/coupons/coupon/row_id)[" + i + "]").InnerText;

                    // Entries with no limit date or no title are skipped.
                    if (endDate_txt == "" || title == "")
                    {
                        continue;
                    }

                    // An entry whose coupon number equals the literal checked here and has no row
                    // id is skipped as well.
                    if (couponNo == "NWC-" && rowId == "")
                    {
                        continue;
                    }

                    // Only the first 10 characters are parsed, so a value with a time part is
                    // compared by date alone, while limit_date below keeps the full text.
                    endDate = System.DateTime.Parse(endDate_txt.Substring(0, 10));
                    System.TimeSpan ts = endDate - dtToday;
                    termDay = ts.Days;

                    if (termDay >= 0)
                    {   //**有効期限内のものはテーブルに追加する
                        TblCoupon tblcoupon = new TblCoupon();
                        tblcoupon.id = id;
                        tblcoupon.coupon_no = couponNo;
                        tblcoupon.limit_date = endDate_txt;
                        tblcoupon.title = title;
                        tblcoupon.description = description;
                        tblcoupon.row_id = rowId;

                        tblcoupons.Add(tblcoupon);
                    }
                }

            }
            catch (System.Exception e)
            {
                // A load, XPath or parse error returns the coupons collected up to that point; a
                // missing node fails on InnerText and also lands here.
                string a = e.Message;
            }
            return tblcoupons;
        }

        //**
        //*クーポンデータのIDを置換する
        //**
        public string replaceId(string old_id, string new_id)
        {
            MmDef mc = new MmDef();

            // The buffer has a fixed size of 100000 rows. A longer file raises an index error
            // inside the try, which is reported in the returned message before the file is
            // reopened for writing, so the file is left as it was.
            string[] buf = new string[100000];          //** 入力バッファ
            TblCoupon tbl;
            string[] tmpbuf;
            int buflen = 0;
            int bufpos = 0;
            string errMsg = null;

            //** ファイルが存在しなければ終了
            if (!System.IO.File.Exists(mc.MM_PATH_COUPON_CSV)) return null;

            System.IO.StreamReader rdr = null;
            try
            {
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
                rdr = new System.IO.StreamReader(mc.MM_PATH_COUPON_CSV, enc);

                while (rdr.Peek() != -1)
                {
                    tmpbuf = rdr.ReadLine().Split(',');
                    // Rows whose first field is empty are not copied, so the rewrite drops them.
                    if (!tmpbuf[0].Equals(""))
                    {
                        tbl = readTable(tmpbuf);

                        // Every row of old_id is moved, whatever its coupon number.
                        if (tbl.id.Equals(old_id))
                        {   //** 会員ID変更
                            tbl.id = new_id;
                        }

                        // Each kept row is rebuilt from its first four fields, so anything stored
                        // after the use date comes back empty.
                        buf[bufpos] = writeTableSaveDate(tbl);

                        buflen++;
                        bufpos++;
                    }
                }
                rdr.Close();

                int len = bufpos;
                // The reader was closed above, which lets the same file be reopened for writing.
                System.IO.StreamWriter wr = new System.IO.StreamWriter(mc.MM_PATH_COUPON_CSV, false, enc);

                buflen = 0;
                for (buflen = 0; buflen < len; buflen++)
                {
                    wr.WriteLine(buf[buflen]);
                }

                wr.Close();
            }
            catch (System.Exception e)
            {
                errMsg = "E:COUPON_REPLACE_ID_ERROR:" + e.Message;
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                }
            }

            return errMsg;
        }

        /// <summary>
        /// Needs at least four fields; a shorter row throws an index error. title, description and
        /// row_id are not stored in the file and stay unset.
        /// </summary>
        public TblCoupon readTable(string[] tmpbuf)
        {
            TblCoupon tbl = new TblCoupon();
            tbl.id = tmpbuf[0];
            tbl.coupon_no = tmpbuf[1];
            tbl.limit_date = tmpbuf[2];
            tbl.use_date = tmpbuf[3];

            return tbl;
        }

        public string writeTable(TblCoupon tbl)
        {
            string tmpbuf;

            // A row with an empty use date ends with nine commas after the limit date, giving 12
            // fields in all.
            tmpbuf = tbl.id + "," +
                tbl.coupon_no + "," +
                tbl.limit_date + "," +
                tbl.use_date +
                ",,,,,,,,";

            return tmpbuf;
        }

        public string writeTableSaveDate(TblCoupon tbl)
        {
            string tmpbuf;

            // Builds the same layout as writeTable; replaceId uses this one.
            tmpbuf = tbl.id + "," +
                tbl.coupon_no + "," +
                tbl.limit_date + "," +
                tbl.use_date +
                ",,,,,,,,";

            return tmpbuf;
        }
    }
}
