/*
 * Records point-of-sale lines in a Shift_JIS CSV file and summarises one day's sales from it.
 * savePos appends rows built by writeTable. getSummaryByDate scans the whole file, parses each row
 * with readTable, and stores the day's total price and its count of distinct idm values in the
 * amount and num fields. getAmount and getNum return those fields, so getSummaryByDate must run
 * first; until then both return 0.
 */
namespace valtavex
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    class DbPos
    {
        /// <summary>
        /// Results of the most recent getSummaryByDate call.
        /// </summary>
        private int amount = 0;
        private int num = 0;

        public DbPos()
        {
        }

        //**
        //*POSをファイルに登録（ローカル登録用）
        //**
        public void savePos(System.Collections.Generic.List<TblPos> tbls, string idm)
        {
            //現在日時を取得
            System.DateTime dt = DateTime.Now;
            // One timestamp is taken per call, so every row written by this call shares the same
            // create_datetime.
            string todayStr = dt.ToString("yyyy.MM.dd HH:mm:ss");
            //** ファイル出力
            MmDef mc = new MmDef();

            System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
            System.IO.StreamWriter wr;
            //レシート１行出力
            wr = new System.IO.StreamWriter(mc.MM_PATH_POS_CSV, true, enc);
            foreach (TblPos tbl in tbls)
            {
                // Sets idm on the caller's TblPos objects as well as in the written row.
                tbl.idm = idm;
                wr.WriteLine(writeTable(tbl, todayStr));
            }

            wr.Close();
        }

        /// <summary>
        /// Row layout:
        /// row_id,id,unit_price,siire_price,num,price,sales_datetime,create_datetime,idm, then
        /// seven empty fields.
        /// </summary>
        public string writeTable(TblPos tbl, string datetime)
        {
            string tmpbuf;

            tmpbuf = tbl.row_id + "," +
                tbl.id + "," +
                tbl.unit_price + "," +
                tbl.siire_price + "," +
                tbl.num + "," +
                tbl.price + "," +
                tbl.sales_datetime + "," +
                datetime + "," + //create_datetimeはこっちで作る
                tbl.idm + ",,,,,,,";

            return tmpbuf;
        }

        public string writeTable(TblPos tbl)
        {
            //現在日時を取得
            System.DateTime dt = DateTime.Now;
            // Unlike the other overload, each call stamps its own current time, so rows built in
            // one loop can differ by a second.
            string datetime = dt.ToString("yyyy.MM.dd HH:mm:ss");

            string tmpbuf;

            tmpbuf = tbl.row_id + "," +
                tbl.id + "," +
                tbl.unit_price + "," +
                tbl.siire_price + "," +
                tbl.num + "," +
                tbl.price + "," +
                tbl.sales_datetime + "," +
                datetime + "," + //create_datetimeはこっちで作る
                tbl.idm + ",,,,,,,";

            return tmpbuf;
        }

        //**
        //* 取引明細からPOSサマリー取得
        //**
        public void getSummaryByDate(string tdate)
        {
            // Totals are reset first. A missing file leaves them at 0; any other read error is passed
            // on to the caller.
            amount = 0;
            num = 0;

            Hashtable alreadyIdm = new Hashtable();

            //** ファイル操作
            MmDef mc = new MmDef();

            System.IO.StreamReader rdr = null;
            try
            {
                string[] tmpbuf;
                string tmpdate;

                //** 入力ファイルをオープン
                System.Text.Encoding enc = System.Text.Encoding.GetEncoding("Shift_JIS");
                rdr = new System.IO.StreamReader(mc.MM_PATH_POS_CSV, enc);

                while (rdr.Peek() != -1)
                {
                    tmpbuf = rdr.ReadLine().Split(',');
                    TblPos tbl = readTable(tmpbuf);

                    //** buf[0]=id값 
                    tmpdate = tbl.row_id.Substring(0, 8);
                    // A row matches when the first 8 characters of row_id equal tdate exactly. A
                    // row_id shorter than 8 characters throws, and that error is not caught here.
                    if (tmpdate.Equals(tdate))
                    {
                        // A non-integer price throws, and the summary fails.
                        amount = amount + int.Parse(tbl.price);
                        // num counts distinct idm values among matching rows while amount sums
                        // every row. For example, prices 100, 200 and 300 with idm A, A and B give
                        // amount 600 and num 2.
                        if (alreadyIdm[tbl.idm] == null)
                        {
                            num++;
                            alreadyIdm[tbl.idm] = 1;
                        }
                    }
                }
                rdr.Close();
            }
            catch (System.IO.FileNotFoundException e)
            {
                string a = e.Message;
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                }
            }
        }

        public int getAmount()
        {
            return amount;
        }

        public int getNum()
        {
            return num;
        }

        ///////////////
        //** 共通処理
        ///////////////
        public TblPos readTable(string[] tmpbuf)
        {
            // Needs at least nine fields; the trailing empty fields of a written row are ignored.
            TblPos tbl = new TblPos();
            tbl.row_id = tmpbuf[0];
            tbl.id = tmpbuf[1];
            tbl.unit_price = tmpbuf[2];
            tbl.siire_price = tmpbuf[3];
            tbl.num = tmpbuf[4];
            tbl.price = tmpbuf[5];
            tbl.sales_datetime = tmpbuf[6];
            tbl.create_datetime = tmpbuf[7];
            tbl.idm = tmpbuf[8];

            return tbl;
        }
    }
}
